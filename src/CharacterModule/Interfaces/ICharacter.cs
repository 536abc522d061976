/*
 * Contract through which game code drives one character without knowing its concrete class.
 * Callers move the character between CharacterState values and are told of changes through
 * OnCharacterStateChanged. The contract also covers equipping and showing the weapon and its
 * skill, the hand transforms that hold the weapon, and animations and faces. Colliders, network
 * status and the ragdoll event complete the set.
 */
using CharacterModule.Enums;
using System;
using UnityEngine;
using WeaponModule.Interfaces;

namespace CharacterModule.Interfaces
{
    public interface ICharacter
    {
        CharacterState CurrentCharacterState { get; }

        CharacterHealth HealthComponent { get; }

        Transform CharacterTransform { get; }

        Transform PrimaryHandleTransform { get; set; }

        Transform SecondaryHandleTransform { get; set; }

        Transform CurrentWeaponProjectile { get; }

        /// <summary>
        /// This is a settable Action property, not an event, so any holder can replace or clear all
        /// subscribers with one assignment.
        /// </summary>
        Action<CharacterState> OnCharacterStateChanged { get; set; }

        float MaxForceRadius { get; set; }

        bool CanShoot { get; set; }

        bool IsNetworkCharacter { get; }

        bool WeaponHasUsableSkill { get; }

        void BodyExplode();

        void EnablePostionCorrection(bool enable);

        void DisableDragHelper(bool disabled);

        void SetCharacterColliding(bool enableColliders);

        void SetCharacterDirection(bool facingRight);

        void SetCharacterFace(FaceStateType faceType);

        void ChangeCharacterState(CharacterState newState);

        void EnableSpecialBetweenShoots(bool enable);

        void EquipWeapon(IWeapon weapon);

        void ShowWeapon();

        void HideWeapon();

        IWeapon GetWeapon();

        string GetOppositePlayerTag();

        CharacterAnimation PlayAnimation(AnimationState animation);

        AnimationState GetCurrentAnimation();

        void SetIsNetworkCharacter(bool isNetwork);

        void ShowDragHelpers(bool show);

        IWeaponSkill GetWeaponSkill();

        void SelfDestroy();

        /// <summary>
        /// Unlike OnCharacterStateChanged, this is an event, so outside code can only add or remove
        /// its own handlers.
        /// </summary>
        event Action OnRagdollActivatedEvent;
    }
}
