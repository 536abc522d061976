/*
 * Tracks a character's health between 0 and a serialized maximum and reports changes through two
 * callbacks, one with absolute values and one with percentages, plus a one-shot death callback.
 * Awake fills health to the maximum, which overwrites the serialized current value at start. The
 * percent-based methods convert to absolute amounts and go through AddHealth or RemoveHealth,
 * which clamp and raise the events. SetHealth assigns its value directly. The immortal flag blocks
 * only RemoveHealth and its percent form.
 */
using System;
using UnityEngine;

namespace CharacterModule
{
    public class CharacterHealth : MonoBehaviour
    {
        [SerializeField] private float _maxCharacterHealth;
        [SerializeField] private float _currentCharacterHealth;

        [SerializeField] private bool _immortal;

        /// <summary>
        /// Both change callbacks receive (previous, new) and fire on every call that gets through,
        /// even when the value is unchanged.
        /// </summary>
        public Action<float, float> OnCharacterHealthChanged;
        public Action<float, float> OnCharacterHealthChangedPercent;
        public Action OnCharacterDead;

        public float MaxCharacterHealth => _maxCharacterHealth;
        public float CurrentCharacterHealth => _currentCharacterHealth;
        /// <summary>
        /// Percent of maximum on a 0–100 scale; for example 50 of 200 gives 25. A zero maximum
        /// yields NaN or infinity from the float division.
        /// </summary>
        public float CurrentCharacterHealthPercent => _currentCharacterHealth / _maxCharacterHealth * 100;

        private void Awake()
        {
            _currentCharacterHealth = _maxCharacterHealth;
        }

        public void AddHealth(float amount)
        {
            float prevHealth = _currentCharacterHealth;
            // Captured before the change so the callbacks can report the old values.
            float prevHealthPercent = CurrentCharacterHealthPercent;

            _currentCharacterHealth += amount;

            // Over-healing is clamped; for example 180 + 50 with a 200 maximum ends at 200.
            if(_currentCharacterHealth > _maxCharacterHealth)
            {
                _currentCharacterHealth = _maxCharacterHealth;
            }

            // Death fires once, when health reaches 0 (exactly or below) from above it; later
            // calls at 0 only clamp.
            if(_currentCharacterHealth <= 0)
            {
                _currentCharacterHealth = 0;

                if (prevHealth > 0)
                {
                    OnCharacterDead?.Invoke();
                }
            }

            OnCharacterHealthChanged?.Invoke(prevHealth, _currentCharacterHealth);
            OnCharacterHealthChangedPercent?.Invoke(prevHealthPercent, CurrentCharacterHealthPercent);
        }

        public void RemoveHealth(float amount)
        {
            // While immortal the call is ignored entirely and no callbacks fire.
            if (!_immortal)
            {
                float prevHealth = _currentCharacterHealth;
                float prevHealthPercent = CurrentCharacterHealthPercent;

                _currentCharacterHealth -= amount;

                // Reachable only with a negative amount, which acts as healing and is capped like
                // in AddHealth.
                if (_currentCharacterHealth > _maxCharacterHealth)
                {
                    _currentCharacterHealth = _maxCharacterHealth;
                }

                if (_currentCharacterHealth <= 0)
                {
                    _currentCharacterHealth = 0;

                    if (prevHealth > 0)
                    {
                        OnCharacterDead?.Invoke();
                    }
                }

                OnCharacterHealthChanged?.Invoke(prevHealth, _currentCharacterHealth);
                OnCharacterHealthChangedPercent?.Invoke(prevHealthPercent, CurrentCharacterHealthPercent);
            }
        }

        public void AddHealthPercent(float amountPercent)
        {
            // Percent of maximum, not of current health: 10 with a 200 maximum adds 20.
            var amount = (amountPercent / 100) * _maxCharacterHealth;
            AddHealth(amount);
        }

        public void RemoveHealthPercent(float amountPercent)
        {
            var amount = (amountPercent / 100) * _maxCharacterHealth;
            RemoveHealth(amount);
        }

        public void SetImmortal(bool value)
        {
            _immortal = value;
        }

        public void SetHealth(float healthPercent)
        {
            var prevHealth = _currentCharacterHealth;
            float prevHealthPercent = CurrentCharacterHealthPercent;

            // No clamping, and the death callback is not raised even at 0 or below; for example 50
            // with a 200 maximum sets 100.
            _currentCharacterHealth = (healthPercent / 100) * _maxCharacterHealth;

            OnCharacterHealthChanged?.Invoke(prevHealth, _currentCharacterHealth);
            OnCharacterHealthChangedPercent?.Invoke(prevHealthPercent, CurrentCharacterHealthPercent);
        }
    }
}
