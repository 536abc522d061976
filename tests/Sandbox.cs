using System;
using System.IO;
using System.Threading;
using Assets.Scripts;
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

        // Runs the game a little at a time while real time passes, for answers from another thread or process (the relay
        // server, a page read in the background), until the condition holds or about five seconds have gone.
        public static void UntilAnswered(Game game, Func<bool> condition)
        {
            for (var i = 0; i < 500 && !condition(); i++)
            {
                Thread.Sleep(10);
                game.Wait(0.02f);
            }
        }

        // A returning player signed in to the relay server at that port taps Online PvP and selects a hero: the search.
        public static Game SearchOnline(string port)
        {
            Environment.SetEnvironmentVariable("GAME_PHOTON_PORT", port);
            PlayerPrefs.SetInt("PVE_BATTLES_COUNT", 2);
            UnityEngine.Random.InitState(1);
            var game = Game.Start();
            UntilAnswered(game, () => PhotonNetworkManager.Instance.LoggedIn);
            foreach (var command in new[] { "tap Play", "tap OnlinePvP", "tap Select" })
            {
                game.Execute(command);
            }
            Assert.Contains("Estimated waiting time", game.Describe());
            return game;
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
