using System;
using System.Collections.Generic;
using Assets.Scripts.WeaponModule;
using Assets.Scripts.WeaponModule.ResidualEffect;
using UnityEngine;

namespace GameHost
{
    // The weapon prefabs, each with its projectile, mover and skills. A weapon's root stays at the world origin; on
    // equip its Shell (and a bow's body) move to the fighter's hand handles, and the projectile waits in the Shell
    // while the fighter aims. Projectiles are drawn along +x (a sharp one sinks in along it) and keep their collider on
    // a child, because a primary projectile hides its children until it is thrown.
    public static class Weapons
    {
        // Spawns 30-50 units apart need a launch speed of at least sqrt(9.81 * 50), about 22.
        private const float MaxShootingForce = 28f;
        private const float Damage = 25f;
        private const float HitForce = 15f;
        private const float Timeout = 10f;
        private const int CharacterMask = 1 << 11;

        private enum Hitbox
        {
            Box,
            Circle,
        }

        private enum Mover
        {
            None,
            Arrow,
            Simple,
            Spinning,
        }

        // How a projectile's part behaves on a hit (ProjectilePart's flags).
        [Flags]
        private enum Hit
        {
            None = 0,
            Sharp = 1,
            StuckInGround = 2,
            StuckInCharacter = 4,
            HiddenOnCharacter = 8,
        }

        // Projectiles, pieces and effects, shared by every weapon that throws or leaves them.
        private static readonly Dictionary<string, GameObject> s_Shared = new Dictionary<string, GameObject>();

        public static GameObject Build(string weaponId)
        {
            switch (weaponId)
            {
                case "weapon_bow":
                    return TwoHanded("Weapon_Bow", Arrow());
                case "weapon_knife":
                    return OneHanded("Weapon_Knife", Knife());
                case "weapon_spear":
                    return OneHanded("Weapon_Spear", Spear());
                case "weapon_cards":
                {
                    var weapon = OneHanded("Weapon_Cards", Card());
                    Skills(weapon, Make.Add<CardWeaponSkill>(weapon,
                        ("_isUsable", true), ("_piecesToSpawn", 3), ("_pieceGameObject", CardPiece()),
                        ("LayerMask", (LayerMask)CharacterMask), ("Power", 8f), ("_activateSFX", "")));
                    return weapon;
                }
                case "weapon_pacman":
                {
                    var weapon = OneHanded("Weapon_PacMan", PacMan());
                    Skills(weapon, Make.Add<PacManWeaponSkill>(weapon,
                        ("_isUsable", true), ("_activeTime", 1.5f), ("Speed", 15f), ("_activateSFX", "")));
                    return weapon;
                }
                case "weapon_grenade":
                {
                    var weapon = OneHanded("Weapon_Grenade", Grenade());
                    Skills(weapon, Make.Add<PassiveExplosionWeaponSkill>(weapon,
                        ("_isUsable", false), ("LayerMask", (LayerMask)CharacterMask), ("Power", 5f), ("Radius", 3f), ("_activateSFX", "")));
                    return weapon;
                }
                case "weapon_watermelon":
                {
                    var weapon = OneHanded("Weapon_Watermelon", Watermelon());
                    Skills(weapon, ReleasePieces(weapon, MelonPiece(), 4f));
                    return weapon;
                }
                case "weapon_squid":
                {
                    var weapon = OneHanded("Weapon_Squid", Squid());
                    // The ink drops come out with the second shot, or where the squid lands when it is not used.
                    var release = ReleasePieces(weapon, InkDrop(), 3f);
                    var squid = Make.Add<SquidWeaponSkill>(weapon,
                        ("_isUsable", true), ("_passiveReleasePiecesWeaponSkill", release), ("Power", 1.5f),
                        ("_piecePrefab", SquidShot()), ("LayerMask", (LayerMask)CharacterMask), ("_activateSFX", ""));
                    Skills(weapon, squid, release);
                    return weapon;
                }
                case "weapon_bomb":
                {
                    var weapon = OneHanded("Weapon_Bomb", Bomb());
                    Skills(weapon, Make.Add<BombWeaponSkill>(weapon,
                        ("_isUsable", true), ("LayerMask", (LayerMask)CharacterMask), ("Power", 5f), ("Radius", 4f), ("_activateSFX", "")));
                    return weapon;
                }
                default:
                    throw new ArgumentException("No weapon prefab for " + weaponId, nameof(weaponId));
            }
        }

        private static GameObject OneHanded(string name, GameObject projectile)
        {
            var weapon = Make.Prefab(name);
            var shell = Make.Object("Shell", weapon.transform);
            Make.Add<OneHandedWeapon>(weapon, ("_shellTransform", shell.transform));
            Common(weapon.GetComponent<OneHandedWeapon>(), projectile);
            return weapon;
        }

        private static GameObject TwoHanded(string name, GameObject projectile)
        {
            var weapon = Make.Prefab(name);
            var body = Make.Object("BowBody", weapon.transform);
            Make.Add<SpriteRenderer>(body);
            var shell = Make.Object("Shell", weapon.transform);
            Make.Add<TwoHandedWeapon>(weapon, ("_weaponTransform", body.transform), ("_shellTransform", shell.transform));
            Common(weapon.GetComponent<TwoHandedWeapon>(), projectile);
            return weapon;
        }

        private static void Common(BaseWeapon weapon, GameObject projectile)
        {
            Make.Set(weapon, "_projectilePrefab", projectile);
            Make.Set(weapon, "_maxShootingForce", MaxShootingForce);
            Make.Set(weapon, "_damage", Damage);
            Make.Set(weapon, "_skills", new List<BaseWeaponSkill>());
            Make.Set(weapon, "_trajectoryController", null);
            Make.Set(weapon, "_hitForce", HitForce);
            Make.Set(weapon, "_timeout", Timeout);
            Make.Set(weapon, "_shootSFX", "");
        }

        // Skills sit on the weapon's root; the first usable one is what the player activates in flight.
        private static void Skills(GameObject weapon, params BaseWeaponSkill[] skills)
        {
            Make.Set(weapon.GetComponent<BaseWeapon>(), "_skills", new List<BaseWeaponSkill>(skills));
        }

        // Three pieces up-left, up and up-right, where the projectile lands (or is split).
        private static PassiveReleasePiecesWeaponSkill ReleasePieces(GameObject weapon, GameObject piece, float speed)
        {
            return Make.Add<PassiveReleasePiecesWeaponSkill>(weapon,
                ("_isUsable", false), ("PiecePrefab", piece),
                ("Pieces", new List<PieceSettings>
                {
                    new PieceSettings(new Vector2(-1f, 1f), speed),
                    new PieceSettings(new Vector2(0f, 1f), speed),
                    new PieceSettings(new Vector2(1f, 1f), speed),
                }),
                ("_activateSFX", ""));
        }

        private static GameObject Arrow() => Shared("Arrow", () => Projectile("Arrow", Mover.Arrow, Hitbox.Box, new Vector2(1.2f, 0.15f), Hit.Sharp | Hit.StuckInGround | Hit.StuckInCharacter));

        private static GameObject Knife() => Shared("Knife", () => Projectile("Knife", Mover.Spinning, Hitbox.Box, new Vector2(0.6f, 0.2f), Hit.Sharp | Hit.StuckInGround | Hit.StuckInCharacter));

        private static GameObject Spear() => Shared("Spear", () => Projectile("Spear", Mover.Simple, Hitbox.Box, new Vector2(1.6f, 0.15f), Hit.Sharp | Hit.StuckInGround | Hit.StuckInCharacter));

        private static GameObject Card() => Shared("Card", () => Projectile("Card", Mover.Simple, Hitbox.Box, new Vector2(0.5f, 0.1f), Hit.Sharp | Hit.StuckInGround | Hit.StuckInCharacter));

        private static GameObject CardPiece() => Shared("CardPiece", () => Projectile("CardPiece", Mover.None, Hitbox.Box, new Vector2(0.3f, 0.1f), Hit.Sharp | Hit.StuckInGround | Hit.StuckInCharacter, secondary: true));

        private static GameObject PacMan() => Shared("PacMan", () => Projectile("PacMan", Mover.Simple, Hitbox.Circle, new Vector2(0.35f, 0f), Hit.StuckInGround | Hit.HiddenOnCharacter));

        private static GameObject Grenade() => Shared("Grenade", () => Projectile("Grenade", Mover.Spinning, Hitbox.Circle, new Vector2(0.3f, 0f), Hit.StuckInGround, onDeath: Explosion()));

        private static GameObject Watermelon() => Shared("Watermelon", () => Projectile("Watermelon", Mover.Spinning, Hitbox.Circle, new Vector2(0.4f, 0f), Hit.StuckInGround));

        // Not stuck: a piece is gone when it reaches the ground.
        private static GameObject MelonPiece() => Shared("MelonPiece", () => Projectile("MelonPiece", Mover.None, Hitbox.Circle, new Vector2(0.2f, 0f), Hit.None, secondary: true));

        private static GameObject Squid() => Shared("Squid", () => Projectile("Squid", Mover.Simple, Hitbox.Circle, new Vector2(0.35f, 0f), Hit.StuckInGround));

        // The squid's second shot: a piece (a primary spawned by a skill would hide its own collider), leaving ink.
        private static GameObject SquidShot() => Shared("SquidShot", () => Projectile("SquidShot", Mover.None, Hitbox.Circle, new Vector2(0.3f, 0f), Hit.HiddenOnCharacter, secondary: true, onDeath: InkSplash()));

        private static GameObject InkDrop() => Shared("InkDrop", () => Projectile("InkDrop", Mover.None, Hitbox.Circle, new Vector2(0.15f, 0f), Hit.None, secondary: true, onDeath: InkSplash()));

        private static GameObject Bomb() => Shared("Bomb", () => Projectile("Bomb", Mover.Spinning, Hitbox.Circle, new Vector2(0.35f, 0f), Hit.StuckInGround));

        // A projectile or piece: the root (layer Projectile) with its body, controller and mover, child 0 the visual
        // (the skills show a piece's sprite through it) and child 1 the trigger that reports hits with the part's flags.
        // size: a box's size, or a circle's radius in x.
        private static GameObject Projectile(string name, Mover mover, Hitbox hitbox, Vector2 size, Hit hit, bool secondary = false, GameObject onDeath = null)
        {
            var projectileLayer = LayerMask.NameToLayer("Projectile");
            var root = Make.Prefab(name);
            root.layer = projectileLayer;
            // Held without physics until it is thrown (BaseWeapon) or a skill lets it go (pieces).
            Make.Add<Rigidbody2D>(root, ("bodyType", RigidbodyType2D.Dynamic), ("gravityScale", 1f), ("mass", 1f), ("simulated", false));

            var visual = Make.Object("Visual", root.transform);
            Make.Add<SpriteRenderer>(visual);

            var trigger = Make.Object("Hitbox", root.transform);
            trigger.layer = projectileLayer;
            if (hitbox == Hitbox.Box)
            {
                Make.Add<BoxCollider2D>(trigger, ("size", size), ("isTrigger", true));
            }
            else
            {
                Make.Add<CircleCollider2D>(trigger, ("radius", size.x), ("isTrigger", true));
            }

            bool sharp = (hit & Hit.Sharp) != 0;
            bool stuckInGround = (hit & Hit.StuckInGround) != 0;
            bool stuckInCharacter = (hit & Hit.StuckInCharacter) != 0;
            bool hiddenOnCharacter = (hit & Hit.HiddenOnCharacter) != 0;
            var controller = Make.Add<ProjectileController>(root,
                ("OnHitPrefab", null), ("OnDeathPrefab", onDeath), ("_onDeathPrefabSpawnOffset", null),
                ("_visualRoot", visual.transform), ("_stuckDepth", 0.3f), ("_damageMulpilier", null),
                ("_hitGroundSFX", ""), ("_hitBodySFX", ""),
                ("WeaponIsSharp", sharp), ("IsSecondaryProjectile", secondary), ("HideWhenHitCharacter", hiddenOnCharacter),
                ("StuckWhenHitGround", stuckInGround), ("StuckWhenHitCharacter", stuckInCharacter), ("StuckWithHeadPart", false));
            Make.Add<ProjectilePart>(trigger,
                ("_projectileController", controller),
                ("WeaponIsSharp", sharp), ("HideWhenHitCharacter", hiddenOnCharacter),
                ("StuckWhenHitGround", stuckInGround), ("StuckWhenHitCharacter", stuckInCharacter), ("StuckWithHeadPart", false));

            switch (mover)
            {
                case Mover.Arrow:
                    Make.Add<ArrowMover>(root, ("_moveSFX", ""));
                    break;
                case Mover.Simple:
                    Make.Add<SimpleMover>(root);
                    break;
                case Mover.Spinning:
                    Make.Add<SimpleMoverWithRotation>(root, ("_rotationForce", 100f), ("_moveSpeedMultiplier", 1f));
                    break;
            }
            return root;
        }

        // The grenade's blast (a death effect from the pool).
        private static GameObject Explosion() => Shared("Explosion", () =>
        {
            var explosion = Make.Prefab("Explosion");
            var particles = Make.Add<ParticleSystem>(explosion);
            var main = particles.main;
            main.duration = 1f;
            main.startLifetime = new ParticleSystem.MinMaxCurve(0.5f);
            return explosion;
        });

        // The ink left where the squid's shot and drops end: it falls, and touching a solid collider makes it spread
        // and then shrink back into the pool.
        private static GameObject InkSplash() => Shared("InkSplash", () =>
        {
            var ink = Make.Prefab("InkSplash");
            Make.Add<LiquidResidualEffect>(ink, ("_hideTime", 3f));
            Make.Add<Rigidbody2D>(ink, ("bodyType", RigidbodyType2D.Dynamic), ("gravityScale", 1f), ("mass", 1f), ("simulated", true));
            Make.Add<CircleCollider2D>(ink, ("radius", 0.25f), ("isTrigger", false));
            Make.Add<SpriteRenderer>(Make.Object("Sprite", ink.transform));
            return ink;
        });

        // A prefab built once and kept until the scene is thrown away (then it is built anew).
        private static GameObject Shared(string name, Func<GameObject> build)
        {
            if (!s_Shared.TryGetValue(name, out var prefab) || prefab == null)
            {
                prefab = build();
                s_Shared[name] = prefab;
            }
            return prefab;
        }
    }
}
