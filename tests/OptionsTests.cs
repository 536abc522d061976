/*
 * Drives the game's startup and options screen. A local store page, named through an environment
 * variable, brings up the update popup. The options screen connects and disconnects Facebook. A
 * sequence of corner taps opens the log window.
 */
using System;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class OptionsTests
    {
        [Fact]
        public void ANewerVersionInTheStoreOffersTheUpdateAndSkipHidesIt()
        {
            var page = Path.Combine(Sandbox.NewPrefsFolder(), "store.html");
            File.WriteAllText(page, "<div><span class=\"version\">9.1.0</span></div>");
            // The value pairs the store's address with the local page, joined by '=', so the
            // version is read from the file written above.
            Environment.SetEnvironmentVariable("GAME_WWW_MAP", "https://play.google.com/store=" + page);
            try
            {
                var game = Game.Start();
                // The page is read in the background; the popup shows once it is in.
                Sandbox.UntilAnswered(game, () => game.Describe().Contains("[UpdateVersionPopup]"));
                Assert.Contains($"New version 9.1.0 is available (yours: {Application.version})", game.Describe());
                game.Execute("tap Skip");
                Assert.DoesNotContain("[UpdateVersionPopup]", game.Describe());
            }
            finally
            {
                // Cleared in finally so that later tests in the same process do not read the local
                // page.
                Environment.SetEnvironmentVariable("GAME_WWW_MAP", null);
            }
        }

        [Fact]
        public void TheFacebookButtonConnectsAndDisconnects()
        {
            var game = Sandbox.StartGame();
            game.Execute("tap Options");

            game.Execute("tap Connect to Facebook");
            var screen = game.Describe();
            Assert.Contains("texts: Connected to Facebook", screen);
            Assert.Contains("Facebook \"Disconnect from Facebook\"", screen);

            game.Execute("tap OK");
            Assert.DoesNotContain("[FacebookPopup]", game.Describe());
            game.Execute("tap Disconnect from Facebook");
            screen = game.Describe();
            Assert.Contains("texts: Disconnected from Facebook", screen);
            Assert.Contains("Facebook \"Connect to Facebook\"", screen);
        }

        [Fact]
        public void SixteenCornerTapsInOrderOpenTheLogWindowAndAWrongTapStartsOver()
        {
            var game = Sandbox.StartGame();
            game.Execute("tap Options");
            // Sixteen taps: four on each corner, in the order LeftBottom, RightUpper, LeftUpper
            // and RightBottom.
            var sequence = new[] { "LeftBottom", "RightUpper", "LeftUpper", "RightBottom" }
                .SelectMany(corner => Enumerable.Repeat("tap Corner" + corner, 4)).ToList();

            // A wrong fifth tap, the rest of the sequence, then all of it but the last tap: still closed.
            var taps = sequence.Take(4).Append("tap CornerLeftUpper").Concat(sequence.Skip(4)).Concat(sequence.Take(15));
            // There are 32 taps: four right ones, a LeftUpper where RightUpper was due, the
            // remaining twelve, then the first fifteen. The wrong tap starts the count over, so
            // neither run reaches sixteen in order.
            foreach (var tap in taps)
            {
                // Each tap must have hit a control, or the check below would pass without testing
                // anything.
                Assert.StartsWith("tapped", game.Execute(tap));
            }
            Assert.DoesNotContain("[LogWindow]", game.Describe());

            game.Execute(sequence[15]);
            var screen = game.Describe();
            Assert.Contains("[LogWindow]", screen);
            Assert.Contains("PlayFab: signed in as", screen);
        }
    }
}
