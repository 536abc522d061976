// Stand-in for Unity's Screen (UnityEngine), members the game calls only; size from GAME_SCREEN ("WxH"), default 1080x1920.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Screen
    {
        private const int DefaultWidth = 1080;
        private const int DefaultHeight = 1920;

        public static int width
        {
            get
            {
                int w;
                int h;
                Size(out w, out h);
                return w;
            }
        }

        public static int height
        {
            get
            {
                int w;
                int h;
                Size(out w, out h);
                return h;
            }
        }

        /// <summary>
        /// Unlike Unity, which reports the real window size, this reparses the setting on each
        /// read; anything but two positive integers keeps both defaults.
        /// </summary>
        private static void Size(out int w, out int h)
        {
            w = DefaultWidth;
            h = DefaultHeight;
            string setting = Environment.GetEnvironmentVariable("GAME_SCREEN");
            if (string.IsNullOrEmpty(setting))
            {
                return;
            }
            string[] parts = setting.Trim().ToLowerInvariant().Split('x');
            int parsedWidth;
            int parsedHeight;
            if (parts.Length == 2
                && int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedWidth)
                && int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedHeight)
                && parsedWidth > 0 && parsedHeight > 0)
            {
                w = parsedWidth;
                h = parsedHeight;
            }
        }
    }
}
