/*
 * Builds the scene's playfield: a shared parent for projectiles lying on the ground, two maps from
 * the same BuildMap call (day shown, dusk hidden) under one Environment object, and a cloud prefab
 * handed to a CloudsController. An EnvironmentController on the Environment object lists both
 * maps. BuildMap places every point at StandY height, adds a solid ground and two trigger borders,
 * and returns the Map component wired to those points. The projectiles' parent has to exist before
 * either map, since each map's GroundController receives its transform.
 */
using System.Collections.Generic;
using GameEnvironment;
using GameEnvironment.GameMap;
using UnityEngine;

namespace GameHost
{
    // The environment: two maps of the same layout (one shown at a time), the clouds and the parent of the
    // projectiles left on the ground.
    public static partial class World
    {
        /// <summary>
        /// Layer numbers for the solid ground and the trigger edges; BorderLayer is reused by the
        /// birds-hunt borders built in GameModes.cs.
        /// </summary>
        private const int GroundLayer = 9;
        private const int BorderLayer = 10;
        // A fighter's root (its hips) stands this high when its feet are on the ground (y 0).
        private const float StandY = 1.6f;

        // Listed in x order: a duel's left fighter is one of the first three, its opponent 30 to 50 units right.
        private static readonly float[] s_SpawnX = { -45f, -35f, -25f, 0f, 5f, 15f };
        // Where the apple shooter steps after every few hits (the shooter stands at -20).
        private static readonly float[] s_MovePointX = { -29f, -26f, -23f, -17f, -14f, -11f };

        private static void BuildEnvironment()
        {
            // Projectiles find it by tag in their Awake; it stays active while maps are switched.
            var groundProjectiles = Make.Object("GroundProjectilesParent");
            groundProjectiles.tag = "GroundProjectilesParent";

            var environment = Make.Object("Environment");
            var day = BuildMap("Map_Day", environment.transform, groundProjectiles.transform);
            var dusk = BuildMap("Map_Dusk", environment.transform, groundProjectiles.transform);
            // Only the day map stays active at start; it is also the first entry of _maps below,
            // with white texts, while dusk's texts are yellowish.
            dusk.gameObject.SetActive(false);
            Make.Add<EnvironmentController>(environment,
                ("_maps", new[]
                {
                    new EnvironmentMapSettings { EnvironmentMap = day, TextsColor = new Color(1f, 1f, 1f, 1f) },
                    new EnvironmentMapSettings { EnvironmentMap = dusk, TextsColor = new Color(1f, 0.9f, 0.4f, 1f) },
                }),
                ("_testMap", new EnvironmentMapSettings()),
                ("_forceMapUse", -1),
                ("TestMapEnabled", false));

            var cloud = Make.Prefab("Cloud");
            var cloudSprite = Make.Add<SpriteRenderer>(cloud);
            Make.Add<EnvironmentCloud>(cloud, ("_spriteRenderer", cloudSprite));
            // The clouds' parent sits at y 14, well above a fighter's root (StandY 1.6) and the
            // menu camera point (y 5.6).
            Make.Add<CloudsController>(Make.Object("Clouds", null, new Vector3(0f, 14f, 0f)),
                ("_cloudPrefab", cloud),
                ("_bounds", new CloudsControllerBounds { Width = 160f, Height = 12f }));
        }

        private static Map BuildMap(string name, Transform environment, Transform groundProjectiles)
        {
            var map = Make.Object(name, environment, Vector3.zero);
            var root = map.transform;

            var spawnPoints = Make.Object("SpawnPoints", root, Vector3.zero);
            var points = new List<Transform>();
            for (int i = 0; i < s_SpawnX.Length; i++)
            {
                // Children SP0 to SP5 keep s_SpawnX order, e.g. SP3 at (0, 1.6, 0); the list
                // passed to Map as _spawnPoints has the same order.
                points.Add(Make.Object("SP" + i, spawnPoints.transform, new Vector3(s_SpawnX[i], StandY, 0f)).transform);
            }
            var appleLeft = Make.Object("AppleLeft", root, new Vector3(-20f, StandY, 0f)).transform;
            var appleRight = Make.Object("AppleRight", root, new Vector3(0f, StandY, 0f)).transform;
            for (int i = 0; i < s_MovePointX.Length; i++)
            {
                // MovePoint_1 to MovePoint_6 are not handed to Map; only their tag and names mark
                // them. They span -29 to -11, nine units either side of the shooter at -20.
                Make.Object("MovePoint_" + (i + 1), root, new Vector3(s_MovePointX[i], StandY, 0f)).tag = "MovePoint";
            }
            var birdsHunt = Make.Object("BirdsHuntSpawnPoint", root, new Vector3(0f, StandY, 0f)).transform;
            var reward = Make.Object("RewardCharacterSpawnPoint", root, new Vector3(-10f, StandY, 0f)).transform;
            var menuCamera = Make.Object("MenuCameraPosition", root, new Vector3(-5f, 5.6f, 0f)).transform;
            // Starts fully transparent; _fatalityBackColor below has the same red with alpha 0.7.
            var fatalityBack = Make.Add<SpriteRenderer>(Make.Object("FatalityBack", root, Vector3.zero), ("color", new Color(0.3f, 0f, 0f, 0f)));

            var ground = Make.Object("Ground", root, Vector3.zero);
            ground.layer = GroundLayer;
            // A 10-high box offset by -5 spans y -10 to 0, so its top is the feet line that StandY
            // is measured from; being 400 wide, it reaches past both borders at x -150 and 150.
            Make.Add<BoxCollider2D>(ground, ("size", new Vector2(400f, 10f)), ("offset", new Vector2(0f, -5f)), ("isTrigger", false));
            Make.Add<GroundController>(ground, ("GroundProjectilesParent", groundProjectiles));

            MapBorder("BorderLeft", root, -150f);
            MapBorder("BorderRight", root, 150f);

            Make.Add<ParralaxController>(Make.Add<SpriteRenderer>(Make.Object("Background", root, new Vector3(0f, 10f, 10f))), ("_parralaxSpeed", 0.3f));
            Make.Add<ParralaxController>(Make.Add<SpriteRenderer>(Make.Object("Hills", root, new Vector3(0f, 3f, 5f))), ("_parralaxSpeed", 0.1f));

            // The tutorial values 1 and 3 match the indexes of SP1 (x -35) and SP3 (x 0), which
            // are 35 units apart.
            return Make.Add<Map>(map,
                ("_spawnPoints", points),
                ("_birdsHuntSpawnPoint", birdsHunt),
                ("_rewardCharacterSpawnPoint", reward),
                ("_spawnPointsAppleShooting", new List<PointsPair> { new PointsPair { LeftPoint = appleLeft, RightPoint = appleRight } }),
                ("_tutorialSpawnPointA", 1),
                ("_tutorialSpawnPointB", 3),
                ("_fatalityBack", fatalityBack),
                ("_fatalityBackColor", new Color(0.3f, 0f, 0f, 0.7f)),
                ("_menuCameraPosition", menuCamera));
        }

        // The field's edge: a shot that flies off it ends.
        private static void MapBorder(string name, Transform map, float x)
        {
            var border = Make.Object(name, map, new Vector3(x, 0f, 0f));
            border.layer = BorderLayer;
            // Centred on y 0, the 400-high trigger covers y -200 to 200 and reports overlaps
            // without blocking.
            Make.Add<BoxCollider2D>(border, ("size", new Vector2(2f, 400f)), ("isTrigger", true));
        }
    }
}
