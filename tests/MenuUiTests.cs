using GameHost;
using Scripts.UI.Menu;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The game's own UI helpers on the engine's UI, tweens, animations and coroutines.
    public class MenuUiTests
    {
        [Fact]
        public void ATurnMessageFadesInWithItsTextThenFadesOut()
        {
            var game = Sandbox.StartGame();
            var panel = MenuController.Instance.CanvasGroupList.Find(p => p.name == "TurnMessage");

            MenuController.Instance.ShowTurnMessage("Player 1");
            game.Wait(0.5f);
            Assert.InRange(panel.alpha, 0.5f, 0.95f);
            Assert.Contains("[TurnMessage]\n  texts: Player 1", game.Describe().Replace("\r", ""));

            game.Wait(1.1f);
            Assert.Equal(0f, panel.alpha);
            Assert.DoesNotContain("[TurnMessage]", game.Describe());
        }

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
