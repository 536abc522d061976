// Stand-in for the PlayFab SDK's PlayFabClientAPI (PlayFab): sign-in with a custom id and the player's user data,
// served by the local cloud (PlayFab.Internal.LocalCloud) instead of PlayFab's servers.
using System;
using PlayFab.ClientModels;
using PlayFab.Internal;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return LocalCloud.SignedInAccount != null;
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabHttp.MakeApiCall(() => LocalCloud.SignIn(request.CustomId, request.CreateAccount == true), resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabHttp.MakeApiCall(LocalCloud.GetUserData, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabHttp.MakeApiCall(() => LocalCloud.UpdateUserData(request.Data, request.KeysToRemove), resultCallback, errorCallback);
        }
    }
}
