// Stand-in for Unity's Application (UnityEngine), members the game calls only; values come from environment settings.
using System;

namespace UnityEngine
{
    public static class Application
    {
        private static int frameRate = -1;

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string version
        {
            get { return Setting("GAME_APP_VERSION", "1.0.0"); }
        }

        public static string identifier
        {
            get { return Setting("GAME_APP_ID", "com.stand.in.game"); }
        }

        /// <summary>
        /// Only stored here; Unity also paces the frame loop to this rate.
        /// </summary>
        public static int targetFrameRate
        {
            get { return frameRate; }
            set { frameRate = value; }
        }

        public static NetworkReachability internetReachability
        {
            get
            {
                string internet = Environment.GetEnvironmentVariable("GAME_INTERNET");
                if (internet != null && internet.Trim().Equals("none", StringComparison.OrdinalIgnoreCase))
                {
                    return NetworkReachability.NotReachable;
                }
                return NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        /// <summary>
        /// Only logs the address; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
