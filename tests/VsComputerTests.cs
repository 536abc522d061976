/*
 * Plays matches against the computer from the menus. StartMatch seeds the random numbers, sets the
 * battle count and lesson progress in PlayerPrefs, and returns at the player's first turn. The
 * tests then throw with fixed drags and wait with PlayerTurn. They check health bars, wounds,
 * rewards, revives, pausing and the counters saved to PlayerPrefs.
 */
using System;
using System.Linq;
using CharacterModule;
using CharacterModule.Enums;
using GameHost;
using Scripts.UI.InGame.HpBar;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using static Tests.Sandbox;

namespace Tests
{
    public class VsComputerTests
    {
        // Throws to the right at 45° (a drag pulls back): at 63 % power the arrow reaches the head of a fighter 35 units
        // away, at 60 % the legs, at 42 % it lands on the ground between them.
        internal static readonly (Vector2 from, Vector2 to) HeadShot = (new Vector2(-35f, 3f), new Vector2(-35.89f, 2.11f));
        /// <summary>
        /// 0.85 × √2 ≈ 1.20 of 2 units, about 60 %.
        /// </summary>
        internal static readonly (Vector2 from, Vector2 to) LegShot = (new Vector2(-35f, 3f), new Vector2(-35.85f, 2.15f));
        /// <summary>
        /// 0.6 × √2 ≈ 0.85 of 2 units, about 42 %.
        /// </summary>
        internal static readonly (Vector2 from, Vector2 to) Short = (new Vector2(-35f, 3f), new Vector2(-35.6f, 2.4f));

        // A returning player taps VS Computer and selects the first hero; returns at the player's first turn.
        // Before the tutorial's lessons are done the computer never hits and a lesson panel opens first.
        internal static Game StartMatch(int seed, int pveGames = 2, bool lessonsDone = false)
        {
            Sandbox.NewPrefsFolder();
            PlayerPrefs.SetInt("PVE_BATTLES_COUNT", pveGames);
            // Lesson 2 marks both tutorial lessons as done; 0 leaves them to run.
            PlayerPrefs.SetInt("TUTORIAL_LESSON", lessonsDone ? 2 : 0);
            UnityEngine.Random.InitState(seed);
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap VsComputer");
            game.Execute("tap Select");
            if (!lessonsDone)
            {
                // Waits for the lesson panel's OK button to appear and taps it, so the panel is
                // closed before the player's turn.
                Until(game, () => game.Describe().Contains("TutorialOK"));
                game.Execute("tap TutorialOK");
            }
            PlayerTurn(game);
            return game;
        }

        internal static Character Fighter(string tag) => UnityEngine.Object.FindObjectsOfType<Character>().First(c => c.CompareTag(tag));

        internal static void PlayerTurn(Game game, Func<bool> orElse = null)
        {
            var player = Fighter("Player_1");
            // && binds tighter than ||, so orElse alone can end the wait; this lets a caller stop
            // when the player dies instead of waiting for a next turn.
            Until(game, () => player.CanShoot && player.CurrentCharacterState == CharacterState.Idle || orElse?.Invoke() == true);
        }

        internal static void Throw(Game game, (Vector2 from, Vector2 to) shot)
        {
            game.Drag(shot.from, shot.to);
        }

        /// <summary>
        /// Reads the fill amount of the Health image under the HP bar with that name.
        /// </summary>
        private static float Bar(string name) => UnityEngine.Object.FindObjectsOfType<HPBar>().First(b => b.name == name).GetComponentsInChildren<Image>().First(i => i.name == "Health").fillAmount;

        [Fact]
        public void APlayerWinsAMatchWithHitsAndTheFatalityAndIsPaidAndCounted()
        {
            var game = StartMatch(1);
            var enemy = Fighter("Player_2");
            Assert.Contains("aim: 45° 60%", game.Drag(LegShot.from, LegShot.to));
            Until(game, () => enemy.HealthComponent.CurrentCharacterHealth < 100f);
            // 0.875 of 100 health means the leg hit took 12.5.
            Assert.Equal(0.875f, Bar("PlayerTwo"));
            // The hit leg's wound shows (CharacterDamageManager).
            Assert.StartsWith("Leg", enemy.GetComponentsInChildren<Transform>().Single(t => t.name == "Wound").parent.name);

            PlayerTurn(game);
            // Waits at most 2 s for the turn message naming Player 1.
            Until(game, () => game.Describe().Replace("\r", "").Contains("[TurnMessage]\n  texts: Player 1"), 2f);
            Throw(game, HeadShot);
            Until(game, () => enemy.HealthComponent.CurrentCharacterHealth < 87.5f);
            // The head hit took 50, from 87.5 down to 37.5.
            Assert.Equal(0.375f, Bar("PlayerTwo"));

            PlayerTurn(game);
            Throw(game, HeadShot);
            Until(game, () => game.Describe().Contains("FINISH HER!"));
            PlayerTurn(game);
            Throw(game, HeadShot);
            Until(game, () => game.Describe().Contains("[ChestPanel]"));
            game.Wait(6f);

            var screen = game.Describe();
            // 50 + 30 + 50 + 100 + 150 = 380.
            Assert.Contains("Total reward +380 | EPIC WIN", screen);
            // The reward (headshot 50, bullseye 30, fatality 50, win 100, first win today 150) and the
            // competitor (50) and shot-spree (100) achievements, each paid as its message shows.
            Assert.Contains("coins: 1530", screen);
            // 1000 at the start, plus the 380 reward, plus the 50 and 100 achievements gives 1530,
            // and this total is also saved to PlayerPrefs.
            Assert.Equal(1530, PlayerPrefs.GetInt("USER_CURRENCY"));
            // The count started at 2, so the finished match adds one battle and one win.
            Assert.Equal(3, PlayerPrefs.GetInt("PVE_BATTLES_COUNT"));
            Assert.Equal(1, PlayerPrefs.GetInt("PVE_WINS"));
        }

        [Fact]
        public void ADeadPlayerIsRevivedWhileBuybacksRemainAndLosesOnDecline()
        {
            // Uses seed 5, three battles played and lessons done, so the tutorial's rule that the
            // computer never hits does not apply. The player's short throws land on the ground and
            // never end the match.
            var game = StartMatch(5, 3, true);
            var player = Fighter("Player_1");
            bool Died() => game.Describe().Contains("[DiedPanel]");
            do
            {
                Throw(game, Short);
                // Passing Died lets the wait end when the died panel shows, rather than at a turn
                // that never comes.
                PlayerTurn(game, Died);
            }
            while (!Died());
            Assert.Equal(0f, player.HealthComponent.CurrentCharacterHealth);

            game.Execute("tap Revive");
            // Reviving restores 50 health and takes 100 of the starting 1000 coins.
            Assert.Equal(50f, player.HealthComponent.CurrentCharacterHealth);
            Assert.Equal(900, CurrencyManager.Instance.CurrentCurrency);
            PlayerTurn(game);
            do
            {
                Throw(game, Short);
                PlayerTurn(game, Died);
            }
            while (!Died());

            game.Execute("tap Decline");
            Until(game, () => game.Describe().Contains("[ChestPanel]"));
            Assert.Contains("Total reward +0 | LOOSE", game.Describe());
            // A loss still counts as a battle, moving the count from 3 to 4, while wins stay at 0.
            Assert.Equal(4, PlayerPrefs.GetInt("PVE_BATTLES_COUNT"));
            Assert.Equal(0, PlayerPrefs.GetInt("PVE_WINS"));
        }

        [Fact]
        public void PausingStopsTheMatchCloseResumesItAndLeavingEndsItWithoutRewards()
        {
            var game = StartMatch(1);
            Throw(game, HeadShot);
            var arrow = Fighter("Player_1").CurrentWeaponProjectile;
            game.Execute("tap Pause");
            Assert.Contains("Ver.: " + Application.version, game.Describe());
            var position = arrow.position;
            game.Wait(2f);
            // While paused, the thrown arrow does not move during two seconds of game time.
            Assert.Equal(position, arrow.position);
            game.Execute("tap Close");
            game.Wait(0.1f);
            // Closing the pause menu lets the arrow fly on within 0.1 s.
            Assert.NotEqual(position, arrow.position);

            game.Execute("tap Pause");
            game.Execute("tap LeaveBattle");
            game.Wait(1f);
            var screen = game.Describe();
            Assert.Contains("[MainMenu]", screen);
            Assert.DoesNotContain("[PauseButton]", screen);
            Assert.DoesNotContain("fighter", screen);
            Assert.Contains("coins: 1000", screen);
            // Leaving mid-match pays nothing and leaves the battle count at 2.
            Assert.Equal(2, PlayerPrefs.GetInt("PVE_BATTLES_COUNT"));
        }
    }
}
