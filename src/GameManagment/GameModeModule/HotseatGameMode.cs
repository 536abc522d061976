/*
 * Runs a two-player match on one device as a turn-based state machine. Init spawns both characters
 * at a random spawn pair from the map, gives them their default weapons, builds the states and
 * enters the init state; after that, callers drive Execute. Most state entry handlers start a
 * coroutine (InitializeGame, LookBattlefield or SwitchSide, CheckForResult, FinishFlow), and that
 * coroutine moves the machine on with FinishCurrentState or ChangeState. Hit and weapon-complete
 * messages and character state events move each turn from waiting for input to tracking the
 * projectile and then to checking the result. When a character's health reaches zero, a fatality
 * round follows, and after it the finish flow tears the match down and sets IsFinished.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Events;
using Scripts.UI.Menu;
using Scripts.UI.Options;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.Utils.StateMashine;
using CameraModule;
using CharacterModule;
using CharacterModule.Enums;
using CharacterModule.Interfaces;
using GameEnvironment.GameMap;
using GameManagment.GameModeModule.Enums;
using GameModeModule.Interfaces;
using InputModule;
using InputModule.Interfaces;
using Purchases;
using UnityEngine;
using WeaponModule.Interfaces;
using AnimationState = CharacterModule.AnimationState;

namespace GameManagment.GameModeModule
{
    public class HotseatGameMode : MonoBehaviour, IGameMode, IMessageListener, IGameModeCharacters
    {
        [SerializeField] private GameModeType _gameModeType;

        /// <summary>
        /// FastFinish clears this, so a match ended through Finish reports no rewards screen.
        /// </summary>
        [SerializeField] private bool _showRewardsScreen = false;
        public bool ShowRewardsScreen => _showRewardsScreen;
        /// <summary>
        /// Side that gets the first turn. The battlefield introduction shows the opposite side
        /// first and then returns here.
        /// </summary>
        [SerializeField] private GameModeSide _firstSide;
        /// <summary>
        /// When set, the battlefield state goes straight to SwitchSide on the first side and skips
        /// the two-side introduction.
        /// </summary>
        [SerializeField] private bool _skipBattlefieldShow;

        private CharacterData _leftCharacterData;
        private CharacterData _rightCharacterData;

        private ICharacter _rightCharacter;
        private ICharacter _leftCharacter;
        /// <summary>
        /// Set by CheckForResult to the character whose health is zero. If both are at zero, the
        /// right one wins because it is checked second.
        /// </summary>
        private ICharacter _fatalityCharacter;

        public ICharacter LeftCharacter => _leftCharacter;
        public ICharacter RightCharacter => _rightCharacter;
        
        public int TotalCoinsReward { get; }
        public int? TotalScores { get; } = 0;
        private bool _isFinished;
        public bool IsFinished => _isFinished;

        private bool _isInitialized;
        public bool IsInitialized => _isInitialized;

        /// <summary>
        /// Only FinishFlow sets this, when the right character's health is at or below zero.
        /// </summary>
        public bool IsWin => _isWinner;

        public CharacterData FirstSelectedCharacterData => _leftCharacterData;
        public CharacterData SecondSelectedCharacterData => _rightCharacterData;

        /// <summary>
        /// Reset in InitializeGame and set when the fatality-round shot hits a character other than
        /// the shooter.
        /// </summary>
        public bool IsEndedWithFatalityHit { get; private set; }

        /// <summary>
        /// SwitchSide sets this together with _currentCharacter, and CheckForResult reads it to
        /// pick the target and the next side.
        /// </summary>
        private GameModeSide _currentSide;
        private ICharacter _currentCharacter;
        private GameCamera _currentGameCamera;
        private Map _currentMap;
        /// <summary>
        /// Set by OnHitCharacter. It makes CheckForResult wait 5 seconds instead of 0.1 and is
        /// cleared at the end of each check.
        /// </summary>
        private bool _hitCharacter;
        /// <summary>
        /// Once the fatality state sets this, CheckForResult takes the finishing branch and
        /// CheckProjectilePosition stops the fear and idle reactions.
        /// </summary>
        private bool _isFatalityTime;
        private bool _isWinner;

        private GameDataBase _gameDataBase;
        /// <summary>
        /// Starts false so the first entry into waiting for input shows no turn message. Every
        /// later entry shows one.
        /// </summary>
        private bool _showTurn;

        public bool IsFatalityTime => _isFatalityTime;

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
        /// Holds only the most recently started coroutine; each StartCoroutine call overwrites it.
        /// </summary>
        private Coroutine _currentCoroutine;

        /// <summary>
        /// Chooses between "FATALITY!" and "K.O." in CheckForResult and is cleared after every
        /// check.
        /// </summary>
        private bool _fatalityHit;

        public GameModeType GameModeType => _gameModeType;

        public CharacterData RewardedCharacter { get; private set; }
        public Action OnInitialized { get; set; }

        /// <summary>
        /// Runs on entry to the init state. It subscribes to both characters' events, shows both
        /// health bars and waits 3 seconds before marking the mode initialized. It then finishes
        /// the init state, which was built with the battlefield state as its next state.
        /// </summary>
        private IEnumerator InitializeGame()
        {
            IsEndedWithFatalityHit = false;

            if (_currentGameCamera == null)
            {
                _currentGameCamera = GameCamera.Instance;
            }

            // Only the health component is null-checked. The state-change subscriptions below go
            // ahead either way.
            if (_leftCharacter.HealthComponent != null)
            {
                _leftCharacter.HealthComponent.OnCharacterDead += () =>
                {
                    OnCharacterDead(_leftCharacter);
                };
            }

            if (_rightCharacter.HealthComponent != null)
            {
                _rightCharacter.HealthComponent.OnCharacterDead += () =>
                {
                    OnCharacterDead(_rightCharacter);
                };
            }

            // Each lambda passes the character that raised the event, so OnCharacterStateChanged
            // can ignore events from the side that is not playing.
            _rightCharacter.OnCharacterStateChanged += (characterState) =>
            {
                OnCharacterStateChanged(characterState, _rightCharacter);
            };

            _leftCharacter.OnCharacterStateChanged += (characterState) =>
            {
                OnCharacterStateChanged(characterState, _leftCharacter);
            };

            MenuController.Instance.ShowHealthBar(true, _leftCharacter, _leftCharacterData.Icon, _leftCharacterData.Name);
            MenuController.Instance.ShowHealthBar(false, _rightCharacter, _rightCharacterData.Icon, _rightCharacterData.Name);
            // The 3-second pause keeps the flow waiting while the health bars are on screen,
            // before OnInitialized fires.
            yield return new WaitForSeconds(3);

            _isInitialized = true;
            OnInitialized?.Invoke();

            _gameModeStateMashine.FinishCurrentState();
        }

        /// <summary>
        /// Acts only while the projectile is being tracked, so completion messages that arrive in
        /// any other state are ignored.
        /// </summary>
        private void OnCurrentWeaponCompleted(WeaponCompleteMessage weaponCompletedMessage)
        {
            if (_gameModeStateMashine.CurrentState == _lookForProjectileState &&
                _gameModeStateMashine.CurrentState != _checkResultState)
            {
                Debug.Log("Weapon complete");
                _gameModeStateMashine.ChangeState(_checkResultState);
            }
        }

        private void OnHitGround(GroundHitMessage groundHitMessage)
        {
        }

        /// <summary>
        /// Reacts only during projectile tracking, so a second hit message after the switch to
        /// result checking does nothing. The result state is entered first, and then the camera
        /// turns to the character that was hit.
        /// </summary>
        private void OnHitCharacter(BodyPartHitMessage message)
        {
            if (_gameModeStateMashine.CurrentState == _lookForProjectileState &&
                _gameModeStateMashine.CurrentState != _checkResultState)
            {
                Debug.Log("Hit character");
                _hitCharacter = true;

                // The owner is compared with the shooter's root transform. A self-hit during the
                // fatality round therefore does not explode a body or count as a fatality.
                if (_isFatalityTime && message.Owner != _currentCharacter.CharacterTransform.root)
                {
                    message.Owner.GetComponent<ICharacter>().BodyExplode();
                    IsEndedWithFatalityHit = true;
                    _fatalityHit = true;
                }

                _gameModeStateMashine.ChangeState(_checkResultState);
                _currentGameCamera.SetTarget(new CameraTargetSettings(message.Owner.GetComponent<ICharacter>().CharacterTransform), true);
            }
        }

        /// <summary>
        /// Introduction pan. It first shows the side opposite _firstSide, with scaling and no state
        /// change. Once the camera is focused there, that character greets for 3 seconds and the
        /// camera switches back. Once the camera is focused on the first side, the coroutine waits
        /// 2 seconds and finishes the battlefield state, and that state's exit shows "FIGHT!".
        /// </summary>
        private IEnumerator LookBattlefield()
        {
            // Flips the side value: 0 gives 1, and any other value gives 0.
            var secondSide = (GameModeSide) ((int) _firstSide == 0 ? 1 : 0);

            _currentCoroutine = StartCoroutine(SwitchSide(secondSide, true, false));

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

                        _currentCoroutine = StartCoroutine(SwitchSide(_firstSide, false, false));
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
                    else
                    {
                        yield return null;
                    }
                }
            }
            while (!_currentGameCamera.IsFocused || _currentSide != _firstSide);

            // Reached when the loop condition finds the camera already focused on the first side
            // before the first-side branch has handled it. That happens, for example, straight
            // after the switch back, because SwitchSide sets _currentSide before its first yield.
            _currentCharacter = _currentSide == GameModeSide.Right ? _rightCharacter : _leftCharacter;
            _currentCharacter.PlayAnimation(AnimationState.Greeting).SetNextAnimationAfterCurrent(AnimationState.Idle1);

            yield return new WaitForSeconds(2f);

            _currentCoroutine = StartCoroutine(SwitchSide(_currentSide, false));
        }

        /// <summary>
        /// Moves the turn to a side. After an optional delay it sets the side and character, aims
        /// the camera 2 units above that character and unbinds input during the pan. With
        /// withState, it enters the changing-side state chained to waiting for input. It shows a
        /// pointer over the opponent's head body part, if one exists, and waits for the camera to
        /// focus before finishing the current state.
        /// </summary>
        private IEnumerator SwitchSide(GameModeSide side, bool withScale = false, bool withState = true,
            float delayTime = 0f)
        {
            if (delayTime > 0)
            {
                yield return new WaitForSeconds(delayTime);
            }

            _currentSide = side;
            _currentCharacter = side == GameModeSide.Right ? _rightCharacter : _leftCharacter;

            _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0, 2f, 0)), withScale);
            UserInputManager.Instance.BindControllable(null);
            if(withState)
                _gameModeStateMashine.ChangeState(_changeSide.WithNextState(_waitForInputState));
            
            // The pointer is placed on the opponent of the character now playing, found by its
            // Head body part controller.
            var bodyPartController = (((_currentCharacter == _leftCharacter) ? _rightCharacter : _leftCharacter).CharacterTransform).gameObject.GetComponentsInChildren<BodyPartController>()
                .FirstOrDefault(t => t.HandlerBodyType == BodyPartType.Head);
            if (bodyPartController != null)
                MenuController.Instance.ShowPointerPanel(bodyPartController.transform);
            
            while (!_currentGameCamera.IsFocused)
            {
                yield return null;
            }

            // Sets the next state again just before finishing, so the changing-side state leads
            // into waiting for input whichever call entered it. FinishCurrentState below runs
            // whether or not withState was set.
            _changeSide.WithNextState(_waitForInputState);
            _gameModeStateMashine.FinishCurrentState();
        }

        /// <summary>
        /// Runs on entry to result checking. Input is unbound first so nobody can shoot during the
        /// wait. The opponent of the current side is reset to Idle, since projectile tracking may
        /// have left it playing Fear.
        /// </summary>
        private IEnumerator CheckForResult()
        {
            UserInputManager.Instance.BindControllable(null);
            if (_hitCharacter)
            {
                yield return new WaitForSeconds(5f);
            }
            else
            {
                yield return new WaitForSeconds(0.1f);
            }

            var targetCharacter = _currentSide == GameModeSide.Right ? _leftCharacter : _rightCharacter;

            targetCharacter.PlayAnimation(AnimationState.Idle);

            if (!_isFatalityTime)
            {
                _fatalityCharacter = null;

                // Math.Abs of the health is at or below zero only when the health is exactly zero.
                if (Math.Abs(_leftCharacter.HealthComponent.CurrentCharacterHealth) <= 0f)
                {
                    _fatalityCharacter = _leftCharacter;
                }
                
                if (Math.Abs(_rightCharacter.HealthComponent.CurrentCharacterHealth) <= 0f)
                {
                    _fatalityCharacter = _rightCharacter;
                }

                // With no character at zero health the turn passes on. For example, with left at
                // 40 and right at 15, the coroutine switches from the current side to the other
                // one, with scaling and a state change.
                if (_fatalityCharacter == null)
                {

                    var nextSide = (GameModeSide) ((int) _currentSide == 0 ? 1 : 0);

                    _currentCoroutine = StartCoroutine(SwitchSide(nextSide, true));
                }
                else
                {
                    // For example, left at 0 and right at 35: left becomes _fatalityCharacter, its
                    // data is used, and a male character gets "FINISH HIM!" with the matching
                    // sound.
                    _currentMap.ShowFatalityBack();

                    var targetData = _fatalityCharacter == _leftCharacter ? _leftCharacterData : _rightCharacterData;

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
                            message = "FINISH HER!";
                            AudioController.Instance.SoundsManager.PlayOnce("Voice_finishHer");
                        }

                        MenuController.Instance.AddMessageToActionMessages(message);
                    }
                    else
                    {
                        Debug.Log("targetcharacter is null");
                    }

                    // Entering this state plays the Fatality animation on the losing character and
                    // gives the turn to the other side.
                    _gameModeStateMashine.ChangeState(_waitForFatalityState);
                }
            }
            else
            {
                // Inside the fatality round, the round's shot either exploded a body (FATALITY) or
                // did not (K.O.); both paths end the match.
                if (_fatalityHit)
                {
                    AudioController.Instance.SoundsManager.PlayOnce("Fatality");
                    MenuController.Instance.AddMessageToActionMessages("FATALITY!");
                } else {
                    AudioController.Instance.SoundsManager.PlayOnce("KO");
                    MenuController.Instance.AddMessageToActionMessages("K.O.");
                }

                UserInputManager.Instance.BindControllable(null);

                _currentMap.HideFatalityBack();

                _gameModeStateMashine.ChangeState(_finishGameModeState);

                Debug.Log("<color=green>Game is finshed</color>");
            }

            // The flags are cleared after the state change, and no entry coroutine started from
            // here reads them.
            _hitCharacter = false;
            _fatalityHit = false;
        }

        private void OnCharacterDead(ICharacter character)
        {
        }

        /// <summary>
        /// Slower ending used by the finish state. The camera stays on the character who took the
        /// last shot, which plays Happy and then Greeting for 3 seconds. The rest of the match is
        /// torn down after that. RewardedCharacter is always set to the left player's data.
        /// _isFinished is set last, so anything polling IsFinished sees the teardown already done.
        /// </summary>
        private IEnumerator FinishFlow()
        {
            UserInputManager.Instance.BindControllable(null);

            _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CharacterTransform));
            _currentCharacter.PlayAnimation(AnimationState.Happy)
                .SetNextAnimationAfterCurrent(AnimationState.Greeting);

            yield return new WaitForSeconds(3f);

            _currentGameCamera.SetTarget(null);

            if(_rightCharacter.HealthComponent.CurrentCharacterHealth <= 0)
                _isWinner = true;
            
            RewardedCharacter = FirstSelectedCharacterData;

            MenuController.Instance.HideHealthBars();
            FindObjectOfType<GameItemsManager>().ClearItems();

            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();

            AudioController.Instance.MusicManager.StopCurrentClip();
            _isFinished = true;
        }

        /// <summary>
        /// Immediate teardown with no animations or waits. It destroys both characters' root
        /// objects directly and clears the rewards-screen flag.
        /// </summary>
        private void FastFinish()
        {
            AudioController.Instance.MusicManager.StopCurrentClip();

            MenuController.Instance.FastHideAllGameMessages();
            _currentMap.HideFatalityBack();
            _showRewardsScreen = false;
            UserInputManager.Instance.BindControllable(null);

            _currentGameCamera.SetTarget(null);

            MenuController.Instance.HideHealthBars();
            Destroy(_leftCharacter.CharacterTransform.root.gameObject);
            Destroy(_rightCharacter.CharacterTransform.root.gameObject);
            _isFinished = true;
        }
        
        /// <summary>
        /// Creates a new machine and new states on every Init, so the entry handlers do not pile up
        /// across matches. Most entry handlers start the coroutine that drives their state.
        /// </summary>
        private void InitStateMashine()
        {
            _gameModeStateMashine = new StateMashine(false);

            _finishGameModeState = new FinishGameState();
            _finishGameModeState.OnEnter += () =>
            {
                _currentCoroutine = StartCoroutine(FinishFlow());
            };
            
            _waitForFatalityState = new WaitForFatalityState();
            _waitForFatalityState.OnEnter += () =>
            {
                // The side value is 1 when the losing character is the left one and 0 otherwise.
                // The fatality flag is set before the 2-second delayed switch, so the next result
                // check takes the finishing branch.
                _fatalityCharacter.PlayAnimation(AnimationState.Fatality);

                GameModeSide nextSide = (GameModeSide) ((_fatalityCharacter == _leftCharacter) ? 1 : 0);
                _isFatalityTime = true;

                _currentCoroutine = StartCoroutine(SwitchSide(nextSide, true, true, 2f));
            };
            
            _checkResultState = new CheckResultState();
            _checkResultState.OnEnter += () => { _currentCoroutine = StartCoroutine(CheckForResult()); };
            
            _lookForProjectileState = new LookForProjectileState();
            // The camera follows the projectile, and every Execute tick runs
            // CheckProjectilePosition while this state is current.
            _lookForProjectileState.OnEnter +=
                () => { _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CurrentWeaponProjectile)); };
            _lookForProjectileState.OnExecute += () => { CheckProjectilePosition(); };
            _characterAimState = new CharacterAimState();
            _characterAimState.OnEnter += () => { };
            
            _waitForInputState = new WaitForInputState();
            // Enables shooting and gives input to the current character. The "as" cast passes null
            // when the character is not IControllable.
            _waitForInputState.OnEnter += () =>
            {
                _currentCharacter.CanShoot = true;
                UserInputManager.Instance.BindControllable(_currentCharacter as IControllable);

                if (_showTurn)
                {
                    // Side value 0 shows "Player 1", and any other value shows "Player 2",
                    // matching the Player_1 and Player_2 tags set in Init.
                    string characterInfo = ((int) _currentSide == 0) ? "Player 1" : "Player 2";
                    MenuController.Instance.ShowTurnMessage(characterInfo);
                }

                if (!_showTurn)
                {
                    _showTurn = true;
                }
            };
            
            _changeSide = new ChangingSideState();
            _lookForBattlefieldState = new LookForBattlefieldState();
            _lookForBattlefieldState.OnEnter += () =>
            {
                // Either runs the introduction pan or jumps straight to the first side's turn.
                _currentCoroutine = StartCoroutine(_skipBattlefieldShow ? SwitchSide(_firstSide, true) : LookBattlefield());
            };
            _lookForBattlefieldState.OnExit += () => { MenuController.Instance.AddMessageToActionMessages("FIGHT!"); };
            
            _initState = new InitState().WithNextState(_lookForBattlefieldState);
            _initState.OnEnter += () => { _currentCoroutine = StartCoroutine(InitializeGame()); };
        }
        
        /// <summary>
        /// Called every frame while the projectile is tracked. Outside the fatality round, the
        /// opponent plays Fear while the projectile is within 10 units of it in 2D and Idle
        /// otherwise. Tracking ends once the projectile is more than 15 units past the opponent
        /// along x. For example, a left shooter whose opponent is at x = 20 stops tracking when the
        /// projectile reaches x = 36, since 36 − 20 = 16 is more than 15.
        /// </summary>
        private void CheckProjectilePosition()
        {
            if (_currentCharacter.CurrentWeaponProjectile != null)
            {
                var weaponTransform = _currentCharacter.CurrentWeaponProjectile;
                var leftSide = _currentSide == GameModeSide.Left;
                var secondSide = leftSide ? _rightCharacter : _leftCharacter;

                if (_isFatalityTime == false)
                {
                    if (Vector2.Distance(weaponTransform.position, secondSide.CharacterTransform.position) < 10f)
                    {
                        Debug.DrawLine(weaponTransform.position, secondSide.CharacterTransform.position);
                        secondSide.PlayAnimation(AnimationState.Fear);
                    }
                    else
                    {
                        secondSide.PlayAnimation(AnimationState.Idle);
                    }
                }

                
                    
                float xLength = weaponTransform.position.x - secondSide.CharacterTransform.position.x;

                if (leftSide)
                {
                    if (xLength > 15f)
                    {
                        _gameModeStateMashine.ChangeState(_checkResultState);
                        Debug.Log("Position left");
                    }
                }
                else
                {
                    // A right-side shooter fires toward lower x, so the overshoot test is
                    // mirrored. For an opponent at x = 0, the projectile must pass x = −15.
                    if (xLength < -15f)
                    {
                        _gameModeStateMashine.ChangeState(_checkResultState);
                        Debug.Log("Position left");
                    }
                }
            }
        }

        /// <summary>
        /// Ignores events from the character whose turn it is not. Aiming enters the aim state.
        /// Shooting or WaitForSkill stops further shots and starts projectile tracking. Repeated
        /// events while already tracking or checking do not restart tracking.
        /// </summary>
        private void OnCharacterStateChanged(CharacterState characterState, ICharacter character)
        {
            if(character == _currentCharacter)//if our character state 
            {
                if(characterState == CharacterState.Aiming)
                    _gameModeStateMashine.ChangeState(_characterAimState);
                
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
        
        /// <summary>
        /// Sets up a match. It registers for messages, finds the Map and picks a random spawn pair,
        /// then builds the state machine. Next it spawns the left character and equips its default
        /// weapon only when the weapon id is non-empty and found in the database. The right
        /// character is created only when enemy data is given. Entering the init state last
        /// matters, because InitializeGame subscribes to both characters.
        /// </summary>
        public void Init(CharacterData selectedCharacter, CharacterData enemyCharacter = null)
        {
            if (_gameDataBase == null)
            {
                _gameDataBase = GameDataBase.Instance;
            }
            
            PointsPair pointsPair = null;

            Listen();

            _currentMap = FindObjectOfType<Map>();
            pointsPair = _currentMap.GetRandomSpawnPointsPair();

            InitStateMashine();

            _leftCharacterData = selectedCharacter;
            
            var leftPlayer = Instantiate(selectedCharacter.Prefab, pointsPair.LeftPoint.position, Quaternion.identity);
            leftPlayer.tag = "Player_1";
            _leftCharacter = leftPlayer.GetComponent<ICharacter>();
            
            if (!string.IsNullOrEmpty(selectedCharacter.DefaultWeaponId) && 
                _gameDataBase.Data.Weapons.Exists(w => w.Id == selectedCharacter.DefaultWeaponId))
            {
                var weaponPrefab = _gameDataBase.Data.Weapons.First(w => w.Id == selectedCharacter.DefaultWeaponId).Prefab;
                var defaultWeapon = Instantiate(weaponPrefab);
                var defaultWeaponComponent = defaultWeapon.GetComponent<IWeapon>();
                _leftCharacter.EquipWeapon(defaultWeaponComponent);
                // Direction, idle animation and the special-between-shoots setting are applied
                // only inside this weapon branch.
                _leftCharacter.SetCharacterDirection(true);
                _leftCharacter.PlayAnimation(AnimationState.Idle);
                _leftCharacter.EnableSpecialBetweenShoots(true);
            }

            if (enemyCharacter != null)
            {
                _rightCharacterData = enemyCharacter;

                var rightPlayer = Instantiate(enemyCharacter.Prefab, pointsPair.RightPoint.position, Quaternion.identity);
                rightPlayer.tag = "Player_2";
                _rightCharacter = rightPlayer.GetComponent<ICharacter>();

                if (!string.IsNullOrEmpty(enemyCharacter.DefaultWeaponId) &&
                    _gameDataBase.Data.Weapons.Exists(w => w.Id == enemyCharacter.DefaultWeaponId))
                {
                    var weaponPrefab = _gameDataBase.Data.Weapons
                        .First(w => w.Id == enemyCharacter.DefaultWeaponId).Prefab;
                    var defaultWeapon = Instantiate(weaponPrefab);
                    var defaultWeaponComponent = defaultWeapon.GetComponent<IWeapon>();
                    _rightCharacter.EquipWeapon(defaultWeaponComponent);
                    _rightCharacter.SetCharacterDirection(false);
                    _rightCharacter.PlayAnimation(AnimationState.Idle);
                    _rightCharacter.EnableSpecialBetweenShoots(true);
                }
            }

            _gameModeStateMashine.ChangeState(_initState);
        }

        /// <summary>
        /// The null-conditional call makes Execute a no-op before Init has built the machine.
        /// </summary>
        public void Execute()
        {
            _gameModeStateMashine?.Execute();
        }

        /// <summary>
        /// Stops every coroutine on this component before tearing down, so no running coroutine
        /// touches the destroyed characters.
        /// </summary>
        public void Finish(bool fastFinish = true)
        {
            StopAllCoroutines();
            
            FastFinish();
        }

        public void Listen()
        {
            MessagesManager.StartListening(this);
        }

        /// <summary>
        /// Dispatches on the runtime type of the message. Each check is independent, and unmatched
        /// types are ignored.
        /// </summary>
        public void OnMessage(IMessageParameter parameter)
        {
            if (parameter is BodyPartHitMessage bodyPartHitMessage)
            {
                OnHitCharacter(bodyPartHitMessage);
            }

            if (parameter is GroundHitMessage groundHitMessage)
            {
                OnHitGround(groundHitMessage);
            }

            if (parameter is WeaponCompleteMessage weaponCompleteMessage)
            {
                OnCurrentWeaponCompleted(weaponCompleteMessage);
            }
        }

        public void StopListening()
        {
            MessagesManager.StopListening(this);
        }

        /// <summary>
        /// Unregisters from MessagesManager so a destroyed mode no longer receives hit or weapon
        /// messages.
        /// </summary>
        private void OnDestroy()
        {
            if (_currentCoroutine != null)
            {
                _currentCoroutine = null;
            }
            StopListening();
        }
    }
}
