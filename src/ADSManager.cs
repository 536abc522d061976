using System;
using UnityEngine;

/// <summary>
/// Shows the game's ads. Stand-in for the ad network: no ad is shown, each request is logged and
/// a rewarded video counts as watched to the end.
/// </summary>
public class ADSManager : MonoBehaviour
{
    private static ADSManager _instance;

    public static ADSManager Instance => _instance;

    public bool IsRewardedVideoReady => true;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    public void ShowADS()
    {
        Debug.Log("ADS: interstitial ad shown");
    }

    /// <summary>
    /// onFinished gets true when the video was watched to the end.
    /// </summary>
    public void ShowRewardedADS(Action<bool> onFinished)
    {
        Debug.Log("ADS: rewarded video shown and finished");
        onFinished?.Invoke(true);
    }
}
