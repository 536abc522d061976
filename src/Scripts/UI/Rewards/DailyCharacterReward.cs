/*
 * Shows a character won as a daily reward and unlocks it through the hero selector; its claim
 * button closes both the character panel and the daily reward panel.
 */
using Scripts.UI.HeroSelection;
using Scripts.UI.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Rewards
{
    public class DailyCharacterReward : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private TextMeshProUGUI _name;
        [SerializeField] private Button _claimButton;
        [SerializeField] private HeroSelector _heroSelector;
        
        private void Start()
        {
            if(_claimButton == null) return;
            
            // Drops any runtime listeners added earlier so that claiming only closes the two
            // panels.
            _claimButton.onClick.RemoveAllListeners();
            _claimButton.onClick.AddListener(() =>
            {
                MenuController.Instance.HideCharacterReward();
                MenuController.Instance.HideDailyReward();
            });
        }

        public void SetCharacter(Sprite icon, string name, string id)
        {
            // The unlock happens as soon as the character is shown, before the player presses
            // claim.
            _heroSelector.UnlockCharacter(id);
            _image.sprite = icon;
            _name.text = name;
        }
    }
}
