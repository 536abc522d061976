using System.Collections.Generic;
using CharacterModule;
using CharacterModule.Enums;
using UnityEngine;

namespace GameHost
{
    // The fighter prefabs: one per character, named as the character's prefab (also its Photon Resources path).
    // The root's pivot is the hips, 1.6 above the feet, so a fighter placed at y 1.6 stands on ground at y 0. The
    // Skeleton sits on the root (flipping turns the whole fighter); the bones carry the names Constants.Character
    // gives, a collider on the Character layer with their BodyPartController, and a ragdoll body that starts static.
    public static class Fighters
    {
        // The height of the hips above the ground: the ragdoll puts the root this far above the ground it stands up on.
        private const float HipsHeight = 1.6f;
        private const int GroundMask = 1 << 9;

        // The bones at rest (the prefab and the idle pose): name, parent bone (null: the root), local position, length.
        private static readonly (string name, string parent, Vector2 position, float length)[] s_Bones =
        {
            ("Body", null, new Vector2(0f, 0f), 1.3f),
            ("HeadBone", "Body", new Vector2(0f, 1.3f), 0.9f),
            ("Hand_L", "Body", new Vector2(-0.55f, 1.2f), 0.9f),
            ("Hand_R", "Body", new Vector2(0.55f, 1.2f), 0.9f),
            ("Leg_L", null, new Vector2(-0.2f, 0f), 1.6f),
            ("Leg_R", null, new Vector2(0.2f, 0f), 1.6f),
        };

        // Shared by every fighter.
        private static GameObject s_Blood;
        private static Pose s_IdlePose;
        private static Pose s_OneHandedPose;
        private static Pose s_TwoHandedPose;

        public static GameObject Build(string prefabName)
        {
            var root = Make.Prefab(prefabName);

            var bones = new Dictionary<string, GameObject>();
            foreach (var (name, parent, position, length) in s_Bones)
            {
                var bone = Make.Object(name, parent == null ? root.transform : bones[parent].transform, position);
                bone.layer = LayerMask.NameToLayer("Character");
                Make.Add<Bone>(bone, ("length", length));
                Make.Add<Rigidbody2D>(bone, ("bodyType", RigidbodyType2D.Static), ("simulated", true), ("gravityScale", 1f), ("mass", 1f));
                bones[name] = bone;
            }
            var body = bones["Body"];
            var bodyRigidbody = body.GetComponent<Rigidbody2D>();

            var wounds = new List<CharacterDamageManager.BodyPartDamage>();
            wounds.Add(BodyPart(body, BodyPartType.Body, 1f, null));
            Box(body, new Vector2(0.8f, 1.3f), new Vector2(0f, 0.65f));
            wounds.Add(BodyPart(bones["HeadBone"], BodyPartType.Head, 2f, bodyRigidbody));
            Make.Add<CircleCollider2D>(bones["HeadBone"], ("radius", 0.45f), ("offset", new Vector2(0f, 0.45f)), ("isTrigger", false));
            foreach (var hand in new[] { "Hand_L", "Hand_R" })
            {
                wounds.Add(BodyPart(bones[hand], BodyPartType.Hand, 0.5f, bodyRigidbody));
                Box(bones[hand], new Vector2(0.2f, 0.9f), new Vector2(0f, -0.45f));
            }
            foreach (var leg in new[] { "Leg_L", "Leg_R" })
            {
                wounds.Add(BodyPart(bones[leg], BodyPartType.Leg, 0.5f, bodyRigidbody));
                Box(bones[leg], new Vector2(0.3f, 1.6f), new Vector2(0f, -0.8f));
            }

            Make.Object("FruitPosition", bones["HeadBone"].transform, new Vector3(0f, 1.25f, 0f));
            // Handles at the ends of the hands: the shell (and the projectile) in the right, the bow in the left.
            var primaryHandle = Make.Object("PrimaryHandle", bones["Hand_R"].transform, new Vector3(0f, -0.9f, 0f));
            var secondaryHandle = Make.Object("SecondaryHandle", bones["Hand_L"].transform, new Vector3(0f, -0.9f, 0f));

            var blood = Blood();
            Make.Add<PhotonView>(root);
            Make.Add<Skeleton>(root, ("IK_Enabled", true));
            Make.Add<CharacterPosesManager>(root, ("_idlePose", IdlePose()), ("_oneHandedPose", OneHandedPose()), ("_twoHandedPose", TwoHandedPose()));
            Make.Add<CharacterRagdoll>(root, ("_spineTransform", body.transform), ("_spineOffset", HipsHeight), ("_groundLayerMask", (LayerMask)GroundMask));
            Make.Add<CharacterHealth>(root, ("_maxCharacterHealth", 100f), ("_currentCharacterHealth", 100f), ("_immortal", false));
            Make.Add<CharacterDamageManager>(root, ("_bodyPartsDamage", wounds));
            var animator = Make.Add<Animator>(root);
            Make.Add<CharacterAnimation>(root, ("_characterAnimator", animator));
            // The bounds trigger: on while aiming; when the fired projectile leaves it, the body colliders come back.
            Make.Add<BoxCollider2D>(root, ("isTrigger", true), ("size", new Vector2(1.6f, 3.9f)), ("offset", new Vector2(0f, 0.35f)));
            Make.Add<Character>(root,
                ("_primaryHandleTransform", primaryHandle.transform),
                ("_secondaryHandleTransform", secondaryHandle.transform),
                ("_useCharacterPivotAsAimStartPoint", false),
                ("_rotationAngleLimit", 10f),
                ("_minShootingForceRatio", 0.2f),
                ("_maxForceRadius", 2f),
                ("_facingRight", true),
                ("_bodyTransform", body.transform),
                ("_bloodEffect", blood),
                ("_fatalityBloodEffect", blood),
                ("_hitSound", ""));
            return root;
        }

        // The part's wound, shown by the CharacterDamageManager when the part is hit, is a blank placeholder.
        private static CharacterDamageManager.BodyPartDamage BodyPart(GameObject bone, BodyPartType type, float damageMultiplier, Rigidbody2D connectedBody)
        {
            var bodyPart = Make.Add<BodyPartController>(bone, ("_bodyPartType", type), ("_damageMultiplier", damageMultiplier));
            if (connectedBody != null)
            {
                Make.Add<HingeJoint2D>(bone, ("connectedBody", connectedBody));
            }
            var wound = Make.Object("Wound", bone.transform);
            wound.SetActive(false);
            return new CharacterDamageManager.BodyPartDamage { BodyPart = bodyPart, Wound = wound };
        }

        private static void Box(GameObject bone, Vector2 size, Vector2 offset)
        {
            Make.Add<BoxCollider2D>(bone, ("size", size), ("offset", offset), ("isTrigger", false));
        }

        // The blood of a hit and of a fatality (one per bone).
        private static GameObject Blood()
        {
            if (s_Blood == null)
            {
                s_Blood = Make.Prefab("Blood");
                var particles = Make.Add<ParticleSystem>(s_Blood);
                var main = particles.main;
                main.duration = 1f;
                main.startLifetime = new ParticleSystem.MinMaxCurve(1f);
            }
            return s_Blood;
        }

        // Idle: every bone at rest (also undoes the aim's turn and crouch of the body and a ragdoll's displacement).
        private static Pose IdlePose()
        {
            if (s_IdlePose == null)
            {
                s_IdlePose = Pose("Idle");
            }
            return s_IdlePose;
        }

        // One-handed: the right arm forward, so the projectile starts in front of the body.
        private static Pose OneHandedPose()
        {
            if (s_OneHandedPose == null)
            {
                s_OneHandedPose = Pose("OneHanded", "Hand_R");
            }
            return s_OneHandedPose;
        }

        // Two-handed: both arms forward, the bow in the left hand and the arrow in the right.
        private static Pose TwoHandedPose()
        {
            if (s_TwoHandedPose == null)
            {
                s_TwoHandedPose = Pose("TwoHanded", "Hand_L", "Hand_R");
            }
            return s_TwoHandedPose;
        }

        private static Pose Pose(string name, params string[] armsForward)
        {
            var pose = ScriptableObject.CreateInstance<Pose>();
            pose.name = name;
            foreach (var (bone, _, position, _) in s_Bones)
            {
                pose.bones.Add(new Pose.BoneValue
                {
                    name = bone,
                    localPosition = position,
                    localRotation = System.Array.IndexOf(armsForward, bone) >= 0 ? Quaternion.Euler(0f, 0f, 90f) : Quaternion.identity,
                });
            }
            return pose;
        }
    }
}
