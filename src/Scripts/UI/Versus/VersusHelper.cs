using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Versus
{
    /// <summary>
    /// The versus screen before a match: icon and name of each fighter. Scene singleton, so its
    /// object must be active when the scene starts.
    /// </summary>
    public class VersusHelper : MonoBehaviour
    {
        [SerializeField] private Image _firstCharacterIcon;
        [SerializeField] private TextMeshProUGUI _firstCharacterName;
        [SerializeField] private Image _secondCharacterIcon;
        [SerializeField] private TextMeshProUGUI _secondCharacterName;

        public static VersusHelper Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void SetCharacters(Sprite firstIcon, string firstName, Sprite secondIcon, string secondName)
        {
            _firstCharacterIcon.sprite = firstIcon;
            _firstCharacterName.text = firstName;
            _secondCharacterIcon.sprite = secondIcon;
            _secondCharacterName.text = secondName;
        }
    }
}
