using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Achievements;
using GameManagment;
using GameManagment.GameModeModule.Enums;
using Xunit;

namespace Tests
{
    // Online PvP between two running programs through the Photon relay server, all on loopback.
    public class OnlinePvPTests
    {
        [Fact]
        public void AThrowInOnlinePvPStartsFromTheSameSpotInTheOtherGameAndTheTurnCrossesOver()
        {
            var folder = Sandbox.NewPrefsFolder();
            var port = Device.FreePort();
            using var server = new Device("PhotonServer.dll", port, Path.Combine(folder, "server"));
            using var alice = new Device("Start.dll", port, Path.Combine(folder, "alice"));
            using var bob = new Device("Start.dll", port, Path.Combine(folder, "bob"));

            // Both open online PvP and pick their hero; alice is alone, so she opens a room and bob joins it.
            OpenOnlinePvP(alice);
            OpenOnlinePvP(bob);
            alice.Do("tap Select");
            Thread.Sleep(300);
            alice.Do("wait 0.1");
            Thread.Sleep(200);
            bob.Do("tap Select");

            // The master's fighter (left) throws first, aimed at the other; both games show the same fighters.
            Assert.True(Until(alice, bob, () => Fighter(alice.Do("screen"), "Player_1").Groups[4].Success, 30), alice.Log);
            var screen = alice.Do("screen");
            var left = float.Parse(Fighter(screen, "Player_1").Groups[1].Value, CultureInfo.InvariantCulture);
            var right = float.Parse(Fighter(screen, "Player_2").Groups[1].Value, CultureInfo.InvariantCulture);
            Assert.Equal(Fighter(screen, "Player_2").Groups[1].Value, Fighter(bob.Do("screen"), "Player_2").Groups[1].Value);
            var pull = 2 * Math.Sqrt((right - left + 4) / 96);
            alice.Do(string.Format(CultureInfo.InvariantCulture, "drag {0} 3 {1:0.00} {2:0.00}", left, left - pull * 0.83, 3 - pull * 0.56));

            // Bob's game replays the throw from where it started in Alice's: her messages reach it spaced as she sent
            // them, so his copy of her fighter has followed her aim. Then the turn passes to his fighter in both games,
            // with the same health on both (the master counts the hits and tells the other game).
            var thrown = Regex.Match(alice.Do("screen"), "projectile Arrow.*").Value;
            Assert.NotEqual("", thrown);
            var seen = "";
            for (var i = 0; i < 120 && seen == ""; i++)
            {
                bob.Do("wait 0.01");
                seen = Regex.Match(bob.Do("screen"), "projectile .*").Value;
            }
            Assert.Equal(thrown, seen);
            Assert.True(Until(alice, bob, () => !Fighter(alice.Do("screen"), "Player_1").Groups[4].Success
                && Fighter(alice.Do("screen"), "Player_2").Groups[4].Success && Fighter(bob.Do("screen"), "Player_2").Groups[4].Success, 20));
            screen = alice.Do("screen");
            seen = bob.Do("screen");
            Assert.Equal(Fighter(screen, "Player_2").Groups[3].Value, Fighter(seen, "Player_2").Groups[3].Value);
            Assert.Equal(Fighter(screen, "Player_1").Groups[3].Value, Fighter(seen, "Player_1").Groups[3].Value);
            Assert.DoesNotContain("[Exception]", alice.Log + bob.Log);
        }

        [Fact]
        public void AFatalityCountsOnceWhenTheOtherGameFinishesFirstAndLeaves()
        {
            var folder = Sandbox.NewPrefsFolder();
            var port = Device.FreePort();
            using var server = new Device("PhotonServer.dll", port, Path.Combine(folder, "server"));
            var game = Sandbox.SearchOnline(port);
            Sandbox.Until(game, () => PhotonNetwork.inRoom, 5f);
            using var bob = new Device("Start.dll", port, Path.Combine(folder, "bob"));
            OpenOnlinePvP(bob);
            bob.Do("tap Select");

            // This game opened the room, so its fighter is the left one: two head hits put Bob's down and the third is
            // the fatality. Bob throws away, to his right.
            int Fatalities() => AchievementManager.Instance.GetAchievement("achievement_fatality").Count;
            for (var i = 0; i < 500 && Fatalities() == 0; i++)
            {
                var shooter = Throws.Shooter("Player_1");
                if (shooter != null)
                {
                    Throws.AtHead(game, shooter);
                }
                var his = Fighter(bob.Do("screen"), "Player_2");
                if (his.Value.EndsWith("Idle, to shoot"))
                {
                    var x = float.Parse(his.Groups[1].Value, CultureInfo.InvariantCulture);
                    bob.Do(string.Format(CultureInfo.InvariantCulture, "drag {0} 2 {1} 1", x, x - 1));
                }
                game.Wait(0.2f);
                bob.Do("wait 0.2");
            }
            Assert.Equal(1, Fatalities());

            // Bob's game ends the match and leaves the room while this one still shows the fatality.
            bob.Do("wait 15");
            game.Wait(2f);
            Assert.Equal(1, Fatalities());
        }

        [Fact]
        public void AQuickCancelLeavesTheRoomTheServerOpensLateAndANewSearchStillMeetsASecondPlayer()
        {
            var folder = Sandbox.NewPrefsFolder();
            var port = Device.FreePort();
            using var server = new Device("PhotonServer.dll", port, Path.Combine(folder, "server"));
            var game = Sandbox.SearchOnline(port);
            using var erin = new Device("Start.dll", port, Path.Combine(folder, "erin"));

            // No room is found, so the game asks for its own; the server answers that only after the cancel.
            void QuickCancel()
            {
                Thread.Sleep(300);
                server.Hold(true);
                game.Execute("tap Cancel");
            }
            QuickCancel();
            server.Hold(false);
            Thread.Sleep(300);
            game.Wait(0.1f);
            Assert.Contains("[MainMenu]", game.Describe());
            Assert.False(PhotonNetwork.inRoom);

            // Cancelled again, and a new search starts before the answer: the server does not match the player with
            // the room it has just opened for them, so Erin's search finds the new one.
            game.Execute("tap OnlinePvP");
            game.Execute("tap Select");
            QuickCancel();
            game.Execute("tap OnlinePvP");
            game.Execute("tap Select");
            server.Hold(false);
            Thread.Sleep(300);
            game.Wait(0.1f);
            OpenOnlinePvP(erin);
            erin.Do("tap Select");
            for (var i = 0; i < 100 && GameManager.Instance.CurrentGameMode == null; i++)
            {
                Thread.Sleep(20);
                game.Wait(0.1f);
                erin.Do("wait 0.1");
            }
            Assert.Equal(GameModeType.PvP, GameManager.Instance.CurrentGameMode?.GameModeType);
        }

        // A returning player's program opens online PvP, at the hero roulette.
        private static void OpenOnlinePvP(Device player)
        {
            foreach (var command in new[] { "wait 1", "tap Play", "tap OnlinePvP", "wait 2" })
            {
                player.Do(command);
            }
        }

        // A fighter's line of `screen`: x, y, health, and whether it is to shoot.
        private static Match Fighter(string screen, string tag)
        {
            return Regex.Match(screen, @"fighter \S+ \(" + tag + @"\) at \((-?[\d.]+), (-?[\d.]+)\): health ([\d.]+)/\d+, \w+(, to shoot)?");
        }

        // Both games run side by side, a fifth of a second at a time, until the condition holds.
        private static bool Until(Device first, Device second, Func<bool> condition, float seconds)
        {
            for (var time = 0f; time < seconds; time += 0.2f)
            {
                first.Do("wait 0.2");
                second.Do("wait 0.2");
                if (condition())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
