using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Scripts.UI.Menu;

public class UpdateVersionPopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _textConponent;
    [SerializeField] private Button _skipButton;
    [SerializeField] private Button _storeButton;
    [SerializeField] private string _iosStorePath;
    [SerializeField] private string _androidStorePath;
    [SerializeField] private string _messageText;

    private void Start()
    {
        _skipButton.onClick.AddListener(SkipVersion);
        _storeButton.onClick.AddListener(OpenStore);
    }

    private void OpenStore()
    {
#if UNITY_IOS
        Application.OpenURL(_iosStorePath);
#else
        Application.OpenURL(_androidStorePath);
#endif
    }

    private void SkipVersion()
    {
        MenuController.Instance.HideMenu(nameof(UpdateVersionPopup));
    }

    public void SetupPopup(string newVersion, string oldVersion)
    {
        // _messageText uses {0} for the new version and {1} for the old one.
        _textConponent.text = string.Format(_messageText, newVersion, oldVersion);
    }
}
