/*
 * Plays a whole hotseat match with a seeded random. Both players pick a hero; then each pass of
 * the loop records any new turn banner and has whichever fighter is to shoot throw at the other's
 * head, until the main menu is back. The test then checks the recorded shooters and banners, the
 * throw count at Player 2's death, the menu's contents and the game counters.
 */
using System.Collections.Generic;
using GameHost;
using GameManagment;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HotseatTests
    {
        [Fact]
        public void TwoPlayersTakeTurnsUntilTheFatalityThenTheMainMenuComesBackWithTheCountersUnchanged()
        {
            Sandbox.NewReturningPlayer();
            Random.InitState(1);
            var game = Game.Start();
            foreach (var command in new[] { "tap Play", "tap Hotseat", "tap Select", "tap Select" })
            {
                game.Execute(command);
            }
            // The main menu leaves through the splash.
            game.Wait(1f);

            // Each head hit takes half the health: 1 hits, 2 hits, 1 drains 2, then 1 has the fatality turn.
            var shooters = new List<string>();
            var banners = new List<string>();
            // Player 2 dies on the hit that leaves it exactly 0, the third throw.
            var deaths = new List<int>();
            // The handler stores how many throws were recorded when the death came. A shooter is
            // added before its throw, so 3 means the third throw.
            VsComputerTests.Fighter("Player_2").HealthComponent.OnCharacterDead += () => deaths.Add(shooters.Count);
            // The loop makes at most 400 passes of 0.25 seconds, so it runs for at most 100
            // seconds of game time.
            for (int i = 0; i < 400 && !game.Describe().Contains("[MainMenu]"); i++)
            {
                var screen = game.Describe();
                foreach (var banner in new[] { "texts: Player 1", "texts: Player 2" })
                {
                    // A banner is added only when it differs from the last one, so one turn seen
                    // over several passes counts once.
                    if (screen.Contains(banner) && (banners.Count == 0 || banners[^1] != banner))
                    {
                        banners.Add(banner);
                    }
                }
                var shooter = Throws.Shooter("Player_1") ?? Throws.Shooter("Player_2");
                if (shooter != null)
                {
                    shooters.Add(shooter.tag);
                    Throws.AtHead(game, shooter);
                }
                game.Wait(0.25f);
            }

            Assert.Equal(new[] { "Player_1", "Player_2", "Player_1", "Player_1" }, shooters);
            Assert.Equal(new[] { "texts: Player 2", "texts: Player 1" }, banners);
            Assert.Equal(new[] { 3 }, deaths);
            var menu = game.Describe();
            Assert.Contains("[MainMenu]", menu);
            Assert.DoesNotContain("fighter", menu);
            Assert.DoesNotContain("[ChestPanel]", menu);
            Assert.Equal(0, GameManager.Instance.GamesStats.TotalGamesCount);
            Assert.Equal(2, GameManager.Instance.GamesStats.PveGamesCount);
        }
    }
}
