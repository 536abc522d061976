/*
 * Keeps the player's win and game counters, tutorial progress, rate-popup count and a logs-window
 * switch in memory, mirrored in PlayerPrefs. The constructor loads every counter from PlayerPrefs,
 * with 0 for missing keys. Each property setter writes through to PlayerPrefs and, for most stats,
 * raises a change event. SerializeJson packs a snapshot into GamesStatsSaveData JSON.
 * DeserializeJson merges such JSON back through the same setters, keeping the larger of the stored
 * and incoming value, so a merge never lowers a counter.
 */
using static Assets.Scripts.Utils.Constants;
using System;
using UnityEngine;

namespace GameManagment
{
    public class PlayerGamesStats
    {
        /// <summary>
        /// JSON shape used by SerializeJson and DeserializeJson. JsonUtility matches JSON keys to
        /// these field names, so renaming a field makes existing JSON load that field as its
        /// default of 0 or false.
        /// </summary>
        [Serializable]
        public class GamesStatsSaveData
        {
            public int totalWins;
            public int pveWins;
            public int pvpWins;
            public int tournamentsWins;
            public int totalGames;
            public int pveGames;
            public int pvpGames;
            public int tournamentGames;
            public int appleModeGames;
            public int birdHuntModeGames;
            public int tutorialLesson;
            public int ratePopupsDisplayedCount;
            public bool logsWindowSwitcherEnabled;
        }
        
        /// <summary>
        /// Backing fields for the properties below, filled from PlayerPrefs in the constructor. The
        /// logs switch has no field because its property reads PlayerPrefs directly.
        /// </summary>
        private int _totalWins;
        private int _pveWins;
        private int _pvpWins;
        private int _tournamentsWins;
        private int _totalGames;
        private int _pveGames;
        private int _pvpGames;
        private int _tournamentGames;
        private int _appleModeGames;
        private int _birdHuntModeGames;
        private int _tutorialLesson;
        private int _ratePopupDisplayedCount;
        
        /// <summary>
        /// Each event receives the new value and fires only from a setter that actually changed
        /// something. Loading in the constructor raises none of them.
        /// </summary>
        public event Action<int> onTotalWinsChangedEvent;
        public event Action<int> onPveWinsChangedEvent;
        public event Action<int> onPvpWinsChangedEvent;
        public event Action<int> onTournamentsWinsChangedEvent;
        public event Action<int> onTotalGameCountChangedEvent;
        public event Action<int> onPveGamesCountChangedEvent;
        public event Action<int> onPvpGamesCountChangedEvent;
        public event Action<int> onTournamentsCountChangedEvent;
        public event Action<int> onAppleModeGamesCountChangedEvent;
        public event Action<int> onBirdsHuntModeGamesCountChangedEvent;
        public event Action<bool> onLogsSwitcherStatusChangedEvent;

        /// <summary>
        /// Every counter property below follows the same pattern: an equal value returns early, so
        /// no PlayerPrefs write or event happens; otherwise the field, its PlayerPrefs key and the
        /// event are all updated, in that order.
        /// </summary>
        public int TotalWinsCount
        {
            get => _totalWins;
            set
            {
                // Skipping equal values keeps DeserializeJson from raising events for counters the
                // merge left unchanged.
                if (_totalWins == value)
                    return;
                
                _totalWins = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.PlayerWins, value);
                onTotalWinsChangedEvent?.Invoke(_totalWins);
            }
        }

        public int PveWinsCount
        {
            get => _pveWins;
            set
            {
                if (_pveWins == value)
                    return;

                _pveWins = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.PveWins, value);
                onPveWinsChangedEvent?.Invoke(_pveWins);
            }
        }
        
        public int PvpWinsCount
        {
            get => _pvpWins;
            set
            {
                if (_pvpWins == value)
                    return;

                _pvpWins = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.PvpWins, value);
                onPvpWinsChangedEvent?.Invoke(_pvpWins);
            }
        }
        
        public int TournamentsWinsCount
        {
            get => _tournamentsWins;
            set
            {
                if (_tournamentsWins == value)
                    return;

                _tournamentsWins = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.TournamentWins, value);
                onTournamentsWinsChangedEvent?.Invoke(_tournamentsWins);
            }
        }

        /// <summary>
        /// Total games is stored separately from the per-mode counts; no setter here derives it
        /// from them or checks that they add up.
        /// </summary>
        public int TotalGamesCount
        {
            get => _totalGames;
            set
            {
                if (_totalGames == value)
                    return;
                
                _totalGames = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.TotalGamesFinished, value);
                onTotalGameCountChangedEvent?.Invoke(_totalGames);
            }
        }

        public int PveGamesCount
        {
            get => _pveGames;
            set
            {
                if (_pveGames == value)
                    return;
                
                _pveGames = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.PveGamesFinished, value);
                onPveGamesCountChangedEvent?.Invoke(_pveGames);
            }
        }
        
        public int PvpGamesCount
        {
            get => _pvpGames;
            set
            {
                if (_pvpGames == value)
                    return;
                
                _pvpGames = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.PvpGamesFinished, value);
                onPvpGamesCountChangedEvent?.Invoke(_pvpGames);
            }
        }
        
        public int TournamentsCount
        {
            get => _tournamentGames;
            set
            {
                if (_tournamentGames == value)
                    return;
                
                _tournamentGames = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.TournamentsFinished, value);
                onTournamentsCountChangedEvent?.Invoke(_tournamentGames);
            }
        }

        public int AppleModeGamesCount
        {
            get => _appleModeGames;
            set
            {
                if (_appleModeGames == value)
                    return;
                
                _appleModeGames = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.AppleModeGamesFinished, value);
                onAppleModeGamesCountChangedEvent?.Invoke(_appleModeGames);
            }
        }
        
        public int BirdHuntModeGamesCount
        {
            get => _birdHuntModeGames;
            set
            {
                if (_birdHuntModeGames == value)
                    return;
                
                _birdHuntModeGames = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.BirdHuntGamesFinished, value);
                onBirdsHuntModeGamesCountChangedEvent?.Invoke(_birdHuntModeGames);
            }
        }
        
        /// <summary>
        /// Unlike the win and game counters, this property raises no event when it changes; it only
        /// persists the value.
        /// </summary>
        public int TutorialLessson
        {
            get => _tutorialLesson;
            set
            {
                if (_tutorialLesson == value)
                    return;
                
                _tutorialLesson = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.TutorialPlayerPrefs, value);
            }
        }
        
        /// <summary>
        /// Like the tutorial lesson, this count is persisted without raising an event.
        /// </summary>
        public int RatePopupDisplayedCount
        {
            get => _ratePopupDisplayedCount;
            set
            {
                if (_ratePopupDisplayedCount == value)
                    return;
                
                _ratePopupDisplayedCount = value;
                PlayerPrefs.SetInt(PlayerPrefsKeys.RatePopupDisplayedTimesCount, value);
            }
        }

        /// <summary>
        /// Reads PlayerPrefs on every get instead of caching, with a literal key rather than a
        /// PlayerPrefsKeys constant. A missing key reads as 0, which means false.
        /// </summary>
        public bool LogsWindowSwitcherEnabled
        {
            get => PlayerPrefs.GetInt("LogsSwitcher", 0) != 0;
            set
            {
                // Compares against the stored value so the event fires only on a real toggle, for
                // example false to true.
                if (LogsWindowSwitcherEnabled == value)
                    return;
                
                PlayerPrefs.SetInt("LogsSwitcher", value ? 1 : 0);
                onLogsSwitcherStatusChangedEvent?.Invoke(value);
            }
        }
        
        /// <summary>
        /// Loads every counter from PlayerPrefs, defaulting each missing key to 0. It assigns the
        /// fields directly, so no PlayerPrefs writes or events happen during construction.
        /// </summary>
        public PlayerGamesStats()
        {
            _totalWins = PlayerPrefs.GetInt(PlayerPrefsKeys.PlayerWins, 0);
            _pveWins = PlayerPrefs.GetInt(PlayerPrefsKeys.PveWins, 0);
            _pvpWins = PlayerPrefs.GetInt(PlayerPrefsKeys.PvpWins, 0);
            _tournamentsWins = PlayerPrefs.GetInt(PlayerPrefsKeys.TournamentWins, 0);
            
            _totalGames = PlayerPrefs.GetInt(PlayerPrefsKeys.TotalGamesFinished, 0);
            _pveGames = PlayerPrefs.GetInt(PlayerPrefsKeys.PveGamesFinished, 0);
            _pvpGames  = PlayerPrefs.GetInt(PlayerPrefsKeys.PvpGamesFinished, 0);
            _tournamentGames = PlayerPrefs.GetInt(PlayerPrefsKeys.TournamentsFinished, 0);
            
            _appleModeGames = PlayerPrefs.GetInt(PlayerPrefsKeys.AppleModeGamesFinished, 0);
            _birdHuntModeGames = PlayerPrefs.GetInt(PlayerPrefsKeys.BirdHuntGamesFinished, 0);
            
            _tutorialLesson = PlayerPrefs.GetInt(PlayerPrefsKeys.TutorialPlayerPrefs, 0);
            _ratePopupDisplayedCount = PlayerPrefs.GetInt(PlayerPrefsKeys.RatePopupDisplayedTimesCount, 0);
        }

        /// <summary>
        /// Builds a snapshot from the current fields plus the live PlayerPrefs value of the logs
        /// switch, and returns it as JSON through JsonUtility.
        /// </summary>
        public string SerializeJson()
        {
            var saveData = new GamesStatsSaveData()
            {
                totalWins = _totalWins,
                pveWins = _pveWins,
                pvpWins = _pvpWins,
                tournamentsWins = _tournamentsWins,
                
                totalGames = _totalGames,
                pveGames = _pveGames, 
                pvpGames = _pvpGames,
                tournamentGames = _tournamentGames,
                
                appleModeGames = _appleModeGames,
                birdHuntModeGames = _birdHuntModeGames,
                
                tutorialLesson = _tutorialLesson,
                ratePopupsDisplayedCount = _ratePopupDisplayedCount,
                
                logsWindowSwitcherEnabled = LogsWindowSwitcherEnabled,
            };
            
            return JsonUtility.ToJson(saveData);
        }
        
        /// <summary>
        /// Merges saved JSON into the current stats. Null or empty input, or JSON that parses to
        /// null, leaves everything unchanged.
        /// </summary>
        public void DeserializeJson(string json)
        {
            if (string.IsNullOrEmpty(json))
                return;

            GamesStatsSaveData data = JsonUtility.FromJson<GamesStatsSaveData>(json);
            if (data == null)
                return;

            // Each counter takes the maximum of the incoming and current value through its setter.
            // For example, stored 5 and incoming 3 keeps 5 with no write or event. Stored 5 and
            // incoming 8 sets 8, writes PlayerPrefs and invokes the event with 8. A key missing
            // from the JSON reads as 0, so it never lowers a counter.
            TotalWinsCount = Max(data.totalWins, _totalWins);
            PveWinsCount = Max(data.pveWins, _pveWins);
            PvpWinsCount = Max(data.pvpWins, _pvpWins);
            TournamentsWinsCount = Max(data.tournamentsWins, _tournamentsWins);
            
            TotalGamesCount = Max(data.totalGames, _totalGames);
            PveGamesCount = Max(data.pveGames, _pveGames);
            PvpGamesCount = Max(data.pvpGames, _pvpGames);
            TournamentsCount = Max(data.tournamentGames, _tournamentGames);
            
            AppleModeGamesCount = Max(data.appleModeGames, _appleModeGames);
            BirdHuntModeGamesCount = Max(data.birdHuntModeGames, _birdHuntModeGames);

            TutorialLessson = Max(data.tutorialLesson, _tutorialLesson);
            RatePopupDisplayedCount = Max(data.ratePopupsDisplayedCount, _ratePopupDisplayedCount);
            
            // The switch is overwritten rather than merged. JSON without this field deserializes
            // it as false and turns the switch off.
            LogsWindowSwitcherEnabled = data.logsWindowSwitcherEnabled;
        }
        
        /// <summary>
        /// Returns b when the values are equal; either result is the same number.
        /// </summary>
        private static int Max(int a, int b) => a > b ? a : b;
    }
}
