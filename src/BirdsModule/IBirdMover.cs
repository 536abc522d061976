/*
 * Initialize takes vertical bounds and a start position, and Move steps a transform along a
 * direction.
 */
using UnityEngine;

namespace BirdsModule
{
    public interface IBirdMover
    {
        void Initialize(float minYPos, float maxYPos, Vector3 currentPos);
        void Move(Transform transform, Vector3 direction);
    }
}
