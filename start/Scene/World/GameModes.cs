/*
 * Builds the [GameManager] root: a GameModesContainer child holding one prefab for each of the
 * seven game modes, a GameManager pointed at that container, and a GameDataBase. Each mode method
 * makes its own prefab, adds the components the mode needs and returns the mode component for the
 * container. The three modes with an AIManager (vs computer, pseudo PvP, tournament) add it to the
 * same prefab first so it can be passed in. Birds hunt builds its trigger borders as children of
 * its prefab. Only the birds-hunt and apples modes read the GameAssets.
 */
using System.Collections.Generic;
using CharacterModule;
using CharacterModule.Enums;
using GameManagment;
using GameManagment.GameModeModule;
using GameManagment.GameModeModule.Enums;
using GameManagment.GameModeModule.TypeOfGameMode;
using Purchases;
using UnityEngine;

namespace GameHost
{
    // [GameManager] with GameManager, GameDataBase and the GameModesContainer of the seven game-mode prefabs.
    public static partial class World
    {
        private static void BuildGameManager(GameAssets assets)
        {
            // The name is looked up: new Tournament finds GameDataBase on "[GameManager]".
            var root = Make.Object("[GameManager]");
            // The container is built before GameManager because GameManager takes it as
            // _gameModesContainer; every mode prefab is made while this argument list is
            // evaluated.
            var container = Make.Add<GameModesContainer>(Make.Object("GameModesContainer", root.transform),
                ("_hotseatGameMode", HotseatMode()),
                ("_vsComputerGameMode", VsComputerMode()),
                ("_birdsHuntGameMode", BirdsHuntMode(assets)),
                ("_applesGameMode", ApplesMode(assets)),
                ("_pvpGameMode", PvPMode()),
                ("_tournamentGameMode", TournamentMode()),
                ("_pseudoPvpGameMode", PseudoPvpMode()));
            Make.Add<GameManager>(root,
                ("_targetFrameRate", 60),
                ("_defaultGameSpeed", 1f),
                ("_enableNetworking", false),
                ("_gameModesContainer", container));
            Make.Add<GameDataBase>(root, ("_showDebugs", false));
        }

        // The computer plays the right side; its AIManager sits on the mode itself, so each match's copy has its own.
        private static VSComputerGameMode VsComputerMode()
        {
            // All three AI modes share these settings: BAD strength on the right side, the left
            // side (the one the AI does not play) as first side, and two buybacks.
            var prefab = Make.Prefab("VSComputerGameMode");
            // Added before the mode component so the returned AIManager can go into _aiManager.
            var ai = Make.Add<AIManager>(prefab);
            return Make.Add<VSComputerGameMode>(prefab,
                ("_gameModeType", GameModeType.VsComputer),
                ("_showRewardsScreen", true),
                ("_buybacksMaxCount", 2),
                ("_aiManager", ai),
                ("_aiStrength", AIShootType.BAD),
                ("_aiSide", GameModeSide.Right),
                ("_firstSide", GameModeSide.Left),
                ("_skipBattlefieldShow", false));
        }

        private static HotseatGameMode HotseatMode()
        {
            // The only mode of the seven with _showRewardsScreen false.
            return Make.Add<HotseatGameMode>(Make.Prefab("HotseatGameMode"),
                ("_gameModeType", GameModeType.Hotseat),
                ("_showRewardsScreen", false),
                ("_firstSide", GameModeSide.Left),
                ("_skipBattlefieldShow", false));
        }

        private static PseudoPvpGameMode PseudoPvpMode()
        {
            var prefab = Make.Prefab("PseudoPvpGameMode");
            var ai = Make.Add<AIManager>(prefab);
            // Matches VsComputerMode except for _timeForPlayerShoot, a value of 30 that only this
            // mode and PvP set.
            return Make.Add<PseudoPvpGameMode>(prefab,
                ("_gameModeType", GameModeType.PseudoPvP),
                ("_showRewardsScreen", true),
                ("_aiManager", ai),
                ("_aiStrength", AIShootType.BAD),
                ("_aiSide", GameModeSide.Right),
                ("_firstSide", GameModeSide.Left),
                ("_buybacksMaxCount", 2),
                ("_skipBattlefieldShow", false),
                ("_timeForPlayerShoot", 30f));
        }

        private static TournamentGameMode TournamentMode()
        {
            var prefab = Make.Prefab("TournamentGameMode");
            var ai = Make.Add<AIManager>(prefab);
            return Make.Add<TournamentGameMode>(prefab,
                ("_gameModeType", GameModeType.Tournament),
                ("_buybacksMaxCount", 2),
                ("_showRewardsScreen", true),
                ("_aiManager", ai),
                ("_aiStrength", AIShootType.BAD),
                ("_aiSide", GameModeSide.Right),
                ("_firstSide", GameModeSide.Left),
                ("_skipBattlefieldShow", false));
        }

        private static PvPGameMode PvPMode()
        {
            // Sets no AI; _gameManager and _networkContainerGameObject are passed as null, while
            // GameManager is built with _enableNetworking false.
            return Make.Add<PvPGameMode>(Make.Prefab("PvPGameMode"),
                ("_gameModeType", GameModeType.PvP),
                ("_showRewardsScreen", true),
                ("_firstSide", GameModeSide.Left),
                ("_gameManager", null),
                ("_timeForPlayerShoot", 30f),
                ("_skipBattlefieldShow", false),
                ("_networkContainerGameObject", null));
        }

        // An empty weapon id gives a random weapon each shot. The right "character" is what the versus panel shows.
        private static ApplesGameMode ApplesMode(GameAssets assets)
        {
            // The fruit list holds one prefab, assets.Apple; misses and moves are both capped at
            // 3.
            return Make.Add<ApplesGameMode>(Make.Prefab("ApplesGameMode"),
                ("_gameModeType", GameModeType.AppleShooting),
                ("_specifiedWeaponId", ""),
                ("_showRewardsScreen", true),
                ("_fruitPrefabs", new List<GameObject> { assets.Apple }),
                ("_maxMissesForEnd", 3),
                ("_maxMoves", 3),
                ("_rightCharacterData", new CharacterData { Id = "", Name = "Apple shooting", Icon = Make.Sprite("icon_AppleShooting") }));
        }

        // The birds fly between the Borders' children, which the mode moves onto the fighter.
        private static BirdsHuntGameMode BirdsHuntMode(GameAssets assets)
        {
            var prefab = Make.Prefab("BirdsHuntGameMode");
            // Borders is a child of the prefab, so each copy of the mode carries its own pair of
            // border children.
            var borders = Make.Object("Borders", prefab.transform, Vector3.zero);
            BirdsBorder("LeftBorder", borders.transform);
            BirdsBorder("RightBorder", borders.transform);
            // The timer starts at 60 with the running value at 0; the bird list holds one prefab,
            // assets.Dove; time and money bonuses each have a 0.1 spawn chance.
            return Make.Add<BirdsHuntGameMode>(prefab,
                ("_gameModeType", GameModeType.BirdsHunt),
                ("_specifiedWeaponId", ""),
                ("_showRewardsScreen", true),
                ("_currentTimerValue", 0f),
                ("_timerStartValue", 60f),
                ("_timeSecondsBetweenShoots", 3f),
                ("_bordersGameObject", borders),
                ("_birdPrefabs", new[] { assets.Dove }),
                ("_timeBonusPrefab", assets.TimeBonus),
                ("_moneyBonusPrefab", assets.MoneyBonus),
                ("_spawnInterval", 2f),
                ("_timeBonusSpawnChance", 0.1f),
                ("_moneyBonusSpawnChance", 0.1f),
                ("_usingScreenPercentage", 0.5f),
                ("_rightCharacterData", new CharacterData { Id = "", Name = "Birds hunt", Icon = Make.Sprite("icon_BirdsHunt") }));
        }

        private static void BirdsBorder(string name, Transform borders)
        {
            var border = Make.Object(name, borders);
            border.layer = BorderLayer;
            // BorderLayer comes from Environment.cs; these triggers are 1 by 200, half the width
            // and height of the map borders (2 by 400).
            Make.Add<BoxCollider2D>(border, ("size", new Vector2(1f, 200f)), ("isTrigger", true));
        }
    }
}
