/*
 * Plays an easy tournament from the main menu through five matches won by head throws. It saves
 * and quits after the second win, continues after a restart and then claims the reward. Win
 * repeats the player's throws until the end panel fades in. The loop reads that panel's buttons to
 * choose between the next battle, saving and claiming.
 */
using System.Linq;
using Achievements;
using GameHost;
using Scripts.Tournament;
using Scripts.UI.Menu;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TournamentTests
    {
        [Fact]
        public void AnEasyRunSavedAfterTwoWinsContinuesAfterARestartAndItsClaimGrantsTheAchievementAndDeletesTheRun()
        {
            Sandbox.NewReturningPlayer();
            Random.InitState(1);
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap Tournament");
            // At first only the Easy tier is offered; carriage returns are removed so the line
            // break matches on any platform.
            Assert.Contains("[Tournament]\n  buttons: Easy, Back", game.Describe().Replace("\r", ""));
            game.Execute("tap Easy");
            game.Execute("tap Select");
            var opponents = TournamentManager.Instance.GetAllOponents().Select(o => o.Name).ToList();
            Assert.Equal(5, opponents.Count);
            Assert.All(opponents, name => Assert.Contains(name, game.Describe()));

            for (int match = 0; match < 5; match++)
            {
                var opponent = TournamentManager.Instance.GetCurrentOponent();
                Assert.Equal(opponents[match], opponent.Name);
                // The spawned opponent's object name begins with its prefab's name, so each match
                // uses the rival in the run's list order.
                Assert.StartsWith(opponent.Prefab.name, GameObject.FindGameObjectWithTag("Player_2").name);
                var end = Win(game);
                if (match == 4)
                {
                    Assert.Contains("NextBattleButton \"Claim reward\"", end);
                    Assert.Contains("EPIC WIN", end);
                    break;
                }
                Assert.Contains("NextBattleButton \"Next battle\", SaveAndExitButton \"Save & exit\"", end);
                // Only after the second win, at index 1, does the test save and quit; every other
                // non-final win goes straight to the next battle.
                if (match != 1)
                {
                    game.Execute("tap Next battle");
                    // The panel leaves through the splash.
                    game.Wait(1f);
                    continue;
                }
                game.Execute("tap Save & exit");
                Assert.Contains("[MainMenu]", game.Describe());
                game = Game.Start();
                game.Wait(3f);
                // The versus list loaded with the run stands on the current rival; its children run from the last
                // opponent down to the first, 436 units apart.
                var list = MenuController.Instance.CanvasGroupList.Find(p => p.name == "TournamentVersusPanel").transform.Find("EnemyList");
                // With five opponents listed from last to first, child index 2 is opponents[2],
                // the rival who comes next after two wins.
                Assert.Equal(opponents[2], list.GetChild(2).name);
                // The expected position is 2 × 436 + 50 = 922, checked to within 1 unit.
                Assert.Equal(2 * 436 + 50, list.localPosition.y, 1f);
                game.Execute("tap Play");
                game.Execute("tap Tournament");
                Assert.Contains("Heroes passed: 2", game.Describe());
                game.Execute("tap Continue");
            }

            var coins = CurrencyManager.Instance.CurrentCurrency;
            game.Execute("tap Claim reward");
            // The achievement's pop-up pays its coins once the pop-ups queued before it have shown.
            for (int i = 0; i < 30 && CurrencyManager.Instance.CurrentCurrency == coins; i++)
            {
                game.Wait(0.5f);
            }
            Assert.True(AchievementManager.Instance.AchievmentAchieved("achievement_champion"));
            Assert.Equal(coins + 500, CurrencyManager.Instance.CurrentCurrency);
            // Claiming deletes the run both in memory and in the saved prefs string.
            Assert.Null(TournamentManager.Instance.CurrentTournament);
            Assert.Equal("", PlayerPrefs.GetString("PLAYERS_TOURNAMENT_DATA"));
            Assert.Contains("[MainMenu]", game.Describe());
        }

        // Throws at the opponent's head on each of the player's turns until the panel after the match shows.
        private static string Win(Game game)
        {
            var panel = MenuController.Instance.CanvasGroupList.Find(p => p.name == "TournamentEndPanel");
            // The loop runs at most 400 steps of 0.25 s, which is 100 s of game time. The panel
            // counts as shown only when it is active and no longer fully transparent.
            for (int i = 0; i < 400 && !(panel.gameObject.activeInHierarchy && panel.alpha > 0f); i++)
            {
                var shooter = Throws.Shooter("Player_1");
                if (shooter != null)
                {
                    Throws.AtHead(game, shooter);
                }
                game.Wait(0.25f);
            }
            return game.Describe();
        }
    }
}
