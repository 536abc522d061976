/*
 * Keeps the player's progress for the characters, weapons and achievements in a GameItemsDatabase
 * asset loaded from Resources, and moves that progress between the asset, PlayerPrefs and PlayFab
 * cloud data. On Awake the component either reads PlayerPrefs directly or waits for PlayFab
 * authentication and then tries the cloud. A cloud reply is checked against a version counter kept
 * in PlayerPrefs to decide whether the server data is applied, the local data is applied, or the
 * local data is applied and pushed back up. Each category is stored as JSON records keyed by Id
 * and written onto the matching asset entry; unknown Ids are logged and skipped. Autosave runs on
 * focus loss, pause and quit: it raises the counter, writes PlayerPrefs and, when PlayFabManager
 * exists, sends the same data to the cloud.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Managers;
using static Assets.Scripts.Utils.Constants;
using Achievements;
using Scripts.Tournament;
using Scripts.UI.Rewards;
using PlayFab.ClientModels;



namespace GameManagment
{
    public class GameDataBase : MonoBehaviour
    {
        /// <summary>
        /// Set only by the first Awake that finds it null; later instances leave it pointing at the
        /// first one.
        /// </summary>
        private static GameDataBase _instance;
        [SerializeField]
        private bool _showDebugs = false;

        /// <summary>
        /// Static, so every instance shares one asset, and Awake loads it only while it is still
        /// null. Loaded progress is written straight onto the asset's entries, so those entries
        /// hold the live state.
        /// </summary>
        private static Purchases.GameItemsDatabase _gameData = null;
        /// <summary>
        /// Invoked after each load completes and by SetDirty. It is a public field, so callers can
        /// also overwrite it with = instead of subscribing.
        /// </summary>
        public Action OnDataChanged;

        /// <summary>
        /// Raised when character purchase flags change in bulk: by SetDefaultCharacters, by
        /// OpenAllCharacters, and after a successful character parse in the cloud load branch that
        /// runs when no local version counter exists.
        /// </summary>
        public Action OnCharactersStateChanged { get; set; }

        /// <summary>
        /// Set by ClearCloudDataAndLocalData and never reset in this class, so Autosave stays off
        /// for the rest of this component's life.
        /// </summary>
        private bool _disableAutoSave;

        public static GameDataBase Instance
        {
            get
            {
                return _instance;
            }
        }

        public Purchases.GameItemsDatabase Data
        {
            get {
                return _gameData;
            }
        }

        void Awake()
        {
            // A second instance does not replace Instance, but it still runs the asset check and
            // LoadPlayerData, so it applies data to the same shared asset.
            if (_instance == null)
            {
                _instance = this;
            }
            if (_gameData == null)
            {
                // The asset must be in a Resources folder under this exact name. If it is missing,
                // only an error is logged and Awake goes on to LoadPlayerData.
                _gameData = Resources.Load<Purchases.GameItemsDatabase>("GameItemsDataBase");
                if (_gameData == null)
                {
                    Debug.LogError("Game data does not exist!");
                }
                else
                {
                    if (_showDebugs)
                        Debug.LogFormat("Loaded {0} characters and {1} weapons", _gameData.Characters.Count, _gameData.Weapons.Count);
                }
            }
            // With PlayFab present this only subscribes, so the asset entries keep their current
            // values until authentication reports back.
            LoadPlayerData();

        }

        /// <summary>
        /// Handler for PlayFabManager.OnAuthResult. On success it starts a cloud fetch, and both of
        /// that fetch's callbacks end by applying data. On failure it falls back to PlayerPrefs at
        /// once.
        /// </summary>
        private void OnPlayfabAuthResult(bool success)
        {
            if (success)
            {
                PlayFabManager.Instance.TryLoadFromCloud(OnPlayfabDataLoadSuccess, OnPlayfabDataLoadFailed);
            }
            else
            {
                LoadFromLocal();
            }
        }
        [ContextMenu("characters count")]
        public int GetUnlockedCharactersCount()
        {
            // Counts entries whose IsBuyed is set and logs the number before returning it; for
            // example, 3 bought out of 10 returns 3. It can also be run from the inspector context
            // menu.
            var count = 0;
            for (int i = 0; i < _gameData.Characters.Count; i++)
            {
                if (_gameData.Characters[i].IsBuyed)
                    count++;
            }
            Debug.Log("chars=" + count);
            return count;
        }

        [ContextMenu("Close all game modes")]
        public void DebugCloseAllGameModes()
        {
            // Removes only the wins key; every other progress key is left in place.
            if (PlayerPrefs.HasKey(PlayerPrefsKeys.PlayerWins))
            {
                PlayerPrefs.DeleteKey(PlayerPrefsKeys.PlayerWins);
            }
        }

        [ContextMenu("Clear data")]
        public void DebugClearData()
        {
            // Deletes every PlayerPrefs entry of the app, not only the keys named in
            // PlayerPrefsKeys. It does not touch cloud data or the values already applied to the
            // asset.
            PlayerPrefs.DeleteAll();
        }

        private void LoadPlayerData()
        {
            if (PlayFabManager.Instance != null)
            {
                // Adds the handler without invoking it, so nothing loads until PlayFabManager
                // raises OnAuthResult.
                PlayFabManager.Instance.OnAuthResult += OnPlayfabAuthResult;
            }
            else
            {
                LoadFromLocal();
            }
        }

        private void LoadTournament()
        {
        }

        /// <summary>
        /// Applies achievements, then characters, then weapons. Each category uses its saved JSON
        /// when its key exists and defaults otherwise, so a device with only saved characters still
        /// gets default achievements and weapons.
        /// </summary>
        private void LoadFromLocal()
        {
            if (PlayerPrefs.HasKey(PlayerPrefsKeys.PlayersAchievementsKey))
            {
                List<AchievementsData> achievements = DeserializeAchievements(PlayerPrefsKeys.PlayersAchievementsKey).AchievementsData;
                Achievements.AchievementData chachedAchievement;
                for (var i = 0; i < achievements.Count; i++)
                {
                    // Matching uses List.Find, so only the first asset entry with that Id is
                    // updated. Saved records with no asset entry are only logged.
                    chachedAchievement = _gameData.Achievements.Find(x => x.Id == achievements[i].Id);
                    if (chachedAchievement != null)
                    {
                        // State carries the achievement's count. The saved stage and character
                        // lists replace the asset's lists rather than being merged into them.
                        chachedAchievement.Count = achievements[i].State;
                        chachedAchievement.AchievementStages = achievements[i].Stages;
                        chachedAchievement.Characters = achievements[i].Characters;
                    }
                    else
                    {
                        Debug.Log($"There's no {achievements[i].Id} achievement");
                    }
                }
            }
            else
            {
                SetDefaultAchievements();
            }


            if (PlayerPrefs.HasKey(PlayerPrefsKeys.PlayersCharactersKey))
            {
                Debug.Log("Has key = " + PlayerPrefsKeys.PlayersCharactersKey);
                // The HasKey check above guarantees Deserialize reads a stored string.
                List<PlayerData> characters = Deserialize(PlayerPrefsKeys.PlayersCharactersKey).PlayerData;
                for (int i = 0; i < characters.Count; i++)
                {
                    var character = _gameData.Characters.Find(x => x.Id == characters[i].Id);
                    if (character != null)
                    {
                        // Any nonzero State means bought: 1 gives true, 0 gives false. This branch
                        // does not raise OnCharactersStateChanged; only the default branch does,
                        // through SetDefaultCharacters.
                        character.IsBuyed = characters[i].State != 0;
                    }
                    else
                    {
                        Debug.Log(string.Format("There's no {0} character", characters[i].Id));
                    }
                }
            }
            else
            {
                // Sets only "character_catnip" as bought and raises OnCharactersStateChanged.
                SetDefaultCharacters();
            }

            if (PlayerPrefs.HasKey(PlayerPrefsKeys.PlayersWeaponsKey))
            {
                Debug.Log("Has key = " + PlayerPrefsKeys.PlayersWeaponsKey);
                List<PlayerData> weapons = Deserialize(PlayerPrefsKeys.PlayersWeaponsKey).PlayerData;
                for (int i = 0; i < weapons.Count; i++)
                {
                    var weapon = _gameData.Weapons.Find(x => x.Id == weapons[i].Id);
                    if (weapon != null)
                    {
                        // For weapons, State holds TutorialCompleted, using the same nonzero rule
                        // as characters.
                        weapon.TutorialCompleted = weapons[i].State != 0;
                    }
                    else
                    {
                        Debug.Log(string.Format("There's no {0} weapon", weapons[i].Id));
                    }
                }
            }
            else
            {
                SetDefaultWepons();
            }
            // Fired once, after all three categories have been applied.
            if(OnDataChanged!= null)
                OnDataChanged();
        }

        /// <summary>
        /// A failed cloud fetch is handled the same way as having no usable cloud data.
        /// </summary>
        private void OnPlayfabDataLoadFailed()
        {
            LoadFromLocal();
        }

        /// <summary>
        /// Picks the data source by comparing the server's DataVersion with the counter that
        /// SaveAllData stores in PlayerPrefs. For a local value of "4": server 5 applies the server
        /// data, server 4 loads locally, and server 3 loads locally and re-uploads. With no local
        /// counter, the server data is applied without any comparison.
        /// </summary>
        private void OnPlayfabDataLoadSuccess(GetUserDataResult getUserDataResult)
        {
            // A null data dictionary falls back to PlayerPrefs and returns early, skipping the
            // final OnDataChanged call because LoadFromLocal has already fired it.
            if (getUserDataResult.Data == null)
            {
                LoadFromLocal();
                return;
            }
            if (PlayerPrefs.HasKey(PlayerPrefsKeys.ServerVersionKey))
            {
                //если есть локальный ключ обращения к последней версии, то сравниваем с данными запроса
                var currentVersion = uint.Parse(PlayerPrefs.GetString(PlayerPrefsKeys.ServerVersionKey));
                // The server is ahead, so each category present in the reply replaces the local
                // state.
                if (getUserDataResult.DataVersion > currentVersion)
                {
                    //если версия на сервере больше, загружаем данные с сервера и заменяем локальные на них
                    int playerCurrency;
                    // Currency is set only when the key exists, its value parses as an int and
                    // CurrencyManager exists. Otherwise the current amount is kept; unlike the
                    // other categories, currency has no default reset.
                    if (getUserDataResult.Data.ContainsKey(ServerKeys.CurrencyKey) && int.TryParse(getUserDataResult.Data[ServerKeys.CurrencyKey].Value, out playerCurrency) && CurrencyManager.Instance != null)
                    {
                        CurrencyManager.Instance.SetCurrencyAmount(playerCurrency);
                    }

                    #region Achievements

                    // The flag becomes true only after the whole list has been applied. A missing
                    // key, an empty string or a caught exception leaves it false, so the defaults
                    // below run and reset any entries already applied.
                    bool skipLoadDefaultData = false;
                    if (getUserDataResult.Data.ContainsKey(ServerKeys.PlayersAchievementsKey))
                    {
                        var jsonAchievements = getUserDataResult.Data[ServerKeys.PlayersAchievementsKey].Value;
                        if (!string.IsNullOrEmpty(jsonAchievements))
                        {
                            try
                            {
                                var serializedAchievementData = JsonUtility.FromJson<SerializedAchievementsData>(jsonAchievements);
                                List<AchievementsData> achievements = serializedAchievementData.AchievementsData;
                                Achievements.AchievementData chachedAchievement;
                                for (var i = 0; i < achievements.Count; i++)
                                {
                                    chachedAchievement = _gameData.Achievements.Find(x => x.Id == achievements[i].Id);
                                    if (chachedAchievement != null)
                                    {
                                        chachedAchievement.Count = achievements[i].State;
                                        chachedAchievement.AchievementStages = achievements[i].Stages;
                                        chachedAchievement.Characters = achievements[i].Characters;
                                    }
                                    else
                                    {
                                        Debug.Log($"There's no {achievements[i].Id} achievement");
                                    }
                                }
                                skipLoadDefaultData = true;
                            }
                            catch (Exception e)
                            {
                                Debug.LogException(e);
                            }
                        }
                    }
                    if (!skipLoadDefaultData)
                        SetDefaultAchievements();


                    #endregion

                    #region Characters

                    // Reset for each category so that success in one category cannot suppress the
                    // defaults of another.
                    skipLoadDefaultData = false;

                    if (getUserDataResult.Data.ContainsKey(ServerKeys.PlayersCharactersKey))
                    {
                        var jsonCharacters = getUserDataResult.Data[ServerKeys.PlayersCharactersKey].Value;
                        if (!string.IsNullOrEmpty(jsonCharacters))
                        {
                            try
                            {
                                var serializedCharactersData = JsonUtility.FromJson<SerializedPlayerData>(jsonCharacters);
                                List<PlayerData> characters = serializedCharactersData.PlayerData;

                                for (int i = 0; i < characters.Count; i++)
                                {
                                    var character = _gameData.Characters.Find(x => x.Id == characters[i].Id);
                                    if (character != null)
                                    {
                                        character.IsBuyed = characters[i].State != 0;
                                    }
                                    else
                                    {
                                        Debug.Log(string.Format("There's no {0} character", characters[i].Id));
                                    }
                                }
                                skipLoadDefaultData = true;
                            }
                            catch (Exception e)
                            {
                                Debug.LogException(e);
                            }
                        }
                    }

                    if (!skipLoadDefaultData)
                        SetDefaultCharacters();

                    #endregion

                    #region Weapons

                    skipLoadDefaultData = false;

                    if (getUserDataResult.Data.ContainsKey(ServerKeys.PlayersWeaponsKey))
                    {
                        var jsonWeapons = getUserDataResult.Data[ServerKeys.PlayersWeaponsKey].Value;
                        if (!string.IsNullOrEmpty(jsonWeapons))
                        {
                            try
                            {
                                var serializedWeaponsData = JsonUtility.FromJson<SerializedPlayerData>(jsonWeapons);
                                List<PlayerData> weapons = serializedWeaponsData.PlayerData;

                                for (int i = 0; i < weapons.Count; i++)
                                {
                                    var weapon = _gameData.Weapons.Find(x => x.Id == weapons[i].Id);
                                    if (weapon != null)
                                    {
                                        weapon.TutorialCompleted = weapons[i].State != 0;
                                    }
                                    else
                                    {
                                        Debug.Log(string.Format("There's no {0} weapon", weapons[i].Id));
                                    }
                                }
                                skipLoadDefaultData = true;
                            }
                            catch (Exception e)
                            {
                                Debug.LogException(e);
                            }
                        }
                    }

                    if (!skipLoadDefaultData)
                        SetDefaultWepons();

                    #endregion

                    #region Tournament

                    if (getUserDataResult.Data.ContainsKey(ServerKeys.PlayersTournamentKey))
                    {
                        var tournamentJson = getUserDataResult.Data[ServerKeys.PlayersTournamentKey].Value;
                        // The raw JSON string goes to TournamentManager unparsed.
                        // TournamentManager.Instance is used without a null check here. When the
                        // key is absent, the tournament state is left unchanged.
                        TournamentManager.Instance.LoadTournamentData(tournamentJson);
                    }

                    #endregion

                    #region FreeChestOpenings

                    if (getUserDataResult.Data.ContainsKey(ServerKeys.LastFreeChestOpeningTime))
                    {
                        var chestOpeningTimeDateJson = getUserDataResult.Data[ServerKeys.LastFreeChestOpeningTime].Value;
                        // The stored value is handed to ChestHelper as it is; this method does not
                        // interpret it.
                        ChestHelper.Instance.SetTimer(chestOpeningTimeDateJson);
                    }

                    #endregion

                    #region GameStats
                    // Game stats are replaced only when the reply contains the GamesStats key.
                    LoadGamesStatsFromServerData(getUserDataResult.Data);
                    #endregion

                    #region RatePopup

                    // Once the popup is already flagged as displayed locally, the server value is
                    // ignored. Otherwise any non-empty value other than "0" sets the flag, and a
                    // missing key or a "0" clears it.
                    if (!RateManager.IsRatePopupDisplayed)
                    {
                        bool isRatePopupDisplayed = false;
                        if (getUserDataResult.Data.ContainsKey(ServerKeys.IsRatePopupAccepted))
                        {
                            var value = getUserDataResult.Data[ServerKeys.IsRatePopupAccepted].Value;
                            if (!string.IsNullOrEmpty(value) && value != "0")
                            {
                                isRatePopupDisplayed = true;
                            }
                        }
                        RateManager.IsRatePopupDisplayed = isRatePopupDisplayed;
                    }

                    #endregion
                }
                else if (getUserDataResult.DataVersion == currentVersion)
                {
                    //если версия на сервере та же, то загружаем локально
                    //загружаем из прявил
                    LoadFromLocal();
                }
                else if (getUserDataResult.DataVersion < currentVersion)
                {
                    //если версия на сервере меньше, то загружаем локально, и заменяем данные на сервере
                    //загружаем из прявил
                    LoadFromLocal();
                    // The server is behind: after the local load, achievements, characters, game
                    // stats and the rate-popup flag are sent up. Weapons, currency, tournament and
                    // chest time are not in this payload, and the local counter is left unchanged.
                    if (PlayFabManager.Instance != null)
                    {
                        var serverData = new Dictionary<string, string>();
                        serverData.Add(ServerKeys.PlayersAchievementsKey, GetAchievementsDataJson());
                        serverData.Add(ServerKeys.PlayersCharactersKey, GetCharactersDataJson());
                        AddGameStatsToServerData(serverData);
                        serverData.Add(ServerKeys.IsRatePopupAccepted, RateManager.IsRatePopupDisplayed ? "1" : "0");
                        PlayFabManager.Instance.SaveOnCloud(serverData);
                    }
                }
            }
            else
            {
                // With no local version counter, the server data is applied as in the server-ahead
                // branch, but without tournament and chest timer. After a successful character
                // parse it also raises OnCharactersStateChanged.
                int playerCurrency;
                if (getUserDataResult.Data.ContainsKey(ServerKeys.CurrencyKey) && int.TryParse(getUserDataResult.Data[ServerKeys.CurrencyKey].Value, out playerCurrency) && CurrencyManager.Instance != null)
                    CurrencyManager.Instance.SetCurrencyAmount(playerCurrency);

                #region Achievements
                bool skipLoadDefaultData = false;
                if (getUserDataResult.Data.ContainsKey(ServerKeys.PlayersAchievementsKey))
                {
                    var jsonAchievements = getUserDataResult.Data[ServerKeys.PlayersAchievementsKey].Value;
                    if (!string.IsNullOrEmpty(jsonAchievements))
                    {
                        try
                        {
                            var serializedAchievementData = JsonUtility.FromJson<SerializedAchievementsData>(jsonAchievements);
                            List<AchievementsData> achievements = serializedAchievementData.AchievementsData;
                            Achievements.AchievementData chachedAchievement;
                            for (var i = 0; i < achievements.Count; i++)
                            {
                                chachedAchievement = _gameData.Achievements.Find(x => x.Id == achievements[i].Id);
                                if (chachedAchievement != null)
                                {
                                    chachedAchievement.Count = achievements[i].State;
                                    chachedAchievement.AchievementStages = achievements[i].Stages;
                                    chachedAchievement.Characters = achievements[i].Characters;
                                }
                                else
                                {
                                    Debug.Log($"There's no {achievements[i].Id} achievement");
                                }
                            }
                            skipLoadDefaultData = true;
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                if (!skipLoadDefaultData)
                    SetDefaultAchievements();
                #endregion

                #region Characters

                skipLoadDefaultData = false;
                if (getUserDataResult.Data.ContainsKey(ServerKeys.PlayersCharactersKey))
                {
                    var jsonCharacters = getUserDataResult.Data[ServerKeys.PlayersCharactersKey].Value;
                    if (!string.IsNullOrEmpty(jsonCharacters))
                    {
                        try
                        {
                            var serializedCharactersData = JsonUtility.FromJson<SerializedPlayerData>(jsonCharacters);
                            List<PlayerData> characters = serializedCharactersData.PlayerData;

                            for (int i = 0; i < characters.Count; i++)
                            {
                                var character = _gameData.Characters.Find(x => x.Id == characters[i].Id);
                                if (character != null)
                                {
                                    character.IsBuyed = characters[i].State != 0;
                                }
                                else
                                {
                                    Debug.Log(string.Format("There's no {0} character", characters[i].Id));
                                }
                            }
                            // Only this branch raises the character event after applying cloud
                            // characters; the server-ahead branch does not.
                            if(OnCharactersStateChanged!= null)
                            {
                                OnCharactersStateChanged();
                            }
                            skipLoadDefaultData = true;
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
                if (!skipLoadDefaultData)
                    SetDefaultCharacters();
                #endregion

                #region Weapons
                skipLoadDefaultData = false;

                if (getUserDataResult.Data.ContainsKey(ServerKeys.PlayersWeaponsKey))
                {
                    var jsonWeapons = getUserDataResult.Data[ServerKeys.PlayersWeaponsKey].Value;
                    if (!string.IsNullOrEmpty(jsonWeapons))
                    {
                        try
                        {
                            var serializedWeaponsData = JsonUtility.FromJson<SerializedPlayerData>(jsonWeapons);
                            List<PlayerData> weapons = serializedWeaponsData.PlayerData;

                            for (int i = 0; i < weapons.Count; i++)
                            {
                                var weapon = _gameData.Weapons.Find(x => x.Id == weapons[i].Id);
                                if (weapon != null)
                                {
                                    weapon.TutorialCompleted = weapons[i].State != 0;
                                }
                                else
                                {
                                    Debug.Log(string.Format("There's no {0} weapon", weapons[i].Id));
                                }
                            }
                            skipLoadDefaultData = true;
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }

                if (!skipLoadDefaultData)
                    SetDefaultWepons();

                #endregion

                #region GameStats
                LoadGamesStatsFromServerData(getUserDataResult.Data);
                #endregion

                #region RatePopup

                if (!RateManager.IsRatePopupDisplayed)
                {
                    bool isRatePopupDisplayed = false;
                    if (getUserDataResult.Data.ContainsKey(ServerKeys.IsRatePopupAccepted))
                    {
                        var value = getUserDataResult.Data[ServerKeys.IsRatePopupAccepted].Value;
                        if (!string.IsNullOrEmpty(value) && value != "0")
                        {
                            isRatePopupDisplayed = true;
                        }
                    }
                    RateManager.IsRatePopupDisplayed = isRatePopupDisplayed;
                }
                #endregion
            }
            // Reached by every branch except the early null return. In the equal and server-behind
            // branches, LoadFromLocal has already fired this event, so listeners are called twice.
            if (OnDataChanged != null)
                OnDataChanged();
        }

        /// <summary>
        /// Leaves the current stats untouched when the key is absent. Otherwise the stored JSON is
        /// fed into the existing GamesStats object through its DeserializeJson.
        /// </summary>
        private void LoadGamesStatsFromServerData(Dictionary<string /*key*/, UserDataRecord /*value*/> serverData)
        {
            GameManager gm = GameManager.Instance;
            if (serverData.ContainsKey(ServerKeys.GamesStats))
            {
                gm.GamesStats.DeserializeJson(serverData[ServerKeys.GamesStats].Value);
            }
        }

        private string GetAchievementsDataJson()
        {
            // This mapping is the reverse of the load: Count goes into State, and the stage and
            // character lists are placed into the record for JsonUtility to serialize. Every asset
            // achievement is written, including ones that were never touched.
            var tmp = new SerializedAchievementsData()
            {
                AchievementsData = new List<AchievementsData>()
            };
            for (int i = 0; i < _gameData.Achievements.Count; i++)
            {
                Achievements.AchievementData achievement = _gameData.Achievements[i];
                tmp.AchievementsData.Add(new AchievementsData() { Id = achievement.Id, State = achievement.Count, Stages = achievement.AchievementStages, Characters = achievement.Characters });
            }
            return JsonUtility.ToJson(tmp);
        }

        public void SaveAchievements()
        {
            var serialized = GetAchievementsDataJson();
            // Uses SetString without calling PlayerPrefs.Save, so writing to disk is left to
            // Unity's own save points or to a later Save call.
            PlayerPrefs.SetString(PlayerPrefsKeys.PlayersAchievementsKey, serialized);
        }

        private void AddGameStatsToServerData(Dictionary<string, string> serverData)
        {
            GameManager gm = GameManager.Instance;
            // Assigns through the indexer rather than Add, so a dictionary that already holds the
            // GamesStats key is overwritten instead of throwing.
            serverData[ServerKeys.GamesStats] = gm.GamesStats.SerializeJson();
        }

        private string GetCharactersDataJson()
        {
            // For example, character A bought and B not gives
            // {"PlayerData":[{"Id":"A","State":1},{"Id":"B","State":0}]}, which LoadFromLocal and
            // the cloud path read back with the nonzero rule.
            var tmp = new SerializedPlayerData()
            {
                PlayerData = new List<PlayerData>()
            };
            for (int i = 0; i < _gameData.Characters.Count; i++)
            {
                Purchases.CharacterData character = _gameData.Characters[i];
                tmp.PlayerData.Add(new PlayerData() { Id = character.Id, State = character.IsBuyed ? 1 : 0 });
            }
            return JsonUtility.ToJson(tmp);
        }

        public void SaveCharacters()
        {
            var serialized = GetCharactersDataJson();
            PlayerPrefs.SetString(PlayerPrefsKeys.PlayersCharactersKey, serialized);
        }

        /// <summary>
        /// Runs outside the version counter, and does nothing unless both TournamentManager and
        /// PlayFabManager exist.
        /// </summary>
        public void SaveTournamentToCloud()
        {
            TournamentManager tournamentManager = TournamentManager.Instance;
            if (tournamentManager != null && PlayFabManager.Instance != null)
            {
                var serverData = new Dictionary<string, string>();//One entry in the Data collection is equal to 10 SU (Statistic Units)
                if (tournamentManager.CurrentTournament != null)
                {
                    serverData.Add(ServerKeys.PlayersTournamentKey, tournamentManager.CurrentTournament.Serrialize());
                }
                else
                {
                    // With no current tournament, the key is still sent, with a null value.
                    serverData.Add(ServerKeys.PlayersTournamentKey, null);
                }
                PlayFabManager.Instance.SaveOnCloud(serverData);
            }
        }

        string GetWeaponsDataJson()
        {
            // Same layout as the character JSON, but State records TutorialCompleted as 1 or 0.
            var tmp = new SerializedPlayerData()
            {
                PlayerData = new List<PlayerData>()
            };
            for (int i = 0; i < _gameData.Weapons.Count; i++)
            {
                Purchases.WeaponData weapon = _gameData.Weapons[i];
                tmp.PlayerData.Add(new PlayerData() { Id = weapon.Id, State = weapon.TutorialCompleted ? 1 : 0 });
            }
            return JsonUtility.ToJson(tmp);
        }

        public void SaveWeapons()
        {
            var serialized = GetWeaponsDataJson();
            // Like the other local saves, this sets the string without an explicit
            // PlayerPrefs.Save.
            PlayerPrefs.SetString(PlayerPrefsKeys.PlayersWeaponsKey, serialized);
        }

        /// <summary>
        /// Resets entries in place: the count goes to zero and every stage's IsRecieved and every
        /// character's IsOpened go to false. The lists themselves are kept.
        /// </summary>
        private void SetDefaultAchievements()
        {
            for (int i = 0; i < _gameData.Achievements.Count; i++)
            {
                Achievements.AchievementData availableAchivement = _gameData.Achievements[i];
                availableAchivement.Count = 0;
                if (availableAchivement.AchievementStages.Count > 0)
                {
                    for (var j = 0; j < availableAchivement.AchievementStages.Count; j++)
                    {
                        availableAchivement.AchievementStages[j].IsRecieved = false;
                    }
                }
                if (availableAchivement.Characters.Count > 0)
                {
                    for (var j = 0; j < availableAchivement.Characters.Count; j++)
                    {
                        availableAchivement.Characters[j].IsOpened = false;
                    }
                }
            }
        }

        /// <summary>
        /// Losing focus triggers a save; regaining focus does nothing.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
                Autosave();
        }

        /// <summary>
        /// Only a pause with pauseStatus true saves; resuming does not.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
                Autosave();
        }

        /// <summary>
        /// Reads the logs-window switch before the stats object is replaced so it can be restored
        /// afterwards. Autosave is disabled first, so a focus or pause event during or after the
        /// wipe cannot write the old state back.
        /// </summary>
        public void ClearCloudDataAndLocalData()
        {
            bool logsWindowSwitcher = GameManager.Instance.GamesStats.LogsWindowSwitcherEnabled;
            _disableAutoSave = true;//autosave off
            Type constType = typeof(PlayerPrefsKeys);
            // Public static fields include const fields. For static fields, GetValue ignores its
            // object argument. Non-string values become null through the as cast and are skipped.
            FieldInfo[] fields = constType.GetFields(BindingFlags.Public | BindingFlags.Static);
            for (int index = 0; index < fields.Length; index++)
            {
                string key = "";
                try { key = fields[index].GetValue(constType) as string; } catch (Exception e) { Debug.LogException(e); }
                if (!string.IsNullOrEmpty(key) && PlayerPrefs.HasKey(key))
                {
                    PlayerPrefs.DeleteKey(key);
                }
            }
            // Flushes the deletions to disk straight away.
            PlayerPrefs.Save();
            var serverData = new Dictionary<string, string>();
            Type serverConstType = typeof(ServerKeys);
            FieldInfo[] serverFields = serverConstType.GetFields(BindingFlags.Public | BindingFlags.Static);
            for (int index = 0; index < serverFields.Length; index++)
            {
                string key = "";
                try { key = serverFields[index].GetValue(serverConstType) as string; } catch (Exception e) { Debug.LogException(e); }
                if (!string.IsNullOrEmpty(key))
                {
                    // Every server key is blanked to an empty string rather than removed, and all
                    // of them go out in one SaveOnCloud call.
                    serverData[key] = "";
                }
            }
            // The fresh stats object keeps only the logs-window switch from the old one.
            GameManager.Instance.GamesStats = new PlayerGamesStats();
            GameManager.Instance.GamesStats.LogsWindowSwitcherEnabled = logsWindowSwitcher;

            // With the local version key deleted, a successful reload takes the no-local-counter
            // branch. There, blank achievement, character and weapon values fall back to defaults,
            // while currency is kept because an empty value fails int.TryParse.
            if (serverData.Count > 0)
            {
                PlayFabManager.Instance.SaveOnCloud(serverData);
                PlayFabManager.Instance.TryLoadFromCloud(OnPlayfabDataLoadSuccess, OnPlayfabDataLoadFailed);
            }
        }

        void OnApplicationQuit()
        {
            // Quitting always attempts a save, subject to the checks in Autosave.
            Autosave();
        }



        private void Autosave()
        {
            // Turned off permanently by ClearCloudDataAndLocalData.
            if (_disableAutoSave)
                return;

            //если игрок не прошел обучающие игры, выходить можно только через лог-менюю
            if (TutorialManager.Instance != null &&
                TutorialManager.Instance.BlockExitButtonForFirstBattles > 0 &&
                GameManager.Instance.GamesStats.PveGamesCount < TutorialManager.Instance.BlockExitButtonForFirstBattles &&
                GameManager.Instance.CurrentGameMode != null)
            {
                // For example, with BlockExitButtonForFirstBattles at 3, PveGamesCount at 1 and a
                // game mode active, the save is skipped. Once three PvE games are done, or outside
                // any game mode, it saves.
                return;
            }

            SaveAllData();
        }

        /// <summary>
        /// Only notifies listeners; it neither saves nor reloads anything.
        /// </summary>
        public void SetDirty()
        {
            if (OnDataChanged != null)
                OnDataChanged();
        }

        public void SaveAllData()
        {
            //Принудительно сохраняем данные если игра укрыта
            SaveAchievements();
            SaveCharacters();
            SaveWeapons();
            // The counter rises on every call, whether or not a cloud save follows: missing gives
            // 1, and "7" gives 8. OnPlayfabDataLoadSuccess compares this value with the server's
            // DataVersion.
            uint version = 0;
            if (PlayerPrefs.HasKey(PlayerPrefsKeys.ServerVersionKey))
            {
                version = uint.Parse(PlayerPrefs.GetString(PlayerPrefsKeys.ServerVersionKey));
            }
            version++;
            PlayerPrefs.SetString(PlayerPrefsKeys.ServerVersionKey, version.ToString());
            // The cloud payload contains everything the server-ahead load branch reads except the
            // tournament, which SaveTournamentToCloud sends separately.
            if (PlayFabManager.Instance != null)
            {
                var serverData = new Dictionary<string, string>();//One entry in the Data collection is equal to 10 SU (Statistic Units)
                serverData.Add(ServerKeys.PlayersAchievementsKey, GetAchievementsDataJson());
                serverData.Add(ServerKeys.PlayersCharactersKey, GetCharactersDataJson());
                serverData.Add(ServerKeys.PlayersWeaponsKey, GetWeaponsDataJson());
                AddGameStatsToServerData(serverData);
                if (CurrencyManager.Instance != null)
                {
                    // CurrentCurrency is cast to int to match the int.TryParse used when loading.
                    int playerCurrency = (int)CurrencyManager.Instance.CurrentCurrency;
                    serverData.Add(ServerKeys.CurrencyKey, playerCurrency.ToString());
                }

                if (ChestHelper.Instance != null)
                {
                    // The chest time is read from PlayerPrefs, not from ChestHelper; ChestHelper's
                    // presence only decides whether the value is sent.
                    string chestOpeningTimeDateJson = PlayerPrefs.GetString(PlayerPrefsKeys.LastFreeChestOpeningTime);
                    serverData.Add(ServerKeys.LastFreeChestOpeningTime, chestOpeningTimeDateJson);
                }

                // Written as "1" or "0", which the load side reads back because it treats any
                // non-empty value other than "0" as true.
                serverData.Add(ServerKeys.IsRatePopupAccepted, RateManager.IsRatePopupDisplayed ? "1" : "0");
                
                PlayFabManager.Instance.SaveOnCloud(serverData);
            }
        }

        public bool IsAllCharactersOpened()
        {
            // Returns false when the asset or its list is missing. An empty list returns true
            // because the loop finds nothing unbought.
            if (_gameData == null || _gameData.Characters == null)
                return false;
            List<Purchases.CharacterData> characters = _gameData.Characters;
            for (int i = 0; i < characters.Count; i++)
            {
                if (!characters[i].IsBuyed)
                    return false;
            }
            return true;
        }

        public void OpenAllCharacters()
        {
            for (int i = 0; i < _gameData.Characters.Count; i++)
            {
                // Changes the in-memory flags only; persisting them is left to a later save.
                _gameData.Characters[i].IsBuyed = true;
            }
            if (OnCharactersStateChanged != null)
            {
                OnCharactersStateChanged();
            }

        }

        public void SetDefaultCharacters()
        {
            for (int i = 0; i < _gameData.Characters.Count; i++)
            {
                // Every entry except "character_catnip" is cleared, so a default profile has
                // exactly as many bought characters as there are entries with that Id.
                if (_gameData.Characters[i].Id != "character_catnip")
                {
                    _gameData.Characters[i].IsBuyed = false;
                }
                else
                {
                    _gameData.Characters[i].IsBuyed = true;
                }
            }
            if (OnCharactersStateChanged != null)
            {
                OnCharactersStateChanged();
            }
        }

        /// <summary>
        /// Clears every weapon's tutorial flag without raising any event.
        /// </summary>
        void SetDefaultWepons()
        {
            for (int i = 0; i < _gameData.Weapons.Count; i++)
            {
                _gameData.Weapons[i].TutorialCompleted = false;
            }
        }

        SerializedPlayerData Deserialize(string playerPrefsKey)
        {
            // Callers check HasKey before calling, so the key is expected to exist.
            string serialized = PlayerPrefs.GetString(playerPrefsKey);
            return JsonUtility.FromJson<SerializedPlayerData>(serialized);
        }

        SerializedAchievementsData DeserializeAchievements(string playerPrefsKey)
        {
            // Like Deserialize, but reads achievement records; LoadFromLocal checks the key first.
            string serialized = PlayerPrefs.GetString(playerPrefsKey);
            return JsonUtility.FromJson<SerializedAchievementsData>(serialized);
        }

        public Purchases.CharacterData GetFirstUnlockedCharacter()
        {
            // Returns the first bought character in asset order, or null when none is bought.
            for (int i = 0; i < _gameData.Characters.Count; i++)
            {
                if (_gameData.Characters[i].IsBuyed)
                {
                    return _gameData.Characters[i];
                }
            }
            return null;
        }

        public Purchases.CharacterData GetCharacterById(string characterId)
        {
            // Returns the first entry whose Id matches, or null when none does.
            List<Purchases.CharacterData> characters = _gameData.Characters;
            for (int i = 0; i < characters.Count; i++)
            {
                if (characters[i].Id == characterId)
                {
                    return characters[i];
                }
            }
            return null;
        }

        public void SetCharacterPassed(string id)
        {
            // Marks every entry with that Id, not only the first. No event is raised and nothing
            // is saved.
            List<Purchases.CharacterData> characters = _gameData.Characters;
            for (int i = 0; i < characters.Count; i++)
            {
                if (characters[i].Id == id)
                {
                    characters[i].IsPassed = true;
                }
            }
        }

        public bool CheckEveryCharacterPassed()
        {
            // Starts as true, so an empty character list counts as all passed; the loop stops at
            // the first entry that has not been passed.
            bool isPassed = true;
            List<Purchases.CharacterData> characters = _gameData.Characters;
            for (int i = 0; i < characters.Count; i++)
            {
                if (!characters[i].IsPassed)
                {
                    isPassed = false;
                    break;
                }
            }
            return isPassed;
        }
    }
}
namespace GameManagment
{
    using System.Collections.Generic;

    //Заготовки для сериализации. В Json нельзя просто так и сериализовывать СвойстваДанных, только ключ или id
    [System.Serializable]
    public class SerializedPlayerData
    {
        /// <summary>
        /// Used for both characters and weapons; State means bought for characters and tutorial
        /// completed for weapons.
        /// </summary>
        public List<PlayerData> PlayerData;
    }
    [System.Serializable]
    public class SerializedAchievementsData
    {
        /// <summary>
        /// The list of achievement records written by GetAchievementsDataJson and read by both the
        /// local and cloud load paths.
        /// </summary>
        public List<AchievementsData> AchievementsData;
    }
    [System.Serializable]
    public class PlayerData
    {
        /// <summary>
        /// Matched against asset entries with Find, so only the first asset entry with this Id
        /// receives the record.
        /// </summary>
        public string Id;
        /// <summary>
        /// Saves always write 0 or 1; loads treat any nonzero value as true.
        /// </summary>
        public int State;
    }
}
