/*
 * Runs a two-player networked turn-based shooting match on Photon, with a state machine of state
 * objects whose enter, execute and exit handlers are wired up in InitStateMashine. The master
 * client spawns both characters, hands the right one to the other player, and signals the start.
 * After that the two clients move in step through intro, aiming, projectile tracking, result
 * checks, side changes, an optional fatality phase and the finish. Character state events, hit and
 * weapon-complete messages, coroutine timers and network side-change calls all move the machine.
 * Because several coroutines and message callbacks share the current character, side and hit
 * flags, the order in which these fields are set and cleared matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
using InputModule;
using InputModule.Interfaces;
using Purchases;
using Scripts.UI.Menu;
using Scripts.UI.Options;
using UnityEngine;
using UnityEngine.Events;
using Achievements;
using WeaponModule.Interfaces;
using Debug = UnityEngine.Debug;
using AnimationState = CharacterModule.AnimationState;

namespace GameManagment.GameModeModule.TypeOfGameMode
{
    public class PvPGameMode : MonoBehaviour, IGameMode, IMessageListener, IGameModeCharacters
    {
        #region Inspector
        [SerializeField]
        private GameModeType _gameModeType;
        [SerializeField]
        private bool _showRewardsScreen;
        [SerializeField]
        private GameModeSide _firstSide;
        [SerializeField] private GameManager _gameManager;
        [SerializeField] private float _timeForPlayerShoot = 30;
        [SerializeField] private bool _skipBattlefieldShow;
        [SerializeField] private GameObject _networkContainerGameObject;
        
        /// <summary>
        /// Seconds used so far of the local player's turn. TimerCoroutine advances it, and the
        /// change-side handler reads it during a fatality to decide whether the turn ran out.
        /// </summary>
        private float _shootTimer;
        #endregion

        /// <summary>
        /// Set when projectile tracking starts, when a remote character's turn opens, and when the
        /// local timer runs out. The change-side handler sends a side change only if this matches
        /// the local character.
        /// </summary>
        public ICharacter WhoShootedLast
        {
            get => _characterWhoShootedLast;
            set => _characterWhoShootedLast = value;
        }

        public bool ShowRewardsScreen => _showRewardsScreen;
        public ICharacter LeftCharacter => _leftCharacter;
        public ICharacter RightCharacter => _rightCharacter;

        public int TotalCoinsReward => _totalCoinsReward;
        public int? TotalScores => 0;
        public bool IsFinished => _isFinished;
        public bool IsInitialized => _isInitialized;
        public bool IsWin => _isWinner;
        public CharacterData FirstSelectedCharacterData => _leftCharacterData;
        public CharacterData SecondSelectedCharacterData => _rightCharacterData;
        public GameModeType GameModeType => _gameModeType;

        /// <summary>
        /// Each client's own fighter: the master client owns the left character and the other
        /// client owns the right one, the same split GetMyCharacter uses.
        /// </summary>
        public CharacterData RewardedCharacter
        {
            get
            {
                return _isMaster ? FirstSelectedCharacterData : SecondSelectedCharacterData;
            }
        }

        /// <summary>
        /// Becomes true only when a hit lands on the downed character during fatality time.
        /// EndFatality then shows "FATALITY!" instead of "K.O.".
        /// </summary>
        public bool IsEndedWithFatalityHit { get; private set; }
        public bool IsFatalityTime => _isFatalityTime;
        
        private CharacterData _leftCharacterData, _rightCharacterData;
        private ICharacter _rightCharacter, _leftCharacter, _fatalityCharacter;

        private bool _isFinished;
        private bool _isInitialized;
        /// <summary>
        /// Cleared after the local player's first result check outside fatality time, so the
        /// bullseye reward is only possible on that first shot.
        /// </summary>
        private bool _isFirstHit = true;
        private GameModeSide _currentSide;
        private ICharacter _currentCharacter;
        private ICharacter _characterWhoShootedLast;
        private ICharacter _damagedCharacter;
        private GameCamera _currentGameCamera;
        private Map _currentMap;
        private bool _hitCharacter;
        private bool _headShot;

        private bool _isFatalityTime;
        private bool _isWinner;
        /// <summary>
        /// Copied from PhotonNetwork.isMasterClient in StartGame. Later winner checks use this
        /// copy, not a fresh query.
        /// </summary>
        private bool _isMaster;


        private GameDataBase _gameDataBase;

        private StateMashine _gameModeStateMashine;
        /// <summary>
        /// Built once in InitStateMashine. Comparing CurrentState against these references is how
        /// every callback learns which phase the match is in.
        /// </summary>
        private IState _initState,
            _lookForBattlefieldState,
            _changeSide,
            _waitForInputState,
            _characterAimState,
            _lookForProjectileState,
            _checkResultState,
            _waitForFatalityState,
            _finishGameModeState;

        /// <summary>
        /// Holds the coroutine started by the most recent state-enter handler. Coroutines started
        /// elsewhere, such as the side switch from the network or the shot timer, are not stored
        /// here.
        /// </summary>
        private Coroutine _currentCoroutine;

        /// <summary>
        /// Kept as an IEnumerator so StopTimer can stop exactly this routine before a new turn
        /// timer starts, which keeps two countdowns from running at once.
        /// </summary>
        private IEnumerator _timerCoroutine;

        /// <summary>
        /// Set when the fatality character's own body part is hit while fatality time is on. It
        /// picks between the fatality and K.O. outcomes in EndFatality.
        /// </summary>
        private bool _fatalityHit;

        /// <summary>
        /// Running sum of the rewards that CountAchievement gets back during this match.
        /// </summary>
        private int _totalCoinsReward;
        /// <summary>
        /// True from the moment a side switch begins until projectile tracking starts again. While
        /// it is set, the tracking handler skips projectile checks.
        /// </summary>
        private bool _isWaitingForChangeSide;

        public Action OnInitialized { get; set; }

        /// <summary>
        /// Needs a Map in the scene, since its spawn pair is used unchecked. Both clients build the
        /// state machine and subscribe to messages here, but only the master client spawns
        /// characters and sends the tag and start-game messages.
        /// </summary>
        public void Init(CharacterData selectedCharacter, CharacterData enemyCharacter = null)
        {
            if (_gameDataBase == null)
            {
                _gameDataBase = GameDataBase.Instance;
            }
            
            // Subscribing here means hit and weapon-complete messages can reach OnMessage before
            // the state machine exists. That is safe only because such messages come after
            // characters shoot.
            Listen();
            
            _leftCharacterData = selectedCharacter;
            _rightCharacterData = enemyCharacter;
            var map = FindObjectOfType<Map>();
            _currentMap = map;
            // Both spawn positions come from one randomly chosen pair, so the left and right
            // points always belong together.
            var spawnPair = map.GetRandomSpawnPointsPair();
            InitStateMashine();
            // Spawning through PhotonNetwork.Instantiate on the master alone keeps each character
            // from being created twice across the two clients.
            if (PhotonNetwork.isMasterClient)
            {

                var leftPhotonView = SetupCharacter(selectedCharacter.Prefab.name, spawnPair.LeftPoint.position).GetPhotonView();

                PhotonView rightCharacterPhotonView = null;
                if (enemyCharacter != null)
                {
                    rightCharacterPhotonView = SetupCharacter(enemyCharacter.Prefab.name, spawnPair.RightPoint.position, false).GetPhotonView();
                    // The right character starts out owned by the master, so ownership is handed
                    // to the first other player, who will control it.
                    rightCharacterPhotonView.TransferOwnership(PhotonNetwork.otherPlayers[0]);
                }
                
                // Sends both view ids so the other client can find the same characters and tag
                // them through SetTagsForCharacters.
                NetworkContainer.Instance.SendChangeCharacerTags(leftPhotonView.viewID, rightCharacterPhotonView.viewID);
                
                NetworkContainer.Instance.SendStartGame();
            }
        }
        
        /// <summary>
        /// Moves into the init state, which begins the intro. Weapons are equipped first because
        /// later states rely on each character's current weapon and its projectile.
        /// </summary>
        public void StartGame()
        {
            EquipAllWeapons();
            // Captured when the game starts, so the winner logic in FinishFlow keeps this role
            // even if master status changes later.
            _isMaster = PhotonNetwork.isMasterClient;
            _gameModeStateMashine.ChangeState(_initState);
        }

        /// <summary>
        /// Only registers handlers here; nothing runs until StartGame changes to the init state.
        /// The machine is built with a true flag.
        /// </summary>
        private void InitStateMashine()
        {
            _gameModeStateMashine = new StateMashine(true);
            
            _finishGameModeState = new FinishGameState();
            // Finishing always runs FinishFlow, which destroys both characters and marks the mode
            // finished.
            _finishGameModeState.OnEnter += delegate
            {
                _currentCoroutine = StartCoroutine(FinishFlow());
            };
            _waitForFatalityState = new WaitForFatalityState();
            // Entered from CheckForResult once a character's health reads zero. The downed
            // character plays its fatality animation, and the turn goes to the survivor so they
            // can try the finishing hit.
            _waitForFatalityState.OnEnter += delegate
            {
                _fatalityCharacter.PlayAnimation(AnimationState.Fatality);
                // For example, if the left character is down, changeSide is Right, so the right
                // character becomes current.
                var changeSide = _fatalityCharacter == _leftCharacter ? GameModeSide.Right : GameModeSide.Left;
                _isFatalityTime = true;
                _currentCoroutine = StartCoroutine(SwitchSide(changeSide, true));
                
                // sync HP over the network
                if (_leftCharacter.IsNetworkCharacter && _rightCharacter.IsNetworkCharacter)
                {
                    // Health is pushed to the other client only after someone reaches zero, so
                    // both screens agree on the knockout before the fatality phase.
                    if (_leftCharacter.HealthComponent.CurrentCharacterHealth == 0 ||  _rightCharacter.HealthComponent.CurrentCharacterHealth == 0)
                    {
                        ((Character)_leftCharacter).GetComponent<PhotonView>().RPC("SyncHealth", PhotonTargets.Others, _leftCharacter.HealthComponent.CurrentCharacterHealthPercent);
                        ((Character)_rightCharacter).GetComponent<PhotonView>().RPC("SyncHealth", PhotonTargets.Others, _rightCharacter.HealthComponent.CurrentCharacterHealthPercent);                        
                    }
                }

            };
            _checkResultState = new CheckResultState();
            _checkResultState.OnEnter += delegate
            {
                _currentCoroutine = StartCoroutine(CheckForResult());
            };
            _lookForProjectileState = new LookForProjectileState();
            // Starts following the projectile of the current character's weapon. It also stops the
            // local turn timer, because the shot has been fired.
            _lookForProjectileState.OnEnter += delegate
            {
      
                // Clearing this flag here lets CheckProjectilePosition run on every OnExecute tick
                // while the projectile flies.
                _isWaitingForChangeSide = false;
                _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CurrentWeaponProjectile));
                WhoShootedLast = _currentCharacter;
                StopTimer();
                MenuController.Instance.HideStepTimer();
            };
            _lookForProjectileState.OnExecute += delegate
            {
               // While a side switch is under way, the old projectile is not checked, so it cannot
               // push the machine into a result check for the wrong turn.
               if(_isWaitingForChangeSide == false) CheckProjectilePosition();
            };
            // A character left in the Fear pose from a close projectile pass is set back to Idle1
            // before the next phase.
            _lookForProjectileState.OnExit += () =>
            {
                var otherCharacter = _currentCharacter == _leftCharacter ? _rightCharacter : _leftCharacter;
                
                // reset "Fear" state for Idle
                if (otherCharacter != null && otherCharacter.CurrentCharacterState == CharacterState.Idle && otherCharacter.GetCurrentAnimation() == AnimationState.Fear)
                {
                    otherCharacter.PlayAnimation(AnimationState.Idle1);
                    Debug.Log("reset other character fear state");
                }
                
                var ownCharacter = _currentCharacter == _leftCharacter ? _leftCharacter : _rightCharacter;
                
                // reset "Fear" state for Idle
                if (ownCharacter != null && ownCharacter.CurrentCharacterState == CharacterState.Idle && ownCharacter.GetCurrentAnimation() == AnimationState.Fear)
                {
                    ownCharacter.PlayAnimation(AnimationState.Idle1);
                    Debug.Log("reset own character fear state");
                }

                
            };
            _characterAimState = new CharacterAimState();
            _characterAimState.OnEnter += () =>
            {
              
            };
            _waitForInputState = new WaitForInputState();
            // Every turn starts with the current character allowed to shoot. Input and the
            // countdown are set up only on the client that owns that character.
            _waitForInputState.OnEnter += delegate
            {
                
                _currentCharacter.CanShoot = true;
               
                // The remote player's character is driven by its owner's client, so this client
                // neither binds input to it nor times it.
                if (_currentCharacter == GetMyCharacter())
                {
                    UserInputManager.Instance.BindControllable(_currentCharacter as IControllable);
                    
                    StopTimer();
                    var playerType = _currentSide == GameModeSide.Left ? 0 : 1; 
                    MenuController.Instance.ShowStepTimer(playerType == 0);
                    _timerCoroutine = TimerCoroutine();
                    StartCoroutine(_timerCoroutine);
                }

                else
                {
                    // Marks the remote character as the last shooter. This client's change-side
                    // handler then does not send a side change for a turn it does not own.
                    WhoShootedLast = _currentCharacter;
                }

               
            };
            _changeSide = new ChangingSideState();
            // Outside fatality time, only the owning client asks for a side switch. The switch
            // reaches both clients through the network container, which then call ChangeSide.
            _changeSide.OnEnter += () =>
            {
                var myCharacter = GetMyCharacter();
                
                
                if (!_isFatalityTime)
                {
                    // Both checks must pass. For example, on the master during the left
                    // character's turn, after the left character has shot, this sends Right.
                    if (_currentCharacter == myCharacter
                        && WhoShootedLast == myCharacter)
                    {
                        var changeToSide = _currentCharacter == _leftCharacter
                            ? GameModeSide.Right
                            : GameModeSide.Left;
                     Debug.Log($"ChangeSide State: Current character is my character: {myCharacter} change side to {changeToSide}");

                        NetworkContainer.Instance.SendChangeSide(changeToSide);
                    }
                }
                else
                {
                    // During fatality time, the match ends only when the local player's fatality
                    // turn timed out (the shared _shootTimer reached _timeForPlayerShoot) and the
                    // finish state is not already current.
                    if (_currentCharacter == myCharacter && _shootTimer >= _timeForPlayerShoot)
                    {
                        if (_gameModeStateMashine.CurrentState != _finishGameModeState)
                        {
                            EndFatality();
                        }
                      
                    }
                }
            };
            _lookForBattlefieldState = new LookForBattlefieldState();
            _lookForBattlefieldState.OnEnter += delegate
            {
                // With the intro skipped, play starts straight from the configured first side with
                // a scaled camera move.
                _currentCoroutine = StartCoroutine(!_skipBattlefieldShow ? NewLook() : SwitchSide(_firstSide, true));
            };
            _lookForBattlefieldState.OnExit += () =>
            {
                MenuController.Instance.AddMessageToActionMessages("FIGHT!");
            };
            
            // InitializeGame ends the init state once setup is done, and WithNextState links it to
            // the battlefield intro that follows.
            _initState = new InitState().WithNextState(_lookForBattlefieldState);
            _initState.OnEnter += delegate
            {
                _currentCoroutine = StartCoroutine(InitializeGame());
            };
        }

        #region Coroutines

        /// <summary>
        /// Hooks camera and state reactions to both characters and shows their health bars. The 3
        /// second wait lets the scene settle before OnInitialized fires and the init state ends.
        /// </summary>
        IEnumerator InitializeGame()
        {
            if (_currentGameCamera == null)
            {
                _currentGameCamera = GameCamera.Instance;
            }

            // These handlers turn each character's state changes into state machine moves through
            // ChangeCameraTargetForState.
            _rightCharacter.OnCharacterStateChanged += (characterState) =>
            {
                ChangeCameraTargetForState(characterState, _rightCharacter);
            };
            _leftCharacter.OnCharacterStateChanged += (characterState) =>
            {
                ChangeCameraTargetForState(characterState, _leftCharacter);
            };

            MenuController.Instance.ShowHealthBar(true, _leftCharacter, _leftCharacterData.Icon,
                _leftCharacterData.Name);
            MenuController.Instance.ShowHealthBar(false, _rightCharacter, _rightCharacterData.Icon,
                _rightCharacterData.Name);


            yield return new WaitForSeconds(3.0f);
            _isInitialized = true;
            OnInitialized?.Invoke();
            // Ends the init state, which was built with the battlefield intro as its next state.
            _gameModeStateMashine.FinishCurrentState();
        }

        /// <summary>
        /// Runs only on the master. The new instance is tagged Player_1 or Player_2 and stored as
        /// the left or right character. Drag helpers are hidden for the right character.
        /// </summary>
        private GameObject SetupCharacter(string prefabName, Vector3 position, bool isLeftCharacter = true)
        {
            // Because this is a networked instantiate on group 0, the character also appears on
            // the other client.
            var characterInstance = PhotonNetwork.Instantiate(prefabName, position, Quaternion.identity, 0);

            var character = characterInstance.GetComponent<ICharacter>();
            
            character.PlayAnimation(AnimationState.Idle);
            character.EnableSpecialBetweenShoots(true);
            character.SetIsNetworkCharacter(true);

            if (isLeftCharacter)
            {
                characterInstance.tag = "Player_1";
                _leftCharacter = character;
               
            }
            else
            {
                characterInstance.tag = "Player_2";
                _rightCharacter = character;
                _rightCharacter.ShowDragHelpers(false);
            }

            return characterInstance;
        }
        
        /// <summary>
        /// Only reacts to the current character. Aiming moves to the aim state, and shooting or
        /// waiting for a skill disables further shots and starts projectile tracking.
        /// </summary>
        private void ChangeCameraTargetForState(CharacterState characterState, ICharacter character)
        {
            if (character == _currentCharacter)
            {
                if (characterState == CharacterState.Aiming)
                {
                    _gameModeStateMashine.ChangeState(_characterAimState);
                }

                // For any other state, a remote current character gets CanShoot turned back on.
                // The local character's flag is left alone, because the wait-for-input handler
                // already set it.
                if (characterState == CharacterState.Shooting || characterState == CharacterState.WaitForSkill)
                {
                   
                    _currentCharacter.CanShoot = false;
                    _gameModeStateMashine.ChangeState(_lookForProjectileState);
                }
                else
                {
                    // The remote character is driven by its owner's client, so keeping CanShoot
                    // true here lets its shot play out locally.
                    if (_currentCharacter != GetMyCharacter())
                    {
                        _currentCharacter.CanShoot = true;
                    }
                }
            }
        }
        #endregion
        
        
        
        #region AllCallbacks
        /// <summary>
        /// Each message type is checked on its own, so one message goes to every handler whose type
        /// it matches.
        /// </summary>
        public void OnMessage(IMessageParameter parameter)
        {
            if (parameter is BodyPartHitMessage message)
            {
                OnHitCharacter(message);
            }
            if (parameter is GroundHitMessage hitMessage)
            {
                OnHitGround(hitMessage);
            }
            if (parameter is WeaponCompleteMessage weaponCompleteMessage)
            {
                OnCurrentWeaponCompleted(weaponCompleteMessage);
            }
        }

        /// <summary>
        /// Ends projectile tracking once the weapon reports that it is done. A completion that
        /// arrives in any other phase is ignored.
        /// </summary>
        void OnCurrentWeaponCompleted(WeaponCompleteMessage weaponCompletedMessage)
        {
            if (_gameModeStateMashine.CurrentState == _lookForProjectileState)
            {
                if (_gameModeStateMashine.CurrentState != _checkResultState)
                {
                    _gameModeStateMashine.ChangeState(_checkResultState);
                }
            }
        }

        void OnHitGround(GroundHitMessage groundHitMessage)
        {
        }
        
        /// <summary>
        /// Records the hit and the damaged character even outside projectile tracking, so
        /// CheckForResult can use them. Only a hit during tracking moves the machine and points the
        /// camera at the victim.
        /// </summary>
        void OnHitCharacter(BodyPartHitMessage message)
        {
            _hitCharacter = true;
            _damagedCharacter = message.Owner.GetComponent<ICharacter>();
            
            
            if (_gameModeStateMashine.CurrentState == _lookForProjectileState)
            {
                 Debug.Log("calling _checkResultState");
           
                _gameModeStateMashine.ChangeState(_checkResultState);
                _currentGameCamera.SetTarget(new CameraTargetSettings(_damagedCharacter.CharacterTransform, new Vector3(0,2,0)), isOffsetHeightWithScale: true);
            }

            // A head hit counts as a headshot only on the local player's turn, against the
            // opponent and not the player's own character.
            if (message.BodyPartController.HandlerBodyType == BodyPartType.Head)
            {
               if (IsMyTurn() && _damagedCharacter != GetMyCharacter())
                {
                    _headShot = true;
                }
                
            }
            
            // During fatality time, only a hit on the downed character counts. It blows up that
            // body and marks the match as ended with a fatality hit.
            if (_isFatalityTime)
            {
                if (_fatalityCharacter != null)
                {
                    if (message.Owner == ((Character)_fatalityCharacter).transform)
                    {
                        // break body
                        var damagedBody = message.Owner.GetComponent<ICharacter>();
                        damagedBody.BodyExplode();
                       
                         _fatalityHit = true;
                        IsEndedWithFatalityHit = true;
                    }
                }
            }
        }
        
        
        
        #endregion


        /// <summary>
        /// The intro sets the left character as current, then frames the right character. Once the
        /// camera is focused, the right character greets for 3 seconds, and then the same happens
        /// for the left character.
        /// </summary>
        private IEnumerator NewLook()
        {
            var firstCharacter = _leftCharacter;
            var secondCharacter = _rightCharacter;

            _currentCharacter = firstCharacter;

            _currentGameCamera.SetTarget(new CameraTargetSettings(secondCharacter.CharacterTransform, new Vector3(0,2,0)), isOffsetHeightWithScale: true);
            
            // Polls every frame until the camera reports it is focused, so the greeting starts
            // only after the camera has arrived.
            while (true)
            {
                if (_currentGameCamera.IsFocused)
                {
                    secondCharacter.PlayAnimation(AnimationState.Greeting).SetNextAnimationAfterCurrent(AnimationState.Idle1);
                    yield return new WaitForSeconds(3f);
                    _currentGameCamera.SetTarget(new CameraTargetSettings(firstCharacter.CharacterTransform, new Vector3(0,2,0)), isOffsetHeightWithScale: true);
                    break;
                }
                yield return null;
            }
            // After the second greeting, the left character gets the first turn through the
            // wait-for-input state.
            while (true)
            {
                if (_currentGameCamera.IsFocused)
                {
                    firstCharacter.PlayAnimation(AnimationState.Greeting).SetNextAnimationAfterCurrent(AnimationState.Idle1);
                    yield return new WaitForSeconds(3f);
                    _gameModeStateMashine.ChangeState(_waitForInputState);
                    yield break;
                }
                yield return null;
            }
        }

        
        /// <summary>
        /// Sets the outgoing character to Idle, makes the character on the given side current,
        /// waits until the camera has framed them, and then opens their turn.
        /// </summary>
        private IEnumerator SwitchSide(GameModeSide side, bool withScale = false)
        {
            if (_currentCharacter.GetCurrentAnimation() == AnimationState.Fear)
            {
                _currentCharacter.PlayAnimation(AnimationState.Idle);
            }
            
            _currentCharacter.ChangeCharacterState(CharacterState.Idle);
            
            Debug.Log($"Switch side: {side}");
            _currentCharacter = side == GameModeSide.Right ? _rightCharacter : _leftCharacter;
            _currentSide = side;

            // Keeps projectile tracking from reacting to the old projectile until the next shot
            // re-enters the tracking state.
            _isWaitingForChangeSide = true;
            
            _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0,2,0)), isOffsetHeightWithScale: withScale);

            // Stays here until the camera is focused. The new turn starts only after the framing
            // is done.
            while (!_currentGameCamera.IsFocused)
            {
                yield return null;
            }

            _gameModeStateMashine.ChangeState(_waitForInputState);
        }
        
        /// <summary>
        /// Input is removed first, so no one can shoot while the result is shown. A hit adds one
        /// frame plus 5 seconds before the outcome is read.
        /// </summary>
        private IEnumerator CheckForResult()
        {
            UserInputManager.Instance.BindControllable(null);
            
            if (_hitCharacter)
            {
                yield return null;
                if (_headShot)
                {
                    AudioController.Instance.SoundsManager.PlayOnce("Headshot");
                    CountAchievement("achievement_headshot");
                }
                yield return new WaitForSeconds(5f);
            }

            // The opponent of the current side returns to Idle1, which clears a Fear pose left
            // over from the shot.
            var otherCharacter = _currentSide == GameModeSide.Left ? _rightCharacter : _leftCharacter;
            
            otherCharacter.PlayAnimation(AnimationState.Idle1);

            if (!_isFatalityTime)
            {
                // A bullseye needs a hit on the opponent during the local player's first result
                // check. A first shot that misses rules it out for the rest of the match.
                if (_hitCharacter && IsMyTurn() && _damagedCharacter != null && _damagedCharacter != GetMyCharacter() && _isFirstHit)
                {
                    AudioController.Instance.SoundsManager.PlayOnce("Bullseye");
                    CountAchievement("achievement_bullseye");
                }

                _fatalityCharacter = null;


                // A character whose health reads zero becomes the fatality target. If both read
                // zero, the right one is chosen because its check runs second.
                if (Math.Abs(_leftCharacter.HealthComponent.CurrentCharacterHealth) <= 0)
                {
                    _fatalityCharacter = _leftCharacter;
                }

                if (Math.Abs(_rightCharacter.HealthComponent.CurrentCharacterHealth) <= 0)
                {
                    _fatalityCharacter = _rightCharacter;
                }

                // Runs whether or not the shot hit, so the first local turn uses up the bullseye
                // chance.
                if (IsMyTurn())
                {
                    _isFirstHit = false;
                }

                // The callout picks "FINISH HIM!" or "FINISH HER!" from the downed character's
                // data before the machine enters the fatality phase.
                if (_fatalityCharacter != null)
                {
                    _currentMap.ShowFatalityBack();
                    var targetCharacter = _fatalityCharacter == _leftCharacter ? _leftCharacterData : _rightCharacterData;
                    
                    Debug.LogWarningFormat("-> Left character {0} is male {1}", _leftCharacterData.Id, _leftCharacterData.IsMale);
                    Debug.LogWarningFormat("-> Right character {0} is male {1}", _rightCharacterData.Id, _rightCharacterData.IsMale);

                    if (targetCharacter != null)
                    {
                        var fatalityMessage = targetCharacter.IsMale ? "FINISH HIM!" : "FINISH HER!";
                        
                        if (targetCharacter.IsMale)
                        {
                            AudioController.Instance.SoundsManager.PlayOnce("FinishHim");
                        
                        }
                        else
                        {
                            AudioController.Instance.SoundsManager.PlayOnce("Voice_finishHer");
                        }
                        
                        MenuController.Instance.AddMessageToActionMessages(fatalityMessage);
                    }
                    else
                    {
                        Debug.Log("targetCharacter is null");
                    }
                    
                    // This entry starts a side switch to the survivor. The shooter's client can
                    // still enter the change-side state at the end of this method.
                    _gameModeStateMashine.ChangeState(_waitForFatalityState);
                }
            }
            else
            {
                // A shot taken during fatality time ends the match, unless the finish state is
                // already current.
                if (_gameModeStateMashine.CurrentState != _finishGameModeState)
                {
                    EndFatality();
                }
            }
            
            
            _headShot = false;
            _hitCharacter = false;

            // Only the shooter's client moves to change side, which sends the side message to both
            // clients; a finished game stays finished.
            if (_currentCharacter == GetMyCharacter() && _gameModeStateMashine.CurrentState != _finishGameModeState)
            {
                _gameModeStateMashine.ChangeState(_changeSide);
            }
        }

        /// <summary>
        /// Chooses the fatality or K.O. callout from _fatalityHit. The achievement goes only to the
        /// player whose turn it is, and the machine then moves to the finish state.
        /// </summary>
        void EndFatality()
        {
            _currentMap.HideFatalityBack();
            if (_fatalityHit)
            {
                if (IsMyTurn())
                {
                    CountAchievement("achievement_fatality");
                }
                AudioController.Instance.SoundsManager.PlayOnce("Fatality");
                MenuController.Instance.AddMessageToActionMessages("FATALITY!");
            }
                
            else
            {
                AudioController.Instance.SoundsManager.PlayOnce("KO");
                MenuController.Instance.AddMessageToActionMessages("K.O.");
            }

            // Input is removed before finishing, so no shot can start during the finish sequence.
            UserInputManager.Instance.BindControllable(null);

            _gameModeStateMashine.ChangeState(_finishGameModeState);
            Debug.Log("<color=green>Game is finshed</color>");
        }

        /// <summary>
        /// The current character celebrates for 3 seconds. Then each client decides whether it won,
        /// and the match teardown runs.
        /// </summary>
        IEnumerator FinishFlow()
        {
            UserInputManager.Instance.BindControllable(null);
            _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0,2,0)), isOffsetHeightWithScale: false);
            
            _currentCharacter.PlayAnimation(AnimationState.Happy).SetNextAnimationAfterCurrent(AnimationState.Greeting);

            yield return new WaitForSeconds(3f);
            _currentGameCamera.SetTarget(null);

            
            // A client wins only if its own character is alive and the opponent's health is zero
            // or below. For example, on the master, left at 40 and right at 0 is a win, and both
            // at 0 is a loss.
            if (_isMaster)
            {
                if (_leftCharacter.HealthComponent.CurrentCharacterHealth > 0 && _rightCharacter.HealthComponent.CurrentCharacterHealth <= 0)
                {
                    _isWinner = true;
                    Debug.Log("master client is winner");
                    
                    CountAchievement("achievement_win");
                    CountAchievement("achievement_ShotSpree");
                }
                else
                {
                    Debug.Log("master client is lose");
                }
            }
            else
            {
                if (_rightCharacter.HealthComponent.CurrentCharacterHealth > 0 && _leftCharacter.HealthComponent.CurrentCharacterHealth <= 0)
                {
                    _isWinner = true;
                    Debug.Log("client is winner");
                    CountAchievement("achievement_win");
                    CountAchievement("achievement_ShotSpree");
                }
                else
                {
                    Debug.Log("client is lose");
                }
            }
            
            
            MenuController.Instance.HideHealthBars();
            // Clears the spawned items and destroys both characters. Setting _isFinished last
            // marks the match as done only after cleanup.
            var gameItemsManager = FindObjectOfType<GameItemsManager>();
            gameItemsManager.ClearItems();
            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();
            AudioController.Instance.MusicManager.StopCurrentClip();

            _isFinished = true;
        }
        
        /// <summary>
        /// Waits until the current character may shoot, then counts up to _timeForPlayerShoot.
        /// After the time runs out it removes input, waits 1 second, and then moves on to a side
        /// change, or to a result check during fatality time.
        /// </summary>
        IEnumerator TimerCoroutine()
        {
            float timeForShoot = _timeForPlayerShoot;
            
            _shootTimer = 0f;
            
            // The countdown does not start while shooting is blocked, so the player's time begins
            // only when the turn is actually open.
            while (!_currentCharacter.CanShoot)
            {
                yield return null;
            }
            
            while (_shootTimer <= timeForShoot)
            {
                // The bar shows the time left. With a limit of 30 and 7.5 seconds gone, percent is
                // 0.25 and the bar is set to 0.75.
                var percent = _shootTimer / timeForShoot;
                MenuController.Instance.UpdateStepTimer(1f - percent);
                _shootTimer += Time.deltaTime;
                    
                yield return null;
            }
            yield return null;
            Debug.Log("Time is up");
            MenuController.Instance.HideStepTimer();
            UserInputManager.Instance.BindControllable(null);
            
            yield return new WaitForSeconds(1f);
            // Waits at most 1 unscaled second. It stops early if the machine is in the
            // wait-for-input or aim state, so time scale changes do not stretch this wait.
            for (float overtimeTimer = 0f, overtime = 1f; _gameModeStateMashine.CurrentState != _waitForInputState && _gameModeStateMashine.CurrentState != _characterAimState && overtimeTimer < overtime; overtimeTimer += Time.unscaledDeltaTime)
            {
                yield return null;
            }
            
            WhoShootedLast = _currentCharacter;
            
            // Outside fatality time the turn passes on. During fatality time, running out of time
            // forces a result check, which ends the match.
            if (!_isFatalityTime)
            {
                _gameModeStateMashine.ChangeState(_changeSide);    
            }
            else
            {
                if (_gameModeStateMashine.CurrentState != _checkResultState)
                {
                    _gameModeStateMashine.ChangeState(_checkResultState);
                }
                else
                {
                    Debug.Log("Timer is up while in fatality, but already in check resul state: " + _gameModeStateMashine.CurrentState.GetType().Name);
                }
            }
        }

        private bool CharacterCantShoot()
        {
            return _currentCharacter.CurrentCharacterState != CharacterState.Idle;
        }

        /// <summary>
        /// During fatality time the match ends as a normal knockout. Otherwise all coroutines and
        /// the timer stop, the game pauses, and a popup waits for the player to confirm.
        /// </summary>
        public void FinishGameWhenOpponentLeave()
        {
            if (IsFatalityTime)
            {
                if (_gameModeStateMashine.CurrentState != _finishGameModeState)
                {
                    EndFatality();
                }
            }
            else
            {
                UserInputManager.Instance.BindControllable(null);
                if (_gameModeStateMashine.CurrentState != _finishGameModeState)
                {
                    // Stops every coroutine on this component, including any side switch or result
                    // check in progress, so none of them moves the machine after the opponent has
                    // left.
                    StopAllCoroutines();
                    StopTimer();
                    
                    // The listener is removed again in OnFinishButtonClick, so each popup triggers
                    // the finish once.
                    MenuController.Instance.PopupMenu.OkButton.onClick.AddListener(OnFinishButtonClick);
                    
                    MenuController.Instance.PopupMenu.Show("Oops! Your opponent leaved the game.");

                    if (GameManager.Instance != null)
                    {
                        GameManager.Instance.PauseGame();
                    }
                }
            }
        }

        /// <summary>
        /// Unpauses before starting the finish coroutine, because its timed wait would not progress
        /// while the game stays paused.
        /// </summary>
        void OnFinishButtonClick()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.UnPauseGame();    
            }
            
            
            StartCoroutine(FinishWhenOponnentLeave());

            MenuController.Instance.PopupMenu.OkButton.onClick.RemoveListener(OnFinishButtonClick);
        }

        /// <summary>
        /// The remaining player's character celebrates, and the remaining player is marked as the
        /// winner without a health check. The teardown is the same as in FinishFlow, plus hiding
        /// the versus panel.
        /// </summary>
        IEnumerator FinishWhenOponnentLeave()
        {
            UserInputManager.Instance.BindControllable(null);


            // show win animation and finish game
            var winnerCharacter = _isMaster ? _leftCharacter : _rightCharacter;
            
            _currentGameCamera.SetTarget(new CameraTargetSettings(winnerCharacter.CharacterTransform, new Vector3(0,2,0)), isOffsetHeightWithScale: false);
            winnerCharacter.PlayAnimation(AnimationState.Happy).SetNextAnimationAfterCurrent(AnimationState.Greeting);
           
            _currentMap.HideFatalityBack();
           
            
            
            yield return new WaitForSeconds(3f);
            _currentGameCamera.SetTarget(null);

   
            // The player who stayed is always counted as the winner here.
            _isWinner = true;
         
            
            
            MenuController.Instance.HideVersusPanel();
            MenuController.Instance.HideHealthBars();
            var gameItemsManager = FindObjectOfType<GameItemsManager>();
            gameItemsManager.ClearItems();
            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();
            AudioController.Instance.MusicManager.StopCurrentClip();

            _isFinished = true;
        }

        /// <summary>
        /// Tears everything down at once with no waits or animations, and turns off the rewards
        /// screen for this match.
        /// </summary>
        void FastFinish()
        {
            AudioController.Instance.MusicManager.StopCurrentClip();
            MenuController.Instance.FastHideAllGameMessages();
            _currentMap.HideFatalityBack();
            _showRewardsScreen = false;
            UserInputManager.Instance.BindControllable(null);
            _currentGameCamera.SetTarget(null);
            MenuController.Instance.HideHealthBars();
            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();

            _isFinished = true;
        }
        
        /// <summary>
        /// Runs each tick of projectile tracking. Outside fatality time, the opponent plays Fear
        /// while the projectile is within 10 units and Idle1 otherwise.
        /// </summary>
        void CheckProjectilePosition()
        {
            if (_currentCharacter.CurrentWeaponProjectile != null)
            {
                var currentProjectile = _currentCharacter.CurrentWeaponProjectile;
                var otherCharacter = _currentCharacter == _leftCharacter ? _rightCharacter : _leftCharacter;

                if (!_isFatalityTime)
                {
                    if (Vector2.Distance(currentProjectile.position,
                            otherCharacter.CharacterTransform.position) < 10f)
                    {
                        otherCharacter.PlayAnimation(AnimationState.Fear);
                    }
                    else
                    {
                        otherCharacter.PlayAnimation(AnimationState.Idle1);
                    }
                }
                
                // The result check starts as soon as GameManager.IsOutOfFlyingArea reports the
                // projectile's x position against both characters' x positions, which ends shots
                // that miss everyone.
                if (GameManager.IsOutOfFlyingArea(currentProjectile.position.x,
                    _currentCharacter.CharacterTransform.position.x, otherCharacter.CharacterTransform.position.x))
                {
                    _gameModeStateMashine.ChangeState(_checkResultState);
                }
            }
        }

        /// <summary>
        /// The left character always gets its default weapon. The right character gets one only
        /// when its data is set.
        /// </summary>
        private void EquipAllWeapons()
        {
            EquipWeapon(_leftCharacterData.DefaultWeaponId, _leftCharacter, true);
            if (_rightCharacterData != null)
            {
                EquipWeapon(_rightCharacterData.DefaultWeaponId, _rightCharacter, false);
            }
        }
        
        /// <summary>
        /// An empty id or an id missing from the weapon list leaves the character unarmed. A match
        /// creates a new weapon instance for this character.
        /// </summary>
        private void EquipWeapon(string weaponId, ICharacter character, bool facingRight)
        {
            if (!string.IsNullOrEmpty(weaponId))
            {
                if (_gameDataBase.Data.Weapons.Exists(w => w.Id == weaponId))
                {
                    var weapon = _gameDataBase.Data.Weapons.First(w => w.Id == weaponId).Prefab;
                    var weaponInstance = Instantiate(weapon, Vector3.zero, Quaternion.identity)
                        .GetComponent<IWeapon>();
                    
                    character.EquipWeapon(weaponInstance);
                    // The left character is passed facingRight true and the right character false,
                    // so the two face each other.
                    character.SetCharacterDirection(facingRight);
                }
            }
        }

        /// <summary>
        /// Looks up both characters by their Photon view ids. This lets a client that did not spawn
        /// them fill in _leftCharacter and _rightCharacter and apply the same tags.
        /// </summary>
        public void SetTagsForCharacters(int leftCharacterId, int rightCharacterId)
        {
            _leftCharacter = SetCharacterTag(leftCharacterId, "Player_1");
            _rightCharacter = SetCharacterTag(rightCharacterId, "Player_2");
        }

        /// <summary>
        /// Needs the view id to resolve to an object with an ICharacter. The tag is set on the
        /// transform root, not on the component's own object.
        /// </summary>
        private ICharacter SetCharacterTag(int id, string tagName)
        {
            var character = PhotonView.Find(id).GetComponent<ICharacter>();
            character.CharacterTransform.root.tag = tagName;
            character.EnableSpecialBetweenShoots(true);
            return character;
        }

        
        public void SwapCurrnetCharacter()
        {
        }

        /// <summary>
        /// Adds one step to the named achievement and adds its reward, cast to int, to the match
        /// coin total.
        /// </summary>
        void CountAchievement(string achievementName)
        {
            var result = AchievementManager.Instance.UpdateAchievemennt(achievementName, 1);
            _totalCoinsReward += (int) result.Reward;
            
        }

        /// <summary>
        /// Handles a side change received over the network. The outgoing character is set to Idle
        /// and Idle1 before the switch, so both clients start the new turn from the same pose.
        /// </summary>
        public void ChangeSide(GameModeSide side)
        {
            Debug.Log($"change side from network: {side}");
            _currentCharacter.ChangeCharacterState(CharacterState.Idle);
            _currentCharacter.PlayAnimation(AnimationState.Idle1);
            StartCoroutine(SwitchSide(side, true));
        }

        /// <summary>
        /// Lets the state machine run its current state's execute handlers. Calls made before Init
        /// built the machine do nothing.
        /// </summary>
        public void Execute()
        {
            if (_gameModeStateMashine != null)
            {
                _gameModeStateMashine.Execute();
            }
        }

        /// <summary>
        /// Always takes the fast path, whatever the argument. Coroutines stop first, so none of
        /// them touches the characters or the camera during teardown.
        /// </summary>
        public void Finish(bool fastFinish = true)
        {
            
            StopAllCoroutines();
            
            FastFinish();
            DestroyPhotonObjects();
        }

        /// <summary>
        /// Destroys the GameObject of every PhotonView in the scene. It walks the array from the
        /// end to the start.
        /// </summary>
        void DestroyPhotonObjects()
        {
            var allPhotonViews = FindObjectsOfType<PhotonView>();
            for (int i = allPhotonViews.Length - 1; i >= 0; i--)
            {
                Destroy(allPhotonViews[i].gameObject);
            }
        }

        public void Listen()
        {
            MessagesManager.StartListening(this);
        }

        /// <summary>
        /// The master client controls the left character, and every other client controls the right
        /// one.
        /// </summary>
        ICharacter GetMyCharacter()
        {
            if (PhotonNetwork.isMasterClient)
            {
                return _leftCharacter;
            }

            return _rightCharacter;
        }

        /// <summary>
        /// True when the current character is this client's own, which is how turn-only rewards and
        /// headshots are checked.
        /// </summary>
        bool IsMyTurn()
        {
            return _currentCharacter == GetMyCharacter();
        }

        public void StopListening()
        {
            MessagesManager.StopListening(this);
        }

        
        private void OnDestroy()
        {
            if (_currentCoroutine != null)
            {
                _currentCoroutine = null;
            }
            StopListening();
        }

        /// <summary>
        /// Safe to call when no timer is running. It clears the reference so a later call does not
        /// stop an old routine.
        /// </summary>
        void StopTimer()
        {
            if (_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
                _timerCoroutine = null;
            }
        }
    }
}
