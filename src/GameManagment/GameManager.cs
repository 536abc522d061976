/*
 * Runs the match lifecycle from one persistent object, registered as Instance by the first Awake.
 * Each frame a three-state machine (menu, versus show, in game) is switched from the current
 * mode's IsInitialized and IsFinished flags. Matchmaking starts in StartWaitingOpponent. It ends
 * in a real PvP match when the network manager reports both players, or, after a random 5–15
 * second timer, in a PseudoPvP match against a random character with a generated name. Finishing
 * is requested through FinishGameMode. The menu state's OnEnter handler then records stats, sends
 * analytics, shows rewards, destroys the mode and clears _currentGameMode. The menu buttons, the
 * focus handler and Time.timeScale all share the pause state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts;
using static Assets.Scripts.Utils.Constants;
using Scripts.UI.Options;
using Scripts.UI.Menu;
using Assets.Scripts.Utils.StateMashine;
using Assets.Scripts.Utils.StateMashine.GameStates;
using CameraModule;
using Purchases;
using GameManagment.GameModeModule;
using GameManagment.GameModeModule.Enums;
using GameModeModule.Interfaces;
using CharacterModule;
using GameEnvironment;
using GameEnvironment.GameMap;
using CharacterModule.Interfaces;
using Scripts.Tournament;
using AnimationState = CharacterModule.AnimationState;

namespace GameManagment
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set only by the first Awake that finds it empty; later instances leave it unchanged.
        /// </summary>
        private static GameManager _instance;
        public static GameManager Instance => _instance;

        [SerializeField] private int _targetFrameRate = 60;
        /// <summary>
        /// Time scale restored by Start and UnPauseGame; pausing replaces it with zero.
        /// </summary>
        [SerializeField] private float _defaultGameSpeed = 1.0f;
        /// <summary>
        /// Written by both auth callbacks, so whichever result arrives last wins;
        /// StartWaitingOpponent does nothing while it is false.
        /// </summary>
        [SerializeField] private bool _enableNetworking;
        [SerializeField] private GameModesContainer _gameModesContainer;

        private StateMashine _gameStateMashine;
        private IState _inMenuState;
        private IState _versusShowState;
        private IState _inGameState;
        /// <summary>
        /// When true, matchmaking also starts a timer that falls back to a PseudoPvP match; when
        /// false, the search waits only for a real opponent.
        /// </summary>
        private bool _pvpBotEnabled = true;

        /// <summary>
        /// Null between matches; set by BeginGameMode and cleared by the menu-state handler, and
        /// Update picks the state from its flags.
        /// </summary>
        private IGameMode _currentGameMode;
        public IGameMode CurrentGameMode => _currentGameMode;

        private GameDataBase _gameDataBase;
        private MenuController _menuController;

        private GameCamera _gameCamera;

        private PhotonNetworkManager _networkManager;
        /// <summary>
        /// Character spawned on the reward screen by ShowRewards and destroyed by
        /// HideRewardCharacter.
        /// </summary>
        private Transform _rewardedCharacter;
        /// <summary>
        /// While true, Update runs the current state but makes no state transitions.
        /// </summary>
        private bool _isGamePaused;
        private int _gamePlayedPerSession;
        private PlayerGamesStats _playerGamesStats;
        /// <summary>
        /// Kept so the fallback timer can be stopped when a real opponent arrives or the search is
        /// cancelled.
        /// </summary>
        private IEnumerator _findPlayerTimerRoutine;

        /// <summary>
        /// Receives the mode type and the mode's IsWin flag, from the menu-state handler and from
        /// DebugSetPlayerWinsCount.
        /// </summary>
        public Action<GameModeType, bool> OnGameModeFinished;
        public bool PvpBotEnabled
        {
            get => _pvpBotEnabled;
            set => _pvpBotEnabled = value;
        }

        public PlayerGamesStats GamesStats
        {
            get => _playerGamesStats;
            set => _playerGamesStats = value;
        }

        public void StopAllSFX()
        {
            AudioController.Instance.SoundsManager.StopCurrentClip();
        }

        private void Awake()
        {
            // Applied before the singleton check, so a second instance also sets the frame rate.
            Application.targetFrameRate = _targetFrameRate;
            if (Instance == null)
            {
                _instance = this;
                DontDestroyOnLoad(gameObject);
            }
            // Every instance builds its own stats object, including one that never became
            // Instance; the GamesStats setter can replace it later.
            _playerGamesStats = new PlayerGamesStats();
        }

        private void Start()
        {
            InitGameStates();
            
            PlayFabManager.Instance.OnAuthResult += OnPlayfabAuthResult;

            _gameDataBase = GameDataBase.Instance;
            _gameCamera = GameCamera.Instance;
            Time.timeScale = _defaultGameSpeed;

            // Expects a MenuController in the loaded scene; the rest of the class uses both this
            // reference and MenuController.Instance.
            _menuController = FindObjectOfType<MenuController>();
            _menuController.OnPauseButtonPress += OnPauseButtonPress;
            _menuController.OnExitFromGameModePress += OnExitFromGameModePress;

            _networkManager = PhotonNetworkManager.Instance;
            _networkManager.OnAuthResult += OnPhotonAuthResult;
            // A map is chosen at startup and its text colours are pushed to the menu, before any
            // match chooses its own.
            EnvironmentController.Instance.GetRandomMap();
            MenuController.Instance.SetTextColors(EnvironmentController.Instance.CurrentMap.TextsColor);
        }

        private void OnApplicationFocus(bool focus)
        {
            if(focus)
            {
                // Regaining focus during a running PseudoPvP match shows a disconnection popup and
                // freezes play; the match only finishes once the player presses OK.
                if (_gameStateMashine != null && _gameStateMashine.CurrentState == _inGameState && _currentGameMode != null && _currentGameMode.GameModeType == GameModeType.PseudoPvP)
                {
                    // One listener at most, even after repeated focus returns; OnFinishButtonClick
                    // removes it again, so later popups on the same button do not finish a match.
                    MenuController.Instance.PopupMenu.OkButton.onClick.RemoveListener(OnFinishButtonClick);
                    MenuController.Instance.PopupMenu.OkButton.onClick.AddListener(OnFinishButtonClick);
                    MenuController.Instance.PopupMenu.Show("Oops! You has been dissconnected.");
                    PauseGame();
                    // PauseGame leaves the time scale running for PseudoPvP, so it is forced to
                    // zero here.
                    Time.timeScale = 0f;
                    
                }
            }
        }

        private void OnFinishButtonClick()
        {
            // All Actions when OK button pressed come here
            MenuController.Instance.PopupMenu.OkButton.onClick.RemoveListener(OnFinishButtonClick);
            // Unpausing first clears _isGamePaused and restores the time scale, so Update can move
            // to the menu state once the mode reports finished.
            UnPauseGame();
            // False asks the mode for a non-fast finish; FinishGameMode ignores the call unless
            // the mode is initialized and not yet finished.
            FinishGameMode(false);
        }

        private void OnPhotonAuthResult(bool success)
        {
            // Shares the flag with the PlayFab callback; for example, Photon success followed by
            // PlayFab failure leaves networking disabled.
            _enableNetworking = success;
        }

        private void OnPlayfabAuthResult(bool success)
        {
            _enableNetworking = success;
        }
        
        /// <summary>
        /// Builds the three states and attaches their handlers; Update decides when each state is
        /// entered.
        /// </summary>
        private void InitGameStates()
        {
            _gameStateMashine = new StateMashine();
            _versusShowState = new VersusShowState();
            // Versus handler: hides the main menu and roulette, stops the music, and shows either
            // the tournament versus screen or a panel with both characters' icons and names.
            _versusShowState.OnEnter += () =>
            {                
                _menuController.HideMenu("MainMenu");
                AudioController.Instance.MusicManager.StopCurrentClip();
                _menuController.HideMenu("СharacterRoulette");                
                if(_currentGameMode is TournamentGameMode)
                {
                    // We have other versus panel for tournament mode
                    _menuController.ShowTournamentVersus();
                }
                else
                {
                    _menuController.OpenVersusPanel(_currentGameMode.FirstSelectedCharacterData.Icon,
                                               _currentGameMode.FirstSelectedCharacterData.Name,
                                               _currentGameMode.SecondSelectedCharacterData.Icon,
                                               _currentGameMode.SecondSelectedCharacterData.Name);
                }
            };

            _inGameState = new InGameState();
            // Update calls the machine's Execute every frame, and this handler forwards that to
            // the mode's own Execute while in game.
            _inGameState.OnExecute += () =>
            {
                _currentGameMode.Execute();                
            };           

            _inMenuState = new InMenuState();
            // Teardown for any match that has ended, whether it was won, lost or abandoned.
            _inMenuState.OnEnter += () =>
            {
                _menuController.HideStepTimer();
                // The mode decides whether the reward screen appears; otherwise the camera returns
                // to the map's menu position and the main menu and its music come back.
                if (_currentGameMode.ShowRewardsScreen)
                {
                    ShowRewards(_currentGameMode.RewardedCharacter.Id);
                }
                else
                {
                    Vector3 camPosition = EnvironmentController.Instance.CurrentMap.MenuCameraPosition.position;
                    GameCamera.Instance.SetCameraPosition(camPosition);
                    _menuController.HideMenu("PauseButton");
                    _menuController.ShowMenu("MainMenu");
                    AudioController.Instance.MusicManager.StopCurrentClip();
                    AudioController.Instance.MusicManager.PlayClipInLoop("MainMenu");
                }
                // Spawned items are cleared in every case, reward screen or not.
                FindObjectOfType<GameItemsManager>().ClearItems();
                if (_currentGameMode != null)
                {
                    bool isWin = false;
                    // For character modes this flag means the fight ended by knockout, not that
                    // the player won. Left health 0 and right health 40 gives true. The win
                    // counters below therefore check IsWin separately.
                    if (_currentGameMode.IsFinished)
                    {
                        if (_currentGameMode is IGameModeCharacters)
                        {
                            var gmc = _currentGameMode as IGameModeCharacters;
                            bool leftPlayerWin = gmc.LeftCharacter == null || gmc.LeftCharacter.HealthComponent.CurrentCharacterHealth <= 0 ||
                                                   gmc.RightCharacter == null || gmc.RightCharacter.HealthComponent.CurrentCharacterHealth <= 0;
                            isWin = leftPlayerWin;
                        }
                        else
                        {
                            isWin = _currentGameMode.IsWin;
                        }
                    }

                    // Only matches completed this way update stats and send BattleFinished;
                    // abandoned ones send BattleExited instead.
                    if (isWin)
                    {
                        if (_currentGameMode.GameModeType == GameModeType.VsComputer)
                        {
                            GamesStats.PveGamesCount++;
                            if (_currentGameMode.IsWin)
                            {
                                GamesStats.PveWinsCount++;
                            }
                        }

                        if (_currentGameMode.GameModeType == GameModeType.PvP || _currentGameMode.GameModeType == GameModeType.PseudoPvP)
                        {
                            GamesStats.PvpGamesCount++;
                            if (_currentGameMode.IsWin)
                            {
                                GamesStats.PvpWinsCount++;
                            }
                        }

                        // Overall totals count only these three modes; a PvP win raises
                        // PvpGamesCount, PvpWinsCount, TotalGamesCount and TotalWinsCount by one
                        // each.
                        if (_currentGameMode.GameModeType == GameModeType.VsComputer || _currentGameMode.GameModeType == GameModeType.PvP
                                                                                     || _currentGameMode.GameModeType == GameModeType.PseudoPvP)
                        {
                            GamesStats.TotalGamesCount++;
                            if (_currentGameMode.IsWin)
                            {
                                GamesStats.TotalWinsCount++;
                            }
                        }

                        if(_currentGameMode.GameModeType == GameModeType.AppleShooting)
                        {
                            GamesStats.AppleModeGamesCount++;
                        }

                        if(_currentGameMode.GameModeType == GameModeType.BirdsHunt)
                        {
                            GamesStats.BirdHuntModeGamesCount++;
                        }

                        if (_currentGameMode.GameModeType == GameModeType.Tournament)
                        {
                            // Tournament counters move only once the whole tournament is finished,
                            // and both rise together.
                            if(TournamentManager.Instance != null && TournamentManager.Instance.CurrentTournament != null && TournamentManager.Instance.CurrentTournament.IsFinished)
                            {
                                GamesStats.TournamentsWinsCount++;
                                GamesStats.TournamentsCount++;
                            }
                        }

                        AnalyticsManager.TrackEvent("BattleFinished", new Dictionary<string, object>
                        {
                            { "fb_success", _currentGameMode.IsWin },
                            { "fb_content_type", _currentGameMode.GameModeType.ToString() }
                        });
                    }
                    else
                    {
                        AnalyticsManager.TrackEvent("BattleExited", new Dictionary<string, object>
                        {
                            { "fb_content_type", _currentGameMode.GameModeType.ToString() }
                        });
                    }

                    // Listeners get IsWin rather than the completion flag, and they are notified
                    // for abandoned matches too.
                    if(OnGameModeFinished != null)
                    {
                        OnGameModeFinished(_currentGameMode.GameModeType, _currentGameMode.IsWin);
                    }
                }

                // Destroyed only after stats and rewards have read the mode's state.
                _gameModesContainer.DestroyGameMode(_currentGameMode);

                if (PhotonNetwork.inRoom)
                {
                    PhotonNetwork.LeaveRoom();
                }

                _networkManager.ClearNetworkContainers();

                // Only the camera's x is reset to 0; y and z are kept.
                _gameCamera.SetCameraPosition(new Vector3(0, _gameCamera.transform.position.y, _gameCamera.transform.position.z));

                // With no mode, Update makes no further transitions until BeginGameMode sets a new
                // one.
                _currentGameMode = null;

                // The counter rises on every entry to the menu state, so an ad shows after the
                // 3rd, 6th, 9th and later matches.
                _gamePlayedPerSession++;
                if(_gamePlayedPerSession != 0 && _gamePlayedPerSession % 3 == 0)
                {
                    ADSManager.Instance.ShowADS();
                }
            };
        }

        private void OnExitFromGameModePress()
        {
            // Uses the default fast finish, unlike the disconnection popup.
            FinishGameMode();
        }

        private void OnPauseButtonPress(bool isPaused)
        {
            if(isPaused)
            {
                PauseGame();
            }
            else
            {
                UnPauseGame();
            }
        }

        /// <summary>
        /// The current state runs first; the transitions below are then checked from the mode's
        /// flags.
        /// </summary>
        private void Update()
        {
            if(_gameStateMashine != null)
            {
                _gameStateMashine.Execute();
            }

            if (!_isGamePaused)
            {
                // Not initialized goes to versus, initialized and unfinished goes to in game,
                // finished goes to menu. Each guard skips ChangeState when the machine is already
                // there. While paused, a finished match waits here until unpaused.
                if (_currentGameMode != null && !_currentGameMode.IsInitialized && !_currentGameMode.IsFinished
                    && _gameStateMashine.CurrentState != _versusShowState)
                {
                    _gameStateMashine.ChangeState(_versusShowState);
                }

                if (_currentGameMode != null && _currentGameMode.IsInitialized && !_currentGameMode.IsFinished
                    && _gameStateMashine.CurrentState != _inGameState)
                {
                    _gameStateMashine.ChangeState(_inGameState);
                }

                if (_currentGameMode != null && _currentGameMode.IsFinished && _gameStateMashine.CurrentState != _inMenuState)
                {
                    _gameStateMashine.ChangeState(_inMenuState);
                }
            }

            // Editor-only shortcut: P pauses the editor player.
            if(Application.isEditor && Input.GetKeyDown(KeyCode.P))
            {
                Debug.Break();
            }

        }

        /// <summary>
        /// Waits the given seconds, then plays the animation and queues Idle after it, provided the
        /// character reference is not null.
        /// </summary>
        IEnumerator PlayAnimationAfterSeconds(float seconds, ICharacter character, AnimationState anim)
        {
            yield return new WaitForSeconds(seconds);

            if (character != null)
            {
                character.PlayAnimation(anim).SetNextAnimationAfterCurrent(AnimationState.Idle);
            }
        }

        /// <summary>
        /// Builds the end-of-match screen: spawns the rewarded character with a victory or anger
        /// pose, then picks the panel by mode type.
        /// </summary>
        private void ShowRewards(string networkCharacterId)
        {
            Debug.Log("Game finished. Displaying reward");

            if (_currentGameMode != null)
            {
                int rewardCoins = _currentGameMode.TotalCoinsReward;
                bool isWin = _currentGameMode.IsWin;
                // A mode with no score counts as zero.
                int totalScored = _currentGameMode.TotalScores ?? 0;
                Debug.Log($"Is Player Winner = {isWin}");
                

                // An empty character id skips the spawn, but the coin panel is still shown.
                if(!string.IsNullOrEmpty(networkCharacterId))
                {
                    // The spawn point comes from the Map found in the scene, not from
                    // EnvironmentController.
                    Map currentMap = FindObjectOfType<Map>();
                    CharacterData characterData = GameDataBase.Instance.GetCharacterById(networkCharacterId);                    
                    _rewardedCharacter = Instantiate(characterData.Prefab, currentMap.RewardCharacterSpawnPoint.position, Quaternion.identity).transform;
                    if(_rewardedCharacter != null)
                    {
                        ICharacter iChar = _rewardedCharacter.GetComponent<ICharacter>();
                        iChar.SetCharacterDirection(true);
                        if (isWin)
                        {
                            iChar.PlayAnimation(AnimationState.Victory);
                            
                            AudioController.Instance.SoundsManager.PlayOnce("Applause");
                        }
                        else
                        {                            
                            iChar.PlayAnimation(AnimationState.Anger);
                            AudioController.Instance.SoundsManager.PlayOnce("Voice_lose");
                            AudioController.Instance.SoundsManager.PlayOnce("LoseBooing");
                        }
                        // The camera follows the spawned character with an offset of (5, 4).
                        GameCamera.Instance.SetTarget(new CameraTargetSettings(_rewardedCharacter, new Vector3(5f, 4f), true), true, false);
                    }
                }

                // The key is picked before the type check; modes other than apples and birds hunt
                // never use it.
                string key = _currentGameMode is ApplesGameMode ? PlayerPrefsKeys.AppleShootingBestScores : PlayerPrefsKeys.BirdsHuntBestScores;
                if (_currentGameMode is ApplesGameMode || _currentGameMode is BirdsHuntGameMode)
                {
                    int bestScore = 0;
                    if (PlayerPrefs.HasKey(key))
                    {
                        bestScore = PlayerPrefs.GetInt(key);
                    }
                    // With a stored best of 12, a score of 15 saves 15 and shows "New best: 15". A
                    // score of 10 shows "Best: 12" and "Current: 10". An equal score does not
                    // replace the stored best.
                    if(totalScored > bestScore)
                    {
                        PlayerPrefs.SetInt(key, totalScored);
                        _menuController.ShowChestPanel(rewardCoins, $"New best: {totalScored}");
                    }
                    else
                    {
                        _menuController.ShowChestPanel(rewardCoins, $"Best: {bestScore}", $"Current: {totalScored}");
                    }
                }
                else if (_currentGameMode is TournamentGameMode)
                {
                    string title = "WIN";
                    // A win is labelled "EPIC WIN" only when the whole tournament has finished; a
                    // single round win shows "WIN".
                    if (TournamentManager.Instance != null && TournamentManager.Instance.CurrentTournament != null && TournamentManager.Instance.CurrentTournament.IsFinished)
                    {
                        title = "EPIC WIN";
                        AudioController.Instance.SoundsManager.PlayOnce("Voice_epicWin");
                    }
                    _menuController.ShowTournamentEndPanel(rewardCoins, isWin ? title : "LOOSE");
                }
                else
                {
                    _menuController.ShowChestPanel(rewardCoins, isWin ? "EPIC WIN" : "LOOSE");
                    if(isWin)
                    {
                        AudioController.Instance.SoundsManager.PlayOnce("Voice_epicWin");
                    }
                }
            }

            // The main menu is hidden even when no mode is set.
            _menuController.HideMenu("MainMenu");            
        }

        /// <summary>
        /// Overwrites total wins and notifies listeners as if a lost VsComputer match had just
        /// ended.
        /// </summary>
        public void DebugSetPlayerWinsCount(int count)
        {
            GamesStats.TotalWinsCount = count;

            if(OnGameModeFinished != null)
            {
                OnGameModeFinished.Invoke(GameModeType.VsComputer, false);
            }
        }

        /// <summary>
        /// The camera target is cleared before the character it follows is destroyed.
        /// </summary>
        public void HideRewardCharacter()
        {
            if (_rewardedCharacter != null)
            {
                GameCamera.Instance.SetTarget(null);
                Destroy(_rewardedCharacter.gameObject);
            }
        }

        /// <summary>
        /// Ends matchmaking, either cancelled by the player or reached by the timer with true.
        /// Unsubscribing from OnReadyForPlaing means a late real opponent can no longer start a PvP
        /// match. With false the main menu returns; with true a PseudoPvP match starts.
        /// </summary>
        public void StopLookingForOpponent(bool startAiBattle)
        {
            if(_findPlayerTimerRoutine != null)
            {
                StopCoroutine(_findPlayerTimerRoutine);
                _findPlayerTimerRoutine = null;
            }
            _networkManager.StopWaitingForPlayers();
            _networkManager.OnReadyForPlaing -= OnReadyForPlaingPvP;
            _menuController.HideFindingPlayersPanel();
            _menuController.HideMenu("СharacterRoulette");
            if (!startAiBattle)
            {
                _menuController.ShowMenu("MainMenu");
                return;
            }            
            
            // The left side is the player: their selected character, renamed to their network
            // nickname.
            CharacterData leftChar = CopyData(GameDataBase.Instance.GetCharacterById(_networkManager.GetPlayerSelectedCharacterId()));
            leftChar.Name = _networkManager.GetPlayerNickName();

            List<CharacterData> characters = _gameDataBase.Data.Characters;
            // Integer Random.Range excludes its upper bound, so any character can be picked,
            // including the player's own.
            int randomCharIndex = UnityEngine.Random.Range(0, characters.Count);
            CharacterData characterData = characters[randomCharIndex];
            CharacterData rightChar = CopyData(characterData);

            // Fake opponent name, for example "Player4821"; the number ranges from 10 to 99998.
            rightChar.Name = "Player" + UnityEngine.Random.Range(10, 99999);

            BeginGameMode(GameModeType.PseudoPvP, leftChar, rightChar);
        }

        /// <summary>
        /// Does nothing while networking is disabled. The map is chosen here because BeginGameMode
        /// keeps the current map for PvP and PseudoPvP, so both outcomes of the search play on it.
        /// </summary>
        public void StartWaitingOpponent(CharacterData selectedCharacterData)
        {
            if (_enableNetworking)
            {
                EnvironmentController.Instance.GetRandomMap();
                MenuController.Instance.SetTextColors(EnvironmentController.Instance.CurrentMap.TextsColor);
                _networkManager.OnReadyForPlaing += OnReadyForPlaingPvP;
                FindingPlayersPanel panel = _menuController.ShowFindingPlayersPanel();
                // How long the fallback timer runs, between 5 and 15 seconds.
                var targetTime = UnityEngine.Random.Range(5f, 15f);

                if (_pvpBotEnabled)
                {
                    _findPlayerTimerRoutine = TimerRoutine(targetTime, panel);
                    StartCoroutine(_findPlayerTimerRoutine);
                }
                // Joining starts regardless of the bot setting; only the fallback timer depends on
                // it.
                _networkManager.JoinRandomRoom(selectedCharacterData.Id);
            }
        }

        /// <summary>
        /// A real opponent was found: the fallback timer is cancelled, and the handler is detached
        /// so it runs once per search.
        /// </summary>
        private void OnReadyForPlaingPvP(NetworkPlayersData data)
        {
            if (_findPlayerTimerRoutine != null)
            {
                StopCoroutine(_findPlayerTimerRoutine);
                _findPlayerTimerRoutine = null;
            }

            _networkManager.OnReadyForPlaing -= OnReadyForPlaingPvP;
            _menuController.HideFindingPlayersPanel();
            _menuController.HideMenu("CharacterSelection");            

            // Both sides come from the ids and nicknames in the network data, copied so renaming
            // leaves the database entries untouched.
            CharacterData leftChar = CopyData(GameDataBase.Instance.GetCharacterById(data.LeftSelectedPlayerId));
            leftChar.Name = data.LeftNetData.NickName;
            CharacterData rightChar = CopyData(GameDataBase.Instance.GetCharacterById(data.RightSelectedPlayerId));
            rightChar.Name = data.RightNetData.NickName;
            BeginGameMode(GameModeType.PvP, leftChar, rightChar);
        }

        /// <summary>
        /// Adds scaled frame time each frame and updates the panel's progress. A zero time scale
        /// therefore stalls it. The loop ends once the timer passes the target; after one more
        /// frame it starts the AI fallback. A 7.3 second target at 60 fps takes about 439 frames.
        /// </summary>
        IEnumerator TimerRoutine(float time, FindingPlayersPanel findPanel)
        {
            float targetTime = time;
            float timer = 0;

            while(timer <= targetTime)
            {
                timer += Time.deltaTime;
                if(findPanel != null)
                {
                    findPanel.UpdateTimer(timer, targetTime);
                }
                yield return null;
            }

            yield return null;
            StopLookingForOpponent(true);
        }

        /// <summary>
        /// Fresh object holding these six fields, so callers can rename it without changing the
        /// shared CharacterData; any other fields keep their defaults.
        /// </summary>
        private CharacterData CopyData(CharacterData data)
        {
            return new CharacterData()
            {
                Id = data.Id,
                Name = data.Name,
                Icon = data.Icon,
                IsMale = data.IsMale,
                DefaultWeaponId = data.DefaultWeaponId,
                Prefab = data.Prefab
            };
        }

        /// <summary>
        /// The old mode's handler is detached before the new mode is fetched, so a stale mode
        /// cannot trigger OnGameModeInitialized. With selectRandomOpponent the second character is
        /// any database entry, possibly the same one; otherwise null is passed. Only this overload
        /// sends BattleStart.
        /// </summary>
        public void BeginGameMode(GameModeType gameModeType, CharacterData selectedCharacter, bool selectRandomOpponent = false)
        {
            if (_currentGameMode != null)
            {
                _currentGameMode.OnInitialized -= OnGameModeInitialized;
            }

            _currentGameMode = _gameModesContainer.GetGameMode(gameModeType);

            // Network modes keep the map chosen when matchmaking began; all others get a new
            // random map.
            if( _currentGameMode.GameModeType != GameModeType.PvP && _currentGameMode.GameModeType != GameModeType.PseudoPvP)
            {
                EnvironmentController.Instance.GetRandomMap();
            }          
            
            MenuController.Instance.SetTextColors(EnvironmentController.Instance.CurrentMap.TextsColor);
            _currentGameMode.OnInitialized += OnGameModeInitialized;
            MenuController.Instance.ShowMenu("PauseButton");
            if (selectRandomOpponent)
            {
                List<CharacterData> characters = _gameDataBase.Data.Characters;
                int randomCharIndex = UnityEngine.Random.Range(0, characters.Count);
                CharacterData characterData = characters[randomCharIndex];
                _currentGameMode.Init(selectedCharacter, characterData);
            }
            else
            {
                _currentGameMode.Init(selectedCharacter, null);
            }
            AnalyticsManager.TrackEvent("BattleStart", new Dictionary<string, object> { { "fb_content_type", _currentGameMode.GameModeType.ToString() } });
        }

        /// <summary>
        /// Same setup with an explicit second character; this overload sends no analytics and shows
        /// the pause button before the mode is fetched.
        /// </summary>
        public void BeginGameMode(GameModeType gameModeType, CharacterData selectedCharacter, CharacterData secondCharacter)
        {
            if (_currentGameMode != null)
            {
                _currentGameMode.OnInitialized -= OnGameModeInitialized;
            }
            MenuController.Instance.ShowMenu("PauseButton");
            _currentGameMode = _gameModesContainer.GetGameMode(gameModeType);
            if (_currentGameMode.GameModeType != GameModeType.PvP && _currentGameMode.GameModeType != GameModeType.PseudoPvP)
            {
                EnvironmentController.Instance.GetRandomMap();
            }
            
            MenuController.Instance.SetTextColors(EnvironmentController.Instance.CurrentMap.TextsColor);
            _currentGameMode.OnInitialized += OnGameModeInitialized;
            _currentGameMode.Init(selectedCharacter, secondCharacter);
        }

        /// <summary>
        /// Runs when the mode reports initialized: the versus panel that matches the mode is hidden
        /// and battle music starts.
        /// </summary>
        private void OnGameModeInitialized()
        {
            if(_currentGameMode is TournamentGameMode)
            {
                _menuController.HideTournamentVersus();
            }
            else
            {
                _menuController.HideVersusPanel();
            }            
            AudioController.Instance.MusicManager.PlayClipInLoop("Battle");
        }

        /// <summary>
        /// Has effect only during a running, initialized match; repeated calls after finishing are
        /// ignored.
        /// </summary>
        public void FinishGameMode(bool fastFinish = true)
        {
            if (_currentGameMode != null && _currentGameMode.IsInitialized && !_currentGameMode.IsFinished)
            {
                _currentGameMode.Finish(fastFinish);
            }
        }

        /// <summary>
        /// The flag and music pause change only once. Time freezes when no match is running or in
        /// single-player modes; PvP and PseudoPvP keep running.
        /// </summary>
        public void PauseGame()
        {
            if (!_isGamePaused)
            {
                _isGamePaused = true;
                AudioController.Instance.MusicManager.PauseCurrentClip();
            }
            if(CurrentGameMode == null)
            {
                Time.timeScale = 0f;
            }
            if (CurrentGameMode != null && CurrentGameMode.GameModeType != GameModeType.PvP && CurrentGameMode.GameModeType != GameModeType.PseudoPvP)
            {
                // Pause condition for single player
                Time.timeScale = 0f;
            }

        }

        /// <summary>
        /// Always restores the default speed, even if the game was not marked as paused, which also
        /// undoes the zero scale set by the focus handler.
        /// </summary>
        public void UnPauseGame()
        {
            if(_isGamePaused)
            {
                _isGamePaused = false;
                AudioController.Instance.MusicManager.UnpauseCurrentClip();
            }
            Time.timeScale = _defaultGameSpeed;
        }

        /// <summary>
        /// Returns true when a projectile is past the allowed band: twice the overshoot behind the
        /// shooter, or one overshoot beyond the enemy. With own 0, enemy 20 and overshoot 15 the
        /// band is -30 to 35, so 36 or -31 is out and 10 is in. Mirrored, with own 20 and enemy 0,
        /// it is -15 to 50.
        /// </summary>
        public static bool IsOutOfFlyingArea(float projectileX, float ownPositionX, float enemyPositionX, float overshootDistance = 15f)
        {
            if(ownPositionX > enemyPositionX)
            {
                float leftBorder = ownPositionX + (overshootDistance * 2f);
                float rightBorder = enemyPositionX - (overshootDistance);

                return projectileX > leftBorder || projectileX < rightBorder;
            }
            else
            {
                float leftBorder = ownPositionX - (overshootDistance * 2f);
                float rightBorder = enemyPositionX + (overshootDistance);

                return projectileX < leftBorder || projectileX > rightBorder;
            }
        }
    }
}
