// Stand-in for the PlayFab SDK's plugin interfaces (PlayFab); the game only derives its transport interface from
// them.
namespace PlayFab
{
    public interface IPlayFabPlugin
    {
    }

    public interface ITransportPlugin : IPlayFabPlugin
    {
    }
}
