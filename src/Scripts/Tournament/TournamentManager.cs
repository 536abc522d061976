/*
 * Drives the tournament flow in the menu as a scene singleton. It creates a Tournament when a tier
 * button is pressed and records the chosen character. It advances and saves progress to
 * PlayerPrefs and the cloud, and sets the end-of-battle buttons for a loss, an ongoing run or a
 * finished run. Finishing a tier raises an achievement, and that achievement unlocks the next
 * tier's button. On Awake it loads any saved run, then initialises the versus panel that reads
 * from this manager.
 */
using System;
using System.Collections.Generic;
using Achievements;
using static Assets.Scripts.Utils.Constants;
using GameManagment;
using Purchases;
using Scripts.UI.Menu;
using Scripts.UI.Tournament;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Scripts.Tournament
{
    public class TournamentManager : MonoBehaviour
    {
        /// <summary>
        /// Null when no run is active; each null check below depends on this.
        /// </summary>
        [SerializeField] private Tournament _currentTournament;
        [SerializeField] private TournamentType _tournamentType;

        [SerializeField] private Button _easyModeButton;
        [SerializeField] private Button _mediumModeButton;
        [SerializeField] private Button _hardModeButton;
        [SerializeField] private Button _saveAndExitButton;

        [SerializeField] private Button _nextBattleButton;

        [SerializeField] private Image _cupImage;
        [SerializeField] private Sprite _easyCupSprite;
        [SerializeField] private Sprite _mediumCupSprite;
        [SerializeField] private Sprite _hardCupSprite;

        [SerializeField] private GameObject _tournamentPopup;

        /// <summary>
        /// Read by the Tournament constructor through Instance, so they must be assigned before any
        /// tier is chosen.
        /// </summary>
        public TournamentReward EasyReward;
        public TournamentReward MediumReward;
        public TournamentReward HardReward;


        [SerializeField] private TournamentVersusPanelHelper _tournamentVersusPanelHelper;
        [SerializeField] private float _conditionFontSize;
        [SerializeField] private float _rewardHeaderFontSize;
        public static TournamentManager Instance { get; private set; }

        public Tournament CurrentTournament => _currentTournament;

        /// <summary>
        /// Loading runs here, before any Start, so the saved run exists before other components
        /// read CurrentTournament.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            _tournamentVersusPanelHelper = FindObjectOfType<TournamentVersusPanelHelper>();
            LoadTournamentData();
        }


        private void Start()
        {
            if (_saveAndExitButton != null)
            {
                _saveAndExitButton.onClick.AddListener(OnSaveAndExitButtonClicked);
            }
        }


        /// <summary>
        /// Whether or not an ad is ready, the run is saved and the main menu shown, but only when
        /// ADSManager.Instance exists. The ad callback ignores the finished flag.
        /// </summary>
        private void OnSaveAndExitButtonClicked()
        {
            if (ADSManager.Instance != null)
            {
                if (ADSManager.Instance.IsRewardedVideoReady)
                {
                    ADSManager.Instance.ShowRewardedADS((finished) =>
                    {
                        MenuController.Instance.HideTournamentEndPanel();
                        MenuController.Instance.ShowMainMenu(true);
                        SaveTournament();
                    });
                }
                else
                {
                    // The handler removes itself, so the shared OK button keeps no handler of this
                    // click for later popups.
                    UnityAction onOk = null;
                    onOk = () =>
                    {
                        MenuController.Instance.PopupMenu.OkButton.onClick.RemoveListener(onOk);
                        MenuController.Instance.HideTournamentEndPanel();
                        MenuController.Instance.ShowMainMenu(true);
                        SaveTournament();
                    };
                    MenuController.Instance.PopupMenu.OkButton.onClick.AddListener(onOk);
                    MenuController.Instance.PopupMenu
                        .Show("Oops! We don't have any AD for you. Progress has been saved.");
                }
            }
        }

        /// <summary>
        /// An explicit string wins. Without one, the PlayerPrefs copy is used if the key exists. An
        /// empty result is only logged and leaves the current run as it was. The versus panel is
        /// re-initialised whenever either source was present.
        /// </summary>
        public void LoadTournamentData(string jsonString = null)
        {
            if (PlayerPrefs.HasKey(PlayerPrefsKeys.PlayersTournamentKey) || !string.IsNullOrEmpty(jsonString))
            {
                if (string.IsNullOrEmpty(jsonString))
                {
                    jsonString = PlayerPrefs.GetString(PlayerPrefsKeys.PlayersTournamentKey);
                }

                if (!string.IsNullOrEmpty(jsonString))
                {
                    _currentTournament = new Tournament(jsonString);
                }
                else
                {
                    Debug.Log("JsonString is empty");
                }

                _tournamentVersusPanelHelper.Init();
            }
        }

        [ContextMenu("SetTournamentButtons")]
        public void SetTournamentButtons()
        {
            // A run still at state 0 has had no win yet, so it is handled like no run and the
            // player picks a tier again.
            if (_currentTournament == null || _currentTournament.CurrentState == 0)
            {
                MenuController.Instance.ShowTournamentPanel();
                SetTournamentModeButtons();
            }
            else
            {
                MenuController.Instance.ShowTournamentPopup();

                if (_tournamentPopup != null)
                {
                    var character = GameDataBase.Instance.Data.Characters
                        .Find(x => x.Id == _currentTournament.SelectedCharacterID);
                    if (character != null)
                    {
                        _tournamentPopup.transform.Find("HeroIcon").GetComponent<Image>().sprite = character.Icon;
                        _tournamentPopup.transform.Find("CharacterNameText").GetComponent<TextMeshProUGUI>().text =
                            character.Name;
                        _tournamentPopup.transform.Find("RankText").GetComponent<TextMeshProUGUI>().text =
                            $"Heroes passed: {_currentTournament.CurrentState}";
                    }
                    else
                    {
                        Debug.Log($"There's no {_currentTournament.SelectedCharacterID} in database");
                    }

                    var continueButton = _tournamentPopup.transform.Find("ContinueTournamentButton")
                        .GetComponent<Button>();
                    if (continueButton != null)
                    {
                        // Clearing first stops repeated opening of the popup from stacking
                        // duplicate handlers on the same button.
                        continueButton.onClick.RemoveAllListeners();
                        continueButton.onClick.AddListener(() => { MenuController.Instance.HideTournamentEndPanel(); });
                        continueButton.onClick.AddListener(() => { MenuController.Instance.ContinueTournament(); });
                    }
                    else
                    {
                        Debug.Log("continueButton is null");
                    }

                    var newTournamentButton = _tournamentPopup.transform.Find("NewTournamentButton")
                        .GetComponent<Button>();
                    if (newTournamentButton != null)
                    {
                        newTournamentButton.onClick.RemoveAllListeners();
                        // Clearing the run and saving at once overwrites the stored run, so it
                        // will not come back on the next load.
                        newTournamentButton.onClick.AddListener(() =>
                        {
                            _currentTournament = null;
                            SaveTournament();
                            MenuController.Instance.ShowTournamentPanel();
                            SetTournamentModeButtons();
                        });
                    }
                    else
                    {
                        Debug.Log("newTournamentButton is null");
                    }
                }
                else
                {
                    Debug.Log("There's no TournamentPopup assigned");
                }
            }
        }

        [ContextMenu("DoSmth")]
        private void SetTournamentModeButtons()
        {
            if (_easyModeButton != null)
            {
                _easyModeButton.onClick.RemoveAllListeners();
                _easyModeButton.onClick.AddListener(() =>
                {
                    MenuController.Instance.ShowСharacterRoulette(true);
                    MenuController.Instance.HideTournamentPanel();
                    _tournamentType = TournamentType.Easy;
                    _currentTournament = new Tournament(_tournamentType);
                });
            }
            else
            {
                Debug.Log("No EasyModeButton set");
            }

            if (_mediumModeButton != null)
            {
                // Medium unlocks on achievement_champion, the one raised by claiming an easy
                // tournament. Its reward label shows the coins of achievement_hero, which
                // finishing medium raises.
                if (AchievementManager.Instance.AchievmentAchieved("achievement_champion"))
                {
                    _mediumModeButton.gameObject.SetActive(true);
                    _mediumModeButton.transform.parent.Find("LockIcon").gameObject.SetActive(false);
                    var rewardTextObject = _mediumModeButton.transform.parent.Find("RewardText").GetComponent<TextMeshProUGUI>();
                    rewardTextObject.gameObject.SetActive(true);
                    rewardTextObject.text =
                        $"{AchievementManager.Instance.GetAchievement("achievement_hero").Reward} coins";
                    _mediumModeButton.transform.parent.Find("RewardHeader").GetComponent<TextMeshProUGUI>().fontSize =
                        _rewardHeaderFontSize;
                    _mediumModeButton.transform.parent.Find("RewardHeader").GetComponent<TextMeshProUGUI>().text =
                        "Reward:";
                    _mediumModeButton.onClick.RemoveAllListeners();
                    _mediumModeButton.onClick.AddListener(() =>
                    {
                        MenuController.Instance.ShowСharacterRoulette(true);
                        MenuController.Instance.HideTournamentPanel();
                        _tournamentType = TournamentType.Medium;
                        _currentTournament = new Tournament(_tournamentType);
                    });
                }
                else
                {
                    // Locked state: the button is hidden, the lock icon is shown, and the header
                    // shows the unlock condition in the smaller font. Its rect is widened by 100
                    // on each side and raised 7 at the top.
                    _mediumModeButton.transform.parent.Find("RewardText").gameObject.SetActive(false);
                    _mediumModeButton.transform.parent.Find("RewardHeader").GetComponent<TextMeshProUGUI>().fontSize =
                        _conditionFontSize;
                    _mediumModeButton.transform.parent.Find("RewardHeader").GetComponent<TextMeshProUGUI>().text =
                        "Win easy tournament";
                    _mediumModeButton.transform.parent.Find("RewardHeader").GetComponent<RectTransform>().offsetMin =
                        new Vector2(-100, 0);
                    _mediumModeButton.transform.parent.Find("RewardHeader").GetComponent<RectTransform>().offsetMax =
                        new Vector2(100, 7);
                    _mediumModeButton.transform.parent.Find("LockIcon").gameObject.SetActive(true);
                    _mediumModeButton.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.Log("No MediumModeButton set");
            }

            if (_hardModeButton != null)
            {
                // Hard unlocks on achievement_hero and shows the reward of the same grandmaster
                // achievement key that a hard win updates.
                if (AchievementManager.Instance.AchievmentAchieved("achievement_hero"))
                {
                    _hardModeButton.gameObject.SetActive(true);
                    _hardModeButton.transform.parent.Find("LockIcon").gameObject.SetActive(false);
                    var rewardTextObject= _hardModeButton.transform.parent.Find("RewardText").GetComponent<TextMeshProUGUI>();
                    rewardTextObject.gameObject.SetActive(true);
                    rewardTextObject.text =
                        $"{AchievementManager.Instance.GetAchievement("ahievement_grandmaster").Reward} coins";
                    _hardModeButton.transform.parent.Find("RewardHeader").GetComponent<TextMeshProUGUI>().fontSize =
                        _rewardHeaderFontSize;
                    _hardModeButton.transform.parent.Find("RewardHeader").GetComponent<TextMeshProUGUI>().text =
                        "Reward:";
                    _hardModeButton.onClick.RemoveAllListeners();
                    _hardModeButton.onClick.AddListener(() =>
                    {
                        MenuController.Instance.ShowСharacterRoulette(true);
                        MenuController.Instance.HideTournamentPanel();
                        _tournamentType = TournamentType.Hard;
                        _currentTournament = new Tournament(_tournamentType);
                    });
                }
                else
                {
                    _hardModeButton.transform.parent.Find("RewardText").gameObject.SetActive(false);
                    _hardModeButton.transform.parent.Find("RewardHeader").GetComponent<TextMeshProUGUI>().fontSize =
                        _conditionFontSize;
                    _hardModeButton.transform.parent.Find("RewardHeader").GetComponent<TextMeshProUGUI>().text =
                        "Win medium tournament";
                    _hardModeButton.transform.parent.Find("RewardHeader").GetComponent<RectTransform>().offsetMin =
                        new Vector2(-100, 0);
                    _hardModeButton.transform.parent.Find("RewardHeader").GetComponent<RectTransform>().offsetMax =
                        new Vector2(100, 7);
                    _hardModeButton.transform.parent.Find("LockIcon").gameObject.SetActive(true);
                    _hardModeButton.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.Log("No HardModeButton set");
            }
        }

        public void SetTournament(TournamentType type)
        {
            _currentTournament = new Tournament(type);
        }

        public void SetCharacter(string characterId)
        {
            if (_currentTournament != null)
            {
                _currentTournament.SelectedCharacterID = characterId;
            }
        }

        /// <summary>
        /// Assumes a current run exists. An ID missing from the database gives null.
        /// </summary>
        public CharacterData GetSelectedCharacter()
        {
            return GameDataBase.Instance.Data.Characters.Find(x => x.Id == _currentTournament.SelectedCharacterID);
        }

        public string GetCurrentOponentId()
        {
            if (_currentTournament != null)
            {
                return _currentTournament.GetCurrentOponent();
            }
            else
            {
                Debug.Log("Current tournament is not initialized! Returning null!");
                return null;
            }
        }

        /// <summary>
        /// The search recalls GetCurrentOponentId for every character it checks, which logs once
        /// per element when no run exists.
        /// </summary>
        public CharacterData GetCurrentOponent()
        {
            return GameDataBase.Instance.Data.Characters
                .Find(x => x.Id == GetCurrentOponentId());
        }

        /// <summary>
        /// The result keeps EnemiesId's order and length. An ID not found in the database adds a
        /// null entry in its slot.
        /// </summary>
        public List<CharacterData> GetAllOponents()
        {
            var characters = new List<CharacterData>();
            for (int i = 0; i < _currentTournament.EnemiesId.Length; i++)
            {
                characters.Add(GameDataBase.Instance.Data.Characters.Find(x => x.Id ==
                                                                               _currentTournament.EnemiesId[i]));
            }

            return characters;
        }

        public int GetOponentsCount()
        {
            return _currentTournament.EnemiesId.Length;
        }

        /// <summary>
        /// Opponents not yet beaten: with 5 enemies and CurrentState 2 this is 3. The versus panel
        /// uses it as a child index.
        /// </summary>
        public int GetCharacterPlace()
        {
            return _currentTournament.EnemiesId.Length - _currentTournament.CurrentState;
        }

        /// <summary>
        /// Each advance is saved at once, so a crash after a win does not lose it.
        /// </summary>
        public void UpdateTournament()
        {
            if (_currentTournament != null)
            {
                _currentTournament.UpdateTournament();

                SaveTournament();
            }
            else
            {
                Debug.Log("Current tournament is null");
            }
        }

        /// <summary>
        /// With no run, the stored string is cleared so that a later load finds nothing to resume.
        /// The cloud save is still called, guarded against a missing database.
        /// </summary>
        public void SaveTournament()
        {
            if (_currentTournament != null)
            {
                string json = _currentTournament.Serrialize();
                PlayerPrefs.SetString(PlayerPrefsKeys.PlayersTournamentKey, json);
                GameDataBase.Instance.SaveTournamentToCloud();
            }
            else
            {
                PlayerPrefs.SetString(PlayerPrefsKeys.PlayersTournamentKey, null);

                if (GameDataBase.Instance != null)
                {
                    GameDataBase.Instance.SaveTournamentToCloud();
                }
            }
        }

        /// <summary>
        /// Unlike ResetTournament, this also writes the cleared state to storage.
        /// </summary>
        public void DestroyTournament()
        {
            _currentTournament = null;
            SaveTournament();
        }

        /// <summary>
        /// Clears only the in-memory run. The stored copy stays and is restored by the next
        /// LoadTournamentData.
        /// </summary>
        public void ResetTournament()
        {
            _currentTournament = null;
        }

        /// <summary>
        /// Victory layout: saving is hidden, the cup is shown opaque with the tier's sprite, and
        /// the button claims the reward.
        /// </summary>
        public void SetTournamentFinishedButtons()
        {
            if (_saveAndExitButton != null)
            {
                _saveAndExitButton.gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("saveAndExitButton is null!");
            }

            if (_nextBattleButton != null)
            {
                _nextBattleButton.GetComponentInChildren<TextMeshProUGUI>().text = "Claim reward";

                _cupImage.enabled = true;
                _cupImage.color = Color.white;
                if (CurrentTournament.Type == TournamentType.Easy)
                {
                    _cupImage.sprite = _easyCupSprite;
                }
                else if (CurrentTournament.Type == TournamentType.Medium)
                {
                    _cupImage.sprite = _mediumCupSprite;
                }
                else if (CurrentTournament.Type == TournamentType.Hard)
                {
                    _cupImage.sprite = _hardCupSprite;
                }

                _nextBattleButton.onClick.RemoveAllListeners();
                _nextBattleButton.onClick.AddListener(() =>
                {
                    MenuController.Instance.HideTournamentChestPanel();
                    // The achievement is raised before DestroyTournament because
                    // CurrentTournament.Type is read here. After the destroy the run is null.
                    if (CurrentTournament.Type == TournamentType.Easy)
                    {
                        AchievementManager.Instance.UpdateAchievemennt("achievement_champion", 1);
                    }
                    else if (CurrentTournament.Type == TournamentType.Medium)
                    {
                        AchievementManager.Instance.UpdateAchievemennt("achievement_hero", 1);
                    }
                    else if (CurrentTournament.Type == TournamentType.Hard)
                    {
                        AchievementManager.Instance.UpdateAchievemennt("ahievement_grandmaster", 1);
                    }

                    MenuController.Instance.ShowMainMenu(true);
                    DestroyTournament();
                });
            }
            else
            {
                Debug.Log("continueTournamentButton is null!");
            }
        }

        /// <summary>
        /// Loss layout: the cup is half transparent, and the button only returns to the main menu.
        /// The run is neither advanced nor cleared here.
        /// </summary>
        public void SetTurnamentLooseButtons()
        {
            if (_saveAndExitButton != null)
            {
                _saveAndExitButton.gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("saveAndExitButton is null!");
            }

            if (_cupImage != null)
            {
                _cupImage.enabled = true;
                Color immageColor = Color.white;
                immageColor.a = 0.5f;
                _cupImage.color = immageColor;
            }

            if (_nextBattleButton != null)
            {
                _nextBattleButton.GetComponentInChildren<TextMeshProUGUI>().text = "End tournament";
                _nextBattleButton.onClick.RemoveAllListeners();
                _nextBattleButton.onClick.AddListener(() =>
                {
                    MenuController.Instance.HideTournamentEndPanel();
                    MenuController.Instance.ShowMainMenu(true);
                });
            }
            else
            {
                Debug.Log("nextBattleButton  is null!");
            }
        }

        /// <summary>
        /// Layout between battles: saving is allowed, and the button closes the panel and continues
        /// the run.
        /// </summary>
        public void SetTournamentRewardButtons()
        {
            if (_saveAndExitButton != null)
            {
                _saveAndExitButton.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("saveAndExitButton is null!");
            }

            if (_cupImage != null)
            {
                _cupImage.enabled = true;
                Color immageColor = Color.white;
                immageColor.a = 0.5f;
                _cupImage.color = immageColor;
            }

            if (_nextBattleButton != null)
            {
                _nextBattleButton.GetComponentInChildren<TextMeshProUGUI>().text = "Next battle";
                _nextBattleButton.onClick.RemoveAllListeners();
                _nextBattleButton.onClick.AddListener(() => { MenuController.Instance.HideTournamentEndPanel(); });
                _nextBattleButton.onClick.AddListener(() => { MenuController.Instance.ContinueTournament(); });
            }
            else
            {
                Debug.Log("continueTournamentButton is null!");
            }
        }
    }
}
