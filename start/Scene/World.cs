/*
 * Creates the scene's non-menu objects in a fixed order, inside SceneBuilder's scene load and
 * before any menu is built. That order covers the online services, the game manager and
 * environment, the camera, the aiming trajectories, input, items, audio, achievements and coins.
 * Each component gets its serialized fields from Make.Add pairs of field name and value. The
 * inactive auto-aim trajectory goes back on GameAssets, so builders that run later, such as
 * TutorialMenus, can pass it to TutorialManager.
 */
using Achievements;
using Assets.Scripts;
using Assets.Scripts.WeaponModule;
using CameraModule;
using CharacterModule;
using InputModule;
using Purchases;
using Scripts.Audio;
using Scripts.UI.Options;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameHost
{
    // The scene's world and managers: [GameManager], the game modes, the maps, the camera and the managers.
    public static partial class World
    {
        public static void Build(GameAssets assets)
        {
            // The services first: GameDataBase asks PlayFabManager for its auth result in its Awake.
            BuildServices();
            BuildGameManager(assets);
            BuildEnvironment();
            BuildCamera();
            // This must be set here, because SceneBuilder calls MenuScreens.Build only after
            // World.Build returns, and TutorialMenus reads assets.TrajectoryHelper for
            // TutorialManager's _trajectoryHelper.
            assets.TrajectoryHelper = BuildTrajectories();
            Make.Add<UserInputManager>(Make.Object("UserInputManager"));
            Make.Add<EventSystem>(Make.Object("EventSystem"));
            Make.Add<GameItemsManager>(Make.Object("GameItemsManager"));
            BuildAudio();
            Make.Add<AchievementManager>(Make.Object("AchievementManager"));
            // A new player starts with 1000 coins; _coinParticles is set explicitly to null.
            Make.Add<CurrencyManager>(Make.Object("CurrencyManager"), ("_coinsAtStart", 1000), ("_coinParticles", null));
        }

        private static void BuildServices()
        {
            Make.Add<PlayFabManager>(Make.Object("PlayFabManager"));

            // One container per opponent search: a PvP fast finish destroys every object with a PhotonView.
            var networkContainer = Make.Prefab("NetworkContainer");
            // PhotonNetworkManager's prefab field takes the NetworkContainer component itself, not
            // its GameObject, so each search can instantiate it as that type.
            var container = Make.Add<NetworkContainer>(networkContainer);
            Make.Add<PhotonNetworkManager>(Make.Object("PhotonNetworkManager"), ("_networkContainerPrefab", container));

            Make.Add<ADSManager>(Make.Object("ADSManager"));
            Make.Add<GameIAPManager>(Make.Object("GameIAPManager"));
            Make.Add<FacebookManager>(Make.Object("FacebookManager"));
            Make.Add<RuntimeLogWindow>(Make.Object("RuntimeLogWindow"));
            Make.Add<VersionCheckManager>(Make.Object("VersionCheckManager"));
        }

        private static void BuildCamera()
        {
            // With an orthographic size of 6, the view is 12 world units tall, centred 5 units up
            // and 10 units back along z.
            var cameraObject = Make.Object("Main Camera", null, new Vector3(0f, 5f, -10f));
            cameraObject.tag = "MainCamera";
            Make.Add<Camera>(cameraObject, ("orthographic", true), ("orthographicSize", 6f));
            Make.Add<GameCamera>(cameraObject,
                ("_maxCameraSize", 10f),
                ("_followSpeed", 2f),
                ("_fastFollowSpeed", 6f),
                ("_sizeChangeSpeed", 3f),
                ("_focusDistance", 0.1f));
        }

        // The aiming trajectory the weapons use, and the inactive auto-aim helper of the first battle against the
        // computer (the weapons keep to the first while the helper is inactive or marked as helper).
        private static TrajectoryController BuildTrajectories()
        {
            var point = Make.Prefab("TrajectoryPoint");
            Make.Add<SpriteRenderer>(point);

            // The plain trajectory is not returned and stays active; only the helper is handed
            // back, switched off until it is needed.
            Trajectory("Trajectory", point, false);
            var helper = Trajectory("TrajectoryHelper", point, true);
            helper.gameObject.SetActive(false);
            return helper;
        }

        /// <summary>
        /// The two trajectories differ only in IsAutoAimHelper: speed, point count, timing, colours
        /// and the shared point prefab are the same for both.
        /// </summary>
        private static TrajectoryController Trajectory(string name, GameObject point, bool isAutoAimHelper)
        {
            return Make.Add<TrajectoryController>(Make.Object(name),
                ("_speed", 0.5f),
                ("_maxTrajectoryPointsCount", 10),
                ("_timeBetweenPoints", 0.3f),
                ("_forcePercentageThreshold", 0.5f),
                ("_defaultColor", Color.white),
                ("_highlightColor", Color.green),
                ("_trajectoryPointPrefab", point),
                ("IsAutoAimHelper", isAutoAimHelper));
        }

        // AudioController with its sound and music managers; their clips load from Resources "SFX/<Path>".
        private static void BuildAudio()
        {
            var sourcePrefab = Make.Prefab("AudioSource");
            var source = Make.Add<AudioSource>(sourcePrefab);

            // One AudioSource prefab, held by the component, serves as the template for both the
            // sound and the music manager.
            var audio = Make.Object("AudioController");
            var sounds = Make.Add<SoundManager>(Make.Object("SoundManager", audio.transform),
                ("_audioSourcePrefab", source),
                ("AudioClips", Clips(GameAssets.SoundClipNames)));
            var music = Make.Add<MusicManager>(Make.Object("MusicManager", audio.transform),
                ("_audioSourcePrefab", source),
                ("AudioClips", Clips(GameAssets.MusicClipNames)));
            Make.Add<AudioController>(audio, ("_soundsManager", sounds), ("_musicManager", music));
        }

        private static AudioManager.AudioClipInfo[] Clips(string[] names)
        {
            // Each name serves as both the clip's Name and its Path; an empty name list yields an
            // empty clip array rather than null.
            var clips = new AudioManager.AudioClipInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                clips[i] = new AudioManager.AudioClipInfo { Name = names[i], Path = names[i] };
            }
            return clips;
        }
    }
}
