/*
 * Runs a fruit-shooting round in which the player's left character fires weapons at a fruit placed
 * on the immortal right character. Init spawns both characters and builds a state machine that
 * moves from init to a battlefield preview, waiting for input, aiming, tracking the projectile and
 * checking the result. Body-hit, ground-hit, fruit-hit and weapon-complete messages from
 * MessagesManager push the machine into the result check. The result check scores the shot, counts
 * misses, moves the shooter and respawns the fruit. At the miss limit the died panel offers a
 * buyback; without one the finish flow tears everything down and sets the reward values that the
 * IGameMode properties expose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Achievements;
using Assets.Scripts.Events;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.Utils.StateMashine;
using CameraModule;
using CharacterModule;
using CharacterModule.Enums;
using CharacterModule.Interfaces;
using FruitsModule;
using Purchases;
using GameManagment.GameModeModule.Enums;
using GameModeModule.Interfaces;
using InputModule;
using InputModule.Interfaces;
using QuickPool;
using UnityEngine;
using WeaponModule.Interfaces;
using Scripts.UI.Options;
using Scripts.UI.Menu;
using Scripts.UI.InGame.DiedPanel;
using GameEnvironment.GameMap;
using AnimationState = CharacterModule.AnimationState;

namespace GameManagment.GameModeModule
{
  public class ApplesGameMode : MonoBehaviour, IGameMode, IMessageListener
  {
    [ SerializeField ] private GameModeType _gameModeType;
    /// <summary>
    /// When this is non-empty, EquipRandomWeapon looks up this id instead of picking at random; if
    /// no weapon has this id, nothing is equipped.
    /// </summary>
    [ SerializeField ] private string       _specifiedWeaponId;
    /// <summary>
    /// FastFinish clears this, so a round that is cut short reports no rewards screen.
    /// </summary>
    [ SerializeField ] private bool         _showRewardsScreen;
    
    /// <summary>
    /// One prefab is picked at random for each fruit, so the list must hold at least one entry or
    /// indexing it throws.
    /// </summary>
    [ SerializeField ]
    private List<GameObject> _fruitPrefabs;
    
    /// <summary>
    /// Counts fruit hits and is never reset in this class, so the SkillShot achievement fires only
    /// when the running total equals exactly 5.
    /// </summary>
    private int _hitsStreak;
    private int _totalCoinsReward;
    /// <summary>
    /// Stays null until the first fruit hit and then counts hits, so null means no fruit was hit in
    /// this round.
    /// </summary>
    private int? _totalScores;
    
    /// <summary>
    /// Misses are compared with ==, and a buyback resets them to 0, so the full limit must be
    /// missed again before the next died panel.
    /// </summary>
    [ SerializeField ]
    private int _maxMissesForEnd = 3;
    
    /// <summary>
    /// Number of fruit hits before _moveRight flips. For example, with 3, hits 1 to 3 use
    /// GetLeftPointPosition and hits 4 to 6 use GetRightPointPosition.
    /// </summary>
    [ SerializeField ]
    private int _maxMoves = 3;
    
    private int  _currentMovesCount;
    private bool _moveRight;
    /// <summary>
    /// Spawn position of the right character; it is reapplied whenever that character returns to
    /// Idle.
    /// </summary>
    private Vector3 _rightCharacterPosition;
    
    private MovePoints _movePoints;
    
    private int _points;
    private int _misses;
    /// <summary>
    /// _missed, _hitFruit and _hitCharacter describe only the current shot; WaitForResultState
    /// reads them and then clears them.
    /// </summary>
    private bool _missed;
    private bool _hitFruit;
    private bool _hitCharacter;
    /// <summary>
    /// Makes the aim state show the weapon only on the first aim of the round.
    /// </summary>
    private bool _isFirstShot = true;
    /// <summary>
    /// WaitForResultState clears this after the first shot even when that shot misses, so bullseye
    /// can only come from the very first shot.
    /// </summary>
    private bool _firstHit    = true;
    /// <summary>
    /// Current fruit instance, parented to the right character's fruit anchor and replaced by
    /// CreateFruit.
    /// </summary>
    private GameObject _fruit;
    private bool _isFinished;
    private bool _isInitialized;
    private bool _isWinner;
   
    private CharacterData _leftCharacterData;
    
    [SerializeField] private CharacterData _rightCharacterData;
    
    /// <summary>
    /// Starts at -1 so the first pick may be any index; after that, the same index is never picked
    /// twice in a row while more than one weapon exists.
    /// </summary>
    private int _randomWeaponIndex = -1;
    /// <summary>
    /// Caps buybacks at one per round; _currentBuybacksCount counts the successful ones.
    /// </summary>
    private int _maxBuybacksCount = 1;
    
    private ICharacter _rightCharacter;
    private ICharacter _leftCharacter;
    private ICharacter _currentCharacter;
    
    private GameCamera  _currentGameCamera;
    private Map         _currentMap;
    private GameDataBase _gameDataBase;
    /// <summary>
    /// Transitions come either from explicit ChangeState calls or from FinishCurrentState, which
    /// moves to the successor set by WithNextState.
    /// </summary>
    private Assets.Scripts.Utils.StateMashine.StateMashine _gameModeStateMashine;
    private IState _initState;
    private IState _lookForBattlefieldState;
    private IState _changeSide;
    private IState _waitForInputState;
    private IState _characterAimState;
    private IState _lookForProjectileState;
    private IState _checkResultState;
    private IState _finishGameModeState;
    private IState _waitForFruitState;
    private int _currentBuybacksCount;

    public bool IsFinished => _isFinished;
    public bool IsInitialized => _isInitialized;
    public int TotalCoinsReward => _totalCoinsReward;
    public int? TotalScores => _totalScores;
    public bool IsWin => _isWinner;
    public bool ShowRewardsScreen => _showRewardsScreen;
    public CharacterData FirstSelectedCharacterData => _leftCharacterData;
    public CharacterData SecondSelectedCharacterData => _rightCharacterData;
    public bool IsEndedWithFatalityHit => false;
    public bool IsFatalityTime => false;
    public GameModeType GameModeType => _gameModeType;
    public CharacterData RewardedCharacter { get; private set; }
    
    public Action OnInitialized { get; set; }
    
    /// <summary>
    /// Runs on entering the init state. It subscribes to both characters' state changes, starts
    /// listening for messages, resets the counters and frames the right character for 3 s. It then
    /// anchors MovePoints at the shooter's root position and finishes the state.
    /// </summary>
    private IEnumerator InitializeGame()
    {
      if ( _currentGameCamera == null )
      {
        _currentGameCamera = GameCamera.Instance;
      }

      _firstHit = true;
      _points = 0;
      _misses = 0;
      
      // The lambdas capture which character raised the event, so one handler can serve both sides.
      _leftCharacter.OnCharacterStateChanged += characterState =>
                                                {
                                                  OnCharacterStateChanged( characterState, _leftCharacter );
                                                };
      
      _rightCharacter.OnCharacterStateChanged += characterState =>
                                                 {
                                                   OnCharacterStateChanged( characterState, _rightCharacter );
                                                 };
      
      // The fruit holder cannot die, so hitting it only sets the shot flags and can never end the
      // round by itself.
      _rightCharacter.HealthComponent.SetImmortal( true );
      
      Listen();
      
      MenuController.Instance.ShowAppleShootingItems();
      MenuController.Instance.UpdateApplesCounter( 0 );
      MenuController.Instance.UpdateMissedCounter( 0 );
      
      _currentGameCamera.SetCameraPosition( _rightCharacter.CharacterTransform.position + new Vector3( 0f, 3f ) );
      _currentGameCamera.ChangeCameraSize( 1f );
      yield return new WaitForSeconds( 3f );
      
      _movePoints = new MovePoints( _leftCharacter.CharacterTransform.root.position );
      _isInitialized = true;
      
      OnInitialized?.Invoke();

      // Ends the init state, so WithNextState moves the machine into _lookForBattlefieldState.
      _gameModeStateMashine.FinishCurrentState();
    }

    /// <summary>
    /// The _hitFruit guard makes a fruit score at most once per shot, even if the projectile
    /// touches it repeatedly. A hit forces the result check, pays the fruit's money bonus, despawns
    /// the fruit and raises the points, score and streak.
    /// </summary>
    private void OnFruitHit( FruitHitMessage fruitHitMessage )
    {
      if ( !_hitFruit )
      {
        if ( _gameModeStateMashine.CurrentState != _checkResultState )
        {
          _gameModeStateMashine.ChangeState( _checkResultState );
        }
        
        CurrencyManager.Instance.AddCurrency( fruitHitMessage.FruitController.CurrentMoneyBonus, "Fruit" );
        
        _fruit.Despawn();
        AchievementManager.Instance.UpdateAchievemennt( "achievement_Fruitslayer", 1 );

        _points++;
        _totalScores = ( _totalScores ?? 0 ) + 1;
        
        MenuController.Instance.UpdateApplesCounter( _points );
        
        _hitFruit = true;
        _hitsStreak++;
      }
    }

    /// <summary>
    /// Acts only while the projectile is being tracked. A shot that a fruit, ground or body hit has
    /// already moved into the result check is therefore not resolved a second time.
    /// </summary>
    private void OnCurrentWeaponCompleted( WeaponCompleteMessage weaponCompletedMessage )
    {
      if ( _gameModeStateMashine.CurrentState == _lookForProjectileState )
      {
        if ( _gameModeStateMashine.CurrentState != _checkResultState )
        {
          if ( !_hitCharacter)
          {
            _missed = true;
          }
          _gameModeStateMashine.ChangeState( _checkResultState );
          Debug.Log( "Current weapon complete" );
        }
      }
    }
    
    /// <summary>
    /// A ground hit resolves the shot unless the shot is already being checked or has not been
    /// fired yet (waiting for input or aiming). It marks a miss whenever the fruit was not hit,
    /// whatever the current state.
    /// </summary>
    private void OnHitGround( GroundHitMessage groundHitMessage )
    {
      if ( _gameModeStateMashine.CurrentState != _checkResultState && _gameModeStateMashine.CurrentState != _waitForInputState 
                                                                 && _gameModeStateMashine.CurrentState != _characterAimState)
      {
        _gameModeStateMashine.ChangeState( _checkResultState );
      }

      if ( !_hitFruit )
      {
        _missed = true;
      }
    }
    
    /// <summary>
    /// A body hit on either character resolves the shot except while waiting for input or
    /// finishing.
    /// </summary>
    private void OnHitCharacter( BodyPartHitMessage message )
    {
      if ( _gameModeStateMashine.CurrentState != _checkResultState && _gameModeStateMashine.CurrentState != _waitForInputState
                                                                   && _gameModeStateMashine.CurrentState != _finishGameModeState )
      {
        _gameModeStateMashine.ChangeState( _checkResultState );
      }

      // With _hitCharacter set, WaitForResultState skips its own CreateFruit; the fruit is
      // recreated instead when the right character reports Idle.
      _hitCharacter = true;

      if ( !_hitFruit )
      {
        _missed = true;
      }
      
      _fruit.transform.SetParent( null ); // отцепляем фрукт
    }

    /// <summary>
    /// Waits delay seconds, then calls CreateFruit with its default state change, which hands
    /// control back to the player.
    /// </summary>
    public IEnumerator CreateFruitWithDelay( float delay, ICharacter character )
    {
      yield return new WaitForSeconds( delay );
      
      CreateFruit( character );
    }

    /// <summary>
    /// Despawns any existing fruit and registers it with GameItemsManager. It then finds the first
    /// child named Constants.Character.FruitPositionTransformName and spawns a random pooled prefab
    /// there, parented so it moves with the character. If no anchor is found, nothing is spawned
    /// and _fruit keeps the old reference.
    /// </summary>
    public void CreateFruit( ICharacter character, bool withChangeState = true )
    {
      if ( _fruit != null )
      { 
        _fruit.Despawn();
        FindObjectOfType<GameItemsManager>().RegisterItem( _fruit );
      }
      
      Transform fruitPosition = null;
      foreach ( Transform t in character.CharacterTransform.GetComponentsInChildren<Transform>() )
      {
        if ( t.name == Constants.Character.FruitPositionTransformName )
        {
          fruitPosition = t;
          break;
        }
      }

      var prefab = _fruitPrefabs[UnityEngine.Random.Range(0, _fruitPrefabs.Count)];
      
      if ( fruitPosition != null )
      {
        _fruit = PoolsManager.Spawn( prefab, fruitPosition.position, Quaternion.identity );
        _fruit.transform.SetParent( fruitPosition );
      }

      // The battlefield preview passes false, because that state advances through
      // FinishCurrentState instead.
      if ( withChangeState )
      {
        _gameModeStateMashine.ChangeState( _waitForInputState );
      }
    }


    /// <summary>
    /// Battlefield preview lasting about 5 s in total (1 + 3 + 1). It fast-moves the camera to the
    /// right character, locks the camera scale and places the first fruit without changing state.
    /// It then frames both characters and finishes the state, so WithNextState enters
    /// _waitForInputState.
    /// </summary>
    private IEnumerator ShowBattlefield()
    {
      yield return new WaitForSeconds( 1f );
      
      _currentGameCamera.SetTarget( new CameraTargetSettings( _rightCharacter.CharacterTransform,
                                                              new Vector3( 0f, 3f ) ), withFastMove: true );
      
      yield return new WaitForSeconds( 3f );
      
      _currentGameCamera.SetScaleLocked( true );
      
      CreateFruit( _rightCharacter, false );
      
      _currentGameCamera.SetTarget( new CameraTargetSettings( _leftCharacter.CharacterTransform.root, _rightCharacter.CharacterTransform.root, new Vector2( 0f, 3f ) ) );
      
      yield return new WaitForSeconds( 1f );
      
      _gameModeStateMashine.FinishCurrentState();
    }

    /// <summary>
    /// Started by the check-result state with time 3. It unbinds input and idles the shooter,
    /// waits, and only then evaluates the shot flags, so messages that arrive during the wait still
    /// count.
    /// </summary>
    private IEnumerator WaitForResultState( float time )
    {
      UserInputManager.Instance.BindControllable( null );
      _leftCharacter.ChangeCharacterState( CharacterState.Idle );
      
      yield return new WaitForSeconds( time );
      
      // Each award adds the achievement's reward to _totalCoinsReward, and several can fire for
      // one shot. For example, a first shot that hits both the fruit and the holder earns goodshot
      // and bullseye.
      if ( _hitFruit && _hitCharacter )
      {
        var achievementReward = AchievementManager.Instance.UpdateAchievemennt("achievement_goodshot", 1 );
        _totalCoinsReward += (int) achievementReward.Reward;
      }
      
      if ( _hitsStreak == 5 )
      {
        var achievementReward = AchievementManager.Instance.UpdateAchievemennt("achievement_SkillShot", 1 );
        _totalCoinsReward += (int) achievementReward.Reward;
      }

      // perfectshot requires that the fruit was hit and that no character was hit by the same
      // shot.
      if ( _hitFruit && !_hitCharacter )
      {
        var achievementReward = AchievementManager.Instance.UpdateAchievemennt("achievement_perfectshot", 1 );
        _totalCoinsReward += (int) achievementReward.Reward;
      }
      
      if ( _hitFruit && _firstHit )
      {
        var achievementReward = AchievementManager.Instance.UpdateAchievemennt("achievement_bullseye", 1 );
        AudioController.Instance.SoundsManager.PlayOnce("Bullseye", false);
        _totalCoinsReward += (int) achievementReward.Reward;
        _firstHit = false;
      }
      
      // A shot counts as a miss only when some handler set _missed and the fruit was not hit.
      if ( !_hitFruit && _missed )
      {
        _misses++;
        MenuController.Instance.UpdateMissedCounter( _misses );
      }

      // At the limit, if a buyback remains, the died panel opens. After a successful buyback the
      // fruit is recreated only when the holder was not hit, because a holder hit already triggers
      // the Idle respawn. With no buyback left, the round goes straight to finish.
      if ( _misses == _maxMissesForEnd )
      {
        if ( _currentBuybacksCount < _maxBuybacksCount )
        {
          if ( _hitCharacter )
          {
            StartCoroutine( WaitForRestoreTimer( false ) );
          }
          else
          {
            StartCoroutine( WaitForRestoreTimer( true ) );
          }
        }
        else
        {
          OnDiedFinished( false, false );
        }
      }
      else
      {
        // Below the limit, each fruit hit moves the shooter. For example, with _maxMoves 3, the
        // third hit in one direction resets the counter and flips _moveRight.
        if ( _hitFruit )
        {
          if ( !_moveRight )
          {
            _leftCharacter.CharacterTransform.root.position = _movePoints.GetLeftPointPosition();
          }
          else
          {
            _leftCharacter.CharacterTransform.root.position = _movePoints.GetRightPointPosition();
          }

          _currentMovesCount++;

          if ( _currentMovesCount == _maxMoves )
          {
            _currentMovesCount = 0;
            _moveRight = !_moveRight;
          }
        }
      }

      // The normal respawn is skipped at the miss limit (the buyback path handles it), after a
      // holder hit (the Idle respawn handles it) and once finishing has begun.
      if ( _misses != _maxMissesForEnd && !_hitCharacter && _gameModeStateMashine.CurrentState != _finishGameModeState )
      {
        CreateFruit( _rightCharacter );
      }

      // Clears the per-shot flags; this must come after every check above, because those checks
      // read them.
      _missed = false;
      _hitFruit = false;
      _hitCharacter = false;
      _firstHit = false;
    }

    /// <summary>
    /// Shows the died panel and sends its callback to OnDiedFinished. The callback clears itself on
    /// first use, so any later report from the panel is ignored.
    /// </summary>
    private IEnumerator WaitForRestoreTimer( bool withCreateFruit )
    {
      DiedPanelHelper diedPanel = MenuController.Instance.ShowDiedPanel( false );
      
      diedPanel.OnDiedFinished = buybackSuccess =>
                                 {
                                   diedPanel.OnDiedFinished = null;
                                   OnDiedFinished( buybackSuccess, withCreateFruit );
                                 };
      yield return new WaitForSeconds( 5f);
    }
    
    /// <summary>
    /// A successful buyback uses up one allowance and resets the misses to 0. Otherwise the machine
    /// enters the finish state, whose OnEnter starts FinishFlow.
    /// </summary>
    private void OnDiedFinished( bool buybackSuccess, bool withCreateFruit )
    {
      if ( buybackSuccess )
      {
        _currentBuybacksCount++;
        _misses = 0;
        MenuController.Instance.UpdateMissedCounter( _misses );

        if ( withCreateFruit )
        {
          StartCoroutine( BuybackSuccess() );
        }
      }
      else
      {
        _gameModeStateMashine.ChangeState( _finishGameModeState );
      }
    }

    /// <summary>
    /// After a 1 s delay, CreateFruit places a new fruit and returns the machine to waiting for
    /// input.
    /// </summary>
    private IEnumerator BuybackSuccess()
    {
      yield return new WaitForSeconds( 1f );
      
      CreateFruit( _rightCharacter );
    }

    /// <summary>
    /// Normal ending: it unbinds input and shows the shooter idle for 3 s. It then despawns the
    /// fruit, destroys both characters, hides the apple UI, records the shooter as
    /// RewardedCharacter and adds the sniper reward. _isFinished is set last, so anyone polling
    /// IsFinished sees the rewards already in place.
    /// </summary>
    private IEnumerator FinishFlow()
    {
      UserInputManager.Instance.BindControllable( null );
      _currentGameCamera.SetScaleLocked( false );
      
      _currentGameCamera.SetTarget( new CameraTargetSettings( _leftCharacter.CharacterTransform.root, new Vector2( 0f, 2f ) ), withFastMove: true );
      _leftCharacter.HideWeapon();
      _leftCharacter.SetCharacterFace( FaceStateType.Idle );
      _leftCharacter.PlayAnimation( AnimationState.Idle1 );
      
      yield return new WaitForSeconds( 3f );
      
      if ( _fruit != null )
      {
        _fruit.Despawn();
      }
      
      _leftCharacter?.SelfDestroy();
      _rightCharacter?.SelfDestroy();
      
      MenuController.Instance.HideAppleShootingItems();
      
      RewardedCharacter = FirstSelectedCharacterData;
      
      var achievementReward = AchievementManager.Instance.UpdateAchievemennt( "achievement_sniper", 1 );
      _totalCoinsReward += (int) achievementReward.Reward;
      
      _isWinner = true;
      _isFinished = true;
    }
    
    /// <summary>
    /// Immediate teardown used by Finish: no waits and no achievements, the rewards screen is
    /// turned off, and _isWinner is left unchanged.
    /// </summary>
    private void FastFinish()
    {
      _showRewardsScreen = false;
      
      MenuController.Instance.FastHideAllGameMessages();
      UserInputManager.Instance.BindControllable( null );
      _currentGameCamera.SetTarget( null );
      _currentGameCamera.SetScaleLocked( false );
      
      MenuController.Instance.HideAppleShootingItems();
      MenuController.Instance.HideHealthBars();
      
      if ( _fruit != null )
      {
        _fruit.Despawn();
      }
      
      _leftCharacter?.SelfDestroy();
      _rightCharacter?.SelfDestroy();
      
      _isFinished = true;
    }

    /// <summary>
    /// Builds the states in reverse order so that each WithNextState successor exists before it is
    /// referenced. Only init and battlefield have successors; every other transition is an explicit
    /// ChangeState call from the message and character-state handlers.
    /// </summary>
    private void InitStateMashine()
    {
      _gameModeStateMashine          = new Assets.Scripts.Utils.StateMashine.StateMashine();
      _finishGameModeState           = new FinishGameState();
      _finishGameModeState.OnEnter   += () =>
                                        {
                                          StartCoroutine( FinishFlow() );
                                        };
      _checkResultState              = new CheckResultState();
      _checkResultState.OnEnter      += () =>
                                        {
                                          StartCoroutine( WaitForResultState( 3f ) );
                                        };
      _lookForProjectileState        = new LookForProjectileState();
      // Runs on each Execute while the projectile state is current, so the projectile position is
      // polled every tick.
      _lookForProjectileState.OnExecute   += () =>
                                        {
                                          CheckProjectilePosition();
                                        };
      _characterAimState           = new CharacterAimState();
      _characterAimState.OnEnter   += () =>
                                        {
                                          if ( _isFirstShot )
                                          {
                                            _isFirstShot = false;
                                            _currentCharacter.ShowWeapon();
                                          }
                                        };
      _waitForInputState           = new WaitForInputState();
      // Every turn re-enables shooting, equips a fresh weapon and binds input to
      // _currentCharacter, which is only ever assigned _leftCharacter.
      _waitForInputState.OnEnter   += () =>
                                        { 
                                          _currentCharacter.CanShoot = true;
                                          _leftCharacter.ChangeCharacterState( CharacterState.Idle );
                                          EquipRandomWeapon();
                                          UserInputManager.Instance.BindControllable( _currentCharacter as IControllable );
                                          _currentCharacter.ShowWeapon();
                                        };
      _lookForBattlefieldState       = new LookForBattlefieldState().WithNextState( _waitForInputState );
      _lookForBattlefieldState.OnEnter += () =>
                                          {
                                            StartCoroutine( ShowBattlefield() );
                                          };
      _initState                     = new InitState().WithNextState( _lookForBattlefieldState );
      _initState.OnEnter             += () =>
                                        {
                                          StartCoroutine( InitializeGame() );
                                        };
    }

    /// <summary>
    /// Ends the shot once the projectile's x is more than 7 units beyond the fruit's x, counting a
    /// miss unless the fruit was hit. For example, with the fruit at 10 and the projectile at 17.5,
    /// the difference is 7.5.
    /// </summary>
    private void CheckProjectilePosition()
    {
      if ( _currentCharacter.CurrentWeaponProjectile != null )
      {
        Transform projectile;
        projectile = _currentCharacter.CurrentWeaponProjectile;
        var isLeftSide = true;
        
        if ( isLeftSide )
        {
          var position = projectile.position.x - _fruit.transform.position.x;
          if ( position > 7f )
          {
            if ( !_hitFruit )
            {
              _missed = true;
            }
            
            _gameModeStateMashine.ChangeState( _checkResultState );
          }
        }
        else
        {
          if ( projectile.position.x - _fruit.transform.position.x < -7f )
          {
            if ( !_hitFruit )
            {
              _missed = true;
            }
            
            _gameModeStateMashine.ChangeState( _checkResultState );
          }
        }
      }
    }
    
    /// <summary>
    /// When the right character returns to Idle, it is snapped back to its spawn point and, unless
    /// initializing or finishing, the fruit respawns 0.5 s later. When the shooter starts aiming,
    /// the aim state is entered. When it starts Shooting or WaitForSkill, projectile tracking
    /// begins and further shots are blocked until the next input state.
    /// </summary>
    private void OnCharacterStateChanged( CharacterState characterState, ICharacter character )
    {
      if ( character == _rightCharacter )
      {
        if ( characterState == CharacterState.Idle )
        {
          _rightCharacter.CharacterTransform.position = _rightCharacterPosition;
          Debug.Log( _gameModeStateMashine.CurrentState );
          if ( _gameModeStateMashine.CurrentState != _finishGameModeState && _gameModeStateMashine.CurrentState != _initState )
          {
            StartCoroutine( CreateFruitWithDelay( 0.5f, _rightCharacter ) );
          }
        }
      }
      
      if ( character == _currentCharacter )
      {
        if ( characterState == CharacterState.Aiming )
        {
          _gameModeStateMashine.ChangeState( _characterAimState );
        }

        if ( characterState == CharacterState.Shooting || characterState == CharacterState.WaitForSkill )
        {
          _gameModeStateMashine.ChangeState( _lookForProjectileState );
          _currentCharacter.CanShoot = false;
        }
      }
    }

    /// <summary>
    /// Must be called before Execute does anything. It picks a random apple-shooting spawn pair
    /// from the scene's Map, builds the state machine and spawns the player's character on the
    /// left. The right character is created only when enemyCharacter is given. Finally it enters
    /// the init state, which starts InitializeGame.
    /// </summary>
    public void Init( CharacterData selectedCharacter, CharacterData enemyCharacter = null )
    {
      if ( _gameDataBase == null )
      {
        _gameDataBase = GameDataBase.Instance;
      }

      PointsPair pointsPair = null;
      _currentMap = FindObjectOfType<Map>();
      pointsPair = _currentMap.GetRandomSpawnPointsPairForAppleShooting();
      
      InitStateMashine();

      _leftCharacterData = selectedCharacter;
      var leftCharacterObject = Instantiate( selectedCharacter.Prefab, pointsPair.LeftPoint.position, Quaternion.identity );
      leftCharacterObject.tag = "Player_1";
      _leftCharacter = leftCharacterObject.GetComponent<ICharacter>();
      _currentCharacter = _leftCharacter;
      _leftCharacter.SetCharacterDirection( true );
      _leftCharacter.SetCharacterColliding( false );
      _leftCharacter.PlayAnimation( AnimationState.Idle1 );
      _leftCharacter.EnableSpecialBetweenShoots( true );
      
      if ( enemyCharacter != null )
      {
        _rightCharacterPosition = pointsPair.RightPoint.position;
        var rightCharacterObject = Instantiate( enemyCharacter.Prefab, pointsPair.RightPoint.position, Quaternion.identity );
        rightCharacterObject.tag = "Player_2";
        _rightCharacter = rightCharacterObject.GetComponent<ICharacter>();
        _rightCharacter.SetCharacterDirection( false );
        _rightCharacter.EnablePostionCorrection( false );
        _rightCharacter.PlayAnimation( AnimationState.Idle );
      }
      
      _gameModeStateMashine.ChangeState( _initState );
    }

    /// <summary>
    /// Instantiates a new weapon object each turn and equips it on the shooter; nothing happens if
    /// the database has no weapon list.
    /// </summary>
    private void EquipRandomWeapon()
    {
      if ( _gameDataBase.Data.Weapons != null )
      {
        WeaponData weaponData;
        if ( string.IsNullOrEmpty( _specifiedWeaponId ) )
        {
          var random = UnityEngine.Random.Range( 0, _gameDataBase.Data.Weapons.Count );
          while ( random == _randomWeaponIndex && _gameDataBase.Data.Weapons.Count > 1 )
          {
            random = UnityEngine.Random.Range( 0, _gameDataBase.Data.Weapons.Count );
          }
          _randomWeaponIndex = random;
          weaponData = _gameDataBase.Data.Weapons[random];
        }
        else
        {
          weaponData = _gameDataBase.Data.Weapons.Find( w => w.Id == _specifiedWeaponId );
        }
        if ( weaponData != null )
        {
          var weapon = Instantiate( weaponData.Prefab ).GetComponent<IWeapon>();
          _leftCharacter.EquipWeapon( weapon );
        }
      }
    }
    
    /// <summary>
    /// Does nothing until Init has built the state machine.
    /// </summary>
    public void Execute()
    {
      if ( _gameModeStateMashine != null )
      {
        _gameModeStateMashine.Execute();
      }
    }

    /// <summary>
    /// Stops every coroutine on this component, including result checks, delayed fruit and
    /// FinishFlow, before the immediate teardown.
    /// </summary>
    public void Finish( bool fastFinish = true )
    {
      StopAllCoroutines();
      FastFinish();
    }
    
    public void Listen()
    {
      MessagesManager.StartListening( this );
    }

    /// <summary>
    /// Routes each bus message to the matching shot handler according to its runtime type.
    /// </summary>
    public void OnMessage( IMessageParameter parameter )
    {
      if ( parameter is BodyPartHitMessage message )
      {
        OnHitCharacter( message );
      }

      if ( parameter is GroundHitMessage groundHitMessage )
      {
        OnHitGround( groundHitMessage );
      }

      if ( parameter is FruitHitMessage fruitHitMessage )
      {
        OnFruitHit( fruitHitMessage );
      }

      if ( parameter is WeaponCompleteMessage weaponCompleteMessage )
      {
        OnCurrentWeaponCompleted( weaponCompleteMessage );
      }
    }

    public void StopListening()
    {
      MessagesManager.StopListening( this );
    }

    /// <summary>
    /// Unsubscribes from MessagesManager when this object is destroyed, for example through
    /// GameModesContainer.DestroyGameMode.
    /// </summary>
    private void OnDestroy()
    {
      StopListening();
    }
  }
}
