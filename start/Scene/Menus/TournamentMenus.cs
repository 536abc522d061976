using DG.Tweening;
using Scripts.Tournament;
using Scripts.UI.Menu;
using Scripts.UI.Tournament;
using UnityEngine;
using UnityEngine.UI;

namespace GameHost
{
    // The tournament's menus (difficulty choice, continue-or-new popup, ladder of opponents) and the
    // TournamentManager that drives them. The buttons of the panel after a tournament fight (TournamentEndPanel)
    // belong to the reward screens, which set them on the manager.
    internal static class TournamentMenus
    {
        public static void Build(Transform canvas, MenuController menu)
        {
            var panel = BuildTournamentPanel(canvas, menu);
            var popup = BuildTournamentPopup(canvas, menu);
            BuildVersusPanel(canvas);
            BuildManager(panel, popup);
        }

        // Medium and hard are locked until the tier below is won; each tier holds its lock, reward and header.
        private static Transform BuildTournamentPanel(Transform canvas, MenuController menu)
        {
            var panel = Make.Panel("Tournament", canvas).transform;
            Make.Text("Title", panel, "Tournament");
            var easy = Make.Rect("EasyTier", panel);
            Make.Button("Easy", easy, "Easy");
            BuildTier("MediumTier", "Medium", panel);
            BuildTier("HardTier", "Hard", panel);
            Make.Button("Back", panel, "Back", menu.HideTournamentPanel);
            return panel;
        }

        private static void BuildTier(string tierName, string buttonName, Transform panel)
        {
            var tier = Make.Rect(tierName, panel);
            Make.Button(buttonName, tier, buttonName);
            Make.Image("LockIcon", tier, "Lock");
            Make.Text("RewardText", tier);
            Make.Text("RewardHeader", tier, "Reward:");
        }

        // A run in progress: continue it or start anew. The code rewires both buttons each time it shows the
        // popup; hiding the popup is the scene's call, kept through that.
        private static Transform BuildTournamentPopup(Transform canvas, MenuController menu)
        {
            var panel = Make.Panel("TournamentPopup", canvas).transform;
            Make.Image("HeroIcon", panel);
            Make.Text("CharacterNameText", panel);
            Make.Text("RankText", panel);
            Make.Button("ContinueTournamentButton", panel, "Continue").onClick.AddPersistentListener(menu.HideTournamentPopup);
            Make.Button("NewTournamentButton", panel, "New tournament").onClick.AddPersistentListener(menu.HideTournamentPopup);
            Make.Button("Close", panel, "Close", menu.HideTournamentPopup);
            return panel;
        }

        // The ladder: one entry per opponent, made from the EnemyEntry prefab and scrolled 436 units a step.
        private static void BuildVersusPanel(Transform canvas)
        {
            var panel = Make.Panel("TournamentVersusPanel", canvas).transform;
            Make.Add<TournamentVersusPanelHelper>(panel,
                ("_enemyPrefab", EnemyEntry()),
                ("_enemyList", Make.Rect("EnemyList", panel)),
                ("_moveDownTime", 2f),
                ("_easeMode", Ease.OutCubic),
                ("_enemyIterator", 0),
                ("_playerIcon", Make.Image("PlayerIcon", panel)),
                ("_playerName", Make.Text("PlayerName", panel)));
        }

        private static GameObject EnemyEntry()
        {
            var entry = Make.Prefab("EnemyEntry");
            Make.Add<RectTransform>(entry);
            Make.Image("CharacterImage", Make.Rect("CharacterIcon", entry.transform));
            Make.Text("Text", Make.Rect("Ribbon", entry.transform));
            Make.Add<Image>(Make.Rect("Cross", entry.transform), ("sprite", Make.Sprite("Cross")));
            return entry;
        }

        // The run starts as Unity loads an unset [Serializable] field: no opponents, no hero, easy.
        private static void BuildManager(Transform panel, Transform popup)
        {
            var tournament = new Tournament((string)null)
            {
                Type = TournamentType.Easy,
                Reward = new TournamentReward(),
                EnemiesId = new string[0],
                SelectedCharacterID = "",
                CurrentState = 0,
            };
            Make.Add<TournamentManager>(Make.Object("TournamentManager"),
                ("_currentTournament", tournament),
                ("_tournamentType", TournamentType.Easy),
                ("_easyModeButton", panel.Find("EasyTier/Easy").GetComponent<Button>()),
                ("_mediumModeButton", panel.Find("MediumTier/Medium").GetComponent<Button>()),
                ("_hardModeButton", panel.Find("HardTier/Hard").GetComponent<Button>()),
                ("_easyCupSprite", Make.Sprite("CupEasy")),
                ("_mediumCupSprite", Make.Sprite("CupMedium")),
                ("_hardCupSprite", Make.Sprite("CupHard")),
                ("_tournamentPopup", popup.gameObject),
                ("EasyReward", Reward(TournamentReward.RewardType.Coins, 500)),
                ("MediumReward", Reward(TournamentReward.RewardType.Coins, 1000)),
                ("HardReward", Reward(TournamentReward.RewardType.CoinsOrCharacter, 2000)),
                ("_conditionFontSize", 28f),
                ("_rewardHeaderFontSize", 36f));
        }

        private static TournamentReward Reward(TournamentReward.RewardType type, int coins)
        {
            return new TournamentReward { Type = type, CoinAmmount = coins };
        }
    }
}
