using System.Linq;
using Scripts.UI.Menu;
using UnityEngine;

namespace GameHost
{
    // Builds what the game's Unity scene and its assets held, then lets the scene wake up.
    public static class SceneBuilder
    {
        // The panels MenuController finds by name (its CanvasGroupList), children of the menu canvas (the daily
        // reward button sits in the main menu).
        public static readonly string[] ListedPanels =
        {
            "SplashScreen", "LoadingScreen", "GameMenu", "MainMenu", "Coins", "MainMenu/RewardButton", "PauseButton",
            "\u0421haracterRoulette", "RoulettePanel", "VersusPanel", "PlayerOne", "PlayerTwo", "Pointer", "OptionsMenu",
            "UpdateVersionPopup", "LeaveBattlePopup", "PurchaseMenu", "AchievementsMenu", "DailyReward", "CharacterReward",
            "TurnMessage", "ActionMessages", "ChestPanel", "TournamentEndPanel", "DiedPanel", "Countdown", "Tournament",
            "TournamentPopup", "TournamentVersusPanel", "PurchaseLoader", "FacebookPopup", "TutorialPanel",
            "FindingPlayersPanel", "AppleShootingItems", "BirdsHuntItems", "P1Timer", "P2Timer", "PopupMenu",
        };

        public static void Build()
        {
            EngineHost.BeginSceneLoad();
            try
            {
                var assets = GameAssets.Build();
                World.Build(assets);
                var menu = MenuScreens.Build(assets);
                GameScreens.Build(assets, menu);
                menu.CanvasGroupList = ListedPanels.Select(name => menu.transform.Find(name)?.GetComponent<CanvasGroup>()).Where(panel => panel != null).ToList();
            }
            finally
            {
                EngineHost.EndSceneLoad();
            }
        }
    }
}
