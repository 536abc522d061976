/*
 * Shows one of two Facebook status popups, connected or disconnected, and wires each popup's
 * confirm button to close it.
 */
using Scripts.UI.Menu;
using UnityEngine;
using UnityEngine.UI;

public class FacebookPopupPresenter : MonoBehaviour
{
	[SerializeField] private GameObject _connectedPopup;
	[SerializeField] private GameObject _disconnectedPopup;
	[SerializeField] private Button _connectedConfirmButton;
	[SerializeField] private Button _disconnectedConfirmButton;

	private void Start()
	{
		// Both popups start hidden until ShowFacebookPopup is called.
		_connectedPopup.SetActive( false );
		_disconnectedPopup.SetActive( false );

		if (_connectedConfirmButton != null)
		{
			// MenuController is told first when it exists, then the popup hides itself either way.
			_connectedConfirmButton.onClick.AddListener( () =>
			{
				if (MenuController.Instance != null)
				{
					MenuController.Instance.HideFacebookPopup();
				}

				_connectedPopup.SetActive( false );
			} );
		}

		if (_disconnectedConfirmButton != null)
		{
			_disconnectedConfirmButton.onClick.AddListener( () =>
			{
				if (MenuController.Instance != null)
				{
					MenuController.Instance.HideFacebookPopup();
				}

				_disconnectedPopup.SetActive( false );
			} );
		}
	}

	public void ShowFacebookPopup( bool isConnected )
	{
		// Only the matching popup is activated; the other keeps its current state.
		if (isConnected)
		{
			_connectedPopup.SetActive( true );
		}
		else
		{
			_disconnectedPopup.SetActive( true );
		}
	}
}
