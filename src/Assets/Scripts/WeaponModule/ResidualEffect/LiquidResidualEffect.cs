/*
 * A pooled splash that reacts only to its first collision. It turns its up axis to the contact
 * normal, grows from half to full scale in 0.2 s, then shrinks to zero over _hideTime and despawns
 * back into the pool. On despawn it restores its scale and _canHide for reuse. While _canHide is
 * false, further collisions cannot restart the tweens.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using QuickPool;
using UnityEngine;

namespace Assets.Scripts.WeaponModule.ResidualEffect
{
    public class LiquidResidualEffect : BaseResidualEffect
    {
        /// <summary>
        /// Seconds the shrink-to-nothing tween lasts before despawn.
        /// </summary>
        [SerializeField] private float _hideTime = 3;
        
        private Vector2 _normal;
        private bool _canHide = true;

        protected override void Awake()
        {
            base.Awake();
            
            // Awake runs once per instance, so pool reuse depends on the despawn callback
            // resetting this scale.
            transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
        }

        public override void ExecuteEffect()
        {
            base.ExecuteEffect();
        }

        private void OnSpawn()
        {
            
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision != null && collision.contacts.Length > 0)
            {
                if (_canHide)
                {
                    var normal = collision.contacts[0].normal;

                    _normal = normal;
                    // Keeps the forward axis and turns the up axis toward the surface normal.
                    transform.rotation = Quaternion.LookRotation(transform.forward, normal);
                    transform.DOScale(Vector3.one, 0.2f).onComplete += () =>
                    {
                        transform.DOScale(Vector3.zero, _hideTime).onComplete += () =>
                        {
                            gameObject.Despawn();
                            _canHide = true;
                            transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
                        };
                    };
                    // Blocks any later collision until the despawn callback sets the flag again.
                    _canHide = false;
                }
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.magenta;
            // Shows the last contact normal in the Scene view.
            Debug.DrawRay(transform.position, _normal, Color.magenta, 100);
        }
    }
}
