// Stand-in for Unity's Resources (UnityEngine): assets the host registered under their Resources path (EngineHost.RegisterResource).
namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return EngineHost.LoadResource(path) as T;
        }

        public static Object Load(string path)
        {
            return EngineHost.LoadResource(path);
        }
    }
}
