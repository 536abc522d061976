// Stand-in for the PlayFab SDK's JSON serializer (PlayFab.Json.PlayFabSimpleJson), here over Newtonsoft.Json; the
// local cloud keeps its files with it.
using Newtonsoft.Json;

namespace PlayFab.Json
{
    internal static class PlayFabSimpleJson
    {
        internal static string SerializeObject(object json)
        {
            return JsonConvert.SerializeObject(json, Formatting.Indented);
        }

        internal static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
