using System;
using System.IO;
using GameHost;
using GameManagment;
using GameManagment.GameModeModule.Enums;
using Xunit;

namespace Tests
{
    // Online PvP with the relay server running but no second player: the search falls back to a bot, or is cancelled.
    public class PseudoPvPTests : IDisposable
    {
        private readonly Device _server;
        private readonly Game _game;

        // A returning player, signed in to a relay server of the test's own, taps Online PvP and selects a hero.
        public PseudoPvPTests()
        {
            var folder = Sandbox.NewPrefsFolder();
            var port = Device.FreePort();
            _server = new Device("PhotonServer.dll", port, Path.Combine(folder, "server"));
            _game = Sandbox.SearchOnline(port);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("GAME_PHOTON_PORT", null);
            _server.Dispose();
        }

        [Fact]
        public void WhenTheWaitRunsOutAPseudoPvPMatchStartsAgainstANamedBot()
        {
            _game.Wait(4.9f);
            Assert.Null(GameManager.Instance.CurrentGameMode);
            Sandbox.Until(_game, () => GameManager.Instance.CurrentGameMode != null, 11f);

            var mode = GameManager.Instance.CurrentGameMode;
            Assert.Equal(GameModeType.PseudoPvP, mode.GameModeType);
            Assert.Matches(@"^Player\d+$", mode.SecondSelectedCharacterData.Name);
            var screen = _game.Describe();
            Assert.Contains(mode.SecondSelectedCharacterData.Name, screen);
            Assert.DoesNotContain("FindingPlayersPanel", screen);
        }

        [Fact]
        public void CancellingTheSearchReturnsToTheMainMenuAndNoMatchStartsLater()
        {
            _game.Execute("tap Cancel");
            _game.Wait(16f);

            var screen = _game.Describe();
            Assert.Contains("[MainMenu]", screen);
            Assert.DoesNotContain("FindingPlayersPanel", screen);
            Assert.Null(GameManager.Instance.CurrentGameMode);
        }
    }
}
