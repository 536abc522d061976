/*
 * Splits a projectile in flight into a fan of pooled pieces. Active spawns _piecesToSpawn pieces
 * at the projectile's position, rotates each one evenly around the Z axis, pushes it along its own
 * up direction, and then hides the original. Each piece sends a PieceHitMessage when it lands.
 * OnMessage counts those messages for pieces from the latest split and, once all of them have
 * reported, sends WeaponSkillCompleteMessage two frames later. If the projectile hits ground or a
 * body part before splitting, completion is sent at once instead.
 */
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.WeaponModule.Interfaces;
using Scripts.UI.Options;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.WeaponModule
{
    public class CardWeaponSkill : BaseWeaponSkill, IMessageListener
    {
        [SerializeField] private bool _isUsable;
        /// <summary>
        /// Active divides 360 by this value. With zero, no pieces spawn, no piece ever reports, and
        /// so no completion message is sent for the split.
        /// </summary>
        [SerializeField] private int _piecesToSpawn = 3;
        [SerializeField] private GameObject _pieceGameObject;

        public LayerMask LayerMask;
        public float Power = 5f;

        [Header("Effects")]
        [SerializeField] private string _activateSFX;

        /// <summary>
        /// Number of pieces expected from the current split; OnMessage compares _completePieces
        /// against it.
        /// </summary>
        private int _piecesCount;
        private int _completePieces;
        /// <summary>
        /// Pieces from the latest split that have not yet reported. Removing a piece when it
        /// reports makes duplicate reports from one piece count once, and ignores pieces from
        /// earlier splits because the list is cleared on each Active.
        /// </summary>
        private List<GameObject> _waitingPieces = new List<GameObject>();

        public override GameObject ActiveProjectile { get; set; }
        public override float Damage { get; set; }
        public override bool IsActive { get; set; }
        public override bool CanActive { get; set; }
        public override bool IsUsable { get => _isUsable; set => _isUsable = value; }

        private void Awake()
        {
            IsActive = false;
            CanActive = true;
            Listen();
        }

        /// <summary>
        /// A direct hit before the split ends the skill immediately.
        /// </summary>
        private void OnBodyPartHit(BodyPartHitMessage bodyPartHitMessage)
        {
            if (ActiveProjectile == null ||
                bodyPartHitMessage.ProjectileController.transform != ActiveProjectile.transform)
            {
                return;
            }

            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));

            ActiveProjectile = null;
        }

        private void OnGroundHit(GroundHitMessage groundHitMessage)
        {
            if (ActiveProjectile == null ||
                groundHitMessage.ProjectileController.transform != ActiveProjectile.transform)
            {
                return;
            }

            // Same outcome as a body-part hit: completion is sent and the projectile reference is
            // dropped.
            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));

            ActiveProjectile = null;
        }

        public override void Active()
        {
            // Same guard as the other skills. IsActive is not set in this class, so here the guard
            // rests on ActiveProjectile and CanActive.
            if (ActiveProjectile == null ||
                CanActive == false ||
                IsActive == true)
            {
                return;
            }

            _completePieces = 0;
            Vector3 triggerPos = ActiveProjectile.transform.position;
            // Example: with 3 pieces the angle step is 120, so the pieces face 0, 120 and 240
            // degrees.
            float anglePerSpawnAngle = 360f / _piecesToSpawn;
            _piecesCount = _piecesToSpawn;

            GameItemsManager gameItemsManager = FindObjectOfType<GameItemsManager>();

            _waitingPieces.Clear();

            for (int i = 0; i < _piecesToSpawn; i++)
            {
                // Pieces come from QuickPool rather than Instantiate. The steps below re-enable
                // each piece's visuals, renderer and physics.
                GameObject piece = QuickPool.Extentions.Spawn(_pieceGameObject, triggerPos, Quaternion.Euler(0.0f, 0.0f, anglePerSpawnAngle * i));
                _waitingPieces.Add(piece);
                ProjectileController pieceProjectileController = piece.GetComponent<ProjectileController>();
                // Every piece is registered with GameItemsManager, including one that has no
                // ProjectileController.
                gameItemsManager.RegisterItem(piece);
                if (pieceProjectileController != null)
                {
                    // Each piece carries half the skill's Damage; for example, Damage 10 gives 5
                    // per piece.
                    pieceProjectileController.Damage = Damage / 2f;
                    Rigidbody2D pieceRigidbody = piece.GetComponent<Rigidbody2D>();
                    // Expects the piece's sprite on its first child.
                    SpriteRenderer pieceRenderer = piece.transform.GetChild(0).GetComponent<SpriteRenderer>();
                    // Detaches the piece from any parent so it moves freely in world space.
                    piece.transform.parent = null;
                    pieceProjectileController.EnableVisuals(true);
                    pieceRenderer.enabled = true;

                    pieceRigidbody.simulated = true;
                    // AddRelativeForce pushes along local up, so the Z rotation given at spawn
                    // sets each piece's direction. Power is the size of the impulse.
                    pieceRigidbody.AddRelativeForce(Vector2.up * Power, ForceMode2D.Impulse);
                }
            }

            if (!string.IsNullOrEmpty(_activateSFX))
            {
                AudioController.Instance.SoundsManager.PlayOnce(_activateSFX, true);
            }

            // The original projectile is hidden and released, so completion now depends on the
            // pieces reporting.
            ActiveProjectile.SetActive(false);
            ActiveProjectile = null;
        }

        private void OnDestroy()
        {
            StopListening();
        }

        public void Listen()
        {
           MessagesManager.StartListening(this);
        }

        public void OnMessage(IMessageParameter parameter)
        {
            BodyPartHitMessage bodyPartHitMessage = parameter as BodyPartHitMessage;
            if (bodyPartHitMessage != null)
            {
                OnBodyPartHit(bodyPartHitMessage);
            }

            GroundHitMessage groundHitMessage = parameter as GroundHitMessage;
            if (groundHitMessage != null)
            {
                OnGroundHit(groundHitMessage);
            }

            PieceHitMessage pieceHitMessage = parameter as PieceHitMessage;
            if (pieceHitMessage != null)
            {
                if (pieceHitMessage.ProjectileController != null)
                {
                    // Remove returns false for unknown or already counted pieces, so only the
                    // first report of each current piece advances the count.
                    if (_waitingPieces.Remove(pieceHitMessage.ProjectileController.gameObject) == true)
                    {
                        _completePieces++;
                        Debug.Log($"Peace hit msg {_completePieces} of {_piecesCount}");
                        if (_completePieces == _piecesCount)
                        {
                            // The counter is reset at once, so further messages cannot start a
                            // second delayed completion.
                            StartCoroutine(SendCompleteMessageAfterDelay());
                            _completePieces = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Yields twice so the completion message goes out two frames after the last piece
        /// reported, not inside the hit that delivered that report.
        /// </summary>
        private IEnumerator SendCompleteMessageAfterDelay()
        {
            yield return null;
            yield return null;
            MessagesManager.SendMessage(new WeaponSkillCompleteMessage(this));
        }

        public void StopListening()
        {
            MessagesManager.StopListening(this);
        }
    }
}
