// Stand-in for the PlayFab SDK's PlayFabError (PlayFab): why a request failed.
namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage;
    }
}
