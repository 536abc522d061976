using System.Collections.Generic;
using DG.Tweening;
using Scripts.Tournament;
using Scripts.UI.HeroSelection;
using Scripts.UI.Menu;
using Scripts.UI.Rewards;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    // The reward screens on the menu canvas: the daily reward button and calendar, the hero reward, the chest
    // panels (after a match and after a tournament fight), the chest roulette, the free chest on the main menu,
    // the achievements list and the achievement pop-up.
    internal static class RewardScreens
    {
        // Days paid in coins: 100 coins times the day number.
        private const int CoinsPerDay = 100;

        public static void Build(MenuController menu)
        {
            var canvas = menu.transform;
            // Built by the menus before these screens; a hero reward unlocks its plate there.
            var heroSelector = GameScreens.Required(menu, "\u0421haracterRoulette").GetComponent<HeroSelector>();

            BuildRewardButton(GameScreens.Required(menu, "MainMenu"), menu);
            var characterReward = BuildCharacterReward(canvas, heroSelector);
            BuildDailyReward(canvas, menu, characterReward);
            var chest = BuildChestPanel(canvas, menu);
            BuildTournamentEndPanel(canvas);
            var roulette = BuildRoulettePanel(canvas, heroSelector);
            BuildAchievementsMenu(canvas, menu);
            BuildAchievementMessage(canvas);
            BuildFreeChestButton(GameScreens.Required(menu, "MainMenu"));

            Make.Set(menu, "_chestRoulette", roulette.gameObject);
            Make.Set(menu, "_chestGO", chest.gameObject);
        }

        // On the main menu, shown while a daily reward waits.
        private static void BuildRewardButton(Transform mainMenu, MenuController menu)
        {
            var panel = Make.Panel("RewardButton", mainMenu).transform;
            Make.Button("DailyRewardButton", panel, "Daily reward", menu.ShowDailyReward);
        }

        private static DailyCharacterReward BuildCharacterReward(Transform canvas, HeroSelector heroSelector)
        {
            var panel = Make.Panel("CharacterReward", canvas).transform;
            Make.Text("Title", panel, "New hero!");
            return Make.Add<DailyCharacterReward>(panel,
                ("_image", Make.Image("HeroIcon", panel)),
                ("_name", Make.Text("HeroName", panel)),
                ("_claimButton", Make.Button("ClaimHero", panel, "Claim")),
                ("_heroSelector", heroSelector));
        }

        // Thirty days in three rows of ten; the code fills the rows from the RewardDay prefab.
        private static void BuildDailyReward(Transform canvas, MenuController menu, DailyCharacterReward characterReward)
        {
            var panel = Make.Panel("DailyReward", canvas).transform;
            var calendar = Make.Object("Calendar", panel);
            Make.Add<RectTransform>(calendar);
            for (int i = 0; i < 3; i++)
            {
                Make.Add<RectTransform>(Make.Object("Row" + i, calendar.transform));
            }

            // The claim button shows the next day: its reward icon and "Day N".
            var claim = Make.Button("Claim", panel);
            var reward = Make.Object("Reward", claim.transform);
            Make.Add<RectTransform>(reward);
            Make.Image("RewardIcon", reward.transform);
            Make.Text("Description", claim.transform, "Day 1");

            Make.Button("Close", panel, "Close", menu.HideDailyReward);

            object background = new Scripts.UI.Rewards.DailyRewardHelper.DescriptionBackground();
            Make.Set(background, "_selectedSprite", Make.Sprite("DayTitleSelected"));
            Make.Set(background, "_notSelectedSprite", Make.Sprite("DayTitle"));

            Make.Add<DailyRewardHelper>(panel,
                ("_calendar", calendar.transform),
                ("_claimButton", claim.gameObject),
                ("_rewardPrefab", BuildRewardDayPrefab()),
                ("_rewards", DailyRewards()),
                ("_characterReward", characterReward),
                ("_dayForNextReward", 1),
                ("_chestData", new RewardsDataSrializer { OpenDateTime = "", TimesOpenedCount = 0 }),
                ("_descriptionBackground", background));
        }

        // Days 5, 10, ... 25 open the chest roulette, day 30 gives a hero, every other day pays coins.
        private static List<Reward> DailyRewards()
        {
            var rewards = new List<Reward>();
            for (int day = 1; day <= 30; day++)
            {
                if (day == 30)
                {
                    rewards.Add(new Reward { Name = "Hero", Icon = Make.Sprite("DailyHero"), Type = RewardType.Character, CharacterID = "" });
                }
                else if (day % 5 == 0)
                {
                    rewards.Add(new Reward { Name = "Chest", Icon = Make.Sprite("DailyChest"), Type = RewardType.Coins, CharacterID = "" });
                }
                else
                {
                    int coins = CoinsPerDay * day;
                    rewards.Add(new Reward { Name = "+" + coins, Icon = Make.Sprite("DailyCoins"), Type = RewardType.Gems, Coins = coins, CharacterID = "" });
                }
            }
            return rewards;
        }

        private static GameObject BuildRewardDayPrefab()
        {
            var day = Make.Prefab("RewardDay");
            Make.Add<CanvasGroup>(day);
            Make.Add<RectTransform>(day);
            Make.Text("Day", day.transform);
            var title = Make.Image("Title", day.transform, "DayTitle");
            Make.Text("Text", title.transform);
            Make.Image("Icon", day.transform);
            return day;
        }

        // The chest offered after a match. Its Start writes placeholder texts, so it is active from the start.
        private static RewardChestAnimation BuildChestPanel(Transform canvas, MenuController menu)
        {
            var panel = Make.Panel("ChestPanel", canvas).transform;
            var score = Make.Text("TotalScore", panel);
            var ribbon = Make.Text("Ribbon", panel);

            var chest = Make.Object("Chest", panel);
            Make.Add<RectTransform>(chest);
            var animation = Make.Add<RewardChestAnimation>(chest, ("_moveTime", 0.5f), ("_animationTime", 2f));
            Make.Set(animation, "_animator", chest.GetComponent<Animator>());
            chest.SetActive(false);

            var skip = Make.Button("Skip", panel, "Skip");
            // In the scene: nothing in code shows the main menu after a skip (the panel's own call hides it).
            skip.onClick.AddPersistentListener(() => menu.ShowMainMenu(true));

            Make.Add<ChestPanelHelper>(panel,
                ("_totalScoreText", score),
                ("_ribbonText", ribbon),
                ("_singleLineTextSize", 72f),
                ("_multiLinesTextSize", 48f),
                ("_skipButton", skip),
                ("_watchVideoButton", Make.Button("WatchVideo", panel, "Open chest (video)")),
                ("_takeFreeButton", Make.Button("TakeFree", panel, "Take free")),
                ("_istournament", false),
                ("_chestAnimation", animation));
            return animation;
        }

        // The panel after a tournament fight. TournamentManager (built by the menus) drives its buttons:
        // NextBattleButton (labelled "Next battle", "Claim reward" or "End tournament" by the code),
        // SaveAndExitButton and the Cup image.
        private static void BuildTournamentEndPanel(Transform canvas)
        {
            var panel = Make.Panel("TournamentEndPanel", canvas).transform;
            var score = Make.Text("TotalScore", panel);
            var ribbon = Make.Text("Ribbon", panel);
            var cup = Make.Image("Cup", panel, "Cup");
            var nextBattle = Make.Button("NextBattleButton", panel, "Next battle");
            var saveAndExit = Make.Button("SaveAndExitButton", panel, "Save & exit");
            var manager = Object.FindObjectOfType<TournamentManager>();
            if (manager != null)
            {
                Make.Set(manager, "_nextBattleButton", nextBattle);
                Make.Set(manager, "_saveAndExitButton", saveAndExit);
                Make.Set(manager, "_cupImage", cup);
            }
            Make.Add<ChestPanelHelper>(panel,
                ("_totalScoreText", score),
                ("_ribbonText", ribbon),
                ("_singleLineTextSize", 72f),
                ("_multiLinesTextSize", 48f),
                ("_istournament", true));
        }

        // A wheel of 24 slots, 15 degrees apart; the spin ends where it started, so slot 0 is under the arrow.
        private static RouletteRoller BuildRoulettePanel(Transform canvas, HeroSelector heroSelector)
        {
            var panel = Make.Panel("RoulettePanel", canvas).transform;

            var parts = Make.Object("RouletteParts", panel);
            Make.Add<RectTransform>(parts);
            Make.Add<CanvasGroup>(parts).alpha = 1f;
            var wheel = Make.Object("RouletteRoot", parts.transform);
            Make.Add<RectTransform>(wheel);
            for (int i = 0; i < 24; i++)
            {
                var slot = Make.Object($"Slot{i:00}", wheel.transform);
                Make.Add<RectTransform>(slot);
                Make.Image("Icon", slot.transform);
                Make.Text("Name", slot.transform);
            }

            // The badge of the prize; its first Image, text and particle system below it are the prize's.
            var reward = Make.Object("Reward", panel);
            Make.Add<RectTransform>(reward);
            var badge = Make.Add<CanvasGroup>(reward);
            badge.alpha = 0f;
            badge.interactable = false;
            badge.blocksRaycasts = false;
            Make.Image("Icon", reward.transform);
            Make.Text("Name", reward.transform);
            Make.Add<ParticleSystem>(Make.Object("Particles", reward.transform));

            var arrowTop = Make.Add<RectTransform>(Make.Object("ArrowTop", panel));
            var arrowBottom = Make.Add<RectTransform>(Make.Object("ArrowBottom", panel));
            Make.Add<ArrowRotator>(panel,
                ("_arrowTop", arrowTop),
                ("_arrowBottom", arrowBottom),
                ("_endBackAngle", 1.5f),
                ("IsRouletteRolling", false));

            return Make.Add<RouletteRoller>(panel,
                ("_startAngle", 0),
                ("_endAngle", 360),
                ("_repeats", 3),
                ("_easeMode", Ease.OutCubic),
                ("_firstRotTime", 0.4f),
                ("_rotTime", 3f),
                ("_scaleTime", 0.3f),
                ("_rotateMode", RotateMode.FastBeyond360),
                ("rouletteRoot", parts.transform),
                ("_coinMinSprite", Make.Sprite("CoinsMin")),
                ("_coinMedSprite", Make.Sprite("CoinsMed")),
                ("_coinMaxSprite", Make.Sprite("CoinsMax")),
                // Rolls 0..99: up to 5 a hero (while one is left unowned), below 50 250 coins, below 80 500,
                // below 95 750, else 1000.
                ("_characterDropRatePercent", 5),
                ("_firstCoinAmmountDropRate", 45),
                ("_secondCoinAmmountDropRate", 30),
                ("_thirdCoinAmmountDropRate", 15),
                ("_fourthCoinAmmountDropRate", 5),
                ("_heroSelector", heroSelector));
        }

        // One row per achievement, or per stage of a staged one, from the AchievementRow prefab.
        private static void BuildAchievementsMenu(Transform canvas, MenuController menu)
        {
            var panel = Make.Panel("AchievementsMenu", canvas).transform;
            var count = Make.Text("Count", panel);
            var scroll = Make.Object("Scroll", panel);
            Make.Add<RectTransform>(scroll);
            var content = Make.Object("Content", scroll.transform);
            Make.Add<RectTransform>(content);
            Make.Button("Close", panel, "Close", () => menu.HideMenu("AchievementsMenu"));

            var stageSprites = new Sprite[5];
            for (int i = 0; i < stageSprites.Length; i++)
            {
                stageSprites[i] = Make.Sprite("Stage" + (i + 1));
            }
            Make.Add<AchievementListHelper>(panel,
                ("_achievementPrefab", BuildAchievementRowPrefab()),
                ("_content", content.transform),
                ("_achievementCountText", count),
                ("_stageSprites", stageSprites));
        }

        private static GameObject BuildAchievementRowPrefab()
        {
            var row = Make.Prefab("AchievementRow");
            Make.Add<RectTransform>(row);
            Make.Text("Name", row.transform);
            Make.Image("Icon", row.transform);
            Make.Text("Description", row.transform);
            Make.Image("Multiplier", row.transform).gameObject.SetActive(false);
            var counter = Make.Object("Counter", row.transform);
            Make.Add<RectTransform>(counter);
            Make.Text("Text", counter.transform);
            Make.Image("LockIcon", counter.transform, "Lock").gameObject.SetActive(false);
            return row;
        }

        // Not a listed panel: always active, it fades itself in for each achievement reached.
        private static void BuildAchievementMessage(Transform canvas)
        {
            var panel = Make.Panel("AchievementMessage", canvas);
            var coin = Make.Image("Coin", panel.transform, "Coin");
            Make.Add<CanvasGroup>(coin);
            Make.Image("Icon", panel.transform);
            Make.Add<AhievementMessage>(panel,
                ("_textMesh", Make.Text("Text", panel.transform)),
                ("_canvasGroup", panel),
                ("Messages", new List<Achievements.AchievementData>()),
                ("_showTime", 1.5f),
                ("_hideTime", 0.5f));
        }

        // On the main menu: free every four hours; the label shows the wait or "Free Chest!".
        private static void BuildFreeChestButton(Transform mainMenu)
        {
            var button = Make.Button("FreeChestButton", mainMenu);
            var chestHelper = Make.Add<ChestHelper>(button,
                ("_playerPrefsData", new RewardsDataSrializer { OpenDateTime = "", TimesOpenedCount = 0 }),
                ("_buttonText", Make.Text("Text", button.transform, "Free Chest!")),
                ("_hours", 4),
                ("_minutes", 0),
                ("_seconds", 0));
            button.onClick.AddListener(chestHelper.OpenFreeChest);
        }
    }
}
