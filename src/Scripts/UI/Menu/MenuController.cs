/*
 * Runs the menu and in-game HUD as a single scene-wide controller. It does this by switching named
 * CanvasGroup panels from CanvasGroupList on and off, and by driving the path from choosing a game
 * mode to starting a match. Panels are always looked up by GameObject name. Showing a panel makes
 * it visible, interactive and active. Hiding a panel either plays a splash cover through a
 * coroutine or turns it off at once, depending on CanvasIgnoreList. A Select*Mode call records the
 * mode, how many characters to pick and whether the opponent is random, then opens the roulette.
 * Each SelectCharacter call fills the next slot until the array is full, then hands the picks to
 * GameManager or TournamentManager. Start wires currency, auth, data and map events, and the first
 * auth result ends the loading state.
 */
using Achievements;
using Scripts.Tournament;
using Purchases;
using CharacterModule.Interfaces;
using GameManagment;
using GameManagment.GameModeModule.Enums;
using Scripts.UI.Rewards;
using InputModule;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GameEnvironment;
using Scripts.UI.Options;
using Scripts.UI.OponentPointer;
using Scripts.UI.InGame;
using Scripts.UI.Messages;
using Scripts.UI.MenuChange.Interfaces;
using Scripts.UI.InGame.HpBar;
using Scripts.UI.Versus;
using Scripts.UI.InGame.DiedPanel;
using Scripts.UI.InGame.BirdHunt;
using Scripts.UI.Tournament;
using Scripts.UI.HeroSelection;

namespace Scripts.UI.Menu
{
    public class MenuController : MonoBehaviour, IMenuChanger
    {
        #region Splash
        /// <summary>
        /// The clip length of this animation sets how long ShowSplash covers a hidden panel: the
        /// first half runs before the panel disappears and the second half after it.
        /// </summary>
        [SerializeField] private Animation _splashAnimation;
        [SerializeField] private float _splashScreenTime;
        #endregion

        #region Coins
        /// <summary>
        /// Written only by ShowMoneyChange, so it shows the last amount reported by a money change
        /// event.
        /// </summary>
        [SerializeField] TextMeshProUGUI _coinText;
        #endregion

        #region OtherPanels
        /// <summary>
        /// Holds every panel that ShowMenu and HideMenu can act on. A name that is not found here
        /// is ignored with a log message from CheckCanvas, so each panel's GameObject name must be
        /// in this list and must be unique.
        /// </summary>
        public List<CanvasGroup> CanvasGroupList;
        /// <summary>
        /// A panel listed here by name is hidden at once without the splash. Every other panel in
        /// CanvasGroupList is hidden through ShowSplash, and so is the roulette panel while _toGame
        /// is false.
        /// </summary>
        public List<CanvasGroup> CanvasIgnoreList;
        /// <summary>
        /// Its HeroSelector component is driven by ShowСharacterRoulette and refreshed by
        /// UpdateGameData.
        /// </summary>
        [SerializeField] private CanvasGroup _characterRoulette;
        /// <summary>
        /// When left unassigned, ShowFacebookPopup returns without showing anything.
        /// </summary>
        [SerializeField] private FacebookPopupPresenter _facebookPresenter;
        #endregion

        #region UpdateVersionPopup
        [SerializeField] private UpdateVersionPopup _updateVersionPopup;
        #endregion

        #region LoadingScreen
        /// <summary>
        /// Open and HideLoadProgressBar reach this panel through its name, so the same GameObject
        /// must also appear in CanvasGroupList.
        /// </summary>
        [SerializeField] [Header("LoadingScreen")]
        private CanvasGroup _loadingScreenCanvasGroup;
        [SerializeField]
        private Slider _loadingScreenSlider;
        #endregion

        #region GameMenu
        /// <summary>
        /// Start shows its loader with the buttons hidden, and the first auth result swaps them
        /// back in OnLoadingFinished.
        /// </summary>
        [SerializeField]
        private GameMenuHelper _gameMenu;
        #endregion
        #region DragHelper
        /// <summary>
        /// Optional. Each drag method checks it for null first, so a scene without it simply shows
        /// no drag feedback.
        /// </summary>
        [SerializeField] private DragHelper _dragHelper;
        #endregion

        /// <summary>
        /// Set by the first instance to run Awake; later duplicates destroy their own GameObject.
        /// </summary>
        public static MenuController Instance { get; private set; }

        /// <summary>
        /// Set by the last Select*Mode or ContinueTournament call. SelectCharacter and
        /// ShowInGameOptions branch on it.
        /// </summary>
        private GameModeType _selectedGameModeType;
        /// <summary>
        /// Target number of picks for the current mode: 2 for Hotseat and 1 for every other mode
        /// set up here.
        /// </summary>
        private int _charactersToSelect;
        /// <summary>
        /// Index of the next free slot in _selectedCharacters. SelectCharacter resets it to 0 once
        /// the target is reached.
        /// </summary>
        private int _selectedCharactersCount;
        /// <summary>
        /// When true, SelectCharacter passes this flag to BeginGameMode in place of a second
        /// character. It is set for VsComputer, BirdsHunt and AppleShooting and cleared after each
        /// completed selection.
        /// </summary>
        private bool _selectRandomOpponent = false;
        /// <summary>
        /// Recorded by HideСharacterRoulette and read by HideMenu. When it is true and the roulette
        /// is in CanvasIgnoreList, the roulette closes at once instead of through the splash.
        /// </summary>
        private bool _toGame = false;
        private CharacterData[] _selectedCharacters;

        /// <summary>
        /// Built on the first ShowHealthBar call from the HPBar objects active at that moment.
        /// Until then it is null and HideHealthBars does nothing.
        /// </summary>
        private List<HPBar> _hpBars;
        /// <summary>
        /// Found on first use with FindObjectOfType and cached, so a UITimer must be active in the
        /// scene when the first timer method runs.
        /// </summary>
        private UITimer _timer;
        /// <summary>
        /// Located lazily the same way as _timer, on the first UpdateMissedCounter call.
        /// </summary>
        private MissedCounter _missedCounter;

        /// <summary>
        /// Used by SelectPvPMode to report a missing connection.
        /// </summary>
        public PopupMessage PopupMenu;

        #region AppleShootingItems
        [SerializeField] private HitCounter _birdsHitCounter;
        [SerializeField] private HitCounter _applesHitCounter;
        #endregion

        #region MessagePanels
        [SerializeField] private GameObject _incomeMessages;
        [SerializeField] private GameObject _actionMessages;
        #endregion

        /// <summary>
        /// Shown by name in ShowRoulette, so its GameObject must also be listed in CanvasGroupList
        /// and carry a RouletteRoller.
        /// </summary>
        [SerializeField] private GameObject _chestRoulette;
        /// <summary>
        /// Enabled alongside the chest panel and disabled again when it closes, through
        /// ChangeChestGOActivity.
        /// </summary>
        [SerializeField] private GameObject _chestGO;
        [SerializeField] private FindingPlayersPanel _findingPlayersPanel;

        /// <summary>
        /// Raised by ShowMenu(string) whenever the name is "MainMenu", even if no such canvas is
        /// found. ShowMenu(CanvasGroup) never raises it.
        /// </summary>
        public event System.Action OnMainMenuShowEvent;

        #region ButtonsRegion
        [Header("Buttons")]
        [SerializeField] private Button _vsComputerButton;
        [SerializeField] private Button _hotseatButton;
        [SerializeField] private Button _birdsHuntButton;
        [SerializeField] private Button _appleShootingButton;
        [SerializeField] private Button _onlinePvPButton;
        [SerializeField] private Button _tournamentButton;
        #endregion

        #region PvPTimer
        /// <summary>
        /// ShowStepTimer chooses one of these two as _currentTimer based on the side.
        /// </summary>
        [SerializeField] [Header("PVPTimers")] PVPTimer _p1Timer;
        [SerializeField] PVPTimer _p2Timer;
        PVPTimer _currentTimer;
        #endregion

        /// <summary>
        /// Invoked with true when the in-game options open and with false when they close, so
        /// listeners can pause and resume.
        /// </summary>
        public System.Action<bool> OnPauseButtonPress;
        public System.Action OnExitFromGameModePress;

        /// <summary>
        /// Singleton guard: the first instance claims Instance, and any later instance removes its
        /// whole GameObject so that only one controller answers to Instance.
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
        }

        private void Start()
        {
            // The coin text has no initial value here; it is filled on the first money change
            // event.
            CurrencyManager.Instance.OnMoneyChange += ShowMoneyChange;
            // Both PlayFab and Photon auth results go to OnLoadingFinished, which drops both
            // subscriptions on the first call, so whichever service answers first ends the loading
            // state.
            PlayFabManager.Instance.OnAuthResult += OnLoadingFinished;
            Assets.Scripts.PhotonNetworkManager.Instance.OnAuthResult += OnLoadingFinished;


            // Shows or hides the daily reward button again after every game data change.
            GameDataBase.Instance.OnDataChanged += ShowDailyRewardButton;

            if (_dragHelper != null)
            {
                _dragHelper.SetInvisible();
            }
            // These hide calls clear the gameplay HUD for the menu. HideHealthBars has no effect
            // at this point because _hpBars is still null.
            HideBirdsHuntItems();
            HideHealthBars();
            HideAppleShootingItems();

            // The loader stays up and the menu buttons stay hidden until an auth result arrives.
            if (_gameMenu != null)
            {
                _gameMenu.ShowLoader();
                _gameMenu.HideButtons();
            }

            // Checked because the controller may be absent. When it is present, every map change
            // recolours the drag helper text through SetTextColors.
            if (GameEnvironment.EnvironmentController.Instance != null)
            {
                EnvironmentController.Instance.OnMapChanged += (settings) => { SetTextColors(settings.TextsColor); };
            }

            // The store's version is read once at start; a newer one than the application's offers the update.
            FindObjectOfType<VersionCheckManager>()?.Checking(storeVersion =>
            {
                // System.Version compares field by field: a store "1.2.10" against an app "1.2.9"
                // gives 10 > 9, so the popup shows. A string that is not a dotted number makes the
                // constructor throw.
                if (new System.Version(storeVersion) > new System.Version(Application.version))
                {
                    ShowUpdateVersionPopup(storeVersion, Application.version);
                }
            }, null);
        }

        /// <summary>
        /// Runs the same way whether or not auth succeeded, because success is not read.
        /// </summary>
        private void OnLoadingFinished(bool success)
        {
            // Unsubscribing from both sources makes this a one-shot handler: the slower service's
            // result no longer reaches it.
            PlayFabManager.Instance.OnAuthResult -= OnLoadingFinished;
            Assets.Scripts.PhotonNetworkManager.Instance.OnAuthResult -= OnLoadingFinished;
            // Music and buttons start only while the loader is still showing; otherwise the call
            // just logs.
            if (_gameMenu != null && _gameMenu.IsLoaderActive())
            {
                Debug.Log("Loading finished");
                _gameMenu.HideLoader();
                AudioController.Instance.MusicManager.PlayClipInLoop("MainMenu");
                _gameMenu.ShowButtons();
            }
            else
            {
                Debug.Log("Auth completed but loading is not active");
            }
        }

        /// <summary>
        /// Only the drag helper receives the map's text colour, and _dragHelper must be assigned
        /// because this method does not check it for null.
        /// </summary>
        public void SetTextColors(Color textColor)
        {
            _dragHelper.SetColor(textColor);
        }

        /// <summary>
        /// Routes a mode to its selector. A mode without a case here, such as PseudoPvP, only logs
        /// an error.
        /// </summary>
        public void TrySelectGameMode(GameModeType modeType)
        {
            switch (modeType)
            {
                case GameModeType.VsComputer:
                    SelectVSComputerMode();
                    break;
                case GameModeType.Hotseat:
                    SelectHotseatGameMode();
                    break;
                case GameModeType.BirdsHunt:
                    SelectBirdsHuntGameMode();
                    break;
                case GameModeType.AppleShooting:
                    SelectAppleShootingGameMode();
                    break;
                case GameModeType.PvP:
                    SelectPvPMode();
                    break;
                case GameModeType.Tournament:
                    SelectTournamenGameMode();
                    break;
                default:
                    Debug.LogErrorFormat($"No behavior described for {modeType.ToString()}");
                    break;
            }
        }

        /// <summary>
        /// Returns the first CanvasGroup in canvasGroupList whose GameObject name equals
        /// canvasName, or null when none matches. Names must therefore be unique within the list.
        /// </summary>
        private CanvasGroup FindCanvas(List<CanvasGroup> canvasGroupList, string canvasName)
        {
            for (int i = 0; i < canvasGroupList.Count; i++)
            {
                if (canvasGroupList[i].name == canvasName)
                {
                    return canvasGroupList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// An unknown name gives a null canvas, which HideMenu(CanvasGroup) ignores.
        /// </summary>
        public void HideMenu(string canvasName)
        {
            CanvasGroup canvasToHide = FindCanvas(CanvasGroupList, canvasName);
            HideMenu(canvasToHide);
        }

        /// <summary>
        /// The splash path only clears alpha, raycasts and interactable, so the GameObject stays
        /// active. The direct path also deactivates it. Because &amp;&amp; binds tighter than ||,
        /// the splash is chosen when the panel is missing from CanvasIgnoreList, or when it is the
        /// roulette and _toGame is false.
        /// </summary>
        public void HideMenu(CanvasGroup canvasToHide)
        {
            if (canvasToHide != null && CheckCanvas(canvasToHide.name))
            {
                if (FindCanvas(CanvasIgnoreList, canvasToHide.name) == null ||
                    canvasToHide.name == "СharacterRoulette" && !_toGame)
                {
                    StartCoroutine(ShowSplash(canvasToHide));
                }
                else
                {
                    canvasToHide.alpha = 0;
                    canvasToHide.blocksRaycasts = false;
                    canvasToHide.interactable = false;
                    canvasToHide.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// CheckCanvas guards against a missing name, so no null canvas is touched. The MainMenu
        /// event fires outside that guard.
        /// </summary>
        public void ShowMenu(string canvasName)
        {
            CanvasGroup canvasToShow = FindCanvas(CanvasGroupList, canvasName);
            if (CheckCanvas(canvasName))
            {
                canvasToShow.blocksRaycasts = true;
                canvasToShow.interactable = true;
                canvasToShow.alpha = 1;
                canvasToShow.gameObject.SetActive(true);
            }

            if (canvasName == "MainMenu")
            {
                OnMainMenuShowEvent?.Invoke();
            }
        }

        /// <summary>
        /// Needs a non-null canvas, because its name is read before any check. A canvas absent from
        /// CanvasGroupList is left unchanged.
        /// </summary>
        public void ShowMenu(CanvasGroup canvasToShow)
        {
            if (CheckCanvas(canvasToShow.name))
            {
                canvasToShow.blocksRaycasts = true;
                canvasToShow.interactable = true;
                canvasToShow.alpha = 1;
                canvasToShow.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Example with a 1-second clip: the splash covers at 0 s, the panel loses visibility at
        /// 0.5 s, and the splash clears at 1.0 s. When no "SplashScreen" canvas is in the list,
        /// nothing changes and the panel stays visible.
        /// </summary>
        private IEnumerator ShowSplash(CanvasGroup canvasToHide)
        {
            var splashCanvas = FindCanvas(CanvasGroupList, "SplashScreen");
            if (splashCanvas != null)
            {
                splashCanvas.alpha = 1;
                splashCanvas.blocksRaycasts = true;
                splashCanvas.interactable = true;
                _splashAnimation.Play();
                yield return new WaitForSeconds(_splashAnimation.clip.length / 2);
                canvasToHide.alpha = 0;
                canvasToHide.blocksRaycasts = false;
                canvasToHide.interactable = false;
                yield return new WaitForSeconds(_splashAnimation.clip.length / 2);
                splashCanvas.alpha = 0;
                splashCanvas.blocksRaycasts = false;
                splashCanvas.interactable = false;
            }
        }

        /// <summary>
        /// Used as the membership test for every Show and Hide, and logs the missing name so that
        /// mistyped panel names show up in the console.
        /// </summary>
        private bool CheckCanvas(string canvasName)
        {
            if (FindCanvas(CanvasGroupList, canvasName) != null)
            {
                return true;
            }
            Debug.Log($"There's no {canvasName} canvasGroup");
            return false;
        }

        /// <summary>
        /// Returns the serialized panel so the caller can drive it, or null when it is unassigned;
        /// the canvas is shown either way.
        /// </summary>
        public FindingPlayersPanel ShowFindingPlayersPanel()
        {
            ShowMenu("FindingPlayersPanel");
            if(_findingPlayersPanel != null)
            {
                return _findingPlayersPanel;
            }
            return null;
        }

        public void HideFindingPlayersPanel()
        {
            HideMenu("FindingPlayersPanel");
        }

        public void ShowAppleShootingItems()
        {
            ShowMenu("AppleShootingItems");
        }

        /// <summary>
        /// Caches the MissedCounter on first use, so one must be active in the scene before the
        /// first call.
        /// </summary>
        public void UpdateMissedCounter(int value)
        {
            if (_missedCounter == null)
            {
                _missedCounter = FindObjectOfType<MissedCounter>();
            }
            _missedCounter.UpdateSigns(value);
        }

        public void UpdateApplesCounter(int value)
        {
            _applesHitCounter.UpdateCounter(value);
        }

        public void UpdateBirdsCounter(int value)
        {
            _birdsHitCounter.UpdateCounter(value);
        }

        public void HideAppleShootingItems()
        {
            HideMenu("AppleShootingItems");
        }

        public void ShowBirdsHuntItems()
        {
            ShowMenu("BirdsHuntItems");
        }

        /// <summary>
        /// This method, InitTimer and BlinkTimer share the same lazy lookup; whichever runs first
        /// caches the UITimer for the other two.
        /// </summary>
        public void UpdateTimer(System.TimeSpan timerValue)
        {
            if (_timer == null)
            {
                _timer = FindObjectOfType<UITimer>();
            }
            _timer.UpdateTimer(timerValue);
        }

        public void InitTimer()
        {
            if (_timer == null)
            {
                _timer = FindObjectOfType<UITimer>();
            }
            _timer.InitTimer();
        }

        public void BlinkTimer()
        {
            if (_timer == null)
            {
                _timer = FindObjectOfType<UITimer>();
            }
            _timer.BlinkTimer(true);
        }

        public void HideBirdsHuntItems()
        {
            HideMenu("BirdsHuntItems");
        }

        /// <summary>
        /// Changes only visibility and input flags. GameObjects stay active, no splash plays, and
        /// CanvasIgnoreList is not consulted.
        /// </summary>
        public void HideAllPanels()
        {
            for (int i = 0; i < CanvasGroupList.Count; i++)
            {
                CanvasGroupList[i].alpha = 0;
                CanvasGroupList[i].blocksRaycasts = false;
                CanvasGroupList[i].interactable = false;
            }
        }

        /// <summary>
        /// The old amount is ignored. The float is formatted with the default ToString, so 150
        /// shows as "150" and 12.5 as "12.5", with the decimal separator taken from the current
        /// culture.
        /// </summary>
        public void ShowMoneyChange(float oldAmmount, float newAmmount)
        {
            _coinText.text = newAmmount.ToString();
        }

        #region GameModeSelection
        /// <summary>
        /// Stores only the mode. The selectors below reset the pick state themselves.
        /// </summary>
        public void SelectGameMode(GameModeType gameMode)
        {
            _selectedGameModeType = gameMode;
        }

        /// <summary>
        /// Hotseat allocates two slots, so the roulette opens twice: first for player one, then for
        /// player two through SelectCharacter, and both picks go to BeginGameMode.
        /// </summary>
        public void SelectHotseatGameMode()
        {
            SelectGameMode(GameModeType.Hotseat);
            _selectedCharactersCount = 0;
            _selectedCharacters = null;
            _selectedCharacters = new CharacterData[2];
            _charactersToSelect = 2;

            _selectRandomOpponent = false;

            ShowСharacterRoulette(true);
        }

        /// <summary>
        /// One pick against a random opponent: SelectCharacter passes true instead of a second
        /// character.
        /// </summary>
        public void SelectBirdsHuntGameMode()
        {
            SelectGameMode(GameModeType.BirdsHunt);
            _selectedCharacters = null;
            _selectedCharactersCount = 0;
            _selectedCharacters = new CharacterData[1];
            _charactersToSelect = 1;

            _selectRandomOpponent = true;

            ShowСharacterRoulette(true);
        }

        /// <summary>
        /// Same setup as BirdsHunt: one slot and a random opponent.
        /// </summary>
        public void SelectAppleShootingGameMode()
        {
            SelectGameMode(GameModeType.AppleShooting);
            _selectedCharacters = null;
            _selectedCharactersCount = 0;
            _selectRandomOpponent = true;

            _selectedCharacters = new CharacterData[1];
            _charactersToSelect = 1;
            ShowСharacterRoulette(true);
        }

        /// <summary>
        /// One pick with a random opponent; the computer side is not chosen here.
        /// </summary>
        public void SelectVSComputerMode()
        {
            SelectGameMode(GameModeType.VsComputer);
            _selectedCharacters = null;
            _selectedCharactersCount = 0;
            _selectRandomOpponent = true;

            _selectedCharacters = new CharacterData[1];
            _charactersToSelect = 1;
            ShowСharacterRoulette(true);
        }

        /// <summary>
        /// Needs both the PlayFab and Photon logins. If either is missing, only PlayFab is asked to
        /// reconnect, a popup is shown, and the log names each missing service; with Photon down
        /// the log reads "Not logined:[Photon]".
        /// </summary>
        public void SelectPvPMode()
        {
            if (PlayFabManager.Instance.IsLoggedIn && Assets.Scripts.PhotonNetworkManager.Instance.LoggedIn)
            {
                SelectGameMode(GameModeType.PvP);
                _selectedCharacters = null;
                _selectedCharactersCount = 0;
                _selectRandomOpponent = false;

                _selectedCharacters = new CharacterData[1];
                _charactersToSelect = 1;
                ShowСharacterRoulette(true);
            }
            else
            {
                PlayFabManager.Instance.Reconnect();
                PopupMenu.Show("No internet connection!");
                Debug.Log($"Not logined:" +
                (PlayFabManager.Instance.IsLoggedIn ? "" : "[Playfab]") +
                (Assets.Scripts.PhotonNetworkManager.Instance.LoggedIn ? "" : "[Photon]"));
            }
        }



        /// <summary>
        /// Prepares one slot but does not open the roulette. TournamentManager sets up its own
        /// buttons, and the pick later goes through SelectCharacter's Tournament branch.
        /// </summary>
        public void SelectTournamenGameMode()
        {
            SelectGameMode(GameModeType.Tournament);
            _selectedCharactersCount = 0;
            _selectedCharacters = null;
            _selectedCharacters = new CharacterData[1];
            _charactersToSelect = 1;
            _selectRandomOpponent = false;

            TournamentManager.Instance.SetTournamentButtons();
        }
        #endregion
        
        /// <summary>
        /// Returns slot 0, which is null until the first pick. The array survives after a match
        /// starts, so the last pick remains readable.
        /// </summary>
        public CharacterData GetFirstCharacter()
        {
            if (_selectedCharacters != null)
            {
                return _selectedCharacters[0];
            }
            return null;
        }

        #region Roulette
        /// <summary>
        /// Needs a prior Select*Mode call so that the array exists and has a free slot.
        /// </summary>
        public void SelectCharacter(CharacterData character)
        {
            AudioController.Instance.SoundsManager.PlayOnce("CharacterSelectButton", false);

            _selectedCharacters[_selectedCharactersCount] = character;
            _selectedCharactersCount++;

            // Hotseat example: the first pick makes the count 1, which is less than 2, so the
            // roulette reopens for player two; the second pick makes it 2 and falls through to
            // start the game.
            if (_selectedCharactersCount < _charactersToSelect)
            {
                ShowСharacterRoulette(false);
                return;
            }
            var gameManager = GameManager.Instance;

            if (!_selectedGameModeType.Equals(GameModeType.PvP))
            {
                if (!_selectedGameModeType.Equals(GameModeType.Tournament))
                {
                    if (_selectRandomOpponent)
                    {
                        // The bool overload lets GameManager pick the opponent.
                        gameManager.BeginGameMode(_selectedGameModeType, _selectedCharacters[0], _selectRandomOpponent);
                    }
                    else
                    {
                        // In Hotseat the second pick is the opponent. A one-slot array passes null
                        // instead.
                        gameManager.BeginGameMode(_selectedGameModeType, _selectedCharacters[0], _selectedCharacters.Length > 1 ? _selectedCharacters[1] : null);
                    }
                }
                else
                {
                    // The tournament stores the pick by Id and supplies its current opponent.
                    TournamentManager.Instance.SetCharacter(_selectedCharacters[0].Id);
                    var oponent = TournamentManager.Instance.GetCurrentOponent();
                    gameManager.BeginGameMode(_selectedGameModeType, _selectedCharacters[0], oponent);
                }


                // Passing true sets _toGame, which affects how the roulette closes. The pause
                // button is shown and the main menu hidden for play.
                HideСharacterRoulette(true);
                ShowMenu("PauseButton");
                HideMenu("MainMenu");
            }
            else
            {
                // PvP hands only the just-picked character to matchmaking; the roulette and main
                // menu are left as they are.
                gameManager.StartWaitingOpponent(character);
            }

            // The counter is reset so that a new pick round starts at slot 0 without another
            // Select*Mode call.
            _selectRandomOpponent = false;

            _selectedCharactersCount = 0;
        }

        /// <summary>
        /// Restarts with the character and opponent stored in the tournament, skipping the
        /// roulette. No panels are changed here.
        /// </summary>
        public void ContinueTournament()
        {
            TournamentManager tournamentManager = TournamentManager.Instance;
            if (tournamentManager.CurrentTournament != null)
            {
                var gameManager = GameManager.Instance;
                SelectGameMode(GameModeType.Tournament);
                gameManager.BeginGameMode(_selectedGameModeType, tournamentManager.GetSelectedCharacter(), tournamentManager.GetCurrentOponent());
            }
            else
            {
                Debug.Log("currentTournament is null");
            }
        }

        /// <summary>
        /// The flag tells HeroSelector which player is choosing, and it reloads its list before the
        /// panel is shown.
        /// </summary>
        public void ShowСharacterRoulette(bool forFirstCharacter = true)
        {
            if (forFirstCharacter)
            {
                AudioController.Instance.SoundsManager.PlayOnce("FirstPlayerSelect", false);
            }
            else
            {
                AudioController.Instance.SoundsManager.PlayOnce("SecondPlayerSelect", false);
            }
            _characterRoulette.GetComponent<HeroSelector>().PlayerOneSelection = forFirstCharacter;
            _characterRoulette.GetComponent<HeroSelector>().ReloadRulette();
            ShowMenu(_characterRoulette);
        }

        /// <summary>
        /// The flag is stored before hiding because HideMenu reads it to choose between the splash
        /// and an immediate hide.
        /// </summary>
        public void HideСharacterRoulette(bool toGame = false)
        {
            if (toGame)
            {
                _toGame = true;
            }
            else
            {
                _toGame = false;
            }

            HideMenu("СharacterRoulette");
        }
        #endregion

        /// <summary>
        /// The characters are set before the panel appears, so the panel never shows stale
        /// portraits.
        /// </summary>
        public void OpenVersusPanel(Sprite character1Sprite, string character1Name, Sprite character2Sprite, string character2Name)
        {
            VersusHelper.Instance.SetCharacters(character1Sprite, character1Name, character2Sprite, character2Name);
            AudioController.Instance.SoundsManager.PlayOnce("VSScreen", false);
            ShowMenu("VersusPanel");
        }

        /// <summary>
        /// The left side maps to the "PlayerOne" canvas and the right side to "PlayerTwo". The
        /// HPBar with that GameObject name is found among the bars cached on the first call, and if
        /// several match, the last one wins. A bar that was inactive when the cache was built
        /// cannot be found later.
        /// </summary>
        public void ShowHealthBar(bool left, ICharacter character, Sprite characterIcon, string characterName)
        {
            HPBar selectedHealthBar = null;

            if (_hpBars == null)
            {
                _hpBars = new List<HPBar>(FindObjectsOfType<HPBar>());
            }

            string playerToFind;
            if (left)
            {
                playerToFind = "PlayerOne";
            }
            else
            {
                playerToFind = "PlayerTwo";
            }
            ShowMenu(playerToFind);

            for (int i = 0; i < _hpBars.Count; i++)
            {
                if (_hpBars[i].name == playerToFind)
                {
                    selectedHealthBar = _hpBars[i];
                }
            }

            selectedHealthBar.AttachPlayer(character, characterIcon, characterName);
        }

        /// <summary>
        /// Uses each bar's name as a canvas name, so every HPBar object must also be listed in
        /// CanvasGroupList.
        /// </summary>
        public void HideHealthBars()
        {
            if (_hpBars != null)
            {
                for (int i = 0; i < _hpBars.Count; i++)
                {
                    HideMenu(_hpBars[i].name);
                }
            }
        }

        public void HideVersusPanel()
        {
            HideMenu("VersusPanel");
        }

        /// <summary>
        /// Needs a "Pointer" canvas in the list that carries an OponentPointer. Passing null in
        /// HidePointerPanel clears the target.
        /// </summary>
        public void ShowPointerPanel(Transform target)
        {
            FindCanvas(CanvasGroupList, "Pointer").GetComponent<OponentPointer.OponentPointer>().SetOpponent(target);
        }

        public void HidePointerPanel()
        {
            FindCanvas(CanvasGroupList, "Pointer").GetComponent<OponentPointer.OponentPointer>().SetOpponent(null);
        }

        public void OpenLoadProgressBar()
        {
            ShowMenu(_loadingScreenCanvasGroup.name);
        }

        public void HideLoadProgressBar()
        {
            HideMenu(_loadingScreenCanvasGroup.name);
        }

        /// <summary>
        /// The helper is moved to the parent's position only when it is hidden, so repeated calls
        /// while it is visible do not move it. It is placed there but not parented.
        /// </summary>
        public void ShowDragHelper(Transform parentTransform)
        {
            if (_dragHelper != null && !_dragHelper.IsShown)
            {
                _dragHelper.transform.position = parentTransform.position;

                _dragHelper.SetVisible();
            }
        }

        /// <summary>
        /// Sets angle, power and highlight together on each call.
        /// </summary>
        public void UpdateDragParameters(float angle, float power, bool highlight)
        {
            if (_dragHelper != null)
            {
                _dragHelper.SetAngle(angle);
                _dragHelper.SetPower(power);
                _dragHelper.SetHighlight(highlight);
            }
        }

        /// <summary>
        /// Detaches the helper from any parent before hiding it, so it does not follow or get
        /// destroyed with that parent.
        /// </summary>
        public void HideDragHelper()
        {
            if (_dragHelper != null && _dragHelper.IsShown)
            {
                _dragHelper.transform.SetParent(null);
                _dragHelper.SetInvisible();
            }
        }

        /// <summary>
        /// The MessageHelper on the serialized panel handles queueing and display.
        /// </summary>
        public void AddMessageToIncomeMessages(string message)
        {
            _incomeMessages.GetComponent<MessageHelper>().AddMessage(message);
        }

        public void AddMessageToActionMessages(string message)
        {
            _actionMessages.GetComponent<MessageHelper>().AddMessage(message);
        }

        /// <summary>
        /// The panel must be visible before Init starts the roll. Each call also updates the
        /// "achievement_Comeback" achievement.
        /// </summary>
        public void ShowRoulette(string openCharacterId = null, System.Action onCompleted = null)
        {
            ShowMenu(_chestRoulette.name);
            _chestRoulette.GetComponent<RouletteRoller>().Init(openCharacterId, onCompleted);
            AchievementManager.Instance.UpdateAchievemennt("achievement_Comeback");
        }

        public void ShowMenuOptions()
        {
            OptionsHelper.Instance.CallMainMenuOptions();
            ShowMenu("OptionsMenu");
        }
        #region UpdateVersionPopup
        public void ShowUpdateVersionPopup(string newVersion, string oldVersion)
        {
            if (_updateVersionPopup != null)
            {
                _updateVersionPopup.SetupPopup(newVersion, oldVersion);
                ShowMenu("UpdateVersionPopup");
            }
        }

        public void HideUpdateVersionPopup()
        {
            HideMenu("UpdateVersionPopup");
        }
        #endregion

        #region LeaveBattlePopup
        /// <summary>
        /// Input stays locked while this popup is open, and HideLeaveBattlePopup unlocks it again,
        /// so the two calls must be paired.
        /// </summary>
        public void ShowLeaveBattlePopup()
        {
            ShowMenu("LeaveBattlePopup");
            UserInputManager.Instance.SetInputLockedState(true);
        }

        public void HideLeaveBattlePopup()
        {
            HideMenu("LeaveBattlePopup");
            UserInputManager.Instance.SetInputLockedState(false);
        }
        #endregion

        #region Options
        /// <summary>
        /// Online modes, PvP and PseudoPvP, get the in-game options with true and all other modes
        /// with false. Input is locked first and the pause event fires last.
        /// </summary>
        public void ShowInGameOptions()
        {
            UserInputManager.Instance.SetInputLockedState(true);
            if (_selectedGameModeType == GameModeType.PvP || _selectedGameModeType == GameModeType.PseudoPvP)
            {
                OptionsHelper.Instance.CallInGameOptions(true);
            }
            else
            {
                OptionsHelper.Instance.CallInGameOptions(false);
            }

            ShowMenu("OptionsMenu");
            if (OnPauseButtonPress != null)
            {
                OnPauseButtonPress(true);
            }
        }

        /// <summary>
        /// Runs in the reverse order of ShowInGameOptions: the panel is hidden, listeners are
        /// resumed, then input is unlocked.
        /// </summary>
        public void HideInGameOptions()
        {
            HideMenu("OptionsMenu");
            if (OnPauseButtonPress != null)
            {
                OnPauseButtonPress(false);
            }
            UserInputManager.Instance.SetInputLockedState(false);
        }
        #endregion

        #region Purchase
        /// <summary>
        /// The menu is shown before the character is set on its PurchaseHelper.
        /// </summary>
        public void ShowPerchase(CharacterData character, bool buyForRealCurrency)
        {
            ShowMenu("PurchaseMenu");
            FindCanvas(CanvasGroupList, "PurchaseMenu").GetComponent<PurchaseHelper>().SetCharacter(character, buyForRealCurrency);
        }
        #endregion

        #region Achievements
        public void ShowAchievements()
        {
            var achievementsCanvas = FindCanvas(CanvasGroupList, "AchievementsMenu");

            ShowMenu(achievementsCanvas);
        }
        #endregion

        /// <summary>
        /// Closes the chest reward roulette and returns to the main menu without music or
        /// reward-button handling.
        /// </summary>
        public void HideRewardRoulette()
        {
            HideMenu("RoulettePanel");
            ShowMenu("MainMenu");
        }

        #region Daily reward
        /// <summary>
        /// Shows the panel and then initialises its DailyRewardHelper.
        /// </summary>
        public void ShowDailyReward()
        {
            ShowMenu("DailyReward");
            FindCanvas(CanvasGroupList, "DailyReward").GetComponent<DailyRewardHelper>().Init();

        }

        /// <summary>
        /// Editor context-menu command that wipes every PlayerPrefs key.
        /// </summary>
        [ContextMenu("Delete prefs")]
        void ResetPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// Hides the button and the panel, then shows the main menu with music, which refreshes the
        /// button again.
        /// </summary>
        public void HideDailyReward()
        {
            HideDailyRewardButton();
            HideMenu("DailyReward");
            ShowMainMenu(true);
        }

        /// <summary>
        /// Editor context-menu helper that forces the reward to be ready through the helper's debug
        /// reset, then refreshes the button.
        /// </summary>
        [ContextMenu("Activate Dayly reward")]
        void TestActivateDaylyReward()
        {
            DailyRewardHelper.Instance.DebugResetDateNext();
            ShowDailyRewardButton();
        }

        /// <summary>
        /// Does nothing when the DailyReward canvas or its helper is missing. Otherwise the button
        /// follows IsReady.
        /// </summary>
        public void ShowDailyRewardButton()
        {
            var dailyRewardCanvas = FindCanvas(CanvasGroupList, "DailyReward");
            if (dailyRewardCanvas != null)
            {
                var dailyRewardHelper = dailyRewardCanvas.GetComponent<DailyRewardHelper>();
                if (dailyRewardHelper != null)
                {
                    if (dailyRewardHelper.IsReady())
                    {
                        ShowMenu("RewardButton");
                    }
                    else
                    {
                        HideMenu("RewardButton");
                    }
                }
            }
        }

        public void HideDailyRewardButton()
        {
            HideMenu("RewardButton");
        }
        #endregion

        public void ShowGameMenu()
        {
            ShowMenu("GameMenu");
        }

        public void HideGameMenu()
        {
            HideMenu("GameMenu");
        }
        /// <summary>
        /// The coin display is shown with the menu. Music restarts only when withSound is true, and
        /// the reward button is refreshed every time.
        /// </summary>
        public void ShowMainMenu(bool withSound = true)
        {
            ShowMenu("MainMenu");
            ShowMenu("Coins");
            if (withSound)
            {
                Debug.Log("Showing main menu");
                AudioController.Instance.MusicManager.PlayClipInLoop("MainMenu");
            }
            ShowDailyRewardButton();
        }

        public void ShowTurnMessage(string message)
        {
            FindCanvas(CanvasGroupList, "TurnMessage").GetComponent<MessageHelper>().AddMessage(message);
        }

        /// <summary>
        /// Unlike ShowTurnMessage, this checks the helper for null and only logs when it is
        /// missing.
        /// </summary>
        public void FastHideTurnMessage()
        {
            var helper = FindCanvas(CanvasGroupList, "TurnMessage").GetComponent<MessageHelper>();
            if (helper != null)
            {
                helper.FastHide();
            }
            else
            {
                Debug.Log("message helper is null!");
            }
        }

        /// <summary>
        /// The ActionMessages helper is searched on the canvas and its parents. Both helpers must
        /// be found, or neither is hidden.
        /// </summary>
        public void FastHideAllGameMessages()
        {
            var messageHelper = FindCanvas(CanvasGroupList, "TurnMessage").GetComponent<MessageHelper>();
            var actionMessageHelper = FindCanvas(CanvasGroupList, "ActionMessages").GetComponentInParent<MessageHelper>();

            if (messageHelper != null && actionMessageHelper != null)
            {
                messageHelper.FastHide();
                actionMessageHelper.FastHide();
            }
            else
            {
                Debug.Log("turnMessageHelper or actionMessageHelper is null!");
            }
        }

        /// <summary>
        /// A null or empty secondMessage selects the single-line ribbon. All data is set and the
        /// chest object enabled before the panel is shown; the pause button is hidden.
        /// </summary>
        public void ShowChestPanel(int score, string message, string secondMessage = null)
        {
            CanvasGroup chestPanel = FindCanvas(CanvasGroupList, "ChestPanel");
            var helper = chestPanel.GetComponent<ChestPanelHelper>();
            if (string.IsNullOrEmpty(secondMessage))
            {
                helper.SetRibbonText(message);
            }
            else
            {
                helper.SetRibbonText(message, secondMessage);
            }
            helper.SetTotalScore(score);
            helper.RefreshButtons();
            HideMenu("PauseButton");
            ChangeChestGOActivity(true);

            ShowMenu(chestPanel);
        }

        /// <summary>
        /// Hides the panel, the reward character and the chest object, in that order.
        /// </summary>
        public void HideChestPanel()
        {
            HideMenu("ChestPanel");
            GameManager.Instance.HideRewardCharacter();
            ChangeChestGOActivity(false);
        }

        /// <summary>
        /// Only disables interaction; the panel stays visible and still blocks raycasts.
        /// </summary>
        public void SetChestPanelInactive()
        {
            CanvasGroup chestPanel = FindCanvas(CanvasGroupList, "ChestPanel");
            if (chestPanel != null)
            {
                chestPanel.interactable = false;
            }
            else
            {
                Debug.LogWarning($"Can't find ChestPanel in CanvasGroupList!");
            }
        }

        private void ChangeChestGOActivity(bool activity)
        {
            if (_chestGO != null)
            {
                _chestGO.SetActive(activity);
            }
            else
            {
                Debug.LogWarning("ChestGO is Null!");
            }
        }

        /// <summary>
        /// Locks input before showing the panel, and HideDiedPanel unlocks it. The helper returned
        /// may be null when the canvas has no DiedPanelHelper.
        /// </summary>
        public DiedPanelHelper ShowDiedPanel(bool canbuybackForCoins = true)
        {
            UserInputManager.Instance.SetInputLockedState(true);

            var diedGameObject = FindCanvas(CanvasGroupList, "DiedPanel");
            ShowMenu(diedGameObject);
            DiedPanelHelper helper = diedGameObject.GetComponent<DiedPanelHelper>();
            if (helper != null)
            {
                helper.Init(canbuybackForCoins);
            }
            return helper;
        }

        public void HideDiedPanel()
        {
            var diedGameObject = FindCanvas(CanvasGroupList, "DiedPanel");
            HideMenu(diedGameObject);

            UserInputManager.Instance.SetInputLockedState(false);
        }

        #region BirdHuntCountdown
        /// <summary>
        /// The canvas is shown before Init starts the countdown.
        /// </summary>
        public void ShowBirdHuntCountdown()
        {
            var countDownCanvas = FindCanvas(CanvasGroupList, "Countdown");
            ShowMenu(countDownCanvas);
            countDownCanvas.GetComponent<BirdHuntCountdown>().Init();
        }

        public void HideBirdHuntCountdown()
        {
            var countDownCanvas = FindCanvas(CanvasGroupList, "Countdown");
            HideMenu(countDownCanvas);
        }
        #endregion

        #region Tournament
        public void ShowTournamentPanel()
        {
            ShowMenu("Tournament");
        }

        public void HideTournamentPanel()
        {
            HideMenu("Tournament");
        }

        public void ShowTournamentPopup()
        {
            ShowMenu("TournamentPopup");
        }

        public void HideTournamentPopup()
        {
            HideMenu("TournamentPopup");
        }

        public void ShowPurchaseLoader()
        {
            ShowMenu("PurchaseLoader");
        }

        public void HidePurchaseLoader()
        {
            HideMenu("PurchaseLoader");
        }

        public void ShowFacebookPopup(bool isConnected)
        {
            if(_facebookPresenter == null)
            {
                return;
            }
            _facebookPresenter.ShowFacebookPopup(isConnected);
            ShowMenu("FacebookPopup");
        }

        public void HideFacebookPopup()
        {
            HideMenu("FacebookPopup");
        }

        /// <summary>
        /// Choosing buttons: an active, finished tournament gets the finished buttons; an active,
        /// unfinished one gets the reward buttons; no current tournament gets the lose buttons.
        /// </summary>
        public void ShowTournamentEndPanel(int score, string message)
        {
            CanvasGroup tournamentReward = FindCanvas(CanvasGroupList, "TournamentEndPanel");
            if (tournamentReward != null)
            {
                tournamentReward.GetComponent<ChestPanelHelper>().SetRibbonText(message);
                tournamentReward.GetComponent<ChestPanelHelper>().SetTotalScore(score);
                tournamentReward.GetComponent<ChestPanelHelper>().RefreshButtons();
                if (TournamentManager.Instance.CurrentTournament != null)
                {
                    if (TournamentManager.Instance.CurrentTournament.IsFinished)
                    {
                        TournamentManager.Instance.SetTournamentFinishedButtons();
                    }
                    else
                    {
                        TournamentManager.Instance.SetTournamentRewardButtons();
                    }
                }
                else
                {
                    TournamentManager.Instance.SetTurnamentLooseButtons();
                }

                HideMenu("PauseButton");
                ShowMenu(tournamentReward);
            }
            else
            {
                Debug.Log($"tournamentReward is null");
            }
        }

        public void HideTournamentEndPanel()
        {
            HideMenu("TournamentEndPanel");
            GameManager.Instance.HideRewardCharacter();
        }

        /// <summary>
        /// When GetCharacterPlace equals GetOponentsCount the panel is initialised from scratch;
        /// otherwise it advances one step. For example, with 4 opponents, place 4 calls Init and
        /// place 3 calls MoveNext.
        /// </summary>
        public void ShowTournamentVersus()
        {
            CanvasGroup tournamentVersus = FindCanvas(CanvasGroupList, "TournamentVersusPanel");
            if (tournamentVersus != null)
            {
                ShowMenu(tournamentVersus);
                var tournamentManager = TournamentManager.Instance;
                if (tournamentManager.GetCharacterPlace() == tournamentManager.GetOponentsCount())
                {
                    tournamentVersus.GetComponent<TournamentVersusPanelHelper>().Init();
                }
                else
                {
                    tournamentVersus.GetComponent<TournamentVersusPanelHelper>().MoveNext();
                }

                AudioController.Instance.SoundsManager.PlayOnce("VSScreen", false);
            }
            else
            {
                Debug.Log($"tournamentVersus is null!");
            }
        }

        public void HideTournamentVersus()
        {
            CanvasGroup tournamentVersus = FindCanvas(CanvasGroupList, "TournamentVersusPanel");
            if (tournamentVersus != null)
            {
                HideMenu(tournamentVersus);
            }
            else
            {
                Debug.Log($"tournamentVersus is null!");
            }
        }

        /// <summary>
        /// Hides the same "TournamentEndPanel" canvas as HideTournamentEndPanel, but checks that it
        /// exists before hiding the reward character.
        /// </summary>
        public void HideTournamentChestPanel()
        {
            CanvasGroup tournamentChestPanel = FindCanvas(CanvasGroupList, "TournamentEndPanel");
            if (tournamentChestPanel != null)
            {
                HideMenu(tournamentChestPanel);
                GameManager.Instance.HideRewardCharacter();
            }
            else
            {
                Debug.Log($"tournamentEndPanel is null!");
            }
        }
        #endregion

        #region Tutorial
        public void ShowTutorialPanel()
        {
            CanvasGroup tutorialPanel = FindCanvas(CanvasGroupList, "TutorialPanel");
            if (tutorialPanel != null)
            {
                ShowMenu(tutorialPanel);
            }
        }

        public void HideTutorialPanel()
        {
            CanvasGroup tutorialPanel = FindCanvas(CanvasGroupList, "TutorialPanel");
            if (tutorialPanel != null)
            {
                HideMenu(tutorialPanel);
            }
        }
        #endregion


        #region CharacterReward
        public void ShowCharacterReward()
        {
            CanvasGroup characterReward = FindCanvas(CanvasGroupList, "CharacterReward");
            if (characterReward != null)
            {
                ShowMenu(characterReward);
            }
        }

        /// <summary>
        /// Also hides the DailyReward panel, so closing the reward also closes the panel that
        /// granted it.
        /// </summary>
        public void HideCharacterReward()
        {
            CanvasGroup characterReward = FindCanvas(CanvasGroupList, "CharacterReward");
            if (characterReward != null)
            {
                HideMenu(characterReward);
                HideMenu("DailyReward");
            }
        }
        #endregion

        #region StepTimerPanel
        /// <summary>
        /// Showing one side's timer does not hide the other. timePercent defaults to 1 and is
        /// passed straight to SetCircleValue.
        /// </summary>
        public void ShowStepTimer(bool left, float timePercent = 1)
        {
            if (left)
            {
                ShowMenu("P1Timer");
                _currentTimer = _p1Timer;
            }
            else
            {
                ShowMenu("P2Timer");
                _currentTimer = _p2Timer;
            }
            _currentTimer.SetCircleValue(timePercent);
        }

        /// <summary>
        /// Keeps writing to the last timer shown, even after HideStepTimer, because _currentTimer
        /// is never cleared.
        /// </summary>
        public void UpdateStepTimer(float timePercent)
        {
            if (_currentTimer != null)
            {
                _currentTimer.SetCircleValue(timePercent);
            }
        }

        public void HideStepTimer()
        {
            HideMenu("P1Timer");
            HideMenu("P2Timer");
        }
        #endregion
        /// <summary>
        /// Refreshes the roulette data and the achievements list, which must exist as
        /// "AchievementsMenu" with an AchievementListHelper.
        /// </summary>
        public void UpdateGameData()
        {
            _characterRoulette.GetComponent<HeroSelector>().UpdateData();
            FindCanvas(CanvasGroupList, "AchievementsMenu").GetComponent<AchievementListHelper>().UpdateData();
        }
    }
}
