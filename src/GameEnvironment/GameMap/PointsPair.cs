/*
 * Serializable pair of left and right spawn Transforms, returned by Map's spawn-point methods.
 */
using System;
using UnityEngine;

namespace GameEnvironment.GameMap
{
    [Serializable]
    public class PointsPair
    {
        public Transform LeftPoint;
        public Transform RightPoint;
    }
}
