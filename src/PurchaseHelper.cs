/*
 * Fills and runs the purchase popup for one character, priced in either in-game coins or real
 * money. SetCharacter stores the character and configures the confirm button and its listener, and
 * PurchaseCharacter carries out the chosen purchase. Coin purchases complete at once. Real-money
 * purchases go through GameIAPManager and show a loader until the success or error callback
 * arrives for the same character id, or until the app resumes from pause.
 */
using Purchases;
using Scripts.UI.HeroSelection;
using Scripts.UI.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PurchaseHelper : MonoBehaviour
{
    
    [SerializeField] private Image _heroIcon;
    [SerializeField] private TextMeshProUGUI _name;
    [SerializeField] private TextMeshProUGUI _purchaseText;
    [SerializeField] private Button _confirmButton;
    [SerializeField] private Button _closeButton;
    [SerializeField] private GameObject _loader;
    
    /// <summary>
    /// Tracks whether the loader is shown, so OnApplicationPause resets only an active wait.
    /// </summary>
    private bool _isLoadingActive;

    private Button.ButtonClickedEvent _event;
    /// <summary>
    /// The character last passed to SetCharacter; the IAP callbacks compare its Id and ignore
    /// results for other characters.
    /// </summary>
    private CharacterData _character;

    private void Start()
    {
        _closeButton.onClick.AddListener(() =>
        {
            MenuController.Instance.HideMenu("PurchaseMenu");
        });
    }

    public void SetCharacter(CharacterData character, bool buyForRealCurrency)
    {
        _character = character;
        _heroIcon.sprite = character.Icon;
        _name.text = character.Name;
        // Clears the previous character's purchase action before any new one is added.
        _confirmButton.onClick.RemoveAllListeners();

        SetActiveLoading(false);

        if (!buyForRealCurrency)
        {
            _purchaseText.text = $"Buy for {character.GameCurrencyPrice} coins";

            // Example: a price of 500 with 400 coins leaves the button disabled with no listener;
            // with 500 coins the purchase is allowed.
            if (character.GameCurrencyPrice <= CurrencyManager.Instance.CurrentCurrency)
            {
                _confirmButton.GetComponentInChildren<TextMeshProUGUI>().text = "Buy";
                _confirmButton.interactable = true;
                _confirmButton.onClick.AddListener(() => { PurchaseCharacter(character.Id, false); });
            }
            else
            {
                _confirmButton.interactable = false;
                _confirmButton.GetComponentInChildren<TextMeshProUGUI>().text = "Not enough coins";
            }
        }
        else
        {
            _confirmButton.GetComponentInChildren<TextMeshProUGUI>().text = "Buy";

            float priceCharacter;
            _purchaseText.text = GameIAPManager.Instance.GetPriceLabelButtonTextForCharacter(character.Id, out priceCharacter);
            // Enabled only when the store reports a positive price and some network is reachable;
            // the listener is added either way.
            _confirmButton.interactable = priceCharacter > 0 && Application.internetReachability != NetworkReachability.NotReachable;
            _confirmButton.onClick.AddListener(() => { PurchaseCharacter(character.Id, true); });
        }
    }

    private void OnApplicationPause(bool isPaused)
    {
        // If the app returns from pause while still waiting, the loader is dropped and the buttons
        // come back, so the player can confirm or close again.
        if(!isPaused && _isLoadingActive && gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            SetActiveLoading(false);
        }
    }

    private void PurchaseCharacter(string characterID, bool realCurrency)
    {
        var characterData = GameManagment.GameDataBase.Instance.Data.Characters
            .Find(x => x.Id == characterID);

        if(characterData != null)
        {
            if (!realCurrency)
            {
                // Coins are removed before the character is unlocked and marked bought, and the
                // popup closes right after.
                CurrencyManager.Instance.RemoveCurrency(characterData.GameCurrencyPrice, "BuyCharacter");
                GameObject.Find("СharacterRoulette").GetComponent<HeroSelector>().UnlockCharacter(characterID);
                characterData.BuyCharacter();
                MenuController.Instance.HideMenu("PurchaseMenu");
            }
            else
            {
                // The loader appears only if TryBuyCharacter returns true; a false return leaves
                // the popup as it was.
                if (GameIAPManager.Instance.TryBuyCharacter(characterData.Id, CharacterBuySuccessCallback, CharacterBuyErrorCallback))
                {
                    SetActiveLoading(true);
                }
            }
        }
    }

    private void SetActiveLoading(bool active)
    {
        _loader.SetActive(active);
        _isLoadingActive = active;
        // Confirm and close are hidden while loading, so only a callback or a resume brings them
        // back.
        _confirmButton.gameObject.SetActive(!active);
        _closeButton.gameObject.SetActive(!active);
    }

    private void CharacterBuyErrorCallback(string id)
    {
        if(_character.Id == id)
        {
            Debug.Log("Character is not buyed!");
            SetActiveLoading(false);
        }
    }

    private void CharacterBuySuccessCallback(string id)
    {
        if(_character.Id == id)
        {
            var characterData = GameManagment.GameDataBase.Instance.Data.Characters
                .Find(x => x.Id == _character.Id);

            if(characterData != null)
            {
                characterData.BuyCharacter();
            }

            GameObject.Find("СharacterRoulette").GetComponent<HeroSelector>().UnlockCharacter(_character.Id);

            MenuController.Instance.HideMenu("PurchaseMenu");
            // Listeners are removed so the closed popup holds no purchase action for the bought
            // character.
            _confirmButton.onClick.RemoveAllListeners();
            SetActiveLoading(false);
        }
    }
}
