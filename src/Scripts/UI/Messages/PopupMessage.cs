/*
 * Shows a modal popup message. Show turns on the chest mask, locks user input, opens the
 * "PopupMenu" menu and sets the text; the OK button calls Hide, which reverses those steps.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using InputModule;
using Scripts.UI.Menu;

namespace Scripts.UI.Messages
{
    public class PopupMessage : MonoBehaviour
    {
        [SerializeField] private Button _okButton;
        public GameObject ChestSpriteMask;
        [SerializeField] private TextMeshProUGUI _messageTMUGUI;
        public Button OkButton => _okButton;

        private void Awake()
        {
            // Clearing listeners first leaves Hide as the only click handler this code adds.
            _okButton.onClick.RemoveAllListeners();
            _okButton.onClick.AddListener(() =>
            {
                Hide();
            });
        }

        public void Show(string message)
        {
            ChestSpriteMask.SetActive(true);
            // Input stays locked until Hide runs.
            UserInputManager.Instance.SetInputLockedState(true);
            MenuController.Instance.ShowMenu("PopupMenu");
            SetMessage(message);
        }

        public void Hide()
        {
            ChestSpriteMask.SetActive(false);
            MenuController.Instance.HideMenu("PopupMenu");
            UserInputManager.Instance.SetInputLockedState(false);
        }

        private void SetMessage(string messageText)
        {
            _messageTMUGUI.text = messageText;
        }
    }
}
