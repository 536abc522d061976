/*
 * Handles the leave-battle popup: Stay just closes it, and Leave closes it and the in-game
 * options, then finishes the game mode.
 */
using GameManagment;
using Scripts.UI.Menu;
using UnityEngine;
using UnityEngine.UI;

public class PvpLeaveBattlePopup : MonoBehaviour
{
	[SerializeField] private Button _leaveButton;
	[SerializeField] private Button _stayInGameButton;

	private void Start()
	{
		_leaveButton.onClick.AddListener( OnLeaveGameClicked );
		_stayInGameButton.onClick.AddListener( OnStayInGameClicked );
	}

	private void OnStayInGameClicked()
	{
		MenuController.Instance.HideLeaveBattlePopup();
	}

	private void OnLeaveGameClicked()
	{
		// Both menus are hidden before FinishGameMode(true) runs.
		MenuController.Instance.HideInGameOptions();
		MenuController.Instance.HideLeaveBattlePopup();
		GameManager.Instance.FinishGameMode( true );
	}
}
