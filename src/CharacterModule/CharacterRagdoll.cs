/*
 * Switches a 2D boned character between animated control and a physics ragdoll, and applies
 * effects such as impulses and a blood-spraying break-apart. Each bulk operation re-collects the
 * Bone components under this object and acts on the Rigidbody2D, HingeJoint2D, InverseKinematics
 * or Collider2D attached to each one. SetRagdollOn and SimulatePhysics remember the last value
 * they applied and return early on repeats. SetJointsActive and SetCollidersActive reapply on
 * every call. When the ragdoll is turned off, the skeleton root can be moved to the spine's
 * position above the ground, so the character stands where the body fell.
 */
using CharacterModule.Enums;
using System.Linq;
using UnityEngine;

namespace CharacterModule
{
    public class CharacterRagdoll : MonoBehaviour
    {
        [SerializeField] private Transform _spineTransform;
        /// <summary>
        /// Added to the ground hit height to place the skeleton root above the floor when leaving
        /// ragdoll mode.
        /// </summary>
        [SerializeField] private float _spineOffset;
        [SerializeField] private LayerMask _groundLayerMask;
        /// <summary>
        /// When assigned, blood effects spawn at these points instead of at every bone.
        /// </summary>
        [SerializeField] private Transform[] _fatalityBloodPoints;

        /// <summary>
        /// The initial values describe a character that starts animated with bodies simulated, so
        /// only SetRagdollOn(true) or SimulatePhysics(false) changes anything on a first call.
        /// </summary>
        private bool _isEnabled = false;
        private bool _isSimulated = true;
        private bool _enablePositionCorrection = true;

        private Skeleton _skeletonObject;

        public bool IsEnabled => _isEnabled;
        public bool IsSimulated => _isSimulated;

        public Skeleton SkeletonObject => _skeletonObject;

        public void EnableRootPositionCorrection(bool enable)
        {
            _enablePositionCorrection = enable;
        }

        private void Awake()
        {
            _skeletonObject = gameObject.GetComponentInChildren<Skeleton>();
        }

        public void AddForce(Vector2 forceDirection, Transform boneTransform)
        {
            // The impulse goes to the given bone's own Rigidbody2D, and the vector's length sets
            // its size. A bone without a body ignores the call.
            var rb = boneTransform.GetComponent<Rigidbody2D>();
            if (rb != null)
            {
                rb.AddForce(forceDirection, ForceMode2D.Impulse);
            }
        }

        public void SimulatePhysics(bool enable = true)
        {
            // Acts only when the flag changes; since it starts true, a first enable does nothing.
            // A body with simulated off takes no part in physics at all, collisions included.
            if(_isSimulated != enable)
            {
                var bones = gameObject.GetComponentsInChildren<Bone>();

                if (bones != null && bones.Any())
                {
                    foreach (var bone in bones)
                    {
                        var rb = bone.gameObject.GetComponent<Rigidbody2D>();

                        if (rb != null)
                        {
                            rb.simulated = enable;
                        }
                    }
                }

                _isSimulated = enable;
            }
        }

        public void SetJointsActive(bool enable)
        {
            // No cached flag, so this reapplies on every call.
            var bones = gameObject.GetComponentsInChildren<Bone>();

            if (bones != null && bones.Any())
            {
                for (int i = 0; i < bones.Length; i++)
                {
                    var bone = bones[i];

                    var joint = bone.GetComponent<HingeJoint2D>();
                    if (joint != null)
                    {
                        joint.enabled = enable;
                    }

                    // IK components on the same bones follow the same flag as the joints.
                    var ik = bone.GetComponent<InverseKinematics>();
                    if (ik != null)
                    {
                        ik.enabled = enable;
                    }
                }
            }
        }

        public void ExplodeBodyParts(GameObject bloodParticles)
        {
            // The skeleton and joints are released first so the parts can separate freely under
            // the force below.
            SetSkeletonEnabled(false);
            SetJointsActive(false);

            var bones = gameObject.GetComponentsInChildren<Bone>();

            if (bones != null && bones.Any())
            {
                for (int i = 0; i < bones.Length; i++)
                {
                    var bone = bones[i];

                    var rb = bone.GetComponent<Rigidbody2D>();

                    if (rb != null)
                    {
                        // Pushes each part along its own up axis with magnitude 5, using the
                        // default continuous force mode, applied at the bone's position.
                        rb.AddForceAtPosition(rb.transform.up * 5, bone.transform.position);
                    }

                    // Without fatality points, one effect spawns per bone and is parented to it so
                    // it follows the part; effects on hands and legs are shrunk to 0.3 scale.
                    if (_fatalityBloodPoints == null || _fatalityBloodPoints.Length == 0)
                    {
                        var particles = Instantiate(bloodParticles, bone.transform.position, Quaternion.identity);
                        particles.transform.SetParent(bone.transform);

                        var boneController = bone.GetComponent<BodyPartController>();

                        if (boneController != null)
                        {
                            if (boneController.HandlerBodyType == BodyPartType.Hand || boneController.HandlerBodyType == BodyPartType.Leg)
                            {
                                particles.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                            }
                        }
                    }
                }

                // With fatality points, effects spawn only there, aligned to each point's
                // rotation. This block sits inside the bone check, so a character with no bones
                // gets no blood either way.
                if (_fatalityBloodPoints != null && _fatalityBloodPoints.Length > 0)
                {
                    if (bloodParticles != null)
                    {
                        for (int i = 0; i < _fatalityBloodPoints.Length; i++)
                        {
                            var target = _fatalityBloodPoints[i];

                            var particles = Instantiate(bloodParticles, target.position, target.rotation);
                            particles.transform.SetParent(target);
                        }
                    }
                }
            }
        }

        public void SetCollidersActive(bool enable, bool withHands = true)
        {
            if(gameObject == null)
            {
                return;
            }

            var bones = gameObject.GetComponentsInChildren<Bone>();

            if (bones != null && bones.Any())
            {
                foreach (var bone in bones)
                {
                    if(bone == null || bone.gameObject == null)
                    {
                        continue;
                    }

                    var collider = bone.gameObject.GetComponent<Collider2D>();

                    if (collider != null)
                    {
                        collider.enabled = enable;

                        // With withHands true, enabling turns Hand colliders back off, so hands
                        // stay non-colliding; passing false enables them too. Disabling covers
                        // every bone.
                        if (enable && withHands)
                        {
                            var boneController = bone.GetComponent<BodyPartController>();

                            if(boneController != null && boneController.HandlerBodyType == BodyPartType.Hand)
                            {
                                collider.enabled = false;
                            }
                        }
                    }
                }
            }
        }

        public void SetSkeletonEnabled(bool enabled)
        {
            if (_skeletonObject != null)
            {
                _skeletonObject.enabled = enabled;
            }
        }

        public void SetRagdollOn(bool enable = true)
        {
            // Requesting the current mode does nothing, so the root move and the body-type switch
            // run only on a real change.
            if(_isEnabled != enable)
            {
                // Uses the legacy Animation component on this object, if there is one: stopped
                // while ragdolled and played again afterwards.
                var anim = GetComponent<Animation>();
                if (anim != null)
                {
                    if (enable)
                    {
                        anim.Stop();
                    }
                    else
                    {
                        anim.Play();
                    }
                }

                if (_skeletonObject != null)
                {
                    // IK is the opposite of the ragdoll: off while physics drives the bones.
                    _skeletonObject.IK_Enabled = !enable;

                    if(enable == false && _enablePositionCorrection)
                    {
                        if (_spineTransform != null)
                        {
                            // Moves the root under the fallen spine, with x from the spine and y
                            // from CalculateSpineHeight. The two-argument Vector3 sets z to 0.
                            // This happens before the bodies turn Static.
                            _skeletonObject.transform.position = new Vector3(_spineTransform.position.x, CalculateSpineHeight());
                        }
                    }
                }

                var bones = gameObject.GetComponentsInChildren<Bone>();

                if (bones != null && bones.Any())
                {
                    foreach (var bone in bones)
                    {
                        var rb = bone.gameObject.GetComponent<Rigidbody2D>();

                        if (rb != null)
                        {
                            // Dynamic lets physics move the bones; Static stops physics from
                            // moving them.
                            rb.bodyType = enable ? RigidbodyType2D.Dynamic : RigidbodyType2D.Static;
                        }
                    }
                }

                _isEnabled = enable;
            }
        }

        private float CalculateSpineHeight()
        {
            float spineHeight = 0;
            // Casts 100 units straight down against the ground layers only. Example: a hit at y =
            // -3 with offset 0.5 returns -2.5. A miss returns 0, which puts the root at world
            // height 0.
            var hit = Physics2D.Raycast(_spineTransform.position, -Vector2.up, 100f, _groundLayerMask);

            if (hit.collider != null)
            {
                // The debug line stays visible in the Scene view for 100 seconds.
                Debug.DrawLine(_spineTransform.position, hit.point, Color.red, 100);
                spineHeight = hit.point.y + _spineOffset;
                return spineHeight;
            }

            return spineHeight;
        }

        /// <summary>
        /// Editor context-menu helper that puts every child SpriteRenderer on the Player sorting
        /// layer and logs once per renderer.
        /// </summary>
        [ContextMenu("Change character layer")]
        void SetLayerToCharacter()
        {
            var renderers = GetComponentsInChildren<SpriteRenderer>();

            if(renderers != null && renderers.Any())
            {
                for (int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].sortingLayerName = "Player";

                    Debug.Log("Changing layer");
                }
            }
        }
    }
}
