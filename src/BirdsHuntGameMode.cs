/*
 * Runs a timed bird-shooting round for one character. Init spawns the character and starts a state
 * machine that moves from init to a battlefield camera pass and then to waiting for input; after
 * that, each shot cycles through aim, check result and back to input. Execute, which the caller
 * drives every frame, ticks that machine and a countdown timer. While running, the timer spawns
 * birds or bonuses on an interval; when it runs out, it offers one extra-time buyback through the
 * died panel or ends the round. Hit messages arriving through OnMessage add dove score, timer
 * seconds and coins. Finish tears down at once without rewards, whereas the finish state's
 * FinishFlow pays achievement rewards first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Events;
using Scripts.UI.Options;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.Utils.StateMashine;
using Assets.Scripts.WeaponModule;
using Achievements;
using BirdsModule;
using CameraModule;
using CharacterModule;
using CharacterModule.Enums;
using CharacterModule.Interfaces;
using GameEnvironment.GameMap;
using GameManagment;
using GameManagment.GameModeModule.Enums;
using InputModule;
using InputModule.Interfaces;
using Purchases;
using QuickPool;
using UnityEngine;
using Random = UnityEngine.Random;
using AnimationState = CharacterModule.AnimationState;

/// <summary>
/// Callers must call Init before Execute, because Execute and the state handlers use the character
/// and state machine that Init creates.
/// </summary>
public class BirdsHuntGameMode : MonoBehaviour, GameModeModule.Interfaces.IGameMode, IMessageListener
{
    [SerializeField]
    private GameModeType _gameModeType;
    [SerializeField]
    private string _specifiedWeaponId;
    [SerializeField]
    private bool _showRewardsScreen;
    /// <summary>
    /// Remaining round seconds; InitializeGame overwrites any inspector value with
    /// _timerStartValue, and RestoreTime later sets it to 30.
    /// </summary>
    [SerializeField]
    private float _currentTimerValue;
    [SerializeField]
    private float _timerStartValue;
    /// <summary>
    /// Delay WaitForSkill holds after each shot before input is handed back.
    /// </summary>
    [SerializeField]
    private float _timeSecondsBetweenShoots = 3f;
    [SerializeField]
    private GameObject _bordersGameObject;
    [SerializeField]
    private GameObject[] _birdPrefabs;
    [SerializeField]
    private GameObject _timeBonusPrefab;
    [SerializeField]
    private GameObject _moneyBonusPrefab;
    [SerializeField]
    private float _spawnInterval = 2f;
    /// <summary>
    /// The two bonus chances are cumulative thresholds on one roll in Spawn: with 0.1 and 0.1, a
    /// roll up to 0.1 gives a time bonus, up to 0.2 a money bonus, and the remaining 80% a bird.
    /// </summary>
    [SerializeField]
    private float _timeBonusSpawnChance = 0.1f;
    [SerializeField]
    private float _moneyBonusSpawnChance = 0.1f;
    /// <summary>
    /// Passed unchanged to every spawned item's BirdController.Initialize together with the cached
    /// border x positions.
    /// </summary>
    [SerializeField]
    private float _usingScreenPercentage = 0.5f;
    /// <summary>
    /// Seconds since the last spawn, compared against _spawnInterval in UpdateTimer.
    /// </summary>
    private float _currentTimeToSpawn;
    /// <summary>
    /// Compared with _maxBuybacksCount, so with the value 1 the player gets one extra-time offer
    /// per round.
    /// </summary>
    private int _currentBuybacksCount;
    private float _globalLeftBorderXPosition;
    private float _globalRightBorderXPosition;
    private int _itemsHitCount;
    /// <summary>
    /// Every spawned bird and bonus, used to freeze them and to despawn them in Clear; items leave
    /// this list only through Clear.
    /// </summary>
    private List<GameObject> _birdsItems = new List<GameObject>();
    private CharacterData _leftCharacterData;
    [SerializeField]
    private CharacterData _rightCharacterData;
    private ICharacter _currentCharacter;
    private GameCamera _currentGameCamera;
    private Map _currentMap;
    private int _maxBuybacksCount = 1;
    /// <summary>
    /// Projectile of the round's first shot; a hit with it earns the bullseye achievement. It is
    /// cleared after that hit or when input is next enabled.
    /// </summary>
    private ProjectileController _firstProjectile;
    private bool _isFinished;
    private bool _isInitialized;
    private bool _isWinner;
    private bool _isFirstShoot = true;
    /// <summary>
    /// Gates both the countdown and spawning; it is false until the battlefield pass ends and while
    /// the extra-time offer is open.
    /// </summary>
    private bool _updateTimer;
    private GameDataBase _gameDataBase;
    private CurrencyManager _currencyManager;
    private List<AnimationState> _animations;
    private StateMashine _gameModeStateMashine;
    private IState _initState;
    private IState _lookForBattlefieldState;
    private IState _waitForInputState;
    private IState _waitForResualtState;
    private IState _characterAimState;
    private IState _finishState;
    private int _totalCoinsReward;
    /// <summary>
    /// Stays null until the first dove hit, and the UI and reward code read it as 0 until then.
    /// </summary>
    private int? _totalScores;
    /// <summary>
    /// Starts at -1 so the first weapon roll never counts as a repeat.
    /// </summary>
    private int _randomWeaponIndex = -1;

    public bool ShowRewardsScreen => _showRewardsScreen;

    public int TotalCoinsReward => _totalCoinsReward;

    public int? TotalScores => _totalScores;

    public bool IsFinished => _isFinished;

    public bool IsInitialized => _isInitialized;

    public bool IsWin => _isWinner;
    
    public bool IsFatalityTime => false;

    public CharacterData FirstSelectedCharacterData => _leftCharacterData;

    public CharacterData SecondSelectedCharacterData => _rightCharacterData;

    public bool IsEndedWithFatalityHit => false;

    public GameModeType GameModeType => _gameModeType;

    public CharacterData RewardedCharacter { get; private set; }

    public Action OnInitialized { get; set; }

    private Transform _leftBorder;
    private Transform _rightBorder;

    /// <summary>
    /// Entered through the init state. It primes timers, the UI, borders and message listening.
    /// After 3 seconds it marks the mode initialized and finishes the state, which Init chained to
    /// the battlefield state.
    /// </summary>
    private IEnumerator InitializeGame()
    {
        if (_currentGameCamera == null)
        {
            _currentGameCamera = GameCamera.Instance;
        }

        // Priming the accumulator with a full interval makes UpdateTimer spawn on its very first
        // running frame.
        _currentTimeToSpawn = _spawnInterval;
        _currentTimerValue = _timerStartValue;

        _currencyManager = CurrencyManager.Instance;

        // Celebration animations, one of which is picked at random after each shot in
        // OnCharacterStateChanged.
        _animations = new List<AnimationState>();
        _animations.Add(AnimationState.Greeting);
        _animations.Add(AnimationState.Happy);
        _animations.Add(AnimationState.Idle1);
        _animations.Add(AnimationState.Victory);

        PlaceBorders();
        Listen();

        // The lambda reads the field when it fires, so state changes are routed to
        // OnCharacterStateChanged for whichever character is current.
        _currentCharacter.OnCharacterStateChanged += (characterState) => { OnCharacterStateChanged(characterState, _currentCharacter); };

        Scripts.UI.Menu.MenuController.Instance.UpdateBirdsCounter(0);
        Scripts.UI.Menu.MenuController.Instance.ShowBirdsHuntItems();
        Scripts.UI.Menu.MenuController.Instance.InitTimer();

        TimeSpan remainTime = TimeSpan.FromSeconds(_currentTimerValue);
        Scripts.UI.Menu.MenuController.Instance.UpdateTimer(remainTime);

        _isFirstShoot = true;

        _currentGameCamera.SetCameraPosition(_currentCharacter.CharacterTransform.position + new Vector3(0f, 5f));
        _currentGameCamera.ChangeCameraSize(1f, false);

        yield return new WaitForSeconds(3f);

        _isInitialized = true;

        OnInitialized?.Invoke();

        _gameModeStateMashine.FinishCurrentState();

        yield return new WaitForSeconds(0.5f);

        if (_currentCharacter != null)
        {
            _currentCharacter.PlayAnimation(AnimationState.Jump).SetNextAnimationAfterCurrent(AnimationState.Idle1);
        }
    }

    /// <summary>
    /// Centres the border object on the character and puts each border half the camera's maximum
    /// width plus a margin away. For example, a 20-unit camera width and a 0.5 collider width give
    /// a margin of 2.5 and borders at -12.5 and +12.5. The resulting world x values are cached for
    /// spawned items.
    /// </summary>
    private void PlaceBorders()
    {
        if (_bordersGameObject != null)
        {
            Debug.Log("place borders");

            _bordersGameObject.transform.position = _currentCharacter.CharacterTransform.position;

            // Both children are looked up once by name; only the left one is checked, so both must
            // exist together.
            if (_leftBorder == null)
            {
                _leftBorder = _bordersGameObject.transform.Find("LeftBorder");
                _rightBorder = _bordersGameObject.transform.Find("RightBorder");
            }

            float offScreenMargin = _leftBorder.GetComponent<BoxCollider2D>().size.x * 5;

            float distance = _currentGameCamera.GetMaxCameraWidthInUnits() / 2f + offScreenMargin;
            _leftBorder.localPosition = new Vector3(-distance, 0f, 0f);
            _rightBorder.localPosition = new Vector3(distance, 0f, 0f);

            _globalLeftBorderXPosition = _leftBorder.transform.position.x;
            _globalRightBorderXPosition = _rightBorder.transform.position.x;
        }
    }

    private void OnHitBorder(BorderHitMessage borderHitMessage)
    {

    }

    public void StartSpawner()
    {

    }

    public void StopSpawner()
    {

    }

    /// <summary>
    /// Returns every tracked item to the pool and unregisters it from GameItemsManager; destroyed
    /// entries are skipped, and the list is emptied afterwards.
    /// </summary>
    public void Clear()
    {
        if (_birdsItems != null && _birdsItems.Any())
        {
            foreach (var bird in _birdsItems)
            {
                if (bird != null)
                {
                    bird.Despawn();
                    FindObjectOfType<GameItemsManager>().UnregisterItem(bird);
                }
            }
            _birdsItems.Clear();
        }
    }

    /// <summary>
    /// Called from UpdateTimer each spawn interval. It re-places the borders so they follow the
    /// character and camera, then rolls which kind of item to spawn.
    /// </summary>
    public void Spawn()
    {
        // A null border means PlaceBorders never found it, for example when there is no border
        // object, so the cached positions are left as they are.
        if (_leftBorder != null)
        {
            PlaceBorders();
        }

        float randomValue = Random.Range(0f, 1f);

        GameObject itemToSpawn;

        if (randomValue <= _timeBonusSpawnChance)
        {
            itemToSpawn = SpawnTimeBonus();
        }
        else if (randomValue <= _timeBonusSpawnChance + _moneyBonusSpawnChance)
        {
            itemToSpawn = SpawnMoneyBonus();
        }
        else
        {
            itemToSpawn = SpawnBird();
        }

        // Every bird and bonus prefab must carry a BirdController, or this line fails.
        itemToSpawn.GetComponent<BirdController>().Initialize(_usingScreenPercentage, _globalLeftBorderXPosition, _globalRightBorderXPosition);
    }

    /// <summary>
    /// Chooses one bird prefab uniformly at random. Like the two bonus spawners, it registers the
    /// pooled object with GameItemsManager and tracks it for freezing and clearing.
    /// </summary>
    public GameObject SpawnBird()
    {
        int index = Random.Range(0, _birdPrefabs.Length);

        var bird = PoolsManager.Spawn(_birdPrefabs[index], Vector3.zero, Quaternion.identity);
        FindObjectOfType<GameItemsManager>().RegisterItem(bird);
        _birdsItems.Add(bird);
        return bird;
    }

    public GameObject SpawnTimeBonus()
    {
        var timeBonus = PoolsManager.Spawn(_timeBonusPrefab, Vector3.zero, Quaternion.identity);
        FindObjectOfType<GameItemsManager>().RegisterItem(timeBonus);
        _birdsItems.Add(timeBonus);
        return timeBonus;
    }

    public GameObject SpawnMoneyBonus()
    {
        var moneyBonus = PoolsManager.Spawn(_moneyBonusPrefab, Vector3.zero, Quaternion.identity);
        FindObjectOfType<GameItemsManager>().RegisterItem(moneyBonus);
        _birdsItems.Add(moneyBonus);
        return moneyBonus;
    }

    /// <summary>
    /// Every hit counts in _itemsHitCount, but only doves raise the score. Time and money bonuses
    /// come from the hit item's controller, so a plain bird can still carry them.
    /// </summary>
    private void OnHit(BirdHitMessage birdHitMessage)
    {
        _itemsHitCount++;

        if (birdHitMessage.BirdController.BirdType == BirdsModule.Enums.BirdType.Dove)
        {
            _totalScores = (_totalScores ?? 0) + 1;

            AchievementManager.Instance.UpdateAchievemennt("achievement_GreatHunt", 1);
        }

        Scripts.UI.Menu.MenuController.Instance.UpdateBirdsCounter(_totalScores ?? 0);

        if (birdHitMessage.BirdController.CurrentTimeBonus > 0)
        {
            Scripts.UI.Menu.MenuController.Instance.BlinkTimer();
        }

        _currentTimerValue += birdHitMessage.BirdController.CurrentTimeBonus;
        _totalCoinsReward += birdHitMessage.BirdController.CurrentMoneyBonus;

        if (_currencyManager != null)
        {
            _currencyManager.AddCurrency(birdHitMessage.BirdController.CurrentMoneyBonus, "Bird");
        }

        // Pays the bullseye reward at most once per round, since the reference is dropped after
        // the first hit with the opening projectile.
        if (_firstProjectile != null && birdHitMessage.ProjectileController == _firstProjectile)
        {
            AudioController.Instance.SoundsManager.PlayOnce("Bullseye", false);

            var achievement = AchievementManager.Instance.UpdateAchievemennt("achievement_bullseye", 1);
            _totalCoinsReward += (int)achievement.Reward;

            _firstProjectile = null;
        }
    }

    /// <summary>
    /// Runs as the battlefield state. It gives the camera a close pass, then a wider view with the
    /// countdown. After 6 seconds in total it starts the timer, locks camera scale and finishes the
    /// state, moving on to waiting for input.
    /// </summary>
    private IEnumerator ShowBattlefield()
    {
        yield return new WaitForSeconds(1f);
        _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0f, 1f)), true, false);
        yield return new WaitForSeconds(2f);
        Scripts.UI.Menu.MenuController.Instance.ShowBirdHuntCountdown();
        _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0f, 5f, 0f)), false, true);
        yield return new WaitForSeconds(3f);
        _updateTimer = true;
        _currentGameCamera.SetScaleLocked(true);

        _gameModeStateMashine.FinishCurrentState();
    }

    /// <summary>
    /// Started on entering the check-result state after a shot. Input returns only if the machine
    /// is still in that state when the delay and any timer pause are over.
    /// </summary>
    private IEnumerator WaitForSkill()
    {
        yield return new WaitForSeconds(_timeSecondsBetweenShoots);
        // While the timer is stopped (the extra-time offer), input waits until RestoreTime starts
        // it again.
        while (!_updateTimer) yield return null;
        if (_gameModeStateMashine.CurrentState == _waitForResualtState && _gameModeStateMashine.CurrentState != _waitForInputState)
        {
            _gameModeStateMashine.ChangeState(_waitForInputState);
        }
    }

    /// <summary>
    /// Finish-state flow after time runs out with no buyback. It removes control and plays a happy
    /// animation, then after 3 seconds tears down and adds the hunter achievement reward. It
    /// reports a win every time.
    /// </summary>
    private IEnumerator FinishFlow()
    {
        UserInputManager.Instance.BindControllable(null);

        _currentGameCamera.SetScaleLocked(false);
        _currentGameCamera.SetTarget(new CameraTargetSettings(_currentCharacter.CharacterTransform.root, new Vector3(0f, 2f, 0f), false, 0.7f), true, false);
        _currentCharacter.HideWeapon();
        _currentCharacter.ChangeCharacterState(CharacterState.Idle);
        _currentCharacter.SetCharacterFace(FaceStateType.Idle);
        _currentCharacter.PlayAnimation(AnimationState.Happy).SetNextAnimationAfterCurrent(AnimationState.Idle1);

        yield return new WaitForSeconds(3f);

        RewardedCharacter = FirstSelectedCharacterData;
        _isWinner = true;
        _currentGameCamera.SetTarget(null, false, false);
        StopSpawner();
        Clear();
        _currentCharacter?.SelfDestroy();
        Scripts.UI.Menu.MenuController.Instance.HideBirdsHuntItems();
        var achievement = AchievementManager.Instance.UpdateAchievemennt("achievement_hunter", 1);

        // The trick-shot reward needs exactly 15 doves, so a score of 16 or more does not earn it.
        if (_totalScores == 15)
        {
            var trickshot = AchievementManager.Instance.UpdateAchievemennt("achievement_TrickShot", 1);
            _totalCoinsReward += (int)trickshot.Reward;
        }
        _totalCoinsReward += (int)achievement.Reward;

        _isFinished = true;
    }

    /// <summary>
    /// Immediate teardown used by Finish: no rewards screen and no achievement payouts.
    /// </summary>
    private void FastFinish()
    {
        _currentGameCamera.SetScaleLocked(false);
        Scripts.UI.Menu.MenuController.Instance.FastHideAllGameMessages();
        _currentCharacter.HideWeapon();
        _showRewardsScreen = false;
        Scripts.UI.Menu.MenuController.Instance.HideBirdsHuntItems();
        UserInputManager.Instance.BindControllable(null);
        _currentGameCamera.SetTarget(null, false, false);

        StopSpawner();
        Clear();

        Scripts.UI.Menu.MenuController.Instance.HideHealthBars();

        _currentCharacter?.SelfDestroy();

        _isFinished = true;
    }

    /// <summary>
    /// Builds every state and hooks its enter handlers. States are created in an order where each
    /// one is built before a state that chains to it with WithNextState. The aim state has no
    /// handlers and only marks that the character is aiming.
    /// </summary>
    private void InitStateMashine()
    {
        _gameModeStateMashine = new StateMashine(false);

        _finishState = new FinishGameState();
        _finishState.OnEnter += () => { StartCoroutine(FinishFlow()); };

        _waitForResualtState = new CheckResultState();
        _waitForResualtState.OnEnter += () => { StartCoroutine(WaitForSkill()); };

        _characterAimState = new CharacterAimState();

        _waitForInputState = new WaitForInputState();
        // Each turn re-arms the character with a freshly rolled weapon and binds input again.
        _waitForInputState.OnEnter += () =>
        {
            Debug.Log("Wait for input state onenter");
            _currentCharacter.CanShoot = true;
            _currentCharacter.ChangeCharacterState(CharacterState.Idle);
            EquipRandomWeapon();
            _currentCharacter.ShowWeapon();

            UserInputManager.Instance.BindControllable(_currentCharacter as IControllable);

            // Dropping the reference here limits the bullseye to the first shot hitting before the
            // next turn starts.
            if (_firstProjectile != null)
            {
                _firstProjectile = null;
            }
        };

        _lookForBattlefieldState = new LookForBattlefieldState().WithNextState(_waitForInputState);
        _lookForBattlefieldState.OnEnter += () => StartCoroutine(ShowBattlefield());

        _initState = new InitState();
        _initState.OnEnter += () => StartCoroutine(InitializeGame());
        _initState.OnExit += () => { };
    }

    /// <summary>
    /// Each running frame subtracts frame time and spawns whenever the accumulator reaches the
    /// interval. Once the timer goes below zero it stops the timer, removes control and freezes all
    /// items. It then offers the buyback if one remains, or goes straight to OnDiedFinished(false).
    /// </summary>
    private void UpdateTimer()
    {
        if (_updateTimer)
        {
            if (_currentTimerValue >= 0f)
            {
                _currentTimerValue -= Time.deltaTime;

                _currentTimeToSpawn += Time.deltaTime;

                if (_currentTimeToSpawn >= _spawnInterval)
                {
                    Spawn();
                    _currentTimeToSpawn = 0f;
                }
            }
            else
            {
                UserInputManager.Instance.BindControllable(null);
                _updateTimer = false;
                SetStateForBirds(false);

                if (_currentBuybacksCount < _maxBuybacksCount)
                {
                    StartCoroutine(WaitForRestoreTimer());
                }
                else
                {
                    OnDiedFinished(false);
                }
            }

            // Also runs on the frame the timer stops, so the UI can receive a slightly negative
            // span.
            TimeSpan remainTime = TimeSpan.FromSeconds(_currentTimerValue);
            Scripts.UI.Menu.MenuController.Instance.UpdateTimer(remainTime);
        }
    }

    /// <summary>
    /// Shows the died panel; its callback reports whether the extra time was bought and passes that
    /// to OnDiedFinished.
    /// </summary>
    private IEnumerator WaitForRestoreTimer()
    {
        Scripts.UI.InGame.DiedPanel.DiedPanelHelper diedPanel = Scripts.UI.Menu.MenuController.Instance.ShowDiedPanel(false);

        diedPanel.OnDiedFinished = (buybackSuccess) =>
        {
            diedPanel.OnDiedFinished -= OnDiedFinished;
            OnDiedFinished(buybackSuccess);
        };

        yield return new WaitForSeconds(5f);
    }

    /// <summary>
    /// A successful buyback is counted and restores time; otherwise the machine enters the finish
    /// state. The Unity null check skips this when the component is already destroyed by the time
    /// the panel answers.
    /// </summary>
    private void OnDiedFinished(bool buybackSuccess)
    {
        if (buybackSuccess)
        {
            _currentBuybacksCount++;

            StartCoroutine(RestoreTime());
        }
        else
        {
            if (this != null)
            {
                _gameModeStateMashine.ChangeState(_finishState);
            }
        }
    }

    /// <summary>
    /// After a 3-second countdown, returns control and grants a fixed 30 seconds, then unfreezes
    /// items.
    /// </summary>
    private IEnumerator RestoreTime()
    {
        Scripts.UI.Menu.MenuController.Instance.ShowBirdHuntCountdown();

        yield return new WaitForSeconds(3f);

        UserInputManager.Instance.BindControllable(_currentCharacter as IControllable);
        _currentTimerValue = 30f;
        _updateTimer = true;
        SetStateForBirds(true);
    }

    /// <summary>
    /// Freezes items when move is false; each tracked item must still have a BirdController.
    /// </summary>
    private void SetStateForBirds(bool move)
    {
        for (int i = 0; i < _birdsItems.Count; i++)
        {
            _birdsItems[i].GetComponent<BirdController>().SetFreezeState(!move);
        }
    }

    /// <summary>
    /// Aiming moves the machine to the aim state. Shooting records the first projectile, moves from
    /// aim to check result, plays a random celebration and blocks further shots until input is
    /// enabled again.
    /// </summary>
    private void OnCharacterStateChanged(CharacterState characterState, ICharacter character)
    {
        if (character == _currentCharacter)
        {
            if (characterState == CharacterState.Aiming)
            {
                _gameModeStateMashine.ChangeState(_characterAimState);
            }

            if ((characterState == CharacterState.Shooting || characterState == CharacterState.WaitForSkill))
            {
                if (_isFirstShoot)
                {
                    _firstProjectile = _currentCharacter.CurrentWeaponProjectile.GetComponent<ProjectileController>();
                    _isFirstShoot = false;
                }

                if (_gameModeStateMashine.CurrentState == _characterAimState && _gameModeStateMashine.CurrentState != _waitForResualtState)
                {
                    _gameModeStateMashine.ChangeState(_waitForResualtState);
                }

                AnimationState state = _animations[Random.Range(0, _animations.Count)];
                _currentCharacter.PlayAnimation(state);
                _currentCharacter.CanShoot = false;
            }
        }
    }

    /// <summary>
    /// Entry point. It builds the state machine before anything enters it, spawns the selected
    /// character at the map's hunt spawn point without collisions, and enters init chained to the
    /// battlefield state.
    /// </summary>
    public void Init(CharacterData selectedCharacter, CharacterData enemyCharacter = null)
    {
        if (_gameDataBase == null)
        {
            _gameDataBase = GameDataBase.Instance;
        }

        _currentMap = FindObjectOfType<Map>();
        _currentTimeToSpawn = 0f;
        InitStateMashine();

        _leftCharacterData = selectedCharacter;

        GameObject character = Instantiate(selectedCharacter.Prefab, _currentMap.BirdsHuntSpawnPoint.position, Quaternion.identity);
        character.tag = "Player_1";

        _currentCharacter = character.GetComponent<ICharacter>();
        _currentCharacter.SetCharacterColliding(false);
        _currentCharacter.PlayAnimation(AnimationState.Idle);
        _currentCharacter.DisableDragHelper(true);

        _gameModeStateMashine.ChangeState(_initState.WithNextState(_lookForBattlefieldState));
    }

    /// <summary>
    /// With no specified id, picks a random weapon that differs from the previous one. With an id,
    /// equips the matching weapon; when none matches, nothing new is equipped.
    /// </summary>
    private void EquipRandomWeapon()
    {
        if (_gameDataBase.Data.Weapons != null)
        {
            WeaponData weapon;
            if (string.IsNullOrEmpty(_specifiedWeaponId))
            {
                int rand = UnityEngine.Random.Range(0, _gameDataBase.Data.Weapons.Count);
                // Rerolls until the index differs from the last weapon, so each turn gets a new
                // weapon; with a single weapon it accepts the repeat rather than loop forever.
                while (rand == _randomWeaponIndex && _gameDataBase.Data.Weapons.Count > 1)
                {
                    rand = UnityEngine.Random.Range(0, _gameDataBase.Data.Weapons.Count);
                }

                _randomWeaponIndex = rand;
                weapon = _gameDataBase.Data.Weapons[rand];
            }
            else
            {
                weapon = _gameDataBase.Data.Weapons.Find(w => w.Id == _specifiedWeaponId);
            }
            
            if (weapon != null)
            {
                WeaponModule.Interfaces.IWeapon instantiatedWeapon = Instantiate(weapon.Prefab).GetComponent<WeaponModule.Interfaces.IWeapon>();
                _currentCharacter.EquipWeapon(instantiatedWeapon);
            }
        }
    }

    /// <summary>
    /// Per-frame driver: advances the state machine, then the countdown and spawning.
    /// </summary>
    public void Execute()
    {
        if (_gameModeStateMashine != null)
        {
            _gameModeStateMashine.Execute();
        }

        UpdateTimer();
    }

    /// <summary>
    /// Stops every running coroutine first, so a pending countdown, finish flow or restore cannot
    /// act after the teardown.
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
    /// Handles bird hits and border hits by type; any other message is ignored.
    /// </summary>
    public void OnMessage(IMessageParameter parameter)
    {
        var hitMessage = parameter as BirdHitMessage;

        if (hitMessage != null)
        {
            OnHit(hitMessage);
        }

        var borderHitmessage = parameter as BorderHitMessage;

        if (borderHitmessage != null)
        {
            OnHitBorder(borderHitmessage);
        }
    }

    public void StopListening()
    {
        MessagesManager.StopListening(this);
    }

    /// <summary>
    /// Unregisters from MessagesManager so hit messages are no longer delivered to a destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        StopListening();
    }
}
