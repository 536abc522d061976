using System;
using UnityEngine;

namespace Purchases
{
    /// <summary>
    /// Sells heroes for real money through the app store; a hero's id is its product id.
    /// </summary>
    public class GameIAPManager : MonoBehaviour
    {
        private static GameIAPManager _instance;

        public static GameIAPManager Instance => _instance;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        /// <summary>
        /// Returns the store's price label for the hero, such as "$0.99", and the price.
        /// </summary>
        public string GetPriceLabelButtonTextForCharacter(string characterId, out float price)
        {
            var label = AppStore.GetPriceLabel(characterId, out decimal storePrice);
            price = (float)storePrice;
            return label;
        }

        /// <summary>
        /// Starts a purchase. The store answers later: onSuccess or onError gets the hero's id.
        /// Returns whether the request was sent.
        /// </summary>
        public bool TryBuyCharacter(string characterId, Action<string> onSuccess, Action<string> onError)
        {
            AppStore.Purchase(characterId, paid =>
            {
                if (paid)
                {
                    onSuccess?.Invoke(characterId);
                }
                else
                {
                    onError?.Invoke(characterId);
                }
            });
            return true;
        }
    }
}
