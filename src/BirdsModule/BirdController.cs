using Assets.Scripts.Events;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.MessagesSystem;
using BirdsModule.Enums;
using QuickPool;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BirdsModule
{
    /// <summary>
    /// A pooled target of the birds hunt (a dove or a bonus): it flies straight across the sky
    /// from one border to the other and goes back to the pool when it gets there or is hit. A hit
    /// grants its bonuses.
    /// </summary>
    public class BirdController : MonoBehaviour, IMessageListener
    {
        [SerializeField] private BirdType _birdType;
        [SerializeField] private int _moneyBonus;
        [SerializeField] private int _timeBonus;
        [SerializeField] private int _pointsBonus;
        /// <summary>
        /// World units per second.
        /// </summary>
        [SerializeField] private float _speed = 3f;

        private bool _isFlying;
        private bool _isFrozen;
        private float _targetX;
        private Vector3 _direction;

        public BirdType BirdType => _birdType;
        public int CurrentMoneyBonus => _moneyBonus;
        public int CurrentTimeBonus => _timeBonus;
        public int CurrentPointsBonus => _pointsBonus;

        private void Awake()
        {
            // Projectiles find birds by this tag when their trigger touches the bird's collider.
            gameObject.tag = "Bird";
            GetComponent<Collider2D>().isTrigger = true;
        }

        private void Start()
        {
            Listen();
        }

        private void Update()
        {
            if (!_isFlying || _isFrozen)
            {
                return;
            }

            transform.position += _direction * (_speed * Time.deltaTime);

            if ((transform.position.x - _targetX) * _direction.x >= 0f)
            {
                gameObject.Despawn();
            }
        }

        /// <summary>
        /// Starts at a random border and flies to the other one, at a random height in the top
        /// screenPercentage of the camera's view.
        /// </summary>
        public void Initialize(float screenPercentage, float leftX, float rightX)
        {
            bool fromLeft = Random.Range(0, 2) == 0;
            _direction = fromLeft ? Vector3.right : -Vector3.right;
            _targetX = fromLeft ? rightX : leftX;

            Camera camera = Camera.main;
            float cameraHeight = camera.GetCameraHeightInUnits();
            float top = camera.transform.position.y + cameraHeight / 2f;
            float height = Random.Range(top - cameraHeight * screenPercentage, top);

            transform.position = new Vector3(fromLeft ? leftX : rightX, height, 0f);
            _isFlying = true;
        }

        /// <summary>
        /// A frozen bird hangs where it is until unfrozen.
        /// </summary>
        public void SetFreezeState(bool isFrozen)
        {
            _isFrozen = isFrozen;
        }

        private void OnSpawn()
        {
            _isFlying = false;
            _isFrozen = false;
        }

        private void OnDespawn()
        {
            _isFlying = false;
        }

        public void Listen()
        {
            MessagesManager.StartListening(this);
        }

        public void OnMessage(IMessageParameter parameter)
        {
            var birdHitMessage = parameter as BirdHitMessage;
            // Every bird hears the broadcast, so only the one that was hit leaves.
            if (birdHitMessage != null && birdHitMessage.BirdController == this && gameObject.activeSelf)
            {
                gameObject.Despawn();
            }
        }

        public void StopListening()
        {
            MessagesManager.StopListening(this);
        }

        private void OnDestroy()
        {
            StopListening();
        }
    }
}
