// Stand-in for Unity's SystemInfo (UnityEngine), members the game calls only; the device id comes from a setting.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // GAME_PLAYER_ID, or a fixed local id: the id the game signs in to its cloud with, so two devices given the
        // same id are the same player.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("GAME_PLAYER_ID");
                return string.IsNullOrEmpty(id) ? "local-player" : id;
            }
        }
    }
}
