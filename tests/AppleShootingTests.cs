/*
 * Plays the apple-shooting mode through the host's text commands, where each drag is one throw,
 * and checks the described screen, the coin total, MissedCounter's toggles and the
 * APPLESHOOTING_BEST pref. StartRound resets the player, seeds UnityEngine.Random with 1 and taps
 * through to the first shot. Each later step then waits with Sandbox.Until for the screen text it
 * expects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AppleShootingTests
    {
        // A returning player picks the first hero for apple shooting and waits for the first throw.
        private static Game StartRound(int savedBest = 0)
        {
            Sandbox.NewReturningPlayer();
            if (savedBest > 0)
            {
                PlayerPrefs.SetInt("APPLESHOOTING_BEST", savedBest);
            }
            // Seeded after the prefs are set and before Game.Start, so the round draws the same
            // UnityEngine.Random sequence on every run.
            UnityEngine.Random.InitState(1);
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap AppleShooting");
            game.Execute("tap Select");
            Sandbox.Until(game, () => game.Describe().Contains("to shoot"), 30f);
            return game;
        }

        // Three weak throws that land short of the target.
        private static void MissThrice(Game game)
        {
            for (int i = 0; i < 3; i++)
            {
                // The died panel also ends this wait, so if the round is already over, the loop
                // moves on rather than waiting out the limit.
                Sandbox.Until(game, () => game.Describe().Contains("to shoot") || game.Describe().Contains("[DiedPanel]"), 30f);
                game.Execute("drag 0 3 -0.5 3");
            }
        }

        /// <summary>
        /// Counts the switched-on toggles in MissedCounter's private _missedSigns list, read
        /// through Make.Get; the tests expect 3 after three misses and 0 right after a revive.
        /// </summary>
        private static int MissedSigns()
        {
            return Make.Get<List<Toggle>>(UnityEngine.Object.FindObjectOfType<MissedCounter>(), "_missedSigns").Count(t => t.isOn);
        }

        [Fact]
        public void AFruitHitPaysAtOnceAndTheRoundSavesItsScoreAsTheNewBest()
        {
            var game = StartRound();
            var coins = CurrencyManager.Instance.CurrentCurrency;

            // Pulls back 0.65 on both axes, against 0.62 for the body-only hit below; by the time
            // the items section reads texts: 1, the five coins must already be paid.
            game.Execute("drag -20 3 -20.65 2.35");
            Sandbox.Until(game, () => game.Describe().Contains("[AppleShootingItems]\n  texts: 1"), 30f);
            Assert.Equal(coins + 5, CurrencyManager.Instance.CurrentCurrency);

            MissThrice(game);
            Sandbox.Until(game, () => game.Describe().Contains("[DiedPanel]"), 30f);
            Assert.Equal(3, MissedSigns());
            game.Execute("tap Decline");
            Sandbox.Until(game, () => game.Describe().Contains("[ChestPanel]"), 30f);
            Assert.Contains("New best: 1", game.Describe());
            Assert.Equal(1, PlayerPrefs.GetInt("APPLESHOOTING_BEST"));
        }

        // After a throw that hits only the body, the fruit spawned again rests on the head.
        [Fact]
        public void AfterABodyHitTheNextFruitStaysOnTheHead()
        {
            var game = StartRound();
            game.Execute("drag -20 3 -20.62 2.38");
            Sandbox.Until(game, () => game.Describe().Contains("Miss1 on") && game.Describe().Contains("to shoot"), 30f);
            var fruit = Regex.Match(game.Describe(), @"fruit .+ at \(.+\)").Value;
            game.Wait(3f);
            Assert.Contains(fruit, game.Describe());
            // Also checked because an empty match, when no fruit text is found, would pass the
            // Contains check above on its own.
            Assert.NotEmpty(fruit);
        }

        [Fact]
        public void TheOneBuybackClearsTheMissesAndALowerScoreKeepsTheSavedBest()
        {
            var game = StartRound(savedBest: 2);
            MissThrice(game);
            Sandbox.Until(game, () => game.Describe().Contains("[DiedPanel]"), 30f);
            game.Execute("tap Revive");
            Assert.Equal(0, MissedSigns());

            MissThrice(game);
            Sandbox.Until(game, () => game.Describe().Contains("[ChestPanel]") || game.Describe().Contains("[DiedPanel]"), 30f);
            Assert.Contains("Best: 2 Current: 0", game.Describe());
            Assert.Equal(2, PlayerPrefs.GetInt("APPLESHOOTING_BEST"));
        }
    }
}
