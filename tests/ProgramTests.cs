/*
 * Starts a returning player and walks from the loading screen to the main menu with its 1000
 * coins. It then opens each of four modes' hero roulette and checks that Back, after 1.5 seconds,
 * has closed it.
 */
using GameHost;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        [Fact]
        public void AReturningPlayerReachesTheMainMenuAndEachModeOpensTheHeroRoulette()
        {
            Sandbox.NewReturningPlayer();
            var game = Game.Start();
            Assert.Contains("Loading...", game.StartupScreen);
            Assert.Contains("[GameMenu]", game.Describe());

            game.Execute("tap Play");
            var menu = game.Describe();
            Assert.Contains("[MainMenu]", menu);
            // Carriage returns are dropped so the two-line match holds with either line ending.
            Assert.Contains("[Coins]\n  texts: 1000", menu.Replace("\r", ""));

            foreach (var mode in new[] { "VsComputer", "Hotseat", "BirdsHunt", "AppleShooting" })
            {
                game.Execute("tap " + mode);
                Assert.Contains("[\u0421haracterRoulette]", game.Describe());
                game.Execute("tap Back");
                game.Wait(1.5f);
                Assert.DoesNotContain("[\u0421haracterRoulette]", game.Describe());
            }
        }
    }
}
