/*
 * Spawn position and horizontal movement direction for one cloud, built by
 * CloudsController.GetRandomPoint.
 */
using UnityEngine;

namespace GameEnvironment
{
    public class CloudSettings
    {
        public Vector2 Position;
        public Vector3 MovementDirection;
    }
}
