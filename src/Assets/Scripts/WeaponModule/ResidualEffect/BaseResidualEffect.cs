/*
 * Base MonoBehaviour for residual effects; Awake, Start and ExecuteEffect are empty virtual hooks
 * that subclasses override, calling base first.
 */
using UnityEngine;
using Assets.Scripts.WeaponModule.Interfaces;

namespace Assets.Scripts.WeaponModule.ResidualEffect
{
    public abstract class BaseResidualEffect : MonoBehaviour, IWeaponResidualEffect
    {
        protected virtual void Awake()
        {
            
        }

        protected virtual void Start()
        {
            
        }

        public virtual void ExecuteEffect()
        {
            
        }
    }
}
