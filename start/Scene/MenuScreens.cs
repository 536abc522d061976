using Scripts.UI.Coins;
using Scripts.UI.Menu;
using Scripts.UI.Orientation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    // The menu canvas with MenuController, and the menus: start, main menu, hero roulette, purchase, options,
    // popups, tournament, tutorial. Every listed panel is active and hidden (alpha 0), so its helpers wake at
    // load; only GameMenu (the start screen) and Coins (nothing hides the balance) are shown.
    public static class MenuScreens
    {
        public static MenuController Build(GameAssets assets)
        {
            var canvas = Make.Object("MenuCanvas");
            // A screen space overlay canvas, as Unity lays it out: the screen's size, centred on the screen, one world
            // unit a pixel.
            Make.Add<RectTransform>(canvas, ("sizeDelta", new Vector2(Screen.width, Screen.height)), ("position", new Vector3(Screen.width / 2f, Screen.height / 2f, 0f)));
            var menu = Make.Add<MenuController>(canvas);
            var orientation = Make.Add<OrientationController>(canvas);
            var root = canvas.transform;

            var splash = BuildSplashScreen(root);
            var loading = BuildLoadingScreen(root);
            var gameMenu = BuildGameMenu(root);
            var mainMenu = BuildMainMenu(root, menu);
            var coinText = BuildCoins(root);
            BuildPauseButton(root, menu);
            var roulette = HeroRoulette.Build(root, menu);
            HeroRoulette.BuildPurchaseMenu(root);
            var popups = MenuPopups.Build(root);
            TournamentMenus.Build(root, menu);
            TutorialMenus.Build(root, assets);

            Make.Set(orientation, "_menuPanel", mainMenu.gameObject);
            Make.Set(orientation, "_characterRoulette", roulette.transform.Find("Roulette"));

            Make.Set(menu, "_splashAnimation", splash);
            Make.Set(menu, "_splashScreenTime", 1f);
            Make.Set(menu, "_coinText", coinText);
            Make.Set(menu, "_characterRoulette", roulette.GetComponent<CanvasGroup>());
            Make.Set(menu, "_facebookPresenter", popups.Facebook);
            Make.Set(menu, "_updateVersionPopup", popups.UpdateVersion);
            Make.Set(menu, "_loadingScreenCanvasGroup", loading);
            Make.Set(menu, "_loadingScreenSlider", loading.GetComponentInChildren<Slider>());
            Make.Set(menu, "_gameMenu", gameMenu);
            Make.Set(menu, "PopupMenu", popups.Popup);
            Make.Set(menu, "_findingPlayersPanel", popups.FindingPlayers);
            Make.Set(menu, "_vsComputerButton", ButtonIn(mainMenu, "VsComputer"));
            Make.Set(menu, "_hotseatButton", ButtonIn(mainMenu, "Hotseat"));
            Make.Set(menu, "_birdsHuntButton", ButtonIn(mainMenu, "BirdsHunt"));
            Make.Set(menu, "_appleShootingButton", ButtonIn(mainMenu, "AppleShooting"));
            Make.Set(menu, "_onlinePvPButton", ButtonIn(mainMenu, "OnlinePvP"));
            Make.Set(menu, "_tournamentButton", ButtonIn(mainMenu, "Tournament"));
            return menu;
        }

        // The curtain of every animated hide: half the clip covers the old panel, the other half uncovers.
        private static Animation BuildSplashScreen(Transform canvas)
        {
            var panel = Make.Panel("SplashScreen", canvas);
            return Make.Add<Animation>(panel, ("clip", new AnimationClip("Splash", 1f)));
        }

        private static CanvasGroup BuildLoadingScreen(Transform canvas)
        {
            var panel = Make.Panel("LoadingScreen", canvas);
            Make.Text("Text", panel.transform, "Loading...");
            Make.Add<Slider>(Make.Rect("LoadingSlider", panel.transform));
            return panel;
        }

        // The start screen: a loader until the first sign-in answer, then Play and Options (wired by the helper).
        private static GameMenuHelper BuildGameMenu(Transform canvas)
        {
            var panel = Make.Panel("GameMenu", canvas, true).transform;
            var loader = Make.Rect("Loader", panel);
            Make.Text("Text", loader, "Loading...");
            var buttons = Make.Add<CanvasGroup>(Make.Rect("Buttons", panel));
            return Make.Add<GameMenuHelper>(panel,
                ("_playButton", Make.Button("Play", buttons.transform, "Play")),
                ("_optionsButton", Make.Button("Options", buttons.transform, "Options")),
                ("_buttonsGroup", buttons),
                ("Loader", loader.gameObject));
        }

        // The mode choice. The daily reward button and the free chest button (ChestHelper) are added here by the
        // reward screens.
        private static Transform BuildMainMenu(Transform canvas, MenuController menu)
        {
            var panel = Make.Panel("MainMenu", canvas).transform;
            Make.Button("VsComputer", panel, "VS Computer", menu.SelectVSComputerMode);
            Make.Button("Hotseat", panel, "Hotseat", menu.SelectHotseatGameMode);
            Make.Button("BirdsHunt", panel, "Birds hunt", menu.SelectBirdsHuntGameMode);
            Make.Button("AppleShooting", panel, "Apple shooting", menu.SelectAppleShootingGameMode);
            Make.Button("OnlinePvP", panel, "Online PvP", menu.SelectPvPMode);
            Make.Button("Tournament", panel, "Tournament", menu.SelectTournamenGameMode);
            Make.Button("Achievements", panel, "Achievements", menu.ShowAchievements);
            Make.Button("Options", panel, "Options", menu.ShowMenuOptions);
            Make.Button("BackToStart", panel, "Start screen", () =>
            {
                menu.ShowGameMenu();
                menu.HideMenu("MainMenu");
            });
            return panel;
        }

        // The balance; MenuController writes each new amount into the text.
        private static TextMeshProUGUI BuildCoins(Transform canvas)
        {
            var panel = Make.Panel("Coins", canvas, true);
            Make.Add<CoinsHelper>(panel);
            return Make.Text("CoinText", panel.transform);
        }

        private static void BuildPauseButton(Transform canvas, MenuController menu)
        {
            var panel = Make.Panel("PauseButton", canvas);
            Make.Button("Pause", panel.transform, "II", menu.ShowInGameOptions);
        }

        private static Button ButtonIn(Transform panel, string name)
        {
            return panel.Find(name).GetComponent<Button>();
        }
    }
}
