/*
 * Opens the hero roulette from the main menu and taps Back. Right after the tap, the splash and
 * roulette canvas groups are both fully shown. After 1.1 seconds both are faded to 0, while the
 * roulette's object stays active.
 */
using GameHost;
using Scripts.UI.Menu;
using Xunit;

namespace Tests
{
    // The game's own UI helpers on the engine's UI, tweens, animations and coroutines.
    public class MenuUiTests
    {
        [Fact]
        public void LeavingTheHeroRouletteGoesThroughTheSplashAndKeepsTheRouletteActive()
        {
            Sandbox.NewReturningPlayer();
            var game = Game.Start();
            game.Execute("tap Play");
            game.Execute("tap VsComputer");
            var roulette = MenuController.Instance.CanvasGroupList.Find(p => p.name == "\u0421haracterRoulette");
            var splash = MenuController.Instance.CanvasGroupList.Find(p => p.name == "SplashScreen");

            game.Execute("tap Back");
            Assert.Equal(1f, splash.alpha);
            Assert.Equal(1f, roulette.alpha);
            game.Wait(1.1f);
            Assert.Equal(0f, splash.alpha);
            Assert.Equal(0f, roulette.alpha);
            Assert.True(roulette.gameObject.activeSelf);
        }
    }
}
