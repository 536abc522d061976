/*
 * A transport plugin that also carries settable auth key and entity token strings.
 */
namespace PlayFab
{
    public interface IPlayFabTransportPlugin : ITransportPlugin, IPlayFabPlugin
    {
        string AuthKey { get; set; }
        string EntityToken { get; set; }
    }
}
