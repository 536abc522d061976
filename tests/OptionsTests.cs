using System;
using System.IO;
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
            Environment.SetEnvironmentVariable("GAME_WWW_MAP", "https://play.google.com/store=" + page);
            try
            {
                var game = Game.Start();
                Assert.Contains($"New version 9.1.0 is available (yours: {Application.version})", game.Describe());
                game.Execute("tap Skip");
                Assert.DoesNotContain("[UpdateVersionPopup]", game.Describe());
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_WWW_MAP", null);
            }
        }
    }
}
