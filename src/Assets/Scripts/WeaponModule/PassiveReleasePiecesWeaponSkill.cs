/*
 * Splits the tracked projectile when it hits a body part or the ground, or when another skill
 * calls Active. Splitting hides the original, spawns one pooled piece per PieceSettings entry next
 * to it with half the skill's Damage, pushes each piece with an impulse, and then destroys the
 * original. The spawned pieces are kept in _releasedPieces. PieceHitMessages for those pieces are
 * counted, and once Pieces.Count hits have arrived a WeaponSkillCompleteMessage is sent. The skill
 * listens on MessagesManager from Awake until OnDestroy.
 */
using System.Collections.Generic;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using QuickPool;
using Scripts.UI.Options;
using UnityEngine;

namespace Assets.Scripts.WeaponModule
{
    public class PassiveReleasePiecesWeaponSkill : BaseWeaponSkill, IMessageListener
    {
        [SerializeField] private bool _isUsable = default;
        
        public GameObject PiecePrefab;
        /// <summary>
        /// Each entry becomes one piece; the list length is also the number of piece hits needed
        /// for completion.
        /// </summary>
        public List<PieceSettings> Pieces;

        public override GameObject ActiveProjectile { get; set; }
        public override float Damage { get; set; }
        public override bool IsActive { get; set; }
        public override bool CanActive { get; set; }
        
        public override bool IsUsable
        {
            get => _isUsable;
            set => _isUsable = value;
        }
        
        [Header("Effects")]
        [SerializeField] private string _activateSFX;

        /// <summary>
        /// Number of this split's pieces that have reported a hit so far.
        /// </summary>
        private int _completePieces = 0;
        private List<GameObject> _releasedPieces = new List<GameObject>();

        private void Awake()
        {
            IsActive = false;
            CanActive = true;
            Listen();
        }
        

        private void OnBodyPartHit(BodyPartHitMessage bodyPartHitMessage)
        {
            if(ActiveProjectile == null || bodyPartHitMessage.ProjectileController.transform != ActiveProjectile.transform) return;
            
            Active();
        }

        private void OnGroundHit(GroundHitMessage groundHitMessage)
        {
            if(ActiveProjectile == null || groundHitMessage.ProjectileController.transform != ActiveProjectile.transform) return;
            
            Active();
        }

        public override void Active()
        {
            if (ActiveProjectile == null || !CanActive || IsActive) return;

            // A new split resets the counter and forgets earlier pieces, so hits from a previous
            // split still in flight no longer count.
            _completePieces = 0;
            _releasedPieces.Clear();

            // Read once, and every piece is offset from this point.
            var projectilePosition = ActiveProjectile.transform.position;

            // The deactivated original stops taking part in physics, so it cannot collide with the
            // pieces spawned where it sits.
            ActiveProjectile.SetActive(false);
            
            for (int i = 0; i < Pieces.Count; i++)
            {
                // Each piece starts 0.25 units along its Direction; Direction (1, 0) places it
                // 0.25 units to the right, and a zero Direction places it at the centre.
                var piece = PoolsManager.Spawn(PiecePrefab,
                        projectilePosition + (Vector3) Pieces[i].Direction * 0.25f, Quaternion.identity);
                // The piece is added before the null check. A null entry is never removed by a
                // hit, so the count then falls short of Pieces.Count and no completion message is
                // sent.
                _releasedPieces.Add(piece);
                
                FindObjectOfType<GameItemsManager>().RegisterItem(piece);
                
                if (piece != null)
                {
                    var rb = piece.GetComponent<Rigidbody2D>();
                    var pieceSprite = piece.transform.GetChild(0).GetComponent<SpriteRenderer>();
                    
                    // E.g. a skill Damage of 10 gives each piece 5.
                    piece.GetComponent<ProjectileController>().Damage = Damage / 2.0f;
                    
                    pieceSprite.enabled = true;
                    rb.simulated = true;
                    // Impulse equals Direction times Speed; pieces spawn with identity rotation,
                    // so relative force here points along Direction in world space. Direction
                    // (0.6, 0.8) with Speed 5 gives (3, 4).
                    rb.AddRelativeForce(Pieces[i].Direction * Pieces[i].Speed, ForceMode2D.Impulse);
                }
                else
                {
                    Debug.Log("piece == null");
                }
            }

            if (!string.IsNullOrEmpty(_activateSFX))
            {
                AudioController.Instance.SoundsManager.PlayOnce(_activateSFX, true);
            }

            // The reference is cleared after destroying, so later hits reported for the original
            // projectile are ignored.
            ActiveProjectile.GetComponent<ProjectileController>().Destroy(false);
            ActiveProjectile = default;
        }

        void OnDestroy()
        {
            StopListening();
        }

        #region IMessageListener implementation

        public void Listen() => MessagesManager.StartListening(this);

        public void OnMessage(IMessageParameter parameter)
        {

            if (parameter is BodyPartHitMessage bodyPartHitMessage)
            {
                OnBodyPartHit(bodyPartHitMessage);
            }

            if (parameter is GroundHitMessage groundHitMessage)
            {
                OnGroundHit(groundHitMessage);
            }

            // Only the pieces of this split are counted, each once; with an empty Pieces list the
            // count never equals zero, so no complete message is sent.
            if (parameter is PieceHitMessage pieceHit && _releasedPieces.Remove(pieceHit.ProjectileController.gameObject))
            {
                _completePieces += 1;
                if (_completePieces == Pieces.Count)
                {
                    MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
                    // Reset so that a stray extra count cannot send completion a second time.
                    _completePieces = 0;
                }
            }
        }

        public void StopListening() => MessagesManager.StopListening(this);
        #endregion
    }
    
    /// <summary>
    /// Serializable so the Pieces list can be edited in the Inspector. Direction is used as is, so
    /// its length scales both the spawn offset and the impulse.
    /// </summary>
    [System.Serializable]
    public class PieceSettings
    {
        public Vector2 Direction;
        public float Speed;

        public PieceSettings(Vector2 direction, float speed)
        {
            Direction = direction;
            Speed = speed;
        }
    }
}
