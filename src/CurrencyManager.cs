/*
 * Keeps the player's coin balance as a scene-surviving singleton, loads it from PlayerPrefs and
 * reports every change through OnMoneyChange as (previous, current). Start broadcasts the loaded
 * balance and then attaches the handler that saves every later change; a second broadcast follows
 * one frame later. Add and Remove send an analytics event on every call but change the balance
 * only for positive amounts.
 */
using System;
using static Assets.Scripts.Utils.Constants;
using Scripts.UI.Options;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyManager : MonoBehaviour
{

    [SerializeField] private int _coinsAtStart = 1000;
    [SerializeField] private ParticleSystem _coinParticles;

	public static CurrencyManager Instance { get; private set; }

    public event Action<float, float> OnMoneyChange;

    public float CurrentCurrency { get; private set; }
	
    private void Awake()
    {
        // The first instance is kept across scene loads; any later one destroys itself and returns
        // before loading the saved balance.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            Debug.LogError( "Dublicate currency controller", gameObject );
            return;
        }

        // The saved value is an int; when the key is absent it defaults to _coinsAtStart.
        CurrentCurrency = PlayerPrefs.GetInt(PlayerPrefsKeys.CurrencyPlayerPrefsKey, _coinsAtStart);
	} 

    private void Start()
    {
        if (OnMoneyChange != null)
        {
            // The first broadcast has equal previous and current values, so listeners that
            // attached before this Start just show the loaded balance.
            OnMoneyChange.Invoke(CurrentCurrency, CurrentCurrency);
        }

        // Subscribed after that first broadcast so the initial call does not rewrite the saved
        // value; every later change saves (int)current, e.g. 12.7 is stored as 12.
        OnMoneyChange += (previous, current) => { PlayerPrefs.SetInt(PlayerPrefsKeys.CurrencyPlayerPrefsKey, (int) current); };
        StartCoroutine(LateInit());
    }

    IEnumerator LateInit()
    {
        // Waits one frame so listeners attached in other Start calls also get the balance; this
        // call also runs the save handler, which writes the loaded value back.
        yield return null;
        if (OnMoneyChange != null)
        {
            OnMoneyChange.Invoke(CurrentCurrency, CurrentCurrency);
        }
    }

    [ContextMenu("Reset to default")]
    private void ResetToDefault()
    {
        SetCurrencyAmount(_coinsAtStart);
    }

    public void SetCurrencyAmount(int amount)
    {
        // The previous balance, passed as the first event argument.
        var prevCurrency = CurrentCurrency;
        CurrentCurrency = amount;

        if (OnMoneyChange != null)
        {
            OnMoneyChange.Invoke(prevCurrency, CurrentCurrency);
        }
    }

    public void AddCurrency(float amount, string source = "")
    {
        // Tracked before the amount check, so zero or negative amounts are logged even though they
        // change nothing.
        AnalyticsManager.TrackEvent("AddCredits", new Dictionary<string, object>()
        {
            {"amount", amount},
            {"balance", CurrentCurrency},
            {"type", string.IsNullOrEmpty(source) ? "Unknown": source}});
        if (amount > 0)
        {
            if (_coinParticles)
            {
                _coinParticles.Play();
            }

            var prevCurrency = CurrentCurrency;
            CurrentCurrency += amount;

            if (OnMoneyChange != null)
            {
                // The coin sound plays only when the event has listeners.
                AudioController.Instance.SoundsManager.PlayOnce( "AddCoinScore" );
                OnMoneyChange.Invoke(prevCurrency, CurrentCurrency);
            }
        }
    }

    public void RemoveCurrency(float amount, string source = "")
    {
        AnalyticsManager.TrackEvent("SpendCredits", new Dictionary<string, object>()
        {
            {"amount", amount},
            {"balance", CurrentCurrency},
            {"type", string.IsNullOrEmpty(source) ? "Unknown": source}});
        if (amount > 0)
        {
            var prevCurrency = CurrentCurrency;
            CurrentCurrency -= amount;
            // Clamped at zero; e.g. removing 50 from 30 leaves 0, and the event reports 30 to 0.
            if (CurrentCurrency < 0)
            {
                CurrentCurrency = 0;
            }

            if (OnMoneyChange != null)
            {
                OnMoneyChange.Invoke(prevCurrency, CurrentCurrency);
            }
        }
    }
	
}
