/*
 * Holds private purchase and ownership flags plus an icon sprite and a prefab reference.
 */
using UnityEngine;

public class Shopitem : MonoBehaviour
{
    bool CanBuyForGameCurrency;
    bool CanBuyForRealCurrency;
    bool AvailableInChestRoulette;
    bool IsBuyed;
    Sprite Icon;
    GameObject Prefab;

}
