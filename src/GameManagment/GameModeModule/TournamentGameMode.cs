/*
 * Runs one tournament match between a player character on the left and an enemy character on the
 * right, taking turns to shoot until one side is knocked out or finished off. Init spawns both
 * characters at a random spawn pair from the map, builds a state machine and enters its init
 * state. From there, coroutines handle the timed steps and call FinishCurrentState or ChangeState.
 * Hit and weapon-complete messages, plus character state events, push the machine from projectile
 * tracking into result checking. Side, current character, per-shot hit flags and the coin total
 * are fields shared by all of these steps, and the per-shot flags are reset after each result
 * check.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.Utils.StateMashine;
using CameraModule;
using CharacterModule;
using CharacterModule.Enums;
using CharacterModule.Interfaces;
using GameEnvironment.GameMap;
using GameManagment.GameModeModule.Enums;
using GameModeModule.Interfaces;
using InputModule.Interfaces;
using Purchases;
using Scripts.Tournament;
using Scripts.UI.InGame.DiedPanel;
using Scripts.UI.Menu;
using Scripts.UI.Options;
using UnityEngine;
using WeaponModule.Interfaces;
using AnimationState = CharacterModule.AnimationState;

namespace GameManagment.GameModeModule
{
    public class TournamentGameMode : MonoBehaviour, IGameMode, IMessageListener, IGameModeCharacters
    {
        #region parameters

        [SerializeField] private GameModeType _gameModeType;
        /// <summary>
        /// Cap on revivals through the died panel, compared against _currentBuybacksCount. With the
        /// default 2, the left character can be bought back twice, and a third death goes straight
        /// to the finishing phase.
        /// </summary>
        [SerializeField] private int _buybacksMaxCount = 2;

        /// <summary>
        /// FastFinish clears this flag, so an aborted match reports that no rewards screen should
        /// be shown.
        /// </summary>
        [SerializeField]
        private bool _showRewardsScreen;

        public bool ShowRewardsScreen => _showRewardsScreen;

        [SerializeField] private AIManager _aiManager;
        /// <summary>
        /// Overwritten by SelectRandomAI during Init, so the inspector value only matters before
        /// Init.
        /// </summary>
        [SerializeField] private AIShootType _aiStrength;
        /// <summary>
        /// Turns on this side are played by _aiManager instead of user input, and the fatality
        /// achievement is not granted when this side lands the final hit.
        /// </summary>
        [SerializeField] private GameModeSide _aiSide;
        /// <summary>
        /// Side that receives the first playable turn. The battlefield show starts on the opposite
        /// side and ends here.
        /// </summary>
        [SerializeField] private GameModeSide _firstSide;
        [SerializeField] private bool _skipBattlefieldShow;

        private int _currentBuybacksCount;

        private bool _isFinished;
        private bool _isInitialized;

        private ICharacter _rightCharacter;
        private ICharacter _leftCharacter;
        private ICharacter _fatalityCharacter;

        public ICharacter LeftCharacter => _leftCharacter;
        public ICharacter RightCharacter => _rightCharacter;
        public int TotalCoinsReward => _totalCoinsReward;
        /// <summary>
        /// Fixed at zero for this mode.
        /// </summary>
        public int? TotalScores => 0;

        public bool IsFinished => _isFinished;
        public bool IsInitialized => _isInitialized;

        public bool IsWin => _isWinner;

        public CharacterData FirstSelectedCharacterData => _leftCharacterData;
        public CharacterData SecondSelectedCharacterData => _rightCharacterData;
        private CharacterData _leftCharacterData;
        private CharacterData _rightCharacterData;

        private GameModeSide _currentSide;
        private ICharacter _currentCharacter;
        private GameCamera _currentGameCamera;

        /// <summary>
        /// Stays false for the first wait-for-input entry, so the turn message is suppressed only
        /// on the opening turn.
        /// </summary>
        private bool _showTurn;

        /// <summary>
        /// Counts body-part hits whose owner is the right character's transform.
        /// </summary>
        private int _payerHits;
        private Map _currentMap;
        /// <summary>
        /// Set by any body-part hit during a shot and cleared at the end of CheckForResult. It
        /// selects the 5 s or 0.1 s pause before the result is evaluated.
        /// </summary>
        private bool _hitCharacter;
        /// <summary>
        /// Limits the headshot sound and reward to once per turn. It is reset whenever the
        /// wait-for-input state is entered.
        /// </summary>
        private bool _headShot;

        public bool IsEndedWithFatalityHit { get; private set; }
        public bool IsFatalityTime => _isFatalityTime;
        /// <summary>
        /// Set when the wait-for-fatality state is entered and cleared after a successful buyback.
        /// While it is set, the next shot's result ends the match.
        /// </summary>
        private bool _isFatalityTime;
        /// <summary>
        /// Records whether the finishing shot actually hit the dying character, choosing between
        /// the FATALITY and K.O. announcements.
        /// </summary>
        private bool _fatalityHit;
        private bool _isWinner;
        /// <summary>
        /// True only until the first CheckForResult finishes, so the bullseye reward can apply only
        /// to the very first shot of the match.
        /// </summary>
        private bool _isFirstHit = true;
        /// <summary>
        /// Running sum of achievement rewards, each cast to int, from headshot, bullseye, fatality
        /// and win.
        /// </summary>
        private int _totalCoinsReward;


        private GameDataBase _gameDataBase;

        #endregion

        #region IGameMode implementation

        public GameModeType GameModeType => _gameModeType;
        public CharacterData RewardedCharacter { get; private set; }
        public Action OnInitialized { get; set; }

        #endregion

        #region Coroutine and State methods

        #region Game Logic

        /// <summary>
        /// Requires both characters to exist, because both are dereferenced here. It hooks death
        /// and state-change events, shows both health bars and then waits 3 s. After the wait it
        /// resets buybacks, marks the mode initialized, raises OnInitialized and finishes the init
        /// state, which was built with the battlefield state as its next state.
        /// </summary>
        private IEnumerator InitializeGame()
        {
            if (_currentGameCamera == null) _currentGameCamera = GameCamera.Instance;
            if (_leftCharacter.HealthComponent != null)
                _leftCharacter.HealthComponent.OnCharacterDead += () => OnCharacterDead(_leftCharacter);
            if (_rightCharacter.HealthComponent != null)
                _rightCharacter.HealthComponent.OnCharacterDead += () => OnCharacterDead(_rightCharacter);

            // The lambdas read the character fields at call time and route every state change
            // through OnCharacterStateChanged, which ignores the character whose turn it is not.
            _rightCharacter.OnCharacterStateChanged += characterState =>
                OnCharacterStateChanged(characterState, _rightCharacter);
            _leftCharacter.OnCharacterStateChanged += characterState =>
                OnCharacterStateChanged(characterState, _leftCharacter);

            MenuController.Instance.ShowHealthBar(true, _leftCharacter, _leftCharacterData.Icon,
                _leftCharacterData.Name);
            MenuController.Instance.ShowHealthBar(false, _rightCharacter, _rightCharacterData.Icon,
                _rightCharacterData.Name);

            yield return new WaitForSeconds(3f);
            _currentBuybacksCount = 0;
            _isInitialized = true;
            if (OnInitialized != null) OnInitialized();
            _gameModeStateMashine.FinishCurrentState();
        }

        /// <summary>
        /// Only a shot that is still being tracked moves to result checking. A completion message
        /// that arrives after a hit has already switched states, or outside a shot, does nothing.
        /// </summary>
        private void OnCurrentWeaponCompleted(WeaponCompleteMessage weaponCompletedMessage)
        {
            if (_gameModeStateMashine.CurrentState == _lookForProjectileState &&
                _gameModeStateMashine.CurrentState != _checkResultState)
            {
                _gameModeStateMashine.ChangeState(_checkResultState);
                Debug.Log("Current weapon complete");
            }
        }

        private void OnHitGround(GroundHitMessage groundHitMessage)
        {
        }

        private ICharacter _damagedCharacter;

        /// <summary>
        /// The hit flag and damaged character are recorded before any state check, so
        /// CheckForResult sees them even when the state was already changed by an earlier hit of
        /// the same shot.
        /// </summary>
        private void OnHitCharacter(BodyPartHitMessage message)
        {
            _hitCharacter = true;
            _damagedCharacter = message.Owner.GetComponent<ICharacter>();

            // Only the first hit of a shot leaves projectile tracking. It also moves the camera
            // onto the hit character, raised by 2 units.
            if (_gameModeStateMashine.CurrentState == _lookForProjectileState &&
                _gameModeStateMashine.CurrentState != _checkResultState)
            {
                _gameModeStateMashine.ChangeState(_checkResultState);
                _currentGameCamera.SetTarget(
                    new CameraTargetSettings(message.Owner.GetComponent<ICharacter>().CharacterTransform,
                        new Vector3(0, 2)), true, false);
            }

            if (message.Owner == _rightCharacter.CharacterTransform) _payerHits++;

            // The headshot bonus requires a head part owned by the right character's root and is
            // counted once per turn.
            if (message.BodyPartController.HandlerBodyType == BodyPartType.Head &&
                message.Owner == _rightCharacter.CharacterTransform.root && !_headShot)
            {
                _headShot = true;
                AudioController.Instance.SoundsManager.PlayOnce("Headshot");
                var achievement = Achievements.AchievementManager.Instance.UpdateAchievemennt("achievement_headshot");
                _totalCoinsReward += (int)achievement.Reward;
            }

            // During fatality time, a hit on anyone other than the shooter explodes that body and
            // marks the match as ended by a fatality.
            if (_isFatalityTime && message.Owner != _currentCharacter.CharacterTransform.root)
            {
                message.Owner.GetComponent<ICharacter>().BodyExplode();
                _fatalityHit = true;
                IsEndedWithFatalityHit = true;
            }
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Pans the camera over both fighters before play starts. It first moves to the side
        /// opposite _firstSide without entering a state. Once the camera is focused there, that
        /// character greets and the coroutine waits 3 s before panning back. When the camera is
        /// focused on _firstSide, it waits 2 s and finishes the current state.
        /// </summary>
        private IEnumerator LookBattlefield()
        {
            // Example: with _firstSide Left, the show starts on Right, the right character greets,
            // and the camera then returns to Left.
            var secondSide = _firstSide == GameModeSide.Right ? GameModeSide.Left : GameModeSide.Right;
            StartCoroutine(SwitchSide(secondSide, true, false));

            do
            {
                if (_currentSide == secondSide)
                {
                    if (_currentGameCamera.IsFocused)
                    {
                        _currentCharacter = _currentSide == GameModeSide.Right ? _rightCharacter : _leftCharacter;
                        _currentCharacter.PlayAnimation(AnimationState.Greeting)
                            .SetNextAnimationAfterCurrent(AnimationState.Idle1);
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
                        yield return new WaitForSeconds(2f);
                        _gameModeStateMashine.FinishCurrentState();
                        yield break;
                    }

                    yield return null;
                }
            } while (!_currentGameCamera.IsFocused || _currentSide != _firstSide);

            // Reached only when the loop condition fails at the end of an iteration, i.e. the
            // camera already reports focus on _firstSide. That character then greets, and a
            // state-entering switch to its side follows.
            _currentCharacter = _currentSide == GameModeSide.Right ? _rightCharacter : _leftCharacter;
            _currentCharacter.PlayAnimation(AnimationState.Greeting)
                .SetNextAnimationAfterCurrent(AnimationState.Idle1);
            yield return new WaitForSeconds(2f);
            StartCoroutine(SwitchSide(_currentSide, false));
        }

        /// <summary>
        /// Hands the turn to a side. An optional delay runs first, then the side and current
        /// character are set, the camera is retargeted and input is unbound. When withState is set,
        /// the changing-side state is entered. The coroutine then waits for camera focus. The
        /// closing FinishCurrentState acts on whatever state is current at that moment.
        /// </summary>
        private IEnumerator SwitchSide(GameModeSide side, bool withScale = false, bool withState = true,
            float delayTime = 0f)
        {
            if (delayTime > 0) yield return new WaitForSeconds(delayTime);
            _currentSide = side;
            _currentCharacter = side == GameModeSide.Right ? _rightCharacter : _leftCharacter;
            _currentGameCamera.SetTarget(
                new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0, 2)), withScale, false);
            InputModule.UserInputManager.Instance.BindControllable(null);
            if (withState) _gameModeStateMashine.ChangeState(_changeSide.WithNextState(_waitForInputState));
            // Looks up the opponent's head part so the pointer panel marks the target. The panel
            // is skipped when no head part exists.
            var head = _currentCharacter == _leftCharacter
                ? _rightCharacter.CharacterTransform.gameObject.GetComponentsInChildren<BodyPartController>()
                    .FirstOrDefault(t => t.HandlerBodyType == BodyPartType.Head)
                : _leftCharacter.CharacterTransform.gameObject.GetComponentsInChildren<BodyPartController>()
                    .FirstOrDefault(t => t.HandlerBodyType == BodyPartType.Head);

            if (head != null) MenuController.Instance.ShowPointerPanel(head.transform);


            while (!_currentGameCamera.IsFocused) yield return null;

            // Sets wait-for-input as the changing-side state's next state again before that state
            // is finished.
            _changeSide.WithNextState(_waitForInputState);
            _gameModeStateMashine.FinishCurrentState();
        }

        /// <summary>
        /// Runs on entering the check-result state. It decides whether the match continues, offers
        /// a buyback, starts the finishing phase or ends the match.
        /// </summary>
        private IEnumerator CheckForResult()
        {
            InputModule.UserInputManager.Instance.BindControllable(null);
            yield return new WaitForSeconds(_hitCharacter ? 5f : 0.1f);
            (_currentSide == GameModeSide.Left ? _rightCharacter : _leftCharacter).PlayAnimation(AnimationState.Idle);

            if (_isFatalityTime == false)
            {
                // A bullseye needs the very first shot to hit a character other than the left one.
                if (_damagedCharacter != _leftCharacter && _hitCharacter && _isFirstHit)
                {
                    AudioController.Instance.SoundsManager.PlayOnce("Bullseye");
                    var achievement = Achievements.AchievementManager.Instance.UpdateAchievemennt("achievement_bullseye");
                    _totalCoinsReward += (int)achievement.Reward;
                }

                _fatalityCharacter = null;

                // Math.Abs(h) <= 0 holds only when h is exactly 0. The right character is checked
                // last, so if both are at zero, the right one becomes the fatality character.
                if (Math.Abs(_leftCharacter.HealthComponent.CurrentCharacterHealth) <= 0) _fatalityCharacter = _leftCharacter;
                if (Math.Abs(_rightCharacter.HealthComponent.CurrentCharacterHealth) <= 0) _fatalityCharacter = _rightCharacter;

                // There are three outcomes. If nobody is down, the turn passes to the other side.
                // If the left character is down with buybacks remaining, the died panel is shown.
                // Any other knockout starts the finishing phase. Example: with a maximum of 2 and
                // two buybacks used, 2 < 2 fails and the player is finished off.
                if (_fatalityCharacter == null)
                {
                    GameModeSide nextSide = _currentSide == GameModeSide.Right
                        ? GameModeSide.Left
                        : GameModeSide.Right;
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
                // This branch covers the shot taken during fatality time. Whatever it hit, the
                // match moves to the finish state.
                _currentMap.HideFatalityBack();
                if (_fatalityHit)
                {
                    if (_currentSide != _aiSide)
                    {
                        var achievement = Achievements.AchievementManager.Instance.UpdateAchievemennt("achievement_fatality");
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
                InputModule.UserInputManager.Instance.BindControllable(null);
            }

            // Per-shot flags are reset on every branch, so the next shot starts clean.
            _hitCharacter = false;
            _isFirstHit = false;
            _damagedCharacter = null;
        }

        /// <summary>
        /// Shows the died panel and routes its result into OnDiedFinished.
        /// </summary>
        private IEnumerator WaitForRestoreHealth()
        {
            DiedPanelHelper diedPanel = MenuController.Instance.ShowDiedPanel(true);
            diedPanel.OnDiedFinished = (buybackSuccess) =>
            {
                diedPanel.OnDiedFinished -= OnDiedFinished;
                OnDiedFinished(buybackSuccess);
            };
            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// A successful buyback adds one to the count and restores 50% health to the left
        /// character. It also resets that character's state, animation and face, clears fatality
        /// time and passes the turn to the other side. Otherwise, the fatality background and a
        /// gendered finish call are shown, and the machine enters the wait-for-fatality state.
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
                var nextSide = _currentSide == GameModeSide.Right ? GameModeSide.Left : GameModeSide.Right;
                StartCoroutine(SwitchSide(nextSide, true));
            }
            else
            {
                _currentMap.ShowFatalityBack();
                // Picks the data of the dying character: the right data unless the left character
                // is the one down.
                var targetCharacter = _fatalityCharacter != _leftCharacter ? _rightCharacterData : _leftCharacterData;
                if (targetCharacter != null)
                {
                    var message = string.Empty;
                    if (targetCharacter.IsMale)
                    {
                        message = "FINISH HIM!";
                        AudioController.Instance.SoundsManager.PlayOnce("FinishHim");
                    }
                    else
                    {
                        message = "FINISH HER!";
                        AudioController.Instance.SoundsManager.PlayOnce("Voice_finishHer");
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


        private void OnCharacterDead(ICharacter character)
        {
        }

        /// <summary>
        /// Polls every frame until the current character returns to Idle, then gives control to the
        /// AI or the player.
        /// </summary>
        private IEnumerator WaitForInput()
        {
            while (_currentCharacter.CurrentCharacterState != CharacterState.Idle) yield return null;

            ChangeInputType();
        }

        /// <summary>
        /// Focuses the camera on the last shooter and plays a celebration for 5 s. The result is
        /// read from the right character's health: at zero or below, the player wins, the
        /// tournament advances and the win reward is added. Any other result ends the tournament.
        /// Both characters are then destroyed, and finally _isFinished is set.
        /// </summary>
        private IEnumerator FinishFlow()
        {
            InputModule.UserInputManager.Instance.BindControllable(null);
            _currentGameCamera.SetTarget(
                new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0, 2)), false, false);
            _currentCharacter.PlayAnimation(AnimationState.Happy).SetNextAnimationAfterCurrent(AnimationState.Greeting);
            yield return new WaitForSeconds(5f);
            _currentGameCamera.SetTarget(null, false, false);

            if (_rightCharacter.HealthComponent.CurrentCharacterHealth <= 0)
            {
                _isWinner = true;
                TournamentManager.Instance.UpdateTournament();
                var achievement = Achievements.AchievementManager.Instance.UpdateAchievemennt("achievement_win");
                _totalCoinsReward += (int)achievement.Reward;
            }
            else
            {
                TournamentManager.Instance.DestroyTournament();
            }

            MenuController.Instance.HideHealthBars();

            // The left character's data is reported as the rewarded character whatever the
            // outcome.
            RewardedCharacter = FirstSelectedCharacterData;

            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();
            
            Achievements.AchievementManager.Instance.UpdateAchievemennt("achievement_competitor");

            AudioController.Instance.MusicManager.StopCurrentClip();
            _isFinished = true;
        }

        /// <summary>
        /// Abort path used by Finish. It skips result evaluation and rewards, tears down the UI,
        /// camera target and characters, and marks the mode finished.
        /// </summary>
        private void FastFinish()
        {
            AudioController.Instance.MusicManager.StopCurrentClip();
            MenuController.Instance.FastHideAllGameMessages();
            _currentMap.HideFatalityBack();

            _showRewardsScreen = false;
            
            InputModule.UserInputManager.Instance.BindControllable(null);
            _currentGameCamera.SetTarget(null, false, false);

            MenuController.Instance.HideHealthBars();

            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();

            _isFinished = true;
        }

        #endregion

        #region Initialize State Mashine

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

        /// <summary>
        /// Builds all states and wires their enter, execute and exit handlers. This must run before
        /// Init enters _initState. Only the init state receives a next state here; the
        /// changing-side state gets its next state inside SwitchSide.
        /// </summary>
        private void InitStateMashine()
        {
            _gameModeStateMashine = new StateMashine(false);
            _finishGameModeState = new FinishGameState();
            _finishGameModeState.OnEnter += () => StartCoroutine(FinishFlow());

            _waitForFatalityState = new WaitForFatalityState();
            // The dying character plays its fatality animation and fatality time begins. After 2
            // s, the turn goes to the other side. Example: if the left character is down, Right
            // takes the finishing shot.
            _waitForFatalityState.OnEnter += () =>
            {
                _fatalityCharacter.PlayAnimation(AnimationState.Fatality);
                var nextSide = _fatalityCharacter == _leftCharacter ? GameModeSide.Right : GameModeSide.Left;
                _isFatalityTime = true;
                StartCoroutine(SwitchSide(nextSide, true, true, 2));
            };

            _checkResultState = new CheckResultState();
            _checkResultState.OnEnter += () => StartCoroutine(CheckForResult());

            _lookForProjectileState = new LookForProjectileState();
            // The camera follows the current weapon projectile. Each Execute tick then runs
            // CheckProjectilePosition.
            _lookForProjectileState.OnEnter += () =>
                _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CurrentWeaponProjectile),
                    false, false);
            _lookForProjectileState.OnExecute += CheckProjectilePosition;

            _characterAimState = new CharacterAimState();

            _waitForInputState = new WaitForInputState();
            // Enables shooting, starts polling for Idle and resets the headshot limit for the new
            // turn. The turn message, Player 1 for Left and Player 2 for Right, is shown from the
            // second turn on.
            _waitForInputState.OnEnter += () =>
            {
                _currentCharacter.CanShoot = true;
                StartCoroutine(WaitForInput());
                _headShot = false;
                if (_showTurn)
                {
                    var player = _currentSide == GameModeSide.Left ? "Player 1" : "Player 2";
                    MenuController.Instance.ShowTurnMessage(player);
                    return;
                }

                if (!_showTurn) _showTurn = true;
            };

            _changeSide = new ChangingSideState();

            _lookForBattlefieldState = new LookForBattlefieldState();
            // Either plays the full battlefield show or switches straight to _firstSide with state
            // entry. Leaving the state posts FIGHT!.
            _lookForBattlefieldState.OnEnter +=
                () => StartCoroutine(!_skipBattlefieldShow ? LookBattlefield() : SwitchSide(_firstSide, true));

            _lookForBattlefieldState.OnExit +=
                () => MenuController.Instance.AddMessageToActionMessages("FIGHT!");

            _initState = new InitState().WithNextState(_lookForBattlefieldState);
            _initState.OnEnter += () => StartCoroutine(InitializeGame());
        }

        #endregion

        /// <summary>
        /// Runs each tick while a shot is tracked. Outside fatality time, the opponent plays Fear
        /// when the projectile is within 10 units of it and Idle otherwise.
        /// </summary>
        private void CheckProjectilePosition()
        {
            if (_currentCharacter.CurrentWeaponProjectile != null)
            {
                var projectileTransform = _currentCharacter.CurrentWeaponProjectile;
                var isLeft = _currentSide == GameModeSide.Left;
                var haterCharacter = isLeft ? _rightCharacter : _leftCharacter;

                if (!_isFatalityTime)
                {
                    if (Vector2.Distance(projectileTransform.position, haterCharacter.CharacterTransform.position) <
                        10)
                    {
                        Debug.DrawLine(projectileTransform.position, haterCharacter.CharacterTransform.position);
                        haterCharacter.PlayAnimation(AnimationState.Fear);
                    }
                    else
                    {
                        haterCharacter.PlayAnimation(AnimationState.Idle);
                    }
                }

                // The shot ends once the projectile passes 15 units beyond the opponent along x in
                // the firing direction. Example: Left fires at an opponent at x=40; a projectile
                // at x=56 gives 16 > 15, so the result is checked. Right fires at x=0; a
                // projectile at x=-16 gives -16 < -15.
                var localPosition = projectileTransform.position.x - haterCharacter.CharacterTransform.position.x;

                if (isLeft)
                {
                    if (localPosition > 15)
                    {
                        _gameModeStateMashine.ChangeState(_checkResultState);
                    }
                }
                else
                {
                    if (localPosition < -15)
                    {
                        _gameModeStateMashine.ChangeState(_checkResultState);
                    }
                }
            }
        }

        /// <summary>
        /// The AI side starts _aiManager's shooting coroutine with the selected strength and a
        /// random value between 0.5 and 0.7. Any other side binds the current character to user
        /// input.
        /// </summary>
        private void ChangeInputType()
        {
            if (_currentSide == _aiSide)
                StartCoroutine(_aiManager.StartShooting(_currentCharacter, _aiStrength, 2, 0.7f,
                    UnityEngine.Random.Range(0.5f, 0.7f)));
            else
                InputModule.UserInputManager.Instance.BindControllable(_currentCharacter as IControllable);
        }

        /// <summary>
        /// Reacts only to the character whose turn it is. Aiming moves to the aim state.
        /// </summary>
        private void OnCharacterStateChanged(CharacterState characterState, ICharacter character)
        {
            if (character == _currentCharacter)
            {
                if (characterState == CharacterState.Aiming) _gameModeStateMashine.ChangeState(_characterAimState);
                // Shooting or WaitForSkill starts projectile tracking once per shot and disables
                // further shooting. The guard keeps repeated state events, or events after result
                // checking has begun, from restarting tracking.
                if (characterState == CharacterState.Shooting || characterState == CharacterState.WaitForSkill)
                {
                    if (_gameModeStateMashine.CurrentState != _lookForProjectileState &&
                        _gameModeStateMashine.CurrentState != _checkResultState)
                    {
                        _currentCharacter.CanShoot = false;
                        _gameModeStateMashine.ChangeState(_lookForProjectileState);
                    }
                }
            }
        }

        #endregion

        #region IGameMode

        /// <summary>
        /// Call order matters. The message subscription, map lookup and state machine must all
        /// exist before the characters spawn and the init state is entered. The right character is
        /// created only when enemyCharacter is given, but InitializeGame needs both characters.
        /// </summary>
        public void Init(CharacterData selectedCharacter, CharacterData enemyCharacter = default)
        {
            if (_gameDataBase == null)
            {
                _gameDataBase = GameDataBase.Instance;
            }
            
            Listen();
            // The default value is replaced straight away by the map's random spawn pair.
            PointsPair pointsPair = default;
            _currentMap = FindObjectOfType<Map>();
            pointsPair = _currentMap.GetRandomSpawnPointsPair();

            InitStateMashine();


            SelectRandomAI();

            _leftCharacterData = selectedCharacter;
            var player1 = Instantiate(selectedCharacter.Prefab, pointsPair.LeftPoint.position, Quaternion.identity);
            player1.tag = "Player_1";
            _leftCharacter = player1.GetComponent<ICharacter>();
            // The default weapon is equipped only when its id is non-empty and present in the
            // database. Facing, the idle animation and specials between shots are set only in that
            // case.
            if (!String.IsNullOrEmpty(selectedCharacter.DefaultWeaponId) &&
                _gameDataBase.Data.Weapons.Exists(w => w.Id == selectedCharacter.DefaultWeaponId))
            {
                var defaultWeapon = Instantiate(_gameDataBase.Data.Weapons
                    .First(w => w.Id == selectedCharacter.DefaultWeaponId).Prefab).GetComponent<IWeapon>();
                _leftCharacter.EquipWeapon(defaultWeapon);
                _leftCharacter.SetCharacterDirection(true);
                _leftCharacter.PlayAnimation(AnimationState.Idle);
                _leftCharacter.EnableSpecialBetweenShoots(true);
            }

            if (enemyCharacter != null)
            {
                _rightCharacterData = enemyCharacter;
                var player2 =
                    Instantiate(enemyCharacter.Prefab, pointsPair.RightPoint.position, Quaternion.identity);
                player2.tag = "Player_2";
                _rightCharacter = player2.GetComponent<ICharacter>();
                if (!String.IsNullOrEmpty(enemyCharacter.DefaultWeaponId) &&
                    _gameDataBase.Data.Weapons.Exists(w => w.Id == enemyCharacter.DefaultWeaponId))
                {
                    var defaultWeapon = Instantiate(_gameDataBase.Data.Weapons
                        .First(w => w.Id == enemyCharacter.DefaultWeaponId).Prefab).GetComponent<IWeapon>();
                    _rightCharacter.EquipWeapon(defaultWeapon);
                    _rightCharacter.SetCharacterDirection(false);
                    _rightCharacter.PlayAnimation(AnimationState.Idle);
                    _rightCharacter.EnableSpecialBetweenShoots(true);
                }
            }

            _gameModeStateMashine.ChangeState(_initState);
        }

        /// <summary>
        /// Does nothing until Init has built the state machine.
        /// </summary>
        public void Execute()
        {
            if (_gameModeStateMashine != null) _gameModeStateMashine.Execute();
        }

        /// <summary>
        /// Stops every coroutine on this component, including pending state timers, before the fast
        /// teardown.
        /// </summary>
        public void Finish(bool fastFinish = true)
        {
            StopAllCoroutines();
            FastFinish();
        }

        /// <summary>
        /// Chooses AI strength from the tournament difficulty. Random.Range with ints excludes max,
        /// so Easy gives 0–2, Medium 1–2 and Hard 2–3. Any other type leaves both bounds at 0 and
        /// yields 0.
        /// </summary>
        private void SelectRandomAI()
        {
            int min = 0;
            int max = 0;

            switch (TournamentManager.Instance.CurrentTournament.Type)
            {
                case TournamentType.Easy:
                    min = 0;
                    max = 3;
                    break;
                case TournamentType.Medium:
                    min = 1;
                    max = 3;
                    break;
                case TournamentType.Hard:
                    min = 2;
                    max = 4;
                    break;
            }

            _aiStrength = (AIShootType)UnityEngine.Random.Range(min, max);
            Debug.Log("Selected ai strength: " + _aiStrength);
        }

        #endregion

        #region IMessageListener

        public void Listen()
        {
            MessagesManager.StartListening(this);
        }

        /// <summary>
        /// Dispatches by message type. Each check is independent of the others.
        /// </summary>
        public void OnMessage(IMessageParameter parameter)
        {
            if (parameter is BodyPartHitMessage bodyPartHitMessage) OnHitCharacter(bodyPartHitMessage);
            if (parameter is GroundHitMessage groundHitMessage) OnHitGround(groundHitMessage);
            if (parameter is WeaponCompleteMessage completeMessage) OnCurrentWeaponCompleted(completeMessage);
        }

        public void StopListening()
        {
            MessagesManager.StopListening(this);
        }

        #endregion
        
        #region MonoBehaviour

        /// <summary>
        /// Unsubscribes from MessagesManager so a destroyed mode no longer receives hit messages.
        /// </summary>
        private void OnDestroy()
        {
            StopListening();
        }

        #endregion
    }
}
