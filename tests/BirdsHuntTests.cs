/*
 * Plays the birds-hunt mode through the host's text commands while a Hits listener counts
 * BirdHitMessage traffic. The first test aims each throw itself, steps time 0.1 at a time until
 * the died panel, and checks the first bonus against the screen captured at its hit. It then
 * revives and expects extra time and the saved best. The second test trims the weapons data to one
 * entry and needs two turns within 90 seconds.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using BirdsModule;
using BirdsModule.Enums;
using GameHost;
using GameManagment;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class BirdsHuntTests
    {
        // Counts the items hit; for the first bonus it keeps the screen as it was before the mode applied it.
        private class Hits : IMessageListener
        {
            public Game Game;
            public int Doves;
            public BirdType? Bonus;
            public string BeforeBonus;

            public void Listen() => MessagesManager.StartListening(this);

            public void StopListening() => MessagesManager.StopListening(this);

            public void OnMessage(IMessageParameter parameter)
            {
                if (parameter is BirdHitMessage hit)
                {
                    if (hit.BirdController.BirdType == BirdType.Dove)
                    {
                        Doves++;
                    }
                    else if (Bonus == null)
                    {
                        // Only the first non-dove hit is kept; later bonuses leave Bonus and
                        // BeforeBonus untouched.
                        Bonus = hit.BirdController.BirdType;
                        BeforeBonus = Game.Describe();
                    }
                }
            }
        }

        private static Game StartHunt(Hits hits)
        {
            Sandbox.NewReturningPlayer();
            UnityEngine.Random.InitState(1);
            var game = Game.Start();
            hits.Listen();
            game.Execute("tap Play");
            game.Execute("tap BirdsHunt");
            game.Execute("tap Select");
            return game;
        }

        // A straight-up throw (it leaves at (-1.2, 5.4), 14 frames after the drag starts) that meets an item, bonuses first,
        // where it crosses the throw's line.
        private static string Aim()
        {
            // False sorts before true, so every non-dove is tried before any dove; the first one
            // the throw can reach decides the drag.
            foreach (var bird in Object.FindObjectsOfType<BirdController>().OrderBy(b => b.BirdType == BirdType.Dove))
            {
                var velocity = Make.Get<float>(bird, "_speed") * Make.Get<Vector3>(bird, "_direction").x;
                // Seconds until the bird reaches x = -1.2 at its horizontal speed, less 14/60 s
                // for the frames before the throw leaves; a bird moving away or standing still
                // gives a negative, infinite or NaN time, which the range check rejects.
                var t = (-1.2f - bird.transform.position.x) / velocity - 14 / 60f;
                // Solves y = 5.4 + v*t - 4.905*t*t for v, with y the bird's present height, which
                // is taken as fixed while it flies.
                var speed = (bird.transform.position.y - 5.4f + 4.905f * t * t) / t;
                if (t > 0.3f && t < 1.2f && speed > 5f && speed < 27f)
                {
                    // The pull is speed/14, so drag 0 3 0 2 below means speed 14. Example: a bird
                    // at (-7.2, 8) flying at 6 gives t ≈ 0.767, speed ≈ 7.15 and a drag to 2.49.
                    return $"drag 0 3 0 {3f - speed / 14f}";
                }
            }
            return null;
        }

        /// <summary>
        /// Minutes and seconds after "| " become seconds, so "| 01:05" gives 65; a screen without a
        /// clock makes int.Parse throw.
        /// </summary>
        private static int Clock(string screen)
        {
            var match = Regex.Match(screen, @"\| (\d\d):(\d\d)");
            return int.Parse(match.Groups[1].Value) * 60 + int.Parse(match.Groups[2].Value);
        }

        private static int Coins(string screen) => int.Parse(Regex.Match(screen, @"coins: (\d+)").Groups[1].Value);

        [Fact]
        public void AHuntScoresTheDovesHitAppliesBonusesAndSavesTheBestAfterItsOneExtraTime()
        {
            var hits = new Hits();
            var game = hits.Game = StartHunt(hits);
            string screen;
            while (!(screen = game.Describe()).Contains("[DiedPanel]"))
            {
                var aim = screen.Contains("to shoot") ? Aim() : null;
                if (aim != null)
                {
                    game.Execute(aim);
                }
                var before = hits.BeforeBonus;
                game.Wait(0.1f);
                if (before == null && hits.BeforeBonus != null)
                {
                    var after = game.Describe();
                    // A Timer bonus must have raised the clock above the captured one; any other
                    // bonus must have added at least 10 coins.
                    Assert.True(hits.Bonus == BirdType.Timer
                        ? Clock(after) > Clock(hits.BeforeBonus)
                        : Coins(after) >= Coins(hits.BeforeBonus) + 10, after);
                }
                Assert.True(Time.timeSinceLevelLoad < 200f);
            }
            hits.StopListening();
            Assert.NotNull(hits.Bonus);
            Assert.True(hits.Doves > 0);
            Assert.Contains($"texts: {hits.Doves} | 00:00", screen);

            game.Execute("tap Revive");
            game.Wait(3.5f);
            Assert.InRange(Clock(game.Describe()), 28, 30);
            Sandbox.Until(game, () => game.Describe().Contains("[ChestPanel]") || game.Describe().Contains("[DiedPanel]"), 35f);
            Assert.Contains($"New best: {hits.Doves}", game.Describe());
            Assert.Equal(hits.Doves, PlayerPrefs.GetInt("BIRDSHUNT_BEST"));
        }

        // With one weapon in the data, the second turn gets it again (the reroll for another weapon would never end).
        [Fact]
        public async Task AHuntWithASingleWeaponInTheDataKeepsGivingIt()
        {
            var hits = new Hits();
            var game = hits.Game = StartHunt(hits);
            var weapons = GameDataBase.Instance.Data.Weapons;
            weapons.RemoveRange(1, weapons.Count - 1);
            // Runs on a worker task so that WaitAsync fails the test with a TimeoutException after
            // 90 seconds, instead of hanging, if the second turn never comes.
            var turns = Task.Run(() =>
            {
                Sandbox.Until(game, () => game.Describe().Contains("to shoot"), 30f);
                game.Execute("drag 0 3 0 2");
                Sandbox.Until(game, () => game.Describe().Contains("to shoot"), 30f);
            });
            await turns.WaitAsync(TimeSpan.FromSeconds(90));
            hits.StopListening();
        }
    }
}
