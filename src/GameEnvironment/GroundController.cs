/*
 * Component that exposes one assignable Transform, GroundProjectilesParent, to other code.
 */
using UnityEngine;
using WeaponModule;

namespace GameEnvironment
{
    public class GroundController : MonoBehaviour
    {
        public Transform GroundProjectilesParent;
    }
}
