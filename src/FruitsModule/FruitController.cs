/*
 * Drives a pooled fruit object that reacts to hit messages from the message system. Awake and
 * OnSpawn cache components and roll the money bonus; OnSpawn also returns the fruit to a visible
 * kinematic trigger. A FruitHitMessage naming this fruit hides it, stops its physics, plays its
 * particles and despawns it once they finish. Any BodyPartHitMessage, whichever fruit, makes it a
 * solid dynamic body and despawns it after a fixed delay.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using QuickPool;
using UnityEngine;
using Random = UnityEngine.Random;

namespace FruitsModule
{
	public class FruitController : MonoBehaviour, IMessageListener
	{
		[SerializeField] private float _destroyDelayAfterHitBody = 3f;
		[SerializeField] private int _minMoneyBonus = 5;
		[SerializeField] private int _maxMoneyBonus = 5;
		[HideInInspector]
		public int CurrentMoneyBonus;
		private ParticleSystem _particleSystem;
		private Rigidbody2D _rigidbody2D;
		private Renderer _render;
	    private Collider2D _collider2D;

		private void Awake()
		{
			// Integer Random.Range excludes the maximum, so 5 to 10 gives 5 to 9; with equal
			// bounds, such as the default 5 and 5, it returns 5.
			CurrentMoneyBonus = Random.Range(_minMoneyBonus, _maxMoneyBonus);
		    _particleSystem = GetComponentInChildren<ParticleSystem>();
			_render = GetComponent<SpriteRenderer>();
            _rigidbody2D = GetComponent<Rigidbody2D>();
		    _collider2D = GetComponent<Collider2D>();
        }

		private void Start()
		{
			Listen();
		}

	    private void OnSpawn()
	    {
	        // Restores the kinematic trigger state, since a body-part hit switches physics on.
	        ActivePhysics(false);
	        _rigidbody2D.velocity = Vector2.zero;
	        _render.enabled = true;
	        _rigidbody2D.simulated = true;
            CurrentMoneyBonus = Random.Range(_minMoneyBonus, _maxMoneyBonus);
            _particleSystem = GetComponentInChildren<ParticleSystem>();
	        _render = GetComponent<SpriteRenderer>();
	        _rigidbody2D = GetComponent<Rigidbody2D>();
	        _collider2D = GetComponent<Collider2D>();
        }

		public void OnBodyPartHit(BodyPartHitMessage bodyPartHitMessage)
		{
		    ActivePhysics(true);
            // Unity refuses to start a coroutine on an inactive object, so the despawn only starts
            // while active.
            if (gameObject.activeSelf)
            {
                StartCoroutine(Destroy(_destroyDelayAfterHitBody));
            }
        }

		public void OnFruitHit(FruitHitMessage fruitHitMessage)
		{
			if (fruitHitMessage.FruitController != this)
			{
				return;
			}

			_render.enabled = false;
			_rigidbody2D.simulated = false;
			_particleSystem.Play();

            if (gameObject.activeSelf)
            {
                // Waits the particle duration plus the longest start lifetime, for example 1 + 2 =
                // 3 seconds, so the last particles can play out.
                StartCoroutine(Destroy(_particleSystem.main.duration + _particleSystem.main.startLifetime.constantMax));
            }
        }

	    private void ActivePhysics(bool active)
	    {
	        // True makes a dynamic body with a solid collider; false makes a kinematic trigger.
	        _rigidbody2D.isKinematic = !active;
	        _collider2D.isTrigger = !active;
	    }

	    private IEnumerator Destroy(float delay)
		{
			yield return new WaitForSeconds(delay);

			gameObject.Despawn();
        }

		public void Listen()
		{
			MessagesManager.StartListening(this);
		}

		public void OnMessage(IMessageParameter parameter)
		{
			var fruitHitMessage = parameter as FruitHitMessage;
			if (fruitHitMessage != null)
			{
				OnFruitHit(fruitHitMessage);
			}

			var bodyPartHit = parameter as BodyPartHitMessage;
			if (bodyPartHit != null)
			{
				OnBodyPartHit(bodyPartHit);
			}
		}

		public void StopListening()
		{
			MessagesManager.StopListening(this);
		}

		/// <summary>
		/// Unregisters so the message system stops sending to a destroyed fruit.
		/// </summary>
		private void OnDestroy()
		{
			StopListening();
		}
	}
}
