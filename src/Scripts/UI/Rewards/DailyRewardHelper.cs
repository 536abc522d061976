/*
 * Runs the daily reward calendar. It loads and saves a pair of records in PlayerPrefs as JSON,
 * with ChestHelper's record at index 0 and this one at index 1, so ChestHelper.Instance must exist
 * whenever either happens. A reward can be claimed when the stored open date is less than a whole
 * day ahead of today. Init reloads that record, builds three rows of day cells from _rewards and
 * wires the claim button. A claim grants the current day's reward, advances the count, sets the
 * next open date and schedules a reminder.
 */
using System;
using System.Collections.Generic;
using GameManagment;
using Purchases;
using Scripts.UI.HeroSelection;
using Scripts.UI.Menu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityNotifications;
using Random = UnityEngine.Random;

namespace Scripts.UI.Rewards
{   
    public class DailyRewardHelper : MonoBehaviour
    {
        [SerializeField] private Transform _calendar;
        [SerializeField] private GameObject _claimButton;
        [SerializeField] private GameObject _rewardPrefab;
        [SerializeField] private List<Reward> _rewards;
        [SerializeField] private DailyCharacterReward _characterReward;
        /// <summary>
        /// Days added to today's midnight on each claim; with 1, the next reward opens at
        /// tomorrow's midnight.
        /// </summary>
        [SerializeField] private int _dayForNextReward;
        [SerializeField] private RewardsDataSrializer _chestData;
        [SerializeField] private DescriptionBackground _descriptionBackground;
        
        /// <summary>
        /// A loaded count above this resets to defaults, and SetTimeAndCount always accepts
        /// incoming data when the local count equals it.
        /// </summary>
        private int _lastOpenDay = 29;

        public static DailyRewardHelper Instance { get; private set; }

        /// <summary>
        /// Title backgrounds: the selected sprite marks the next day to claim, and the other marks
        /// claimed days.
        /// </summary>
        [Serializable]
        public struct DescriptionBackground
        {
            [SerializeField] private Sprite _selectedSprite;
            [SerializeField] private Sprite _notSelectedSprite;
            
            public Sprite GetSprite(bool isSelected)
            {
                if (isSelected)
                {
                    return _selectedSprite;
                }
                return _notSelectedSprite;
            }
        }
        
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Removes only this duplicate component; its GameObject stays in place.
                Destroy(this);
            }
        }

        private void Start()
        {
            if (!IsReady())
            {
                ScheduleNextNotification();
            }
        }

        public void Init()
        {
            GetDailyRewardPlayerPrefs();
            DateTime todayDate = DateTime.Today;
            
            // TimeSpan.Days truncates toward zero, so an open date less than a full day ahead
            // yields 0 and counts as ready. DateTime.Parse throws if the stored string is not a
            // date.
            if ((DateTime.Parse(_chestData.OpenDateTime) - todayDate).Days <= 0)
            {
                SetChestReady();
            }
            else
            {
                SetChestNotReady();
            }
            
            SetRewards();
            SetClaimButon();
        }
        
        /// <summary>Set the reward line for the next three days.</summary>
        private void SetRewards()
        {
            // Remove and set the daily reward elements.
            for (int i = 0; i < 3; i++)
            {
                // Existing cells are cleared before each rebuild so repeated Init calls do not
                // stack duplicate days.
                if(_calendar.GetChild(i).childCount > 0)
                {
                    RemoveRewardsFromRow(i);
                }
                
                SetRewardsLine(rowIndex: i);
            }
        }
        
        /// <summary>Set a row of UI elements for rewards.</summary>
        /// <param name="rowIndex">Index of the starting element of the current row.</param>
        private void SetRewardsLine(int rowIndex)
        {
            // Each row holds a third of _rewards, rounded down, e.g. 30 rewards give 10 per row,
            // and row 1, cell 4 is day index 14. Rewards past a multiple of three never get a
            // cell.
            int step = _rewards.Count / 3;
            for (int j = 0; j < step; j++)
            {
                int dayIndex = rowIndex * step + j;
                Transform day = Instantiate(_rewardPrefab, _calendar.GetChild(rowIndex)).transform;
                day.name = _rewards[dayIndex].Name;
            
                Transform dayNumber = day.Find("Day");
                Transform rewardDescription = day.Find("Title");
            
                dayNumber.GetComponent<TextMeshProUGUI>().text = $"Day {dayIndex + 1}";
            
                day.Find("Icon").GetComponent<Image>().sprite = _rewards[dayIndex].Icon;

                // Days before the claim count show as claimed, the day equal to it is highlighted
                // as next, and later days just show their name.
                if (dayIndex < _chestData.TimesOpenedCount)
                {
                    SetGotDay(rewardDayTransform: day);
                }
                else if (dayIndex == _chestData.TimesOpenedCount)
                {
                    SetSelectedDay(description: rewardDescription, iterator: dayIndex);
                }
                else
                {
                    rewardDescription.GetComponentInChildren<TextMeshProUGUI>().text = _rewards[dayIndex].Name;
                }            
            }
        }

        /// <summary>
        /// Returns the live record, so changes made by callers affect this component's state.
        /// </summary>
        public RewardsDataSrializer GetRewardData()
        {
            return _chestData;
        }

        /// <summary>
        /// Losing focus while nothing can be claimed schedules the reminder.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (!focus && !IsReady())
            {
                ScheduleNextNotification();
            }
        }
        
        private void ScheduleNextNotification()
        {
            // The reminder targets tomorrow at local midnight.
            DateTime tomorrow = DateTime.Today.AddDays(1);
            if (tomorrow > DateTime.Now)
            {
                GameNotificationsManagerWrapper.SendNotification("Daily Reward", "Champion, the daily reward is waiting for you.", tomorrow);
            
                Debug.Log("Plan to push notify of daily reward at date: " + tomorrow.ToShortDateString() + " " + tomorrow.ToShortTimeString());
            }
        }
    
        /// <summary>
        /// Reloads the record first. An empty date is reset to today and an unparsable one is
        /// treated as now; both give 0 days and so true. A stored date of tomorrow's midnight gives
        /// 1 and false.
        /// </summary>
        public bool IsReady()
        {
            GetDailyRewardPlayerPrefs();
            if (String.IsNullOrEmpty(_chestData.OpenDateTime))
            {
                Debug.LogWarning("OpenDateTime is null or empty");
                Debug.LogWarning("Setting it to default");
                SetChestDataToDefault();
            }
            if (!DateTime.TryParse(_chestData.OpenDateTime, out var dateTime))
            {
                dateTime = DateTime.Now;
            }
            
            return (dateTime - DateTime.Today).Days <= 0;
        }
        
        private void SetGotDay(Transform rewardDayTransform)
        {
            // Claimed days are dimmed to half opacity and use the unselected title background.
            rewardDayTransform.GetComponent<CanvasGroup>().alpha = 0.5f;
            rewardDayTransform.Find("Title").GetComponentInChildren<TextMeshProUGUI>().text = "Claimed";
            rewardDayTransform.Find("Title").GetComponentInChildren<Image>().sprite = _descriptionBackground.GetSprite(false);
        }
        
        private void SetSelectedDay(Transform description, int iterator)
        {
            description.GetComponentInChildren<Image>().sprite = _descriptionBackground.GetSprite(true);
            description.GetComponentInChildren<TextMeshProUGUI>().text = _rewards[iterator].Name;
        }

        /// <summary>
        /// Children are gathered into a list first and destroyed afterwards, rather than destroyed
        /// while the row is being enumerated.
        /// </summary>
        private void RemoveRewardsFromRow(int rowIndex)
        {
            List<GameObject> children = new List<GameObject>();

            foreach (Transform child in _calendar.GetChild(rowIndex))
            {
                children.Add(child.gameObject);
            }

            children.ForEach(child => Destroy(child));
        }

        private void DropDayCounter()
        {
            _chestData.TimesOpenedCount = 0;
            SetChestReady();
        }
        
        private void SetChestReady()
        {
            _claimButton.GetComponent<Button>().interactable = true;
        }

        private void SetChestNotReady()
        {
            _claimButton.GetComponent<Button>().interactable = false;
        }
        
        // Only use for debug
        public void DebugSetOneMinTimer()
        {
            // Stores an open date one minute from now and saves without advancing the count.
            _chestData.OpenDateTime = (DateTime.Now + new TimeSpan(0, 1, 0)).ToString();
            SetDailyRewardPlayerPrefs(false);
        }
        
        // Only use for debug
        public void DebugResetDateNext()
        {
            // Backdates the open date by 25 hours so the reward can be claimed, and saves without
            // advancing the count.
            _chestData.OpenDateTime = (DateTime.Now - new TimeSpan(25, 0, 0)).ToString();
            SetDailyRewardPlayerPrefs(false);
        }
        
        /// <summary>
        /// With calculateNextDate, the next open date becomes today plus _dayForNextReward and the
        /// count goes up by one before saving.
        /// </summary>
        private void SetDailyRewardPlayerPrefs(bool calculateNextDate = true)
        {
            List<RewardsDataSrializer> data = new List<RewardsDataSrializer>();
            if (calculateNextDate)
            {
                DateTime dateTime = DateTime.Today.AddDays(_dayForNextReward);
                _chestData.OpenDateTime = dateTime.ToString();
                _chestData.TimesOpenedCount++;
            }

            var serviceTimerData = ChestHelper.Instance.GetChestData();
            // The list order must match the read in GetDailyRewardPlayerPrefs: ChestHelper's
            // record first, this one second.
            data.Add(serviceTimerData);
            data.Add(_chestData);
            string json = JsonUtility.ToJson(new RewardsDataWrapper(data));
            PlayerPrefs.SetString(Assets.Scripts.Utils.Constants.PlayerPrefsKeys.LastFreeChestOpeningTime, json);            
        }

        /// <summary>
        /// Exposed in the component's context menu in the Unity editor; resets to day zero, opening
        /// today, and saves.
        /// </summary>
        [ContextMenu("ResetDayCount")]
        private void ResetdaysPlayerPrefs()
        {
            SetChestDataToDefault();
            SetDailyRewardPlayerPrefs(false);
        }

        private void GetDailyRewardPlayerPrefs()
        {
            if (PlayerPrefs.HasKey(Assets.Scripts.Utils.Constants.PlayerPrefsKeys.LastFreeChestOpeningTime))
            {
                // Expects at least two entries. Index 0 goes to ChestHelper and index 1 replaces
                // this record, which is reset if its date is empty or its count exceeds
                // _lastOpenDay.
                var data = JsonUtility.FromJson<RewardsDataWrapper>(PlayerPrefs.GetString(Assets.Scripts.Utils.Constants.PlayerPrefsKeys.LastFreeChestOpeningTime));
                ChestHelper.Instance.SetData(data.Data[0]);
                _chestData = data.Data[1];
                if (string.IsNullOrEmpty(_chestData.OpenDateTime) || _chestData.TimesOpenedCount > _lastOpenDay)
                {
                    SetChestDataToDefault();
                }
            }
            else
            {
                SetChestDataToDefault();
            }
        }

        private void SetChestDataToDefault()
        {
            _chestData.TimesOpenedCount = 0;
            _chestData.OpenDateTime = DateTime.Today.ToString();
        }

        private void GetReward()
        {
            // Uses the count before the claim handler advances it, so the count must be below
            // _rewards.Count or indexing throws.
            Reward reward = _rewards[_chestData.TimesOpenedCount];
            if (reward.Type == RewardType.Gems)
            {
                CurrencyManager.Instance.AddCurrency(reward.Coins, "DailyReward");
            }
            else if (reward.Type == RewardType.Character)
            {
                // Picks at random among non-null characters not yet bought. When every character
                // is owned, nothing is granted, but the day is still marked below.
                List<CharacterData> characters = GameDataBase.Instance.Data.Characters.FindAll(x => x != null && !x.IsBuyed);
                if (characters.Count > 0)
                {
                    CharacterData character = characters[Random.Range(0, characters.Count)];
                    _characterReward.SetCharacter(character.Icon, character.Name, character.Id);
                    MenuController.Instance.ShowCharacterReward();
                    character.BuyCharacter();
                    if (HeroSelector.Instance != null)
                    {
                        HeroSelector.Instance.UnlockCharacter(character.Id);
                    }
                }
            }
            else
            {
                // Any other reward type opens the roulette instead of granting a reward directly.
                MenuController.Instance.ShowRoulette();
            }
            
            int count = _rewards.Count / 3;
            
            // Finds the claimed cell by row and column; with 10 per row, count 13 maps to row 1,
            // cell 3.
            Transform rewardDay = _calendar.GetChild(_chestData.TimesOpenedCount / count).GetChild(_chestData.TimesOpenedCount % count);
            rewardDay.GetComponent<CanvasGroup>().alpha = 0.5f;
            rewardDay.Find("Title").GetComponentInChildren<TextMeshProUGUI>().text = "Claimed";
            rewardDay.Find("Title").GetComponentInChildren<Image>().sprite = _descriptionBackground.GetSprite(false);
            
            // The following day, if any, is highlighted as the next claim.
            int nextDay = _chestData.TimesOpenedCount + 1;
            // Only a cell that exists is highlighted; with 10 per row, nextDay 30 has no cell and
            // is skipped.
            if (nextDay < count * 3)
            {
                Transform description = _calendar.GetChild(nextDay / count).GetChild(nextDay % count).Find("Title");
                SetSelectedDay(description, nextDay);
            }
            SetClaimButtonElements();
        }

        public void SetClaimButon()
        {
            SetClaimButtonElements();
            
            // Existing listeners are removed first so each Init leaves exactly one claim handler.
            _claimButton.GetComponent<Button>().onClick.RemoveAllListeners();
            _claimButton.GetComponent<Button>().onClick.AddListener(() =>
            {                
                // GetReward reads the old count, so it must run before saving advances the count
                // and sets the next open date.
                GetReward();
                SetDailyRewardPlayerPrefs();

                // After saving, the count points one past the claimed day. Subtracting one, with a
                // floor of 0, finds that day's cell again, e.g. count 4 with 10 per row gives row
                // 0, cell 3.
                int lastIndex = Mathf.Max(0, _chestData.TimesOpenedCount - 1);
                int i = lastIndex / (_rewards.Count / 3);
                int j = lastIndex % (_rewards.Count / 3);

                Transform row = _calendar.GetChild(i);
                if (row != null)
                {
                    Transform lastGotDay = row.GetChild(j);
                    if (lastGotDay != null)
                    {
                        SetGotDay(lastGotDay);
                    }
                }

                // The button stays disabled until a later Init finds that the open date has been
                // reached.
                SetChestNotReady();
                ScheduleNextNotification();
            });
        }

        public void SetTimeAndCount(RewardsDataSrializer data)
        {
            // Adopts the incoming record when the local count is not ahead of it or sits at
            // _lastOpenDay. E.g. local 5 and incoming 7 adopts 7, while local 8 and incoming 7
            // keeps 8 and saves it again unchanged.
            if (_chestData.TimesOpenedCount <= data.TimesOpenedCount || _chestData.TimesOpenedCount == _lastOpenDay)
            {
                _chestData.OpenDateTime = data.OpenDateTime;
                _chestData.TimesOpenedCount = data.TimesOpenedCount;
            }
            else
            {
                SetDailyRewardPlayerPrefs(false);
            }
        }

        public RewardsDataSrializer GetTimeAndCount()
        {
            return new RewardsDataSrializer();
        }

        private void SetClaimButtonElements()
        {
            // Shows the current day's icon and a one-based label, so count 0 reads Day 1; the
            // count must index into _rewards.
            Reward reward = _rewards[_chestData.TimesOpenedCount];
            _claimButton.transform.Find("Reward").Find("RewardIcon").GetComponent<Image>().sprite = reward.Icon;
            _claimButton.transform.Find("Description").GetComponent<TextMeshProUGUI>().text = $"Day {_chestData.TimesOpenedCount + 1}";
        }
    }
}
