using System.Collections.Generic;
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

        // The panels a hide switches off at once (CanvasIgnoreList): the hero roulette as a match starts, the
        // panels of a match and the popups. The menus (main menu, achievements, rewards, ...) leave through the splash.
        public static readonly string[] PanelsOffAtOnce =
        {
            "\u0421haracterRoulette", "MainMenu/RewardButton", "PauseButton", "VersusPanel", "TournamentVersusPanel",
            "PlayerOne", "PlayerTwo", "P1Timer", "P2Timer", "AppleShootingItems", "BirdsHuntItems", "Countdown", "DiedPanel",
            "TutorialPanel", "OptionsMenu", "LeaveBattlePopup", "PopupMenu", "UpdateVersionPopup", "FacebookPopup",
            "TournamentPopup", "PurchaseMenu", "PurchaseLoader", "FindingPlayersPanel", "CharacterReward",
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
                menu.CanvasGroupList = Panels(menu, ListedPanels);
                menu.CanvasIgnoreList = Panels(menu, PanelsOffAtOnce);
            }
            finally
            {
                EngineHost.EndSceneLoad();
            }
        }

        private static List<CanvasGroup> Panels(MenuController menu, string[] paths)
        {
            return paths.Select(path => menu.transform.Find(path)?.GetComponent<CanvasGroup>()).Where(panel => panel != null).ToList();
        }
    }
}
