using System;
using System.Collections.Generic;
using System.Linq;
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
            UnityEngine.Random.InitState(1);
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap AppleShooting");
            game.Execute("tap Select");
            WaitFor(game, s => s.Contains("to shoot"));
            return game;
        }

        internal static void WaitFor(Game game, Func<string, bool> seen, float seconds = 30f)
        {
            for (float t = 0f; !seen(game.Describe()); t += 0.25f)
            {
                Assert.True(t < seconds, game.Describe());
                game.Wait(0.25f);
            }
        }

        // Three weak throws that land short of the target.
        private static void MissThrice(Game game)
        {
            for (int i = 0; i < 3; i++)
            {
                WaitFor(game, s => s.Contains("to shoot") || s.Contains("[DiedPanel]"));
                game.Execute("drag 0 3 -0.5 3");
            }
        }

        private static int MissedSigns()
        {
            return Make.Get<List<Toggle>>(UnityEngine.Object.FindObjectOfType<MissedCounter>(), "_missedSigns").Count(t => t.isOn);
        }

        [Fact]
        public void AFruitHitPaysAtOnceAndTheRoundSavesItsScoreAsTheNewBest()
        {
            var game = StartRound();
            var coins = CurrencyManager.Instance.CurrentCurrency;

            game.Execute("drag -20 3 -20.65 2.35");
            WaitFor(game, s => s.Contains("[AppleShootingItems]\n  texts: 1"));
            Assert.Equal(coins + 5, CurrencyManager.Instance.CurrentCurrency);

            MissThrice(game);
            WaitFor(game, s => s.Contains("[DiedPanel]"));
            Assert.Equal(3, MissedSigns());
            game.Execute("tap Decline");
            WaitFor(game, s => s.Contains("[ChestPanel]"));
            Assert.Contains("New best: 1", game.Describe());
            Assert.Equal(1, PlayerPrefs.GetInt("APPLESHOOTING_BEST"));
        }

        [Fact]
        public void TheOneBuybackClearsTheMissesAndALowerScoreKeepsTheSavedBest()
        {
            var game = StartRound(savedBest: 2);
            MissThrice(game);
            WaitFor(game, s => s.Contains("[DiedPanel]"));
            game.Execute("tap Revive");
            Assert.Equal(0, MissedSigns());

            MissThrice(game);
            WaitFor(game, s => s.Contains("[ChestPanel]") || s.Contains("[DiedPanel]"));
            Assert.Contains("Best: 2 Current: 0", game.Describe());
            Assert.Equal(2, PlayerPrefs.GetInt("APPLESHOOTING_BEST"));
        }
    }
}
