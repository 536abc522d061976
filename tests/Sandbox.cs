using System;
using System.IO;
using GameHost;
using UnityEngine;
using Xunit;

namespace Tests
{
    // A fresh world for one test: an empty scene, and PlayerPrefs and the cloud stand-in in folders of their own.
    public static class Sandbox
    {
        public static string NewPrefsFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("GAME_PREFS_DIR", Path.Combine(folder, "prefs"));
            Environment.SetEnvironmentVariable("GAME_CLOUD_DIR", Path.Combine(folder, "cloud"));
            Environment.SetEnvironmentVariable("GAME_PHOTON_PORT", null);
            EngineHost.Clear();
            return folder;
        }

        // A device whose player is past the tutorial's two games: Play leads to the main menu.
        public static void NewReturningPlayer()
        {
            NewPrefsFolder();
            PlayerPrefs.SetInt("PVE_BATTLES_COUNT", 2);
        }

        // Runs the game a quarter second at a time until the condition holds; fails, showing the screen, after the time.
        public static void Until(Game game, Func<bool> condition, float seconds = 60f)
        {
            for (float waited = 0f; !condition(); waited += 0.25f)
            {
                Assert.True(waited < seconds, game.Describe());
                game.Wait(0.25f);
            }
        }

        // The program as a user starts it, on a fresh device, with the random numbers seeded.
        public static Game StartGame(int seed = 1)
        {
            NewPrefsFolder();
            UnityEngine.Random.InitState(seed);
            return Game.Start();
        }
    }
}
