/*
 * Covers the daily reward, the free chest's roulette and achievement payouts. Each test starts a
 * returning player, taps through the menus and reads coins, screen text and the saved reward
 * record. Saved and SaveDailyDay parse and write that record, stored as JSON under one PlayerPrefs
 * key, so a test can set the daily reward's day and date before Game.Start and check what a claim
 * stored. Quitting and starting again checks that a claimed day or a running countdown is read
 * back from the save.
 */
using System;
using Achievements;
using GameHost;
using GameManagment;
using Scripts.UI.Menu;
using Scripts.UI.Rewards;
using TMPro;
using UnityEngine;
using Xunit;
using static Assets.Scripts.Utils.Constants;

namespace Tests
{
    // The daily reward, the free chest and its roulette, and achievements paying their coins.
    public class RewardsTests
    {
        // The saved free chest (entry 0) and daily reward (entry 1) records.
        private static RewardsDataWrapper Saved() =>
            JsonUtility.FromJson<RewardsDataWrapper>(PlayerPrefs.GetString(PlayerPrefsKeys.LastFreeChestOpeningTime));

        /// <summary>
        /// Replaces only the daily reward record, entry 1, with a claim count and date. It keeps
        /// the free chest record if one is saved, or starts from defaults. The date is written with
        /// the current culture, the same one DateTime.Parse reads it back with.
        /// </summary>
        private static void SaveDailyDay(int dayIndex, DateTime openDate)
        {
            var saved = PlayerPrefs.HasKey(PlayerPrefsKeys.LastFreeChestOpeningTime) ? Saved() : new RewardsDataWrapper(RewardsDataSrializer.DefaultValues());
            saved.Data[1] = new RewardsDataSrializer { OpenDateTime = openDate.ToString(), TimesOpenedCount = dayIndex };
            PlayerPrefs.SetString(PlayerPrefsKeys.LastFreeChestOpeningTime, JsonUtility.ToJson(saved));
        }

        [Fact]
        public void ADailyClaimPaysItsDayAndTheNextDayIsOfferedOnALaterDate()
        {
            Sandbox.NewReturningPlayer();
            var game = Game.Start();
            Assert.DoesNotContain("DailyRewardButton", game.Describe());
            game.Execute("tap Play");
            game.Execute("tap DailyRewardButton");
            Assert.Contains("Claim \"Day 1\"", game.Describe());

            game.Execute("tap Claim");
            // 1100 is the returning player's 1000 coins plus 100 for day 1.
            Assert.Contains("coins: 1100", game.Describe());
            Assert.Contains("Day 1 | Claimed", game.Describe());
            Assert.Equal(1, Saved().Data[1].TimesOpenedCount);
            // The saved date is the next claim's date: tomorrow.
            Assert.Equal(DateTime.Today.AddDays(1), DateTime.Parse(Saved().Data[1].OpenDateTime));
            game.Execute("tap Close");
            Assert.DoesNotContain("DailyRewardButton", game.Describe());

            // A day later: the saved date of the next claim has come.
            game.Quit();
            // One claim made and today's date, as on the day after the first claim; written after
            // Quit so the next start reads it.
            SaveDailyDay(1, DateTime.Today);
            game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap DailyRewardButton");
            Assert.Contains("Claim \"Day 2\"", game.Describe());
        }

        [Fact]
        public void TheDailyHeroIsGrantedAfterAMatchHasStarted()
        {
            Sandbox.NewReturningPlayer();
            // Twenty-nine claims are made, so the claim below is the thirtieth, which grants a
            // hero.
            SaveDailyDay(29, DateTime.Today);
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap VsComputer");
            game.Execute("tap Select");

            // The match hid the hero roulette; the daily reward is claimed over it.
            MenuController.Instance.ShowDailyReward();
            game.Execute("tap Claim");
            Assert.Contains("[CharacterReward]", game.Describe());
            Assert.Equal(2, GameDataBase.Instance.Data.Characters.FindAll(c => c.IsBuyed).Count);
            Assert.Equal(30, Saved().Data[1].TimesOpenedCount);
        }

        [Fact]
        public void TheFreeChestPaysSlotZeroAndCountsDownFourHoursAcrossARestart()
        {
            Sandbox.NewReturningPlayer();
            // With seed 3 the spin pays slot 0, which the coin check below counts on.
            UnityEngine.Random.InitState(3);
            var game = Game.Start();
            game.Execute("tap Play");
            Assert.Contains("FreeChestButton \"Free Chest!\"", game.Describe());

            game.Execute("tap FreeChestButton");
            var slot0 = GameObject.Find("RoulettePanel").transform.Find("RouletteParts/RouletteRoot/Slot00/Name").GetComponent<TextMeshProUGUI>().text;
            Assert.Matches(@"^\+\d+$", slot0);
            // The wait lets the roulette spin and pay before the coins are checked.
            game.Wait(6f);
            // Slot 0's coins, and 50 for the first roulette spin (achievement_Comeback, stage I).
            Assert.Equal(1000 + int.Parse(slot0) + 50, CurrencyManager.Instance.CurrentCurrency);
            Assert.Matches(@"FreeChestButton ""3:59:\d\d"" \(disabled\)", game.Describe());
            var next = DateTime.Parse(Saved().Data[0].OpenDateTime);
            // The next free opening is saved about four hours ahead, and the countdown runs from
            // it after the restart.
            Assert.InRange(next - DateTime.Now, TimeSpan.FromHours(3.9), TimeSpan.FromHours(4));

            game.Quit();
            game = Game.Start();
            game.Execute("tap Play");
            Assert.Matches(@"FreeChestButton ""3:\d\d:\d\d"" \(disabled\)", game.Describe());
        }

        [Fact]
        public void AnAchievementPaysItsCoinsOnlyWhenItReachesAStage()
        {
            Sandbox.NewReturningPlayer();
            var game = Game.Start();
            game.Execute("tap Play");

            AchievementManager.Instance.UpdateAchievemennt("achievement_Comeback");
            game.Wait(0.5f);
            var toast = UnityEngine.Object.FindObjectOfType<AhievementMessage>().GetComponentInChildren<TextMeshProUGUI>();
            Assert.Equal("Comeback I +50", toast.text);
            Assert.Equal(1050, CurrencyManager.Instance.CurrentCurrency);

            AchievementManager.Instance.UpdateAchievemennt("achievement_Comeback");
            game.Wait(0.5f);
            Assert.Equal(1050, CurrencyManager.Instance.CurrentCurrency);

            game.Execute("tap Achievements");
            Assert.Contains("texts: 1/22 |", game.Describe());
            Assert.Contains("Comeback I | Open the chest roulette 1 times | 1 | Comeback II", game.Describe());
        }

        // A closed list stays active and keeps its rows up to date, so the next achievement still shows and pays.
        [Fact]
        public void AnAchievementPaysAfterTheListWasOpenedAndClosed()
        {
            Sandbox.NewReturningPlayer();
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap Achievements");
            game.Execute("tap Close");
            game.Wait(1f);

            game.Execute("tap FreeChestButton");
            game.Wait(0.5f);
            var screen = game.Describe();
            Assert.Contains("[AchievementMessage]\n  texts: Comeback I +50", screen.Replace("\r", ""));
            Assert.Contains("coins: 1050", screen);
            Assert.Matches(@"FreeChestButton ""3:59:\d\d"" \(disabled\)", screen);
        }
    }
}
