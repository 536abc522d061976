/*
 * Collider-side relay: each part of a projectile forwards its trigger contacts to the assigned
 * ProjectileController together with its own behaviour flags, so different parts of one projectile
 * can stick or hide differently.
 */
using UnityEngine;

namespace Assets.Scripts.WeaponModule
{
    public class ProjectilePart : MonoBehaviour
    {
        [SerializeField] private ProjectileController _projectileController;

        public bool WeaponIsSharp = true;
        public bool HideWhenHitCharacter;
        public bool StuckWhenHitGround;
        public bool StuckWhenHitCharacter;
        public bool StuckWithHeadPart;

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Parts without an assigned controller, or whose controller was destroyed, ignore contacts.
            if (_projectileController != null)
                _projectileController.TriggerEnter(collision, this);
        }
    }
}
