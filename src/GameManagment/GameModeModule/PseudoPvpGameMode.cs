/*
 * Runs a turn-based duel between two spawned characters, driven by a state machine. Init places
 * both characters at a random spawn pair from the Map and equips their default weapons. It then
 * enters the init state, after which the flow is: battlefield tour, changing side, waiting for
 * input, aiming, following the projectile, checking the result. From the result check the turn
 * passes to the other side, a buyback panel opens, the fatality phase starts, or the match
 * finishes. Coroutines and message handlers share the per-turn fields (_currentSide,
 * _currentCharacter, the hit flags) and move the machine with ChangeState and FinishCurrentState.
 * Execute must be called every frame so the projectile state's per-frame check runs.
 */
using System.Collections;
using System.Linq;
using Achievements;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.Utils.StateMashine;
using CameraModule;
using CharacterModule;
using CharacterModule.Enums;
using CharacterModule.Interfaces;
using GameEnvironment.GameMap;
using GameManagment.GameModeModule.Enums;
using UnityEngine;
using GameModeModule.Interfaces;
using InputModule;
using InputModule.Interfaces;
using Purchases;
using Scripts.UI.InGame.DiedPanel;
using Scripts.UI.Menu;
using Scripts.UI.Options;
using WeaponModule.Interfaces;
using AnimationState = CharacterModule.AnimationState;

namespace GameManagment.GameModeModule
{
    /// <summary>
    /// Init must run before Execute has any effect, because the state machine and both characters
    /// are only created there.
    /// </summary>
    public class PseudoPvpGameMode : MonoBehaviour, IGameMode, IMessageListener, IGameModeCharacters
    {
        /// <inheritdoc />
        public ICharacter LeftCharacter { get { return _leftCharacter;} }
        /// <inheritdoc />
        public ICharacter RightCharacter { get { return _rightCharacter;} }
        /// <inheritdoc />
        public bool ShowRewardsScreen { get { return _showRewardsScreen; } }
        /// <inheritdoc />
        public int TotalCoinsReward
        {
          // Grows from headshot, bullseye, fatality, win and daily first-win rewards; nothing in
          // this class resets it.
          get { return _totalCoinsReward; }
        }

        /// <inheritdoc />
        public int? TotalScores { get { return 0; } }

        /// <inheritdoc />
        public bool IsFinished { get { return _isFinished;} }

        /// <inheritdoc />
        public bool IsInitialized { get { return _isInitialized; } }

        /// <inheritdoc />
        public bool IsWin { get { return _isWinner; } }

        /// <inheritdoc />
        public CharacterData FirstSelectedCharacterData { get { return _leftCharacterData; } }

        /// <inheritdoc />
        public CharacterData SecondSelectedCharacterData { get {return _rightCharacterData; } }

        /// <inheritdoc />
        public bool IsEndedWithFatalityHit { get; private set; }

        /// <inheritdoc />
        public bool IsFatalityTime { get { return _isFatalityTime; } }

        /// <inheritdoc />
        public GameModeType GameModeType { get { return _gameModeType; } }

        /// <inheritdoc />
        public CharacterData RewardedCharacter { get; private set; }

        /// <inheritdoc />
        public System.Action OnInitialized { get; set; }

        [SerializeField] private GameModeType _gameModeType;
        [SerializeField] private bool _showRewardsScreen = false;
        [SerializeField] private AIManager _aiManager;
        /// <summary>
        /// Overwritten by SelectRandomAI during Init, so the inspector value never reaches a match.
        /// </summary>
        [SerializeField] private AIShootType _aiStrength;
        /// <summary>
        /// Turns for this side are played through AIManager instead of bound input, and the
        /// fatality achievement is withheld when the finishing shot comes from this side.
        /// </summary>
        [SerializeField] private GameModeSide _aiSide;
        [SerializeField] private GameModeSide _firstSide = GameModeSide.Left;
        /// <summary>
        /// How many times the left character can be revived from the died panel. With 2, the third
        /// time its health reaches zero goes straight to the fatality phase.
        /// </summary>
        [SerializeField] private int _buybacksMaxCount = 2;
        [SerializeField] private bool _skipBattlefieldShow;

        /// <summary>
        /// Seconds before an unused turn is taken away; also the divisor for the on-screen timer
        /// fraction.
        /// </summary>
        [SerializeField] private float _timeForPlayerShoot = 30f;

        /// <summary>
        /// Reset in InitializeGame and increased only by a successful buyback in OnDiedFinished.
        /// </summary>
        private int _currentBuybacksCount = 0;

        private bool _isFinished;
        private bool _isInitialized;

        private ICharacter _rightCharacter;
        private ICharacter _leftCharacter;
        /// <summary>
        /// The character CheckForResult finds at zero health. It plays the fatality animation and
        /// decides which side takes the finishing shot.
        /// </summary>
        private ICharacter _fatalityCharacter;

        private CharacterData _leftCharacterData;
        private CharacterData _rightCharacterData;

        private GameModeSide _currentSide;
        private ICharacter _currentCharacter;
        /// <summary>
        /// Set from the hit message's owner in OnHitCharacter and cleared at the end of every
        /// CheckForResult.
        /// </summary>
        private ICharacter _damagedCharacter;

        private GameCamera _currentGameCamera;

        private int _payerHits = 0;
        private Map _currentMap;

        /// <summary>
        /// Per-shot hit flag, set by OnHitCharacter and cleared at the end of CheckForResult.
        /// </summary>
        private bool _hitCharacter = false;
        /// <summary>
        /// True only until the first CheckForResult finishes, hit or miss, so the bullseye reward
        /// is limited to the opening shot.
        /// </summary>
        private bool _isFirstHit = true;

        private bool _headShot = false;
        /// <summary>
        /// Set when the fatality-wait state is entered and cleared by a buyback. While it is true,
        /// a hit on the opponent explodes it, and the result check ends the match.
        /// </summary>
        private bool _isFatalityTime;
        private bool _fatalityHit;

        private bool _isWinner;

        private GameDataBase _gameDataBase;

        #region State Mashine
        /// <summary>
        /// Each state below gets its behaviour from OnEnter, OnExecute and OnExit handlers attached
        /// in InitStateMashine.
        /// </summary>
        private StateMashine _gameModeStateMashine;

        private IState _initState;
        private IState _lookForBattlefieldState;
        private IState _changeSide;
        private IState _waitForInputState;
        private IState _characterAimState;
        private IState _lookForProjectileState;
        private IState _checkResultState;
        private IState _waitForFatalityState;
        private IState _finishGameModeState;
        #endregion

        /// <summary>
        /// False on the first wait-for-input entry, so the turn banner is skipped on the opening
        /// turn; true for every turn after that.
        /// </summary>
        private bool _showTurn;

        private int _totalCoinsReward;
#region Functions

        /// <summary>
        /// Entered through the init state. It subscribes to both characters' death and state-change
        /// events and shows both health bars. After a 3-second pause it marks the mode initialized,
        /// raises OnInitialized, and finishes the state, so the machine moves on to the battlefield
        /// state linked by WithNextState.
        /// </summary>
        private IEnumerator InitializeGame()
        {
            if (_currentGameCamera == null)
            {
                _currentGameCamera = GameCamera.Instance;
            }

            if (_leftCharacter.HealthComponent != null)
            {
                _leftCharacter.HealthComponent.OnCharacterDead += () => OnCharacterDead(_leftCharacter);
            }
            if (_rightCharacter.HealthComponent != null)
            {
                _rightCharacter.HealthComponent.OnCharacterDead += () => OnCharacterDead(_rightCharacter);
            }

            _rightCharacter.OnCharacterStateChanged += (CharacterState characterState)
                => OnCharacterStateChanged(characterState, _rightCharacter);
            _leftCharacter.OnCharacterStateChanged += (CharacterState characterState) => OnCharacterStateChanged(characterState, _leftCharacter);

            MenuController.Instance.ShowHealthBar(true, _leftCharacter, _leftCharacterData.Icon, _leftCharacterData.Name);
            MenuController.Instance.ShowHealthBar(false, _rightCharacter, _rightCharacterData.Icon, _rightCharacterData.Name);

            // The pause comes before _isInitialized and OnInitialized, so listeners see the mode
            // as ready only after the health bars have been up for 3 seconds.
            yield return new WaitForSeconds(3f);

            _currentBuybacksCount = 0;
            _isInitialized = true;

            if (OnInitialized != null)
            {
                OnInitialized();
            }
            _gameModeStateMashine.FinishCurrentState();
            Debug.Log($"Character hit status {_hitCharacter}");
        }

        /// <summary>
        /// Moves to result checking only while the projectile is being followed. Completions that
        /// arrive in any other state are ignored, so one shot cannot start a second check.
        /// </summary>
        private void OnCurrentWeaponCompleted(WeaponCompleteMessage weaponCompletedMessage)
        {
            if(_gameModeStateMashine.CurrentState == _lookForProjectileState && _gameModeStateMashine.CurrentState != _checkResultState)
            {
                _gameModeStateMashine.ChangeState(_checkResultState);
            }
        }

        private void OnHitGround(GroundHitMessage groundHitMessage)
        {
        }

        /// <summary>
        /// Records the hit for CheckForResult. The state switch and camera retarget happen only for
        /// the first hit while the projectile is followed; later hits in the same shot still update
        /// the flags and the fatality handling.
        /// </summary>
        private void OnHitCharacter(BodyPartHitMessage message)
        {
            Debug.Log($"Character hit status {_hitCharacter}");
            _hitCharacter = true;
            _damagedCharacter = message.Owner.GetComponent<ICharacter>();
            if (_gameModeStateMashine.CurrentState == _lookForProjectileState && _gameModeStateMashine.CurrentState != _checkResultState)
            {
                _gameModeStateMashine.ChangeState(_checkResultState);
                _currentGameCamera.SetTarget(new CameraTargetSettings(message.Owner.GetComponent<ICharacter>().CharacterTransform), true);
            }

            if (message.Owner == _rightCharacter.CharacterTransform)
            {
                _payerHits++;
            }

            // Counts as a headshot only when the hit part is a head owned by the right character's
            // root transform, so only shots landing on the right character earn the headshot
            // reward.
            if (message.BodyPartController.HandlerBodyType == BodyPartType.Head && message.Owner == _rightCharacter.CharacterTransform.root && !_headShot)
            {
                _headShot = true;
            }

            // In the fatality phase, any hit on a character other than the shooter explodes that
            // character and marks the match as ended by fatality; CheckForResult reads
            // _fatalityHit to choose between the fatality and K.O. announcements.
            if (_isFatalityTime && message.Owner != _currentCharacter.CharacterTransform.root )
            {
                message.Owner.GetComponent<ICharacter>().BodyExplode();
                _fatalityHit = true;
                IsEndedWithFatalityHit = true;
            }
        }

        /// <summary>
        /// Opening camera tour. It first focuses the side opposite _firstSide and lets that
        /// character greet for 3 seconds, then turns back to _firstSide. The loop ends in one of
        /// two ways. If the first side is already focused at the top of an iteration, it waits 2 s
        /// and finishes the state. If focus arrives during a frame wait, the loop condition ends
        /// it, and the code after the loop greets and starts a full SwitchSide.
        /// </summary>
        private IEnumerator LookBattlefield()
        {
            var secondSide = _firstSide == GameModeSide.Left ? GameModeSide.Right : GameModeSide.Left;
            // withState is false, so this switch only moves the camera and does not enter the
            // changing-side state.
            StartCoroutine(SwitchSide(secondSide,true, false));
            do
            {
                if (_currentSide == secondSide)
                {
                    if (_currentGameCamera.IsFocused)
                    {
                        _currentCharacter = _currentSide == GameModeSide.Right ? _rightCharacter : _leftCharacter;
                        _currentCharacter.PlayAnimation( AnimationState.Greeting).SetNextAnimationAfterCurrent(AnimationState.Idle1);
                        yield return new WaitForSeconds(3f);
                        StartCoroutine(SwitchSide(_firstSide, false, false));
                    }
                    else
                    {
                        yield return null;
                    }
                }
                else
                {
                    if (_currentGameCamera.IsFocused)
                    {
                        yield return new WaitForSeconds(2);
                        _gameModeStateMashine.FinishCurrentState();
                        yield break;
                    }
                    yield return null;
                }
            } while (!_currentGameCamera.IsFocused || _currentSide != _firstSide);

            _currentCharacter = _currentSide == GameModeSide.Right ? _rightCharacter : _leftCharacter;
            _currentCharacter.PlayAnimation( AnimationState.Greeting).SetNextAnimationAfterCurrent(AnimationState.Idle1);
            yield return new WaitForSeconds(2);
            StartCoroutine(SwitchSide(_currentSide));
        }

        /// <summary>
        /// Gives the turn to the character on side. It retargets the camera 2 units above that
        /// character, unbinds input, and can enter the changing-side state with wait-for-input as
        /// its follow-up. It then waits until the camera reports focus and finishes the current
        /// state, so the machine advances only after the camera arrives. The fatality phase passes
        /// delayTime 2 to hold the downed pose first.
        /// </summary>
        private IEnumerator SwitchSide(GameModeSide side, bool withScale = false, bool withState = true, float delayTime = 0)
        {
            if (delayTime > 0)
            {
                yield return new WaitForSeconds(delayTime);
            }

            _currentSide = side;
            _currentCharacter = side == GameModeSide.Right ? _rightCharacter : _leftCharacter;

            _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0,2,0)), useScale:withScale);
            // Input is unbound before the camera moves, so neither character can be controlled
            // during the transition.
            UserInputManager.Instance.BindControllable(null);

            if (withState)
            {
                _gameModeStateMashine.ChangeState(_changeSide.WithNextState(_waitForInputState));
            }

            while (!_currentGameCamera.IsFocused)
            {
                yield return null;
            }

            _changeSide.WithNextState(_waitForInputState);
            _gameModeStateMashine.FinishCurrentState();
        }
        /// <summary>
        /// Entered through the check-result state after a shot ends. It plays the headshot reward,
        /// then resets the target's animation, and then chooses one of three paths outside the
        /// fatality phase: the next turn, the buyback panel, or the fatality phase. Inside the
        /// fatality phase it announces the outcome and finishes the match. It ends by clearing the
        /// per-shot flags.
        /// </summary>
        private IEnumerator CheckForResult()
        {
            Debug.Log($"Character hit status {_hitCharacter}");
            UserInputManager.Instance.BindControllable(null);
            if (_hitCharacter)
            {

                yield return null;
                if (_headShot)
                {
                    AudioController.Instance.SoundsManager.PlayOnce("Headshot");
                    var achievement = AchievementManager.Instance.UpdateAchievemennt("achievement_headshot", 1);
                    _totalCoinsReward += (int)achievement.Reward;
                }
                // A hit leaves 5 seconds for reactions before anything else happens; a miss waits
                // only 0.1 s.
                yield return new WaitForSeconds(5f);
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }

            // The character on the opposite side is the one that was shot at. Idle1 here replaces
            // any Fear animation that CheckProjectilePosition set during the flight.
            var character = _currentSide == GameModeSide.Left ? _rightCharacter : _leftCharacter;
            character.PlayAnimation(AnimationState.Idle1);

            if (!_isFatalityTime)
            {
                // The bullseye reward needs the opening shot of the match to hit a character other
                // than the left one.
                if (_damagedCharacter != _leftCharacter && _isFirstHit && _hitCharacter)
                {
                    Debug.Log($"Bulseye is start. Hit status is {_hitCharacter}");
                    AudioController.Instance.SoundsManager.PlayOnce("Bullseye");
                    var achievement = AchievementManager.Instance.UpdateAchievemennt("achievement_bullseye", 1);
                    _totalCoinsReward += (int)achievement.Reward;
                }
                _fatalityCharacter = null;


                // Abs of the health is at most zero only when the health is zero. If both
                // characters are at zero, the right one is kept because it is checked second.
                if (System.Math.Abs(_leftCharacter.HealthComponent.CurrentCharacterHealth) <= 0f)
                {
                    _fatalityCharacter = _leftCharacter;
                }

                if (System.Math.Abs(_rightCharacter.HealthComponent.CurrentCharacterHealth) <= 0f)
                {
                    _fatalityCharacter = _rightCharacter;
                }

                // With nobody at zero the turn passes with a zoomed switch. A left character at
                // zero with buybacks left opens the died panel. Any other case goes straight to
                // OnDiedFinished(false) to start the fatality phase.
                if (_fatalityCharacter == null)
                {
                    var nextSide = _currentSide == GameModeSide.Left ? GameModeSide.Right : GameModeSide.Left;
                    StartCoroutine(SwitchSide(nextSide, true));
                }
                else if (_fatalityCharacter == _leftCharacter && _currentBuybacksCount < _buybacksMaxCount)
                {
                    StartCoroutine(WaitForRestoreHealth());
                }
                else
                {
                    OnDiedFinished(false);
                }
            }
            else
            {
                _currentMap.HideFatalityBack();
                if (_fatalityHit)
                {
                    // The fatality achievement is granted only when the finishing side is not the
                    // AI side.
                    if (_currentSide != _aiSide)
                    {
                        var achievement = AchievementManager.Instance.UpdateAchievemennt("achievement_fatality", 1);
                        _totalCoinsReward += (int)achievement.Reward;
                    }
                    AudioController.Instance.SoundsManager.PlayOnce("Fatality");
                    MenuController.Instance.AddMessageToActionMessages("FATALITY!");
                }
                else
                {
                    AudioController.Instance.SoundsManager.PlayOnce("KO");
                    MenuController.Instance.AddMessageToActionMessages("K.O.");
                }

                _gameModeStateMashine.ChangeState(_finishGameModeState);
                UserInputManager.Instance.BindControllable(null);
            }

            // These resets run after the branch above has started its coroutines or state change,
            // so the next shot starts with clean flags.
            _hitCharacter = false;
            _isFirstHit = false;
            _damagedCharacter = null;
        }

        /// <summary>
        /// Shows the died panel and sends its result to OnDiedFinished. The 1-second wait does not
        /// gate anything after it.
        /// </summary>
        private IEnumerator WaitForRestoreHealth()
        {
            DiedPanelHelper diedPanel = MenuController.Instance.ShowDiedPanel();
            diedPanel.OnDiedFinished = (buybackSuccess) =>
            {
                diedPanel.OnDiedFinished -= OnDiedFinished;
                OnDiedFinished(buybackSuccess);
            };
            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// A successful buyback revives the left character with 50 percent health added and returns
        /// it to idle. It leaves the fatality phase and passes the turn to the other side.
        /// Otherwise the fatality background appears, a gendered announcement names the downed
        /// character, and the machine waits for the finishing shot.
        /// </summary>
        private void OnDiedFinished(bool buybackSuccess)
        {
            if (buybackSuccess)
            {
                _currentBuybacksCount++;
                _leftCharacter.HealthComponent.AddHealthPercent(50);
                _leftCharacter.ChangeCharacterState(CharacterState.Idle);
                _leftCharacter.PlayAnimation(AnimationState.Idle);
                _leftCharacter.SetCharacterFace(FaceStateType.Idle);
                _isFatalityTime = false;
                var nextSide = _currentSide == GameModeSide.Left ? GameModeSide.Right : GameModeSide.Left;
                StartCoroutine(SwitchSide(nextSide, true));
            }
            else
            {
                _currentMap.ShowFatalityBack();
                // Any downed character other than the left one is read from the right character's
                // data.
                CharacterData targetData = _fatalityCharacter != _leftCharacter ? _rightCharacterData : _leftCharacterData;
                if (targetData != null)
                {
                    string message;
                    if (targetData.IsMale)
                    {
                        message = "FINISH HIM!";
                        AudioController.Instance.SoundsManager.PlayOnce("FinishHim");
                    }
                    else
                    {
                        AudioController.Instance.SoundsManager.PlayOnce("Voice_finishHer");
                        message = "FINISH HER!";
                    }
                    
                    MenuController.Instance.AddMessageToActionMessages(message);
                }
                else
                {
                    Debug.Log("targetCharacter is null");
                }
                
                _gameModeStateMashine.ChangeState(_waitForFatalityState);
            }
        }
        /// <summary>
        /// Subscribed to both characters' death events in InitializeGame but has no body. Defeat is
        /// detected by the health checks in CheckForResult instead.
        /// </summary>
        private void OnCharacterDead(ICharacter character)
        {
        }

        /// <summary>
        /// Waits until the current character is idle before handing control to the AI or the
        /// player, so input is not bound mid-animation.
        /// </summary>
        private IEnumerator WaitForInput()
        {
            while (_currentCharacter.CurrentCharacterState != CharacterState.Idle)
            {
                yield return null;
            }
            
            ChangeInputType();
        }
        /// <summary>
        /// Holds the running timer so it can be stopped when the projectile state starts, when the
        /// next wait-for-input entry begins, or when the match finishes.
        /// </summary>
        private IEnumerator _timerCoroutine = null;

        /// <summary>
        /// Counts down the turn once the character is idle and feeds the remaining fraction to the
        /// UI. For example, with 30 s at 7.5 s elapsed, the fraction is 0.25 and the UI gets 0.75.
        /// When time runs out it hides the timer, unbinds input, waits 1 s, and passes the turn if
        /// no shot was fired.
        /// </summary>
        private IEnumerator TimerCoroutine()
        {
            var timeForShoot = _timeForPlayerShoot;
            var timer = 0f;

            while (CharacterCantShoot())
            {
                yield return null;
            }

            while (timer <= timeForShoot)
            {
                var timerPercent = timer/timeForShoot;
                MenuController.Instance.UpdateStepTimer(1f-timerPercent);
                timer += Time.deltaTime;
                yield return null;
            }

            yield return null;

            Debug.Log("Timer coroutine hide step timer");
            MenuController.Instance.HideStepTimer();
            _timerCoroutine = null;
            UserInputManager.Instance.BindControllable(null);
            yield return new WaitForSeconds(1f);
            // If a shot started in the meantime, the machine is following the projectile or
            // checking the result, and the timeout does nothing.
            if (_gameModeStateMashine.CurrentState == _waitForInputState || _gameModeStateMashine.CurrentState == _characterAimState)
            {
                if (!_isFatalityTime)
                {
                    var nextSide = _currentSide == GameModeSide.Left ? GameModeSide.Right : GameModeSide.Left;
                    StartCoroutine(SwitchSide(nextSide));
                }
                else
                {
                    // In the fatality phase an expired turn goes to the result check, which ends
                    // the match with a K.O. because no fatality hit was recorded.
                    if (_gameModeStateMashine.CurrentState != _checkResultState)
                    {
                        _gameModeStateMashine.ChangeState(_checkResultState);
                    }
                }
            }
        }

        private bool CharacterCantShoot()
        {
            return !(_currentCharacter.CurrentCharacterState == CharacterState.Idle );
        }

        /// <summary>
        /// Entered through the finish state. It celebrates with the character whose turn it was,
        /// waits 5 seconds, and stops this component's coroutines and timer. It then records the
        /// win, the achievements and the coins before destroying both characters and setting
        /// _isFinished. The rewarded character is always the first selected one.
        /// </summary>
        private IEnumerator FinishFlow()
        {
            UserInputManager.Instance.BindControllable(null);
            _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CharacterTransform), useScale:false);
            _currentCharacter.PlayAnimation( AnimationState.Happy).SetNextAnimationAfterCurrent(AnimationState.Greeting);

            yield return new WaitForSeconds(5f);

            _currentGameCamera.SetTarget(null, useScale:false);
            RewardedCharacter = FirstSelectedCharacterData;
            StopAllCoroutines();
            if (_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
                _timerCoroutine = null;
            }
            // A win is recorded only when the right character's health is zero or below; otherwise
            // _isWinner stays false.
            if (_rightCharacter.HealthComponent.CurrentCharacterHealth <= 0f)
            {
                _isWinner = true;
                var achievement = AchievementManager.Instance.UpdateAchievemennt("achievement_win", 1);
                AchievementManager.Instance.UpdateAchievemennt("achievement_ImAPro", 1);
                if (!_rightCharacterData.IsPassed)
                {
                    GameDataBase.Instance.SetCharacterPassed(_rightCharacterData.Id);
                    if (GameDataBase.Instance.CheckEveryCharacterPassed())
                    {
                        AchievementManager.Instance.UpdateAchievemennt("achievement_Domination", 1);
                    }
                }

                var firstWin = AchievementManager.Instance.GetAchievement("achievement_FirstWin");

                // The first-win reward is added only when the daily achievement check returns
                // true.
                _totalCoinsReward += AchievementManager.Instance.CheckForDailyAchievement() ? (int) firstWin.Reward : 0;
                _totalCoinsReward += (int)achievement.Reward;
            }

            MenuController.Instance.HideHealthBars();
            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();
            AudioController.Instance.MusicManager.StopCurrentClip();
            _isFinished = true;
        }

        /// <summary>
        /// Immediate teardown without the celebration or rewards. It stops the music, messages,
        /// fatality background, input, camera and health bars, destroys both characters, and turns
        /// off the rewards screen.
        /// </summary>
        private void FastFinish()
        {
            StopAllCoroutines();
            if (_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
                _timerCoroutine = null;
            }
            AudioController.Instance.MusicManager.StopCurrentClip();
            MenuController.Instance.FastHideAllGameMessages();
            _currentMap.HideFatalityBack();
            _showRewardsScreen = false;
            UserInputManager.Instance.BindControllable(null);
            _currentGameCamera.SetTarget(null, useScale: false);
            MenuController.Instance.HideHealthBars();
            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();
            _isFinished = true;
        }

        /// <summary>
        /// Creates every state and attaches its handlers. _lookForBattlefieldState must exist
        /// before _initState because WithNextState links them here; all other transitions happen at
        /// run time through ChangeState. The aim and changing-side states get no handlers and only
        /// mark where the turn is.
        /// </summary>
        private void InitStateMashine()
        {
            _gameModeStateMashine = new StateMashine();

            _finishGameModeState = new FinishGameState();
            _finishGameModeState.OnEnter += () => StartCoroutine(FinishFlow());

            _waitForFatalityState = new WaitForFatalityState();
            _waitForFatalityState.OnEnter += () =>
            {
                // The downed character plays the fatality animation, and its opponent gets the
                // finishing turn after 2 seconds. _isFatalityTime is set first, so the coming turn
                // and its hits are handled as the fatality phase.
                _fatalityCharacter.PlayAnimation(AnimationState.Fatality);
                var nextSide = _fatalityCharacter == _leftCharacter ? GameModeSide.Right : GameModeSide.Left;
                _isFatalityTime = true;
                StartCoroutine(SwitchSide(nextSide, true, delayTime: 2f));
            };

            _checkResultState = new CheckResultState();
            _checkResultState.OnEnter += () => StartCoroutine(CheckForResult());

            _lookForProjectileState = new LookForProjectileState();
            // The camera follows the projectile, and the turn timer is stopped so it cannot pass
            // the turn while the shot is in flight.
            _lookForProjectileState.OnEnter += () =>
            {
                _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CurrentWeaponProjectile));
                if (_timerCoroutine != null)
                {
                    StopCoroutine(_timerCoroutine);
                    _timerCoroutine = null;
                }
                MenuController.Instance.HideStepTimer();
            };
            _lookForProjectileState.OnExecute += () =>
            {
                // Runs on every Execute call while this state is current.
                CheckProjectilePosition();
            };

            _characterAimState = new CharacterAimState();

            _waitForInputState = new WaitForInputState();
            // Starts a turn. It allows shooting, waits for idle before binding control, clears the
            // headshot flag, shows the turn banner after the first turn, and restarts the timer.
            _waitForInputState.OnEnter += () => { 
                _currentCharacter.CanShoot = true;
                StartCoroutine(WaitForInput()); 
                _headShot = false;

                if (_showTurn)
                {
                    string playerText = _currentSide == GameModeSide.Left ? "Player 1" : "Player 2";
                    MenuController.Instance.ShowTurnMessage(playerText);
                }



                // The step-timer bar is shown only on the left character's turns. The timer
                // coroutine itself starts on every turn, so other turns also time out.
                if (_currentCharacter == _leftCharacter)
                {
                    var showLeft = (_currentSide == GameModeSide.Left) ? true : false;
                    
                    Debug.Log($"Show for {((showLeft) ? "left" : "right")}");
                    if (_timerCoroutine != null)
                        {
                        StopCoroutine(_timerCoroutine);
                        _timerCoroutine = null;
                    }
                    MenuController.Instance.ShowStepTimer(showLeft, 1f);
                }
                _timerCoroutine = TimerCoroutine();
                StartCoroutine(_timerCoroutine);

                if (!_showTurn)
                {
                    _showTurn = true;
                }
            };

            _changeSide = new ChangingSideState();

            _lookForBattlefieldState = new LookForBattlefieldState();
            // When the battlefield show is skipped, a single zoomed switch to the first side
            // replaces the tour.
            _lookForBattlefieldState.OnEnter += () => StartCoroutine(_skipBattlefieldShow ? SwitchSide(_firstSide, true) : LookBattlefield());
            // FIGHT! appears when the battlefield state is left, just before the first turn.
            _lookForBattlefieldState.OnExit += () => MenuController.Instance.AddMessageToActionMessages("FIGHT!");

            _initState = new InitState().WithNextState(_lookForBattlefieldState);
            _initState.OnEnter += () => StartCoroutine(InitializeGame());
        }

        /// <summary>
        /// Runs every frame while the projectile is followed. Outside the fatality phase, the
        /// target plays Fear when the projectile is within 10 units in 2D and Idle1 otherwise; for
        /// example, 8 units gives Fear and 12 gives Idle1. Once GameManager reports the projectile
        /// outside the flying area bounded by the two characters' x positions, the result is
        /// checked.
        /// </summary>
        private void CheckProjectilePosition()
        {
            if (_currentCharacter.CurrentWeaponProjectile != null)
            {
                Transform currentProjectile = _currentCharacter.CurrentWeaponProjectile;

                var currentTarget = _currentCharacter == _leftCharacter ? _rightCharacter : _leftCharacter;

                if (!_isFatalityTime && currentTarget != null && currentProjectile != null)
                {
                    var distanceReady = Vector2.Distance(currentProjectile.position, currentTarget.CharacterTransform.position) < 10f;
                    if (distanceReady)
                    {
                        currentTarget.PlayAnimation(AnimationState.Fear);
                    }
                    else
                    {
                        currentTarget.PlayAnimation(AnimationState.Idle1);
                    }
                }

                if (GameManager.IsOutOfFlyingArea(currentProjectile.position.x, _currentCharacter.CharacterTransform.position.x, currentTarget.CharacterTransform.position.x))
                {
                    _gameModeStateMashine.ChangeState(_checkResultState);
                }
            }
        }

        private void ChangeInputType()
        {
            if (_currentSide == _aiSide)
            {
                // The AI shoots with the randomly chosen strength; the last argument is drawn
                // fresh each turn between 0.5 and 0.7.
                StartCoroutine(_aiManager.StartShooting(_currentCharacter, _aiStrength, 2f, 0.7f, UnityEngine.Random.Range(0.5f, 0.7f)));
            }
            else
            {
                UserInputManager.Instance.BindControllable(_currentCharacter as IControllable);
            }
        }

        /// <summary>
        /// Only state changes of the character whose turn it is matter. Aiming moves to the aim
        /// state. Shooting or WaitForSkill disables further shots and starts following the
        /// projectile, but only once per shot, because repeats are ignored while the projectile or
        /// result state is active.
        /// </summary>
        private void OnCharacterStateChanged(CharacterState characterState, ICharacter character)
        {
            if (character == _currentCharacter)
            {
                if (characterState == CharacterState.Aiming)
                {
                    _gameModeStateMashine.ChangeState(_characterAimState);
                }

                if (characterState == CharacterState.Shooting || characterState == CharacterState.WaitForSkill)
                {
                    if (_gameModeStateMashine.CurrentState != _lookForProjectileState && _gameModeStateMashine.CurrentState != _checkResultState)
                    {
                        _currentCharacter.CanShoot = false;
                        _gameModeStateMashine.ChangeState(_lookForProjectileState);
                    }
                }
            }
        }

        private void SelectRandomAI()
        {
            // The integer overload of Random.Range excludes its maximum, so the value is 0 to 3
            // before the cast.
            _aiStrength = (AIShootType) UnityEngine.Random.Range(0, 4);
        }

#endregion

#region Interfaces

        /// <inheritdoc />
        public void Init(CharacterData selectedCharacter, CharacterData enemyCharacter = null)
        {
            // The order matters. The Map and state machine must exist before the characters spawn,
            // and ChangeState(_initState) comes last because InitializeGame uses both characters.
            if (_gameDataBase == null)
            {
                _gameDataBase = GameDataBase.Instance;
            }
            
            Listen();

            PointsPair pointsPair = null;
            _currentMap = FindObjectOfType<Map>();
            pointsPair = _currentMap.GetRandomSpawnPointsPair();
            InitStateMashine();
            SelectRandomAI();

            _leftCharacterData = selectedCharacter;
            var leftCharacter = Instantiate(selectedCharacter.Prefab,pointsPair.LeftPoint.position, Quaternion.identity);
            leftCharacter.tag = "Player_1";
            _leftCharacter = leftCharacter.GetComponent<ICharacter>();

            // The default weapon is equipped only when its id is non-empty and matches a weapon
            // entry. Otherwise the character skips this setup, including its facing and idle
            // animation.
            if (!string.IsNullOrEmpty(selectedCharacter.DefaultWeaponId) && _gameDataBase.Data.Weapons.Exists(w=> w.Id == selectedCharacter.DefaultWeaponId))
            {
                var leftWeapon = Instantiate(_gameDataBase.Data.Weapons.First(w=>w.Id == selectedCharacter.DefaultWeaponId).Prefab).GetComponent<IWeapon>();
                _leftCharacter.EquipWeapon(leftWeapon);
                _leftCharacter.SetCharacterDirection(true);
                _leftCharacter.PlayAnimation(AnimationState.Idle);
                _leftCharacter.EnableSpecialBetweenShoots(true);
            }
            
            // The right character is spawned only when enemyCharacter is given.
            if(enemyCharacter != null)
            {
                _rightCharacterData = enemyCharacter;
                var rightCharacter = Instantiate(enemyCharacter.Prefab, pointsPair.RightPoint.position, Quaternion.identity);
                rightCharacter.tag = "Player_2";
                _rightCharacter = rightCharacter.GetComponent<ICharacter>();
                
                if (!string.IsNullOrEmpty(enemyCharacter.DefaultWeaponId) && _gameDataBase.Data.Weapons.Exists(w => w.Id == enemyCharacter.DefaultWeaponId))
                {
                    var rightWeapon = Instantiate(_gameDataBase.Data.Weapons.First(w => w.Id == enemyCharacter.DefaultWeaponId).Prefab).GetComponent<IWeapon>();
                    _rightCharacter.EquipWeapon(rightWeapon);
                    _rightCharacter.SetCharacterDirection(false);
                    _rightCharacter.PlayAnimation(AnimationState.Idle);
                    _rightCharacter.EnableSpecialBetweenShoots(true);
                    // Drag helpers are hidden only for the right character.
                    _rightCharacter.ShowDragHelpers(false);
                }
            }


            _gameModeStateMashine.ChangeState(_initState);
        }

        /// <inheritdoc />
        public void Execute()
        {
            // Before Init has created the state machine, Execute does nothing.
            if (_gameModeStateMashine != null)
            {
                _gameModeStateMashine.Execute();
            }
        }

        /// <inheritdoc />
        public void Finish(bool fastFinish = true)
        {
            // Both paths stop running coroutines first. The non-fast path then runs FinishFlow
            // through the finish state.
            StopAllCoroutines();
            if (fastFinish)
            {
                FastFinish();
                return;
            }

            _gameModeStateMashine.ChangeState(_finishGameModeState);
        }

        /// <inheritdoc />
        public void Listen()
        {
            MessagesManager.StartListening(this);
        }

        /// <inheritdoc />
        public void OnMessage(IMessageParameter parameter)
        {
            // Each known message type is checked on its own; a parameter that matches none of them
            // is ignored.
            BodyPartHitMessage bodyPartHitMessage = (parameter as BodyPartHitMessage);
            if (bodyPartHitMessage != null)
            {
                OnHitCharacter(bodyPartHitMessage);
            }

            GroundHitMessage groundHitMessage = (parameter as GroundHitMessage);
            if (groundHitMessage != null)
            {
                OnHitGround(groundHitMessage);
            }

            WeaponCompleteMessage weaponCompletedMessage = (parameter as WeaponCompleteMessage);
            if (weaponCompletedMessage != null)
            {
                OnCurrentWeaponCompleted(weaponCompletedMessage);
            }
        }

        /// <inheritdoc />
        public void StopListening()
        {
            MessagesManager.StopListening(this);
        }
        #endregion

        #region Unity
        /// <summary>
        /// Unsubscribes from the message system so a destroyed mode stops receiving hit and weapon
        /// messages.
        /// </summary>
        private void OnDestroy()
        {
            StopListening();
        }
        #endregion
    }
}
