/*
 * Component holding one Inspector-set float, Value, with no behaviour of its own.
 */
using UnityEngine;
using WeaponModule;

namespace Assets.Scripts.WeaponModule
{
    public class WeaponDamageMultiplier : MonoBehaviour
    {
        public float Value;
    }
}
