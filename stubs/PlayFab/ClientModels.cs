// Stand-in for the PlayFab SDK's client API models (PlayFab.ClientModels) that sign-in and user data use.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public bool? CreateAccount;
        public string CustomId;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public bool NewlyCreated;
        public string PlayFabId;
    }

    // Asks for all of the signed-in player's user data.
    public class GetUserDataRequest : PlayFabRequestCommon
    {
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
        // Goes up by one with each change of the player's user data.
        public uint DataVersion;
    }

    public class UserDataRecord : PlayFabBaseModel
    {
        public DateTime LastUpdated;
        public string Value;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
        public uint DataVersion;
    }
}
