/*
 * Keeps a single Facebook button in step with the login state, switching its sprite, label and
 * click action between connecting and disconnecting. Start hooks this component's handlers into
 * FacebookManager and then syncs the button with the current IsLoggedIn. After that, the login and
 * logout callbacks update the button, and a click only asks FacebookManager to log in or out.
 */
using Scripts.UI.Menu;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SocialNetworks : MonoBehaviour
{
    [SerializeField] private Button _fbButton;
    [SerializeField] private Sprite _connectImage;
    [SerializeField] private Sprite _disconnectImage;
    [SerializeField] private TextMeshProUGUI _fbLabel;

    private bool _fbIsLoggedIn;

    private void Start()
    {
        // Assigned rather than added, so these handlers replace any that were set before.
        FacebookManager.Instance.OnFbLoggedIn = OnFbLoggedIn;
        FacebookManager.Instance.OnFbLoggedOut = OnFbLoggedOut;
        
        UpdateFacebookState();    
    }

    private void OnFbLoggedIn(bool loggedInManually)
    {
        // The popup appears only for a manual login, so a login that was not manual shows none;
        // logout shows it whenever MenuController exists.
        if( loggedInManually && MenuController.Instance != null)
        {
            MenuController.Instance.ShowFacebookPopup(true);
        }

        // Cleared before adding, so after each update the button holds exactly one action.
        _fbButton.onClick.RemoveAllListeners();

        // A missing sprite leaves the current image unchanged.
        if(_disconnectImage != null)
        {
            _fbButton.image.sprite = _disconnectImage;
        }

        _fbButton.onClick.AddListener(()=> DisconnectFromFacebook());
        _fbLabel.text = "Disconnect from Facebook";
        
    }

    private void OnFbLoggedOut()
    {
       if( MenuController.Instance != null)
        {
            MenuController.Instance.ShowFacebookPopup(false);
        }
        _fbButton.onClick.RemoveAllListeners();

        if(_connectImage != null)
        {
            _fbButton.image.sprite = _connectImage;
        }      

        _fbButton.onClick.AddListener(()=> ConnectToFacebook());
        _fbLabel.text = "Connect to Facebook";
    }

    private void UpdateFacebookState()
    {
        // Read only here; the callbacks update the button but not this field.
        _fbIsLoggedIn = FacebookManager.Instance.IsLoggedIn;
        _fbButton.onClick.RemoveAllListeners();
        
        if (_fbIsLoggedIn)
        {
            if(_disconnectImage != null)
            {
                _fbButton.image.sprite = _disconnectImage;
            }

            _fbButton.onClick.AddListener(()=> DisconnectFromFacebook());
            _fbLabel.text = "Disconnect from Facebook";
        }
        else
        {
            if(_connectImage != null)
            {
                _fbButton.image.sprite = _connectImage;
            }

            _fbButton.onClick.AddListener(()=> ConnectToFacebook());
            _fbLabel.text = "Connect to Facebook";
        }
    }

    public void ConnectToFacebook()
    {
        FacebookManager.Instance.LogInFacebook();
    }

    public void DisconnectFromFacebook()
    {
        FacebookManager.Instance.LogOutFacebook();
    }
}
