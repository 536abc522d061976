using System.Collections.Generic;
using Achievements;
using Assets.Scripts.WeaponModule;
using Purchases;
using UnityEngine;

namespace GameHost
{
    // The game's assets: prefabs (fighters, weapons, projectiles, fruits, birds), the game data asset
    // GameItemsDataBase and the sound clips, registered for Resources.Load under their paths.
    public sealed class GameAssets
    {
        // Placeholder length of every sound clip, in seconds (there are no sound files).
        private const float ClipLength = 1f;

        // The clips the code plays by name: music (PlayClipInLoop) and sounds (PlayOnce). Each is a Resources
        // asset "SFX/<name>"; the AudioManagers list them with Path = Name.
        public static readonly string[] MusicClipNames = { "MainMenu", "Battle" };

        public static readonly string[] SoundClipNames =
        {
            "CharacterSelectButton", "FirstPlayerSelect", "SecondPlayerSelect", "VSScreen", "CharacterRouletteScroll",
            "ChestOpen", "ChestRewardActivate", "AddCoinScore",
            "Applause", "Voice_lose", "LoseBooing", "Voice_epicWin", "Bullseye", "Headshot", "FinishHim",
            "Voice_finishHer", "Fatality", "KO", "Bleeding3",
        };

        // Id of the tutorial's second hero: its default weapon (cards) has a usable skill.
        public const string TutorialSecondCharacterId = "character_cardshark";

        // (Id, Name, IsMale, DefaultWeaponId, prefab name, in chest roulette, for coins, for real money, coin price)
        // The hero roulette's buttons offer coins or real money alone, or any two ways; the chest alone has no button.
        private static readonly (string id, string name, bool isMale, string weapon, string prefab, bool chest, bool coins, bool real, int price)[] s_Characters =
        {
            ("character_catnip", "Catnip", true, "weapon_bow", "Catnip", false, false, false, 0),
            ("character_cardshark", "Card Shark", true, "weapon_cards", "CardShark", true, true, false, 500),
            ("character_robin", "Robin", false, "weapon_bow", "Robin", false, true, false, 300),
            ("character_chef", "Chef", true, "weapon_knife", "Chef", false, true, true, 800),
            ("character_valkyrie", "Valkyrie", false, "weapon_spear", "Valkyrie", true, false, true, 0),
            ("character_pacboy", "Pac Boy", true, "weapon_pacman", "PacBoy", true, true, false, 1200),
            ("character_grenadier", "Grenadier", true, "weapon_grenade", "Grenadier", false, false, true, 0),
            ("character_gardener", "Gardener", false, "weapon_watermelon", "Gardener", true, false, true, 0),
            ("character_sailor", "Sailor", true, "weapon_squid", "Sailor", false, true, false, 1500),
            ("character_ninja", "Ninja", false, "weapon_knife", "Ninja", true, true, false, 900),
            ("character_hunter", "Hunter", true, "weapon_bow", "Hunter", false, true, true, 2000),
            ("character_amazon", "Amazon", false, "weapon_spear", "Amazon", true, true, false, 700),
            ("character_magician", "Magician", true, "weapon_cards", "Magician", false, true, false, 2500),
            ("character_ghostgirl", "Ghost Girl", false, "weapon_pacman", "GhostGirl", true, false, true, 0),
            ("character_octopus", "Octopus", true, "weapon_squid", "Octopus", false, false, true, 0),
            ("character_farmer", "Farmer", false, "weapon_watermelon", "Farmer", true, true, false, 600),
        };

        // Bomb is no hero's default weapon: it only ends its turn when its skill is used, which the AI never does.
        private static readonly string[] s_Weapons =
        {
            "weapon_bow", "weapon_knife", "weapon_spear", "weapon_cards", "weapon_pacman", "weapon_grenade",
            "weapon_watermelon", "weapon_squid", "weapon_bomb",
        };

        // (Id, Name, Description ("{num}" = a stage's NeededValue), Reward, the stages' NeededValues)
        private static readonly (string id, string name, string description, float reward, int[] stages)[] s_Achievements =
        {
            ("achievement_win", "Winner", "Win a match", 100, null),
            ("achievement_FirstWin", "First win of the day", "Win your first battle today", 150, null),
            ("achievement_ImAPro", "I'm a pro", "Win {num} matches", 200, new[] { 10, 50, 100 }),
            ("achievement_Domination", "Domination", "Defeat every character", 1000, null),
            ("achievement_competitor", "Competitor", "Play {num} matches", 50, new[] { 1, 10, 100 }),
            ("achievement_headshot", "Headshot", "Make {num} headshots", 50, new[] { 1, 10, 50 }),
            ("achievement_bullseye", "Bullseye", "Hit with the first shot {num} times", 30, new[] { 1, 10, 50 }),
            ("achievement_fatality", "Fatality", "Finish {num} opponents with a fatality", 50, new[] { 1, 10, 50 }),
            ("achievement_ShotSpree", "Shot spree", "Win {num} matches without missing", 100, new[] { 1, 5, 20 }),
            ("achievement_ArrowToTheKnee", "Arrow to the knee", "Deal {num} damage", 100, new[] { 500, 2000, 10000 }),
            ("achievement_Comeback", "Comeback", "Open the chest roulette {num} times", 50, new[] { 1, 5, 20 }),
            ("achievement_Fruitslayer", "Fruit slayer", "Hit {num} fruits", 50, new[] { 10, 100, 500 }),
            ("achievement_goodshot", "Good shot", "Hit a fruit and the target {num} times", 20, new[] { 1, 10, 50 }),
            ("achievement_perfectshot", "Perfect shot", "Hit a fruit without touching the target {num} times", 20, new[] { 1, 10, 50 }),
            ("achievement_SkillShot", "Skill shot", "Hit 5 fruits in one game", 100, null),
            ("achievement_sniper", "Sniper", "Finish {num} apple shooting games", 50, new[] { 1, 10, 50 }),
            ("achievement_GreatHunt", "Great hunt", "Shoot {num} doves", 50, new[] { 10, 100, 500 }),
            ("achievement_hunter", "Hunter", "Finish {num} birds hunts", 50, new[] { 1, 10, 50 }),
            ("achievement_TrickShot", "Trick shot", "Shoot exactly 15 doves in one hunt", 150, null),
            ("achievement_champion", "Champion", "Win the easy tournament", 500, null),
            ("achievement_hero", "Hero", "Win the medium tournament", 1000, null),
            ("ahievement_grandmaster", "Grandmaster", "Win the hard tournament", 2000, null),
        };

        private static readonly string[] s_StageNumbers = { "I", "II", "III" };

        // The game data asset, also registered as Resources "GameItemsDataBase".
        public GameItemsDatabase Data;

        // The fighter prefabs by prefab name (each also a Resources path, for PhotonNetwork.Instantiate).
        public readonly Dictionary<string, GameObject> FighterPrefabs = new Dictionary<string, GameObject>();

        // The targets of the shooting modes.
        public GameObject Apple;
        public GameObject Dove;
        public GameObject TimeBonus;
        public GameObject MoneyBonus;

        // The scene's copy of the tutorial's second hero (TutorialManager._secondCharacterWithSkill: only Id is read).
        public CharacterData SecondCharacterWithSkill;

        // Set by World.Build: the inactive auto-aim trajectory (TutorialManager._trajectoryHelper).
        public TrajectoryController TrajectoryHelper;

        public static GameAssets Build()
        {
            var assets = new GameAssets();
            assets.Data = BuildData(assets);
            EngineHost.RegisterResource("GameItemsDataBase", assets.Data);
            foreach (var fighter in assets.FighterPrefabs)
            {
                EngineHost.RegisterResource(fighter.Key, fighter.Value);
            }
            foreach (var clip in MusicClipNames)
            {
                EngineHost.RegisterResource("SFX/" + clip, new AudioClip(clip, ClipLength));
            }
            foreach (var clip in SoundClipNames)
            {
                EngineHost.RegisterResource("SFX/" + clip, new AudioClip(clip, ClipLength));
            }

            assets.Apple = Targets.Fruit();
            assets.Dove = Targets.Dove();
            assets.TimeBonus = Targets.TimeBonus();
            assets.MoneyBonus = Targets.MoneyBonus();
            assets.SecondCharacterWithSkill = new CharacterData { Id = TutorialSecondCharacterId };
            return assets;
        }

        private static GameItemsDatabase BuildData(GameAssets assets)
        {
            var data = ScriptableObject.CreateInstance<GameItemsDatabase>();
            data.name = "GameItemsDataBase";

            foreach (var c in s_Characters)
            {
                var prefab = Fighters.Build(c.prefab);
                assets.FighterPrefabs[c.prefab] = prefab;
                data.Characters.Add(new CharacterData
                {
                    Id = c.id,
                    Name = c.name,
                    Icon = Make.Sprite("icon_" + c.prefab),
                    IsMale = c.isMale,
                    Prefab = prefab,
                    DefaultWeaponId = c.weapon,
                    AvailableInChestRoulette = c.chest,
                    CanBuyForGameCurrency = c.coins,
                    CanBuyForRealCurrency = c.real,
                    GameCurrencyPrice = c.price,
                    // The asset as saved in the editor: the one hero every player has is owned before any load.
                    IsBuyed = c.id == "character_catnip",
                });
            }

            foreach (var id in s_Weapons)
            {
                data.Weapons.Add(new WeaponData { Id = id, Prefab = Weapons.Build(id) });
            }

            foreach (var a in s_Achievements)
            {
                var achievement = new AchievementData
                {
                    Id = a.id,
                    Name = a.name,
                    Description = a.description,
                    Icon = Make.Sprite("ach_" + a.id),
                    Reward = a.reward,
                };
                for (int i = 0; a.stages != null && i < a.stages.Length; i++)
                {
                    achievement.AchievementStages.Add(new AchievementStage { StageNumber = s_StageNumbers[i], NeededValue = a.stages[i] });
                }
                data.Achievements.Add(achievement);
            }
            return data;
        }
    }
}
