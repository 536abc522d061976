using UnityEngine;
using static Assets.Scripts.Utils.Constants;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Whether the rate popup has been displayed, kept in PlayerPrefs under the same key the cloud
    /// uses (RATE_POPUP_ACCEPTED) as 1 or 0.
    /// </summary>
    public static class RateManager
    {
        public static bool IsRatePopupDisplayed
        {
            get
            {
                return PlayerPrefs.GetInt(PlayerPrefsKeys.IsRatePopupAccepted, 0) != 0;
            }
            set
            {
                PlayerPrefs.SetInt(PlayerPrefsKeys.IsRatePopupAccepted, value ? 1 : 0);
            }
        }
    }
}
