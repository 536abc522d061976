/*
 * Runs the free-chest countdown on its button. The next opening time is kept as a string in
 * PlayerPrefs, inside a JSON list whose first entry is the chest and whose second is the daily
 * reward data owned by DailyRewardHelper. SetTimer loads that list, saves it again and starts
 * ticking. Update then redraws the remaining time once a second and enables the button when the
 * time runs out. OpenFreeChest stamps a new time from the serialized hours, minutes and seconds,
 * saves it, shows the roulette and restarts the countdown; every save rewrites both entries,
 * reading the daily data from DailyRewardHelper.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utils;
using static Assets.Scripts.Utils.Constants;
using Scripts.UI.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityNotifications;

namespace Scripts.UI.Rewards
{
    public class ChestHelper : MonoBehaviour
    {
        [SerializeField] private RewardsDataSrializer _playerPrefsData;

        [SerializeField] private TextMeshProUGUI _buttonText;

        /// <summary>
        /// Cooldown after each opening; with 4, 30 and 0, an opening at 10:00 sets the next one for
        /// 14:30.
        /// </summary>
        [Header("Time for Free chest:"), SerializeField]
        private int _hours;

        [SerializeField] private int _minutes;
        [SerializeField] private int _seconds;
        
        /// <summary>
        /// Set by the first instance to wake; a later one removes only its own component, and
        /// Instance keeps pointing at the first.
        /// </summary>
        public static ChestHelper Instance { get; private set; }
        public string PlayerPrefsTime => _playerPrefsData.OpenDateTime;

        /// <summary>
        /// True while a countdown is shown; Update does nothing otherwise.
        /// </summary>
        private bool _timerActive;

        private DateTime _targetDate;
        /// <summary>
        /// Unscaled seconds since the last redraw, so time scale or pause doesn't slow the
        /// countdown.
        /// </summary>
        private float _tickStepTimer;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(this);
            }
        }

        private void Start()
        {
            SetTimer();
        }


        private void Update()
        {
            if (!_timerActive) return;

            // Accumulates real frame time so the label and the check run about once a second;
            // StartTimerTick seeds it with 1 so the first frame redraws at once.
            _tickStepTimer += Time.unscaledDeltaTime;
            if(_tickStepTimer < 1) return;
            _tickStepTimer = 0;

            DateTime timeNow = DateTime.Now;
            // Wall-clock difference, so time passing while the app is closed counts; a target
            // already past gives a negative span.
            TimeSpan countDown = _targetDate - timeNow;
            if (countDown.TotalSeconds > 0)
            {
                // Whole hours, days included, so a wait of 25 hours reads as 25:00:00.
                _buttonText.text = $"{(int)countDown.TotalHours}:{countDown.Minutes:00}:{countDown.Seconds:00}";
            }
            else
            {
                // Stops ticking before enabling the button, so later frames don't overwrite the
                // ready label.
                _timerActive = false;
                SetButtonState(true);
            }
        }

        public void SetTimer(string nextChestOpenTime = null)
        {
            // With no argument the list comes from PlayerPrefs, or from defaults if nothing is
            // saved.
            _playerPrefsData = GetNextFreeChestOpening(nextChestOpenTime);
            SetButtonState(false);
            // Writes the loaded time back together with the current daily reward data;
            // StartTimerTick then reads the target from _playerPrefsData.
            SetNextFreeChestOpening(_playerPrefsData.OpenDateTime);
            StartTimerTick();
        }

        /// <summary>
        /// Debug one-minute timer setter
        /// </summary>
        public void DebugSetOneMinuteTimer()
        {
            // One minute and one second ahead; the timer flag isn't touched, so a running
            // countdown switches to this target while a stopped one stays stopped.
            _targetDate = DateTime.Now.Add(new TimeSpan(0, 1, 1));
            SetNextFreeChestOpening(_targetDate.ToString());
            GameNotificationsManagerWrapper.SendNotification("Chest is ready", "Open the epic chest now and get your prize!", _targetDate);
            Debug.Log("Planning push notification at " + _targetDate.ToShortTimeString());
        }

        private void StartTimerTick()
        {
            // Already counting: only the target is read again, and no new notification is
            // scheduled here.
            if (_timerActive)
            {
                if (!DateTime.TryParse(_playerPrefsData.OpenDateTime, out _targetDate))
                {
                    _targetDate = DateTime.Now;
                }
            }
            else
            {
                _timerActive = true;
                // Forces a redraw on the very next frame instead of after a full second.
                _tickStepTimer = 1;

                // The time was saved with DateTime.ToString, so both sides use the current
                // culture; an unreadable value sets the target to now, and the first tick ends the
                // countdown.
                if (!DateTime.TryParse(_playerPrefsData.OpenDateTime, out _targetDate))
                {
                    _targetDate = DateTime.Now;
                    return;
                }

                // A notification is scheduled only for a target in the future.
                if (_targetDate > DateTime.Now)
                {
                    GameNotificationsManagerWrapper.SendNotification("Chest is ready", "Open the epic chest now and get your prize!", _targetDate);
                    Debug.Log("Planning push notification at " + _targetDate.ToShortTimeString());
                }
            }
        }

        public void OpenFreeChest()
        {
            // Stamps the new time on the current data object; the save below then replaces that
            // object with a fresh one holding the same string.
            string nextOpenTime = CalculateTimeForOpening();
            SetNextFreeChestOpening(nextOpenTime);
            SetButtonState(false);
            MenuController.Instance.ShowRoulette(null, null);
            // Runs after the save so the parse in StartTimerTick sees the new time.
            StartTimerTick();
        }

        public string CalculateTimeForOpening()
        {
            DateTime now = DateTime.Now;
            var dTime = new TimeSpan(_hours, _minutes, _seconds);
            DateTime nextOpenTime = now.Add(dTime);
            _playerPrefsData.OpenDateTime = nextOpenTime.ToString();
            return nextOpenTime.ToString();
        }

        private void SetButtonState(bool buttonState)
        {
            // The hh/mm/ss text is a literal placeholder; the next tick replaces it with the real
            // countdown.
            _buttonText.text = buttonState ? $"Free Chest!" : "{hh}:{mm}:{ss}";
            GetComponent<Button>().interactable = buttonState;
        }

        private RewardsDataSrializer GetNextFreeChestOpening(string jsonString)
        {
            List<RewardsDataSrializer> dailyRewardsDataList = RewardsDataSrializer.DefaultValues();
            // An explicit JSON string wins over the saved one; with neither, DefaultValues is used
            // and DailyRewardHelper isn't updated.
            if (PlayerPrefs.HasKey(PlayerPrefsKeys.LastFreeChestOpeningTime) || !string.IsNullOrEmpty(jsonString))
            {
                if (string.IsNullOrEmpty(jsonString))
                {
                    jsonString = PlayerPrefs.GetString(PlayerPrefsKeys.LastFreeChestOpeningTime);
                }

                dailyRewardsDataList = RewardsDataSrializer.GetDataFromJson(jsonString);

                // Index 1 holds the daily reward data and index 0 the chest, the same order
                // SetNextFreeChestOpening writes.
                DailyRewardHelper.Instance.SetTimeAndCount(dailyRewardsDataList[1]);
            }
            return dailyRewardsDataList[0];
        }

        /// <summary>
        /// Store time in player prefs
        /// </summary>
        public void SetNextFreeChestOpening(string time)
        {
            List<RewardsDataSrializer> dataList = new List<RewardsDataSrializer>();

            // The open count is reset to 0 on every save.
            _playerPrefsData = new RewardsDataSrializer
            {
                TimesOpenedCount = 0, 
                OpenDateTime = time
            };

            RewardsDataSrializer dailyRewardsData = DailyRewardHelper.Instance.GetRewardData();

            dataList.Add(_playerPrefsData);
            dataList.Add(dailyRewardsData);

            string json = JsonUtility.ToJson(new RewardsDataWrapper(dataList));
            PlayerPrefs.SetString(PlayerPrefsKeys.LastFreeChestOpeningTime, json);
        }

        /// <summary>
        /// Reset time in player prefs to defaults
        /// </summary>
        [ContextMenu("Refresh time")]
        public void SetZeroChestTime()
        {
            // Overwrites both entries, daily reward data included, with defaults; _playerPrefsData
            // in memory keeps its old time.
            string json = JsonUtility.ToJson(new RewardsDataWrapper(RewardsDataSrializer.DefaultValues()));
            PlayerPrefs.SetString(PlayerPrefsKeys.LastFreeChestOpeningTime, json);
            _timerActive = false;
            SetButtonState(true);
        }

        public void SetData(RewardsDataSrializer data)
        {
            _playerPrefsData = data;
        }

        public RewardsDataSrializer GetChestData()
        {
            return _playerPrefsData;
        }
    }
}
