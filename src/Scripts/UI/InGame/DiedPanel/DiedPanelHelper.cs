using System;
using Scripts.UI.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.InGame.DiedPanel
{
    /// <summary>
    /// The revive offer when the player's fighter dies or the time runs out. Revive costs
    /// _buybackPrice coins when a buyback for coins is allowed, otherwise a rewarded video; decline
    /// gives up. Either way the panel is hidden (which unlocks input) and OnDiedFinished gets true
    /// when a revive was taken.
    /// </summary>
    public class DiedPanelHelper : MonoBehaviour
    {
        [SerializeField] private Button _reviveButton;
        [SerializeField] private Button _declineButton;
        [SerializeField] private TextMeshProUGUI _priceText;
        [SerializeField] private int _buybackPrice;

        public Action<bool> OnDiedFinished;

        private bool _canBuybackForCoins;

        public void Init(bool canBuybackForCoins)
        {
            _canBuybackForCoins = canBuybackForCoins;

            _priceText.gameObject.SetActive(canBuybackForCoins);
            _priceText.text = _buybackPrice.ToString();
            // Like a hero purchase, a buyback for coins is offered only when the balance covers it.
            _reviveButton.interactable = !canBuybackForCoins || _buybackPrice <= CurrencyManager.Instance.CurrentCurrency;

            _reviveButton.onClick.RemoveAllListeners();
            _reviveButton.onClick.AddListener(Revive);
            _declineButton.onClick.RemoveAllListeners();
            _declineButton.onClick.AddListener(() => Finish(false));
        }

        private void Revive()
        {
            if (_canBuybackForCoins)
            {
                CurrencyManager.Instance.RemoveCurrency(_buybackPrice, "Buyback");
                Finish(true);
            }
            else if (ADSManager.Instance != null && ADSManager.Instance.IsRewardedVideoReady)
            {
                // A finished video revives; a skipped or failed one counts as declined.
                ADSManager.Instance.ShowRewardedADS((finished) => Finish(finished));
            }
            else
            {
                MenuController.Instance.PopupMenu.Show("Oops! We don't have any AD for you.");
            }
        }

        private void Finish(bool revived)
        {
            MenuController.Instance.HideDiedPanel();
            if (OnDiedFinished != null)
            {
                OnDiedFinished(revived);
            }
        }
    }
}
