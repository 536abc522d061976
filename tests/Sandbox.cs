using System;
using System.IO;
using UnityEngine;

namespace Tests
{
    // A fresh world for one test: an empty scene and PlayerPrefs in a folder of its own.
    public static class Sandbox
    {
        public static string NewPrefsFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("GAME_PREFS_DIR", folder);
            EngineHost.Clear();
            return folder;
        }
    }
}
