using System;
using GameManagment;
using UnityEngine;

namespace Purchases
{
    /// <summary>
    /// One hero: how it looks, what it fights with and how it can be bought. IsBuyed and IsPassed
    /// are the player's progress.
    /// </summary>
    [Serializable]
    public class CharacterData
    {
        public string Id;
        public string Name;
        public Sprite Icon;
        public bool IsMale;
        public GameObject Prefab;
        public string DefaultWeaponId;

        public bool AvailableInChestRoulette;
        public bool CanBuyForGameCurrency;
        public bool CanBuyForRealCurrency;
        public int GameCurrencyPrice;

        public bool IsBuyed;
        /// <summary>
        /// Set once the hero has been beaten in a match against the computer.
        /// </summary>
        public bool IsPassed;

        /// <summary>
        /// Marks the hero owned and stores the owned heroes at once, so a purchase is kept even if
        /// the game stops before the next autosave. Call it on the entry of the game data. The hero
        /// roulette is not rebuilt here: callers unlock the hero's plate in place (UnlockCharacter).
        /// </summary>
        public void BuyCharacter()
        {
            IsBuyed = true;
            if (GameDataBase.Instance != null)
            {
                GameDataBase.Instance.SaveCharacters();
            }
        }
    }
}
