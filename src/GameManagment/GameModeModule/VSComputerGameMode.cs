/*
 * Runs a one-on-one, turn-based shooting match between the selected character on the left and an
 * enemy on the right, with one side's turns played by an AI manager. Init spawns both characters
 * at map spawn points, picks the AI strength from tutorial progress, builds a state machine and
 * enters its init state. From there, control passes through a battlefield tour, side changes,
 * waiting for input, aiming, following the projectile and checking the result. Each result either
 * passes the turn, offers a buyback, or starts a fatality that ends in the finish flow. Hit and
 * weapon-complete messages from MessagesManager, plus character state events, move the state
 * machine forward. Flags such as _hitCharacter, _headShot and _isFatalityTime carry each shot's
 * outcome from those handlers into CheckForResult. Execute must be called from outside so the
 * current state's per-frame work runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Achievements;
using Assets.Scripts.Events;
using Assets.Scripts.Utils.MessagesSystem;
using Assets.Scripts.Utils.StateMashine;
using Assets.Scripts.WeaponModule;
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
using Tutorial.Data;
using UnityEngine;
using WeaponModule.Interfaces;
using AnimationState = CharacterModule.AnimationState;

namespace GameManagment.GameModeModule
{
    public class VSComputerGameMode : MonoBehaviour, IGameMode, IMessageListener, IGameModeCharacters
    {
        #region Inspector

        [SerializeField] private GameModeType _gameModeType;
        [SerializeField] private bool _showRewardsScreen;
        /// <summary>
        /// Upper limit on restores through the died panel in one match; CheckForResult compares it
        /// with _currentBuybacksCount, which InitializeGame resets to zero.
        /// </summary>
        [SerializeField] private int _buybacksMaxCount = 2;

        [SerializeField] private AIManager _aiManager;
        [SerializeField] private AIShootType _aiStrength;
        /// <summary>
        /// Turns on this side are played by _aiManager instead of user input; CheckForResult also
        /// uses it to withhold the fatality achievement when this side lands the final hit.
        /// </summary>
        [SerializeField] private GameModeSide _aiSide;
        /// <summary>
        /// Side that opens play after the battlefield tour; IsPlayerTurn treats this side as the
        /// player's.
        /// </summary>
        [SerializeField] private GameModeSide _firstSide;
        [SerializeField] private bool _skipBattlefieldShow;

        #endregion

        #region Fields

        private int _currentBuybacksCount;
        /// <summary>
        /// Incremented on every entry to the wait-for-input state; the skill help button logic
        /// reads it to skip the first turn of the second PvE game.
        /// </summary>
        private int _turn;

        private bool _isFinished;
        private bool _isInitialized;
        /// <summary>
        /// Set only when a left-side shot resolves without a character hit; if it is still false at
        /// the end, FinishFlow updates the ShotSpree achievement.
        /// </summary>
        private bool _missileHittheGround;
        private ICharacter _rightCharacter;
        private ICharacter _leftCharacter;
        /// <summary>
        /// Set by CheckForResult to whichever character has zero health, or null; it picks the
        /// fatality victim, the side that finishes it, and the announcement voice.
        /// </summary>
        private ICharacter _fatalityCharacter;
        private CharacterData _leftCharacterData;
        private CharacterData _rightCharacterData;

        private GameModeSide _currentSide;
        private ICharacter _currentCharacter;
        /// <summary>
        /// Taken from the last hit message of the current shot and cleared at the end of every
        /// CheckForResult.
        /// </summary>
        private ICharacter _damagedCharacter;
        private GameCamera _currentGameCamera;
        private int _payerHits;
        private Map _currentMap;
        private bool _hitCharacter;
        private bool _headShot;
        /// <summary>
        /// True from entry into wait-for-fatality until a buyback clears it; it sends
        /// CheckForResult to the finishing branch and makes any hit on a non-shooter explode its
        /// body.
        /// </summary>
        private bool _isFatalityTime;
        private bool _fatalityHit;
        /// <summary>
        /// Cleared at the end of the first CheckForResult, so Bullseye can only be awarded for the
        /// first resolved shot of the match.
        /// </summary>
        private bool _isFirstHit = true;
        private bool _isWinner;
        private GameDataBase _gameDataBase;

        #region StateMashine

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
        /// Starts false, so the first wait-for-input entry shows no turn message; every later entry
        /// shows one.
        /// </summary>
        private bool _showTurn;
        private int _totalCoinsReward;

        private HowToUseSkillButton _skillHelpButton;

        /// <summary>
        /// Set for the first PvE game; while it stays true and the right character keeps full
        /// health, CheckForResult gives the turn back to the left side.
        /// </summary>
        private bool _tutorialTriggerHappyShooting;

        #endregion

        #region IGameMode
        public ICharacter LeftCharacter => _leftCharacter;

        public ICharacter RightCharacter => _rightCharacter;

        /// <summary>
        /// True whenever the current side is the opening side, whichever side the AI plays.
        /// </summary>
        public bool IsPlayerTurn => _currentSide == _firstSide;

        public bool ShowRewardsScreen => _showRewardsScreen;

        public int TotalCoinsReward => _totalCoinsReward;

        public int? TotalScores => 0;

        public bool IsFinished => _isFinished;

        public bool IsInitialized => _isInitialized;

        public bool IsWin => _isWinner;

        public CharacterData FirstSelectedCharacterData => _leftCharacterData;

        public CharacterData SecondSelectedCharacterData => _rightCharacterData;

        public bool IsEndedWithFatalityHit { get; private set; }

        public bool IsFatalityTime => _isFatalityTime;

        public GameModeType GameModeType => _gameModeType;

        public CharacterData RewardedCharacter { get; private set; }

        public Action OnInitialized { get; set; }

        #endregion


        #region IGameModeCharacters

        /// <summary>
        /// Runs when the init state is entered. It hooks character events and health bars, waits,
        /// marks the mode initialized and then finishes the init state, which continues to
        /// look-for-battlefield. Both characters must already exist, so Init needs a non-null
        /// enemyCharacter for this to succeed.
        /// </summary>
        private IEnumerator InitializeGame()
        {
            _turn = 0;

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

            // A player with no PvE games yet gets the tutorial turn rule described on
            // _tutorialTriggerHappyShooting.
            if (GameManager.Instance.GamesStats.PveGamesCount == 0)
            {
                _tutorialTriggerHappyShooting = true;
            }

            // These subscriptions let OnCharacterStateChanged advance the state machine when the
            // active character starts aiming or shooting.
            _rightCharacter.OnCharacterStateChanged += characterState =>
            {
                OnCharacterStateChanged(characterState, _rightCharacter);
            };
            _leftCharacter.OnCharacterStateChanged += characterState =>
            {
                OnCharacterStateChanged(characterState, _leftCharacter);
            };

            MenuController.Instance.ShowHealthBar(true, _leftCharacter, _leftCharacterData.Icon, _leftCharacterData.Name);
            MenuController.Instance.ShowHealthBar(false, _rightCharacter, _rightCharacterData.Icon, _rightCharacterData.Name);

            // The health bars stay on screen for three seconds before IsInitialized turns true and
            // OnInitialized fires.
            yield return new WaitForSeconds(3);

            _currentBuybacksCount = 0;
            _isInitialized = true;

            OnInitialized?.Invoke();

            _gameModeStateMashine.FinishCurrentState();
        }

        #endregion

        #region Messages receivers

        /// <summary>
        /// Acts only while a projectile is being followed; there it ends the shot by entering the
        /// result check.
        /// </summary>
        private void OnCurrentWeaponCompleted(WeaponCompleteMessage weaponCompletedMessage)
        {
            if (_gameModeStateMashine.CurrentState == _lookForProjectileState
                && _gameModeStateMashine.CurrentState != _checkResultState)
            {
                _gameModeStateMashine.ChangeState(_checkResultState);
                Debug.Log("Current weapon complete");
            }
        }

        private void OnHitGround(GroundHitMessage groundHitMessage)
        {
        }

        /// <summary>
        /// Records the hit for CheckForResult, redirects the camera to the victim, counts hits on
        /// the right character, flags head shots, and during fatality time explodes the struck
        /// character.
        /// </summary>
        private void OnHitCharacter(BodyPartHitMessage message)
        {
            _hitCharacter = true;
            _damagedCharacter = message.Owner.GetComponent<ICharacter>();

            // Any hit on the right character ends the tutorial rule that keeps the turn on the
            // left.
            if (_tutorialTriggerHappyShooting && _damagedCharacter == RightCharacter)
            {
                _tutorialTriggerHappyShooting = false;
            }

            // Only a hit during projectile tracking triggers the result check and camera move;
            // further hits from the same shot still update the flags below.
            if (_gameModeStateMashine.CurrentState == _lookForProjectileState &&
                _gameModeStateMashine.CurrentState != _checkResultState)
            {
                _gameModeStateMashine.ChangeState(_checkResultState);

                _currentGameCamera.SetTarget(
                    new CameraTargetSettings(message.Owner.GetComponent<ICharacter>().CharacterTransform,
                        new Vector3(0f, 2f, 0f)), true);
            }


            if (message.Owner == _rightCharacter.CharacterTransform)
            {
                _payerHits++;
            }

            // Only head hits on the right character's root count, and the flag is set once per
            // turn until wait-for-input clears it.
            if (message.BodyPartController.HandlerBodyType == BodyPartType.Head &&
                message.Owner == _rightCharacter.CharacterTransform.root && !_headShot)
            {
                _headShot = true;
            }

            // A hit on anyone other than the shooter during fatality time blows the body apart and
            // marks the match as ended by fatality, which FinishFlow and CheckForResult report.
            if (_isFatalityTime && message.Owner != _currentCharacter.CharacterTransform.root)
            {
                message.Owner.GetComponent<ICharacter>().BodyExplode();
                _fatalityHit = true;
                IsEndedWithFatalityHit = true;
            }
        }

        #endregion

        /// <summary>
        /// Camera tour before play: it shows the side that does not open, plays a greeting, then
        /// returns to the opening side. If the loop sees the camera focused on the opening side, it
        /// waits two seconds and finishes the current state. If the loop condition ends first, the
        /// opening character greets and SwitchSide enters change-side.
        /// </summary>
        private IEnumerator LookBattlefield()
        {
            // Example: _firstSide Left gives secondSide Right, so the tour starts on the enemy.
            var secondSide = _firstSide != GameModeSide.Left ? GameModeSide.Left : GameModeSide.Right;

            // A Unity coroutine runs synchronously up to its first yield, so _currentSide is
            // already secondSide when the loop below first checks it.
            StartCoroutine(SwitchSide(secondSide, true, false));

            do
            {
                if (_currentSide == secondSide && _currentGameCamera.IsFocused)
                {
                    _currentCharacter = _currentSide == GameModeSide.Right ? _rightCharacter : _leftCharacter;

                    _currentCharacter.PlayAnimation(AnimationState.Greeting)
                        .SetNextAnimationAfterCurrent(AnimationState.Idle1);

                    // After the greeting has played for three seconds, the camera moves back to
                    // the opening side without entering change-side.
                    yield return new WaitForSeconds(3f);

                    StartCoroutine(SwitchSide(_firstSide, false, false));
                }
                else if (_currentSide == secondSide && !_currentGameCamera.IsFocused)
                {
                    yield return null;
                }
                else if (_currentGameCamera.IsFocused)
                {
                    yield return new WaitForSeconds(2f);
                    _gameModeStateMashine.FinishCurrentState();
                    yield break;
                }
                else
                {
                    yield return null;
                }
            } while (!_currentGameCamera.IsFocused || _currentSide != _firstSide);

            _currentCharacter = _currentSide == GameModeSide.Right ? _rightCharacter : _leftCharacter;

            _currentCharacter.PlayAnimation(AnimationState.Greeting)
                .SetNextAnimationAfterCurrent(AnimationState.Idle1);

            yield return new WaitForSeconds(2f);

            StartCoroutine(SwitchSide(_currentSide, false, true));
        }

        /// <summary>
        /// Makes a side active: it retargets the camera, unbinds input, optionally enters
        /// change-side chained to wait-for-input, and points at the opponent's head. After the
        /// camera reports focus, it finishes whichever state is current. A positive delayTime
        /// postpones all of this, which the fatality entry uses.
        /// </summary>
        private IEnumerator SwitchSide(GameModeSide side, bool withScale = false, bool withState = true,
            float delayTime = 0)
        {
            if (delayTime > 0)
            {
                yield return new WaitForSeconds(delayTime);
            }

            _currentSide = side;
            _currentCharacter = side == GameModeSide.Right ? _rightCharacter : _leftCharacter;
            _currentGameCamera.SetTarget(
                new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0f, 2f, 0f)), withScale);

            // Input stays unbound until ChangeInputType runs, after wait-for-input sees the new
            // character idle.
            UserInputManager.Instance.BindControllable(null);

            if (withState)
            {
                _gameModeStateMashine.ChangeState(_changeSide.WithNextState(_waitForInputState));
            }

            // Finds the head body part of the opponent of the new current character; the pointer
            // panel appears only if one is found.
            var damagedBodyPartController = (_currentCharacter == _leftCharacter
                    ? _rightCharacter
                    : _leftCharacter).CharacterTransform.gameObject.GetComponentsInChildren<BodyPartController>()
                .FirstOrDefault(t => t.HandlerBodyType == BodyPartType.Head);

            if (damagedBodyPartController != null)
            {
                MenuController.Instance.ShowPointerPanel(damagedBodyPartController.transform);
            }

            while (!_currentGameCamera.IsFocused)
            {
                yield return null;
            }

            // The state machine only moves on when FinishCurrentState runs after the camera has
            // focused, so input never starts mid-pan.
            _changeSide.WithNextState(_waitForInputState);
            _gameModeStateMashine.FinishCurrentState();
        }

        /// <summary>
        /// Resolves one shot. It grants head-shot and bullseye rewards, detects a character at zero
        /// health, and then passes the turn, shows the died panel, or starts the fatality. During
        /// fatality time it announces FATALITY or K.O. and enters the finish state. It always
        /// resets the per-shot flags at the end.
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
                    var data = AchievementManager.Instance.UpdateAchievemennt("achievement_headshot");
                    _totalCoinsReward += (int)data.Reward;
                }

                // A hit waits five seconds, letting its camera focus and reactions play out; a
                // miss moves on after 0.1 seconds.
                yield return new WaitForSeconds(5);
            }
            else
            {
                // Only misses on the left side's turn count against the ShotSpree achievement.
                if (_currentSide == GameModeSide.Left)
                {
                    _missileHittheGround = true;
                }

                yield return new WaitForSeconds(0.1f);
            }

            // The shooter's opponent goes back to Idle, ending any Fear animation
            // CheckProjectilePosition started.
            if (_currentSide == GameModeSide.Left)
            {
                _rightCharacter.PlayAnimation(AnimationState.Idle);
            }
            else
            {
                _leftCharacter.PlayAnimation(AnimationState.Idle);
            }

            if (!_isFatalityTime)
            {
                // Bullseye needs a hit on anyone but the left character, and only on the first
                // resolved shot of the match.
                if (_damagedCharacter != _leftCharacter && _hitCharacter && _isFirstHit == true)
                {
                    AudioController.Instance.SoundsManager.PlayOnce("Bullseye");
                    var AchievementData = AchievementManager.Instance.UpdateAchievemennt("achievement_bullseye");
                    _totalCoinsReward += (int)AchievementData.Reward;
                }

                _fatalityCharacter = null;

                // The right character is checked last, so if both are at zero, the right one
                // becomes the fatality character.
                if (Math.Abs(_leftCharacter.HealthComponent.CurrentCharacterHealth) <= 0)
                {
                    _fatalityCharacter = _leftCharacter;
                }

                if (Math.Abs(_rightCharacter.HealthComponent.CurrentCharacterHealth) <= 0)
                {
                    _fatalityCharacter = _rightCharacter;
                }


                if (_fatalityCharacter == null)
                {
                    GameModeSide side;

                    // Example: in the first PvE game, left shoots and misses while the right
                    // character is at 100 percent, so side stays Left. Once the right character
                    // takes damage, the flag clears and turns alternate.
                    if (_tutorialTriggerHappyShooting && RightCharacter.HealthComponent.CurrentCharacterHealthPercent == 100)
                    {
                        side = GameModeSide.Left;
                    }
                    else
                    {
                        _tutorialTriggerHappyShooting = false;
                        side = _currentSide == GameModeSide.Left ? GameModeSide.Right : GameModeSide.Left;
                    }

                    StartCoroutine(SwitchSide(side, true));
                }
                else if (TutorialManager.Instance != null &&
                    GameManager.Instance.GamesStats.PveGamesCount < TutorialManager.Instance.FTUEFreeChestAfterBattles)
                {
                    OnDiedFinished(false);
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
                // This branch is the result of the finishing shot fired during fatality time, so
                // the fatality backdrop is removed before the outcome is announced.
                _currentMap.HideFatalityBack();

                if (_fatalityHit)
                {
                    // The coin reward and achievement apply only when the finishing shot came from
                    // the non-AI side; the sound and message play either way.
                    if (_currentSide != _aiSide)
                    {
                        var achievementData = AchievementManager.Instance.UpdateAchievemennt("achievement_fatality");
                        _totalCoinsReward += (int)achievementData.Reward;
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

            // Clearing these makes the next shot start with no recorded hit and removes the
            // first-shot bullseye chance.
            _hitCharacter = false;
            _isFirstHit = false;
            _damagedCharacter = null;
        }

        /// <summary>
        /// Shows the died panel and routes its result into OnDiedFinished; the panel decides
        /// whether the buyback succeeded.
        /// </summary>
        private IEnumerator WaitForRestoreHealth()
        {
            var diedPanel = MenuController.Instance.ShowDiedPanel();

            diedPanel.OnDiedFinished = buybackSuccess =>
            {
                diedPanel.OnDiedFinished -= OnDiedFinished;
                OnDiedFinished(buybackSuccess);
            };

            yield return new WaitForSeconds(1);
        }

        /// <summary>
        /// With buybackSuccess true, the left character gets 50 percent health back and becomes
        /// idle, any projectile still in flight is destroyed, and the turn passes to the other
        /// side. With buybackSuccess false, the fatality announcement is shown, using the victim's
        /// data, and the wait-for-fatality state is entered.
        /// </summary>
        private void OnDiedFinished(bool buybackSuccess)
        {
            if (buybackSuccess)
            {
                // Incremented before the restore, so the next death compares the updated count
                // with _buybacksMaxCount.
                _currentBuybacksCount++;
                _leftCharacter.HealthComponent.AddHealthPercent(50f);
                _leftCharacter.ChangeCharacterState(CharacterState.Idle);

                _leftCharacter.PlayAnimation(AnimationState.Idle);
                _leftCharacter.SetCharacterFace(FaceStateType.Idle);

                // A projectile still in flight is destroyed so it cannot produce another hit or
                // result after the restore.
                if (_leftCharacter.GetWeapon() != null && _leftCharacter.GetWeapon().CurrentProjectile != null)
                {
                    Debug.Log("Destoying projectile");
                    _leftCharacter.GetWeapon().CurrentProjectile.GetComponent<ProjectileController>().Destroy();
                }

                _isFatalityTime = false;

                // Example: the left character died on the right side's shot, so _currentSide is
                // Right and play switches to Left.
                var side = _currentSide == GameModeSide.Left ? GameModeSide.Right : GameModeSide.Left;

                StartCoroutine(SwitchSide(side, true));

                return;
            }

            _currentMap.ShowFatalityBack();

            // A left-side victim uses the left data; any other value, null included, uses the
            // right data.
            var targetCharacter = _fatalityCharacter != _leftCharacter
                ? _rightCharacterData
                : _leftCharacterData;

            if (targetCharacter != null)
            {
                string message;

                if (targetCharacter.IsMale)
                {
                    message = $"FINISH HIM!";
                    AudioController.Instance.SoundsManager.PlayOnce("FinishHim");
                }
                else
                {
                    message = $"FINISH HER!";
                    AudioController.Instance.SoundsManager.PlayOnce("Voice_finishHer");
                }

                MenuController.Instance.AddMessageToActionMessages(message);
            }
            else
            {
                Debug.Log("targetCharacter is null");
            }

            // Entering wait-for-fatality plays the victim's fatality animation, sets fatality
            // time, and hands the turn to the victim's opponent after two seconds.
            _gameModeStateMashine.ChangeState(_waitForFatalityState);
        }

        private void OnCharacterDead(ICharacter character)
        {
        }

        /// <summary>
        /// Polls once per frame until the current character is Idle, then hands control to the AI
        /// or the player.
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
        /// Ends a completed match. It centres the camera on the character who took the last shot,
        /// celebrates for five seconds, then works out the win and its achievement rewards. It then
        /// tears down the characters and marks the mode finished.
        /// </summary>
        private IEnumerator FinishFlow()
        {
            UserInputManager.Instance.BindControllable(null);
            _currentGameCamera.SetTarget(
                new CameraTargetSettings(_currentCharacter.CharacterTransform, new Vector3(0f, 2f, 0f)));

            _currentCharacter.PlayAnimation(AnimationState.Happy).SetNextAnimationAfterCurrent(AnimationState.Greeting);

            yield return new WaitForSeconds(5);
            _currentGameCamera.SetTarget();

            // Set to the left character's data on every completed match, win or loss.
            RewardedCharacter = FirstSelectedCharacterData;

            // A win means the right character's health is at or below zero; otherwise _isWinner
            // stays false.
            if (_rightCharacter.HealthComponent.CurrentCharacterHealth <= 0)
            {
                _isWinner = true;
                var achievementData = AchievementManager.Instance.UpdateAchievemennt("achievement_win");

                AchievementManager.Instance.UpdateAchievemennt("achievement_ImAPro");

                // Marking an enemy as passed can complete the set checked by
                // CheckEveryCharacterPassed, which unlocks Domination.
                if (_rightCharacterData.IsPassed == false)
                {
                    GameDataBase.Instance.SetCharacterPassed(_rightCharacterData.Id);

                    if (GameDataBase.Instance.CheckEveryCharacterPassed())
                    {
                        AchievementManager.Instance.UpdateAchievemennt("achievement_Domination");
                    }
                }

                var firstWinAchievement = AchievementManager.Instance.GetAchievement("achievement_FirstWin");

                // The first-win reward is added only when CheckForDailyAchievement returns true.
                _totalCoinsReward += AchievementManager.Instance.CheckForDailyAchievement()
                    ? (int)firstWinAchievement.Reward : 0;

                _totalCoinsReward += (int)achievementData.Reward;
            }

            MenuController.Instance.HideHealthBars();

            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();

            AchievementManager.Instance.UpdateAchievemennt("achievement_competitor");

            if (_missileHittheGround == false)
            {
                AchievementManager.Instance.UpdateAchievemennt("achievement_ShotSpree");
            }

            // Progress equals 100 minus the right character's health. Example: health 35 gives 65.
            AchievementManager.Instance.UpdateAchievemennt("achievement_ArrowToTheKnee",
                 (int)(100f - _rightCharacter.HealthComponent.CurrentCharacterHealth));

            AudioController.Instance.MusicManager.StopCurrentClip();

            // Set last, after every reward has been added, so anything polling IsFinished reads
            // the final TotalCoinsReward.
            _isFinished = true;
        }

        /// <summary>
        /// Abrupt teardown used by Finish: it clears messages, the backdrop, input, camera target
        /// and health bars. It disables the rewards screen, destroys both characters and grants no
        /// achievements.
        /// </summary>
        private void FastFinish()
        {
            AudioController.Instance.MusicManager.StopCurrentClip();
            MenuController.Instance.FastHideAllGameMessages();

            _currentMap.HideFatalityBack();
            _showRewardsScreen = false;
            UserInputManager.Instance.BindControllable(null);
            _currentGameCamera.SetTarget();
            MenuController.Instance.HideHealthBars();

            _leftCharacter?.SelfDestroy();
            _rightCharacter?.SelfDestroy();

            _isFinished = true;
        }

        #region StateMashine

        /// <summary>
        /// Builds the state objects and attaches the handlers that drive the match; the init state
        /// is chained to look-for-battlefield through WithNextState.
        /// </summary>
        private void InitStateMashine()
        {
            _gameModeStateMashine = new StateMashine();

            #region FinishGame

            _finishGameModeState = new FinishGameState();
            _finishGameModeState.OnEnter += () => { StartCoroutine(FinishFlow()); };

            #endregion

            #region WaitForFatality

            _waitForFatalityState = new WaitForFatalityState();

            _waitForFatalityState.OnEnter += () =>
            {
                if (_fatalityCharacter != null)
                {
                    _fatalityCharacter.PlayAnimation(AnimationState.Fatality);
                }

                // Example: the left character as victim gives Right as the finishing side; a null
                // victim gives Left.
                var side = _fatalityCharacter == _leftCharacter ? GameModeSide.Right : GameModeSide.Left;
                _isFatalityTime = true;

                // The two-second delay lets the fatality animation play before the camera moves;
                // withState true then leads to wait-for-input for the finishing shot.
                StartCoroutine(SwitchSide(side, true, true, 2f));
            };

            #endregion

            #region CheckResult

            _checkResultState = new CheckResultState();

            _checkResultState.OnEnter += () =>
            {
                HideHelpButton();
                StartCoroutine(CheckForResult());
            };

            #endregion

            #region LookForProjectile

            _lookForProjectileState = new LookForProjectileState();
            // The camera follows the fired projectile, and each Execute call runs
            // CheckProjectilePosition while this state is current.
            _lookForProjectileState.OnEnter += () =>
            {
                HideHelpButton();

                _currentGameCamera.SetTarget(
                    new CameraTargetSettings(_currentCharacter.CurrentWeaponProjectile));
            };

            _lookForProjectileState.OnExecute += () => { CheckProjectilePosition(); };

            #endregion

            #region CharacterAim

            _characterAimState = new CharacterAimState();

            #endregion

            #region WaitForInput

            _waitForInputState = new WaitForInputState();

            // Each turn starts here: the turn count rises, shooting is allowed, the head-shot flag
            // resets, and WaitForInput waits for the character to be idle.
            _waitForInputState.OnEnter += () =>
            {
                
                _turn++;

                if (_currentCharacter != null)
                {
                    _currentCharacter.CanShoot = true;
                }

                StartCoroutine(WaitForInput());

                _headShot = false;

                if (_showTurn)
                {
                    var turnMessage = _currentSide == GameModeSide.Left ? "Player 1" : "Player 2";
                    MenuController.Instance.ShowTurnMessage(turnMessage);
                }

                if (!_showTurn)
                {
                    _showTurn = true;
                }
                
                // The skill help button shows when PveGamesCount is above 1, or equal to 1 from
                // the second turn on. It also needs the left character's turn, a usable skill, and
                // an opponent with health left.
                if (TutorialManager.Instance != null
                    && (GameManager.Instance.GamesStats.PveGamesCount > 1
                        || (GameManager.Instance.GamesStats.PveGamesCount == 1 && _turn > 1)))
                {
                    if (_currentCharacter == LeftCharacter && _currentCharacter.WeaponHasUsableSkill
                        && RightCharacter.HealthComponent.CurrentCharacterHealthPercent > 0)
                    {
                        if (_skillHelpButton == null)
                        {
                            // Searched for once; after a successful lookup the cached reference is
                            // reused.
                            _skillHelpButton = FindObjectOfType<HowToUseSkillButton>();
                        }

                        if (_skillHelpButton != null)
                        {
                            _skillHelpButton.ShowButton();
                        }
                    }
                }
            };

            #endregion

            #region ChangeSide

            _changeSide = new ChangingSideState();

            #endregion

            #region LookForBattlefield

            _lookForBattlefieldState = new LookForBattlefieldState();

            _lookForBattlefieldState.OnEnter += () =>
            {
                // With the tour skipped, the opening side is made active at once and enters
                // change-side directly.
                StartCoroutine(_skipBattlefieldShow ? SwitchSide(_firstSide, true, true) : LookBattlefield());
            };

            // On leaving the tour, FIGHT! appears either as the callback of a triggered tutorial
            // or directly when no tutorial was triggered.
            _lookForBattlefieldState.OnExit += () =>
            {
                var triggeredTutorial = false;

                if (TutorialManager.Instance != null)
                {
                    if (TutorialManager.Instance.TriggerShowTutorial((int)TutorialTriggerType.OnGame,
                        TriggerStartFightMessage))
                    {
                        // The aim helper is turned on only for a player with no PvE games yet.
                        if (GameManager.Instance.GamesStats.PveGamesCount == 0)
                        {
                            TutorialManager.Instance.ActivateAimHelper();
                        }

                        triggeredTutorial = true;
                    }
                    else if (_leftCharacter != null && _leftCharacter.WeaponHasUsableSkill)
                    {
                        triggeredTutorial =
                            TutorialManager.Instance.TriggerShowTutorial((int)TutorialTriggerType.OnSkillButton,
                                TriggerStartFightMessage);
                    }
                }

                if (!triggeredTutorial)
                {
                    TriggerStartFightMessage();
                }
            };

            _initState = new InitState().WithNextState(_lookForBattlefieldState);

            _initState.OnEnter += () => { StartCoroutine(InitializeGame()); };

            #endregion
        }

        private void TriggerStartFightMessage()
        {
            MenuController.Instance.AddMessageToActionMessages("FIGHT!");
        }

        #endregion

        /// <summary>
        /// While a projectile exists, the enemy shows Fear when it is within 10 units in 2D and
        /// Idle otherwise, except during fatality time. A projectile leaving the flying area
        /// between and around the two characters ends the shot.
        /// </summary>
        private void CheckProjectilePosition()
        {
            if (_currentCharacter.CurrentWeaponProjectile != null)
            {
                var projectileTransform = _currentCharacter.CurrentWeaponProjectile;
                var enemy = _currentCharacter == _leftCharacter ? _rightCharacter : _leftCharacter;

                if (!_isFatalityTime)
                {
                    if (Vector2.Distance(projectileTransform.position, enemy.CharacterTransform.position) < 10f)
                    {
                        enemy.PlayAnimation(AnimationState.Fear);
                    }
                    else
                    {
                        enemy.PlayAnimation(AnimationState.Idle);
                    }
                }

                if (GameManager.IsOutOfFlyingArea(projectileTransform.position.x,
                    _currentCharacter.CharacterTransform.position.x, enemy.CharacterTransform.position.x))
                {
                    _gameModeStateMashine.ChangeState(_checkResultState);
                }
            }
        }

        /// <summary>
        /// On the AI side, it starts an AI shooting coroutine with the chosen strength, fixed
        /// timing values and a random value between 0.5 and 0.7. Otherwise it binds the current
        /// character to user input.
        /// </summary>
        private void ChangeInputType()
        {
            if (_currentSide == _aiSide)
            {
                StartCoroutine(_aiManager.StartShooting(_currentCharacter, _aiStrength, 2f, 0.7f,
                    UnityEngine.Random.Range(0.5f, 0.7f)));
            }
            else
            {
                UserInputManager.Instance.BindControllable(_currentCharacter as IControllable);
            }
        }

        /// <summary>
        /// Only events from the current character count: Aiming enters the aim state. Shooting or
        /// WaitForSkill enters projectile tracking unless tracking or the result check is already
        /// running, and shooting is then disabled until the next wait-for-input.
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
                    if (_gameModeStateMashine.CurrentState != _lookForProjectileState &&
                        _gameModeStateMashine.CurrentState != _checkResultState)
                    {
                        _gameModeStateMashine.ChangeState(_lookForProjectileState);
                    }

                    _currentCharacter.CanShoot = false;
                }
            }
        }

        private void SelectRandomAI()
        {
            // Integer Random.Range excludes the upper bound, so values 0 to 3 are cast to
            // AIShootType.
            _aiStrength = (AIShootType)UnityEngine.Random.Range(0, 4);
            Debug.Log($"Selected AI strength: {_aiStrength}");
        }

        #region MessageHandler

        /// <summary>
        /// Entry point for a match: it starts listening for messages, chooses the map spawn points
        /// and AI strength, and builds the state machine. It then spawns and equips both characters
        /// and enters the init state. A weapon is equipped only when DefaultWeaponId matches a
        /// database entry, and facing and idle setup happen only in that case.
        /// </summary>
        public void Init(CharacterData selectedCharacter, CharacterData enemyCharacter = null)
        {
            if (_gameDataBase == null)
            {
                _gameDataBase = GameDataBase.Instance;
            }

            Listen();


            PointsPair point;

            _currentMap = FindObjectOfType<Map>();

            // Before the game lesson is finished, the tutorial spawn point and an always-missing
            // AI are used. After it, spawns are random, and the AI strength stays ALWAYSMISS until
            // the skill-button lesson is also finished.
            if (TutorialManager.Instance.IsLessonFinished((int)TutorialTriggerType.OnGame))
            {
                point = _currentMap.GetRandomSpawnPointsPair();

                if (TutorialManager.Instance.IsLessonFinished((int)TutorialTriggerType.OnSkillButton))
                {
                    SelectRandomAI();
                }
                else
                {
                    _aiStrength = AIShootType.ALWAYSMISS;
                }
            }
            else
            {
                point = _currentMap.GetTutorialSpawnPoint();
                _aiStrength = AIShootType.ALWAYSMISS;
            }

            InitStateMashine();

            _leftCharacterData = selectedCharacter;

            var leftCharacterObj = Instantiate(selectedCharacter.Prefab, point.LeftPoint.position, Quaternion.identity);
            // The tags tell the two spawned objects apart as first and second player.
            leftCharacterObj.tag = "Player_1";
            _leftCharacter = leftCharacterObj.GetComponent<ICharacter>();

            if (!string.IsNullOrEmpty(selectedCharacter.DefaultWeaponId) &&
                _gameDataBase.Data.Weapons.Exists(w => w.Id == selectedCharacter.DefaultWeaponId))
            {
                var weaponObject = Instantiate(_gameDataBase.Data.Weapons
                        .First(w => w.Id == selectedCharacter.DefaultWeaponId)
                        .Prefab)
                    .GetComponent<IWeapon>();

                _leftCharacter.EquipWeapon(weaponObject);

                _leftCharacter.SetCharacterDirection(true);
                _leftCharacter.PlayAnimation(AnimationState.Idle);
                _leftCharacter.EnableSpecialBetweenShoots(true);
            }

            if (enemyCharacter != null)
            {
                _rightCharacterData = enemyCharacter;

                var rightCharacterObj = Instantiate(enemyCharacter.Prefab, point.RightPoint.position,
                    Quaternion.identity);
                rightCharacterObj.tag = "Player_2";
                _rightCharacter = rightCharacterObj.GetComponent<ICharacter>();

                if (!string.IsNullOrEmpty(enemyCharacter.DefaultWeaponId) &&
                    _gameDataBase.Data.Weapons.Exists(w => w.Id == enemyCharacter.DefaultWeaponId))
                {
                    var weaponObject = Instantiate(_gameDataBase.Data.Weapons
                            .First(w => w.Id == enemyCharacter.DefaultWeaponId)
                            .Prefab)
                        .GetComponent<IWeapon>();
                    _rightCharacter.EquipWeapon(weaponObject);
                    _rightCharacter.SetCharacterDirection(false);

                    _rightCharacter.PlayAnimation(AnimationState.Idle);
                    _rightCharacter.EnableSpecialBetweenShoots(true);
                }
            }

            _gameModeStateMashine.ChangeState(_initState);
        }

        #region MonoBehaviour

        /// <summary>
        /// Does nothing before Init has built the state machine; afterwards it runs the current
        /// state's per-frame handler, such as the projectile check.
        /// </summary>
        public void Execute()
        {
            if (_gameModeStateMashine != null)
            {
                _gameModeStateMashine.Execute();
            }
        }

        #endregion

        #region IGameMode

        /// <summary>
        /// Stopping every coroutine on this component first keeps a pending SwitchSide,
        /// CheckForResult or FinishFlow from acting on the destroyed characters.
        /// </summary>
        public void Finish(bool fastFinish = true)
        {
            HideHelpButton();

            StopAllCoroutines();

            FastFinish();
        }

        #endregion

        #region MessagesListener

        public void Listen()
        {
            MessagesManager.StartListening(this);
        }

        /// <summary>
        /// Each message type is tested separately and routed to its handler; types not listed are
        /// ignored.
        /// </summary>
        public void OnMessage(IMessageParameter parameter)
        {
            if (parameter is BodyPartHitMessage hitMessage)
            {
                OnHitCharacter(hitMessage);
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

        #endregion

        /// <summary>
        /// Undoes the subscription that Init made through Listen.
        /// </summary>
        private void OnDestroy()
        {
            StopListening();
        }

        /// <summary>
        /// Hides the help panel when the button has been found; called when a shot resolves, while
        /// a projectile is followed, and on Finish.
        /// </summary>
        private void HideHelpButton()
        {
            if (_skillHelpButton != null)
            {
                _skillHelpButton.HelpPanel.SetActive(false);
            }
        }

        #endregion
    }
}
