/*
 * Carries the owner Transform, the BodyPartController, the part's Transform, the
 * ProjectileController and the world hit point as one message for MessagesManager listeners.
 */
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.WeaponModule;
using UnityEngine;

namespace Assets.Scripts.Events
{
    public class BodyPartHitMessage : IMessageParameter
    {
        public Transform Owner;
        public BodyPartController BodyPartController;
        public Transform BodyPartTransform;
        public ProjectileController ProjectileController;
        public Vector3 HitPoint;

        /// <summary>
        /// The constructor does not set these two fields, so they stay false and 0 unless a sender
        /// assigns them before sending.
        /// </summary>
        public bool IsDisabledBodyPartsDamage;
        public float OverrideDamageValue;

        public BodyPartHitMessage(Transform owner, BodyPartController bodyPartController, Transform bodyPartTransform, ProjectileController projectileController, Vector3 hitPoint)
        {
            Owner = owner;
            BodyPartController = bodyPartController;
            BodyPartTransform = bodyPartTransform;
            ProjectileController = projectileController;
            HitPoint = hitPoint;
        }
    }
}
