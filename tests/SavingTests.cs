/*
 * Checks that progress is kept across a quit and restart on one device, and is shared between two
 * devices that use the same cloud folder, where the copy with the higher data version wins. Each
 * test drives the game with taps and changes data objects directly. It then quits to save, starts
 * the game again and reads the screen and the data.
 */
using System;
using System.IO;
using Achievements;
using GameHost;
using GameManagment;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SavingTests
    {
        /// <summary>
        /// Asks the cloud copy for its data version through a callback and gives the game a tenth
        /// of a second to answer; if the callback has not run by then, 0 is returned.
        /// </summary>
        private static uint CloudVersion(Game game)
        {
            uint version = 0;
            PlayFabManager.Instance.TryLoadFromCloud(result => version = result.DataVersion, null);
            game.Wait(0.1f);
            return version;
        }

        [Fact]
        public void ProgressSurvivesQuittingAndStartingAgain()
        {
            Sandbox.NewReturningPlayer();
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap DailyRewardButton");
            game.Execute("tap Claim");
            GameDataBase.Instance.GetCharacterById("character_robin").BuyCharacter();
            AchievementManager.Instance.UpdateAchievemennt("achievement_headshot");
            GameDataBase.Instance.Data.Weapons[0].TutorialCompleted = true;
            game.Quit();

            game = Game.Start();
            game.Execute("tap Play");
            var screen = game.Describe();
            // A returning player starts with 1000 coins and the daily claim adds 100, giving 1100.
            Assert.Contains("coins: 1100", screen);
            // The day's reward was already claimed before quitting, so its button stays hidden
            // after the restart.
            Assert.DoesNotContain("DailyRewardButton", screen);
            Assert.True(GameDataBase.Instance.GetCharacterById("character_robin").IsBuyed);
            Assert.Equal(1, AchievementManager.Instance.GetAchievement("achievement_headshot").Count);
            Assert.True(GameDataBase.Instance.Data.Weapons[0].TutorialCompleted);
        }

        // Two devices of one player (same GAME_PLAYER_ID and cloud folder, PlayerPrefs of their own).
        [Fact]
        public void ASecondDeviceGetsTheProgressAndCoinsFromTheCloudAndSavesBackANewerVersion()
        {
            var folder = Sandbox.NewPrefsFolder();
            PlayerPrefs.SetInt("PVE_BATTLES_COUNT", 2);
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap DailyRewardButton");
            game.Execute("tap Claim");
            GameDataBase.Instance.GetCharacterById("character_robin").BuyCharacter();
            GameDataBase.Instance.Data.Weapons[0].TutorialCompleted = true;
            game.Quit();
            // Read after the quit, so this is the version the first device saved.
            var firstVersion = CloudVersion(game);

            // A new prefs folder inside the same sandbox makes an empty second device, while the
            // cloud folder stays shared.
            Environment.SetEnvironmentVariable("GAME_PREFS_DIR", Path.Combine(folder, "second-device"));
            game = Game.Start();
            Assert.True(GameDataBase.Instance.GetCharacterById("character_robin").IsBuyed);
            Assert.True(GameDataBase.Instance.Data.Weapons[0].TutorialCompleted);
            Assert.Contains("coins: 1100", game.Describe());
            game.Execute("tap Play");
            game.Execute("tap DailyRewardButton");
            game.Execute("tap Claim");
            game.Quit();
            Assert.True(CloudVersion(game) > firstVersion);

            // Back on the first device, the cloud copy is newer than the device's own: it wins, coins too.
            Environment.SetEnvironmentVariable("GAME_PREFS_DIR", Path.Combine(folder, "prefs"));
            game = Game.Start();
            // The 1100 synced from the cloud plus the second device's claim of 100 gives 1200.
            Assert.Contains("coins: 1200", game.Describe());
        }
    }
}
