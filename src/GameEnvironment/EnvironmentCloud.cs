/*
 * Per-cloud state that CloudsController reads and writes: the sprite, speed, direction, and
 * elapsed versus target lifetime in seconds.
 */
using UnityEngine;

namespace GameEnvironment
{
    public class EnvironmentCloud : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _spriteRenderer;
        public SpriteRenderer SpriteRenderer => _spriteRenderer;

        public float Speed;
        public Vector2 MovementDirection;

        public float TargetLifeTime;
        public float LifeTime;
    }
}
