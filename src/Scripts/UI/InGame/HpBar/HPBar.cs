using CharacterModule;
using CharacterModule.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.InGame.HpBar
{
    /// <summary>
    /// A fighter's bar: icon, name and health (the fill amount of _healthFill, 0 to 1), kept in
    /// step with the fighter's health until another fighter is attached.
    /// </summary>
    public class HPBar : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private Image _healthFill;

        private CharacterHealth _health;

        public void AttachPlayer(ICharacter character, Sprite icon, string characterName)
        {
            Detach();
            _icon.sprite = icon;
            _nameText.text = characterName;
            _health = character.HealthComponent;
            _health.OnCharacterHealthChangedPercent += OnHealthChanged;
            SetHealth(_health.CurrentCharacterHealthPercent);
        }

        private void OnHealthChanged(float previousPercent, float percent)
        {
            SetHealth(percent);
        }

        private void SetHealth(float percent)
        {
            _healthFill.fillAmount = percent / 100f;
        }

        /// <summary>
        /// A destroyed fighter takes its handlers with it, so only a living one is unsubscribed.
        /// </summary>
        private void Detach()
        {
            if (_health != null)
            {
                _health.OnCharacterHealthChangedPercent -= OnHealthChanged;
            }
            _health = null;
        }

        private void OnDestroy()
        {
            Detach();
        }
    }
}
