// Stand-in for the PlayFab SDK's shared model bases (PlayFab.SharedModels).
namespace PlayFab.SharedModels
{
    public class PlayFabBaseModel
    {
    }

    public class PlayFabRequestCommon : PlayFabBaseModel
    {
    }

    public class PlayFabResultCommon : PlayFabBaseModel
    {
    }
}
