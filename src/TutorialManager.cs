/*
 * Controls tutorial lessons and the aim helper for the current battle. Lesson progress is one
 * integer, GamesStats.TutorialLessson, which holds the index of the first unfinished lesson;
 * lessons below it count as finished. TriggerShowTutorial checks and advances that counter, then
 * shows the lesson through the TutorialHelper panel and MenuController. The aim helper is enabled
 * on demand and can be compared against a shot's force and direction. Awake stores the instance in
 * a static property, so each later instance replaces the earlier one.
 */
using System;
using Assets.Scripts.WeaponModule;
using GameManagment;
using GameModeModule;
using GameManagment.GameModeModule;
using GameModeModule.Interfaces;
using Scripts.UI.Menu;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    [SerializeField] private TutorialHelper _uiPanel;
    [SerializeField] private TrajectoryController _trajectoryHelper;
    [SerializeField] private Purchases.CharacterData _secondCharacterWithSkill;

    public static TutorialManager Instance { get; private set; }

    public bool IsTutorialActive { get; private set; }

    public TrajectoryController TrajectoryHelper => _trajectoryHelper;

    public Purchases.CharacterData SecondCharacterWithSkill => _secondCharacterWithSkill;

    public int BlockExitButtonForFirstBattles = 2;
    public int FTUEFreeChestAfterBattles = 3;
    /// <summary>
    /// Maximum angle in degrees between a shot and the aim helper's last direction; a shot at
    /// exactly this angle fails.
    /// </summary>
    public float AimHelperAngleDeltaToleranceDegrees = 1;
    /// <summary>
    /// Kept so the same delegate can be unsubscribed from the weapon on the next activation.
    /// </summary>
    private Action _aimHelperShootHandler;
    private void Awake()
    {
        Instance = this;
        if (_uiPanel == null)
        {
            // Falls back to any TutorialHelper in the scene when none is assigned.
            _uiPanel = FindObjectOfType<TutorialHelper>();
        }
    }

    public void ActivateAimHelper()
    {
        if (_trajectoryHelper == null)
        {
            Debug.LogError($"Aim helper is not assigned");
            return;
        }

        if (!_trajectoryHelper.gameObject.activeSelf)
        {
            _trajectoryHelper.gameObject.SetActive(true);
        }
        _trajectoryHelper.enabled = true;

        //it is necessary to disable aim helper again after it was upgraded, but only in last fatality round of first tutorial battle
        if (GameManager.Instance.CurrentGameMode is IGameModeCharacters)
        {
            // The shoot handler needs VSComputerGameMode for IsFatalityTime. Other modes that
            // expose characters get no handler.
            VSComputerGameMode currentGameMode = GameManager.Instance.CurrentGameMode as VSComputerGameMode;
            IGameModeCharacters gameModeCharacters = GameManager.Instance.CurrentGameMode as IGameModeCharacters;
            if (gameModeCharacters.LeftCharacter != null && currentGameMode != null)
            {
                BaseWeapon weapon = (gameModeCharacters.LeftCharacter.GetWeapon() as BaseWeapon);
                if (weapon != null)
                {
                    // The handler of the previous call is removed first, so repeated activation
                    // keeps one handler on the weapon.
                    weapon.OnShootEvent -= _aimHelperShootHandler;
                    _aimHelperShootHandler = () =>
                    {
                        // If we are currently in the fatality stage disable it
                        if (currentGameMode.IsFatalityTime &&
                            _trajectoryHelper != null &&
                            _trajectoryHelper.isActiveAndEnabled)
                        {
                            _trajectoryHelper.enabled = false;
                            _trajectoryHelper.Disable();
                        }
                    };
                    weapon.OnShootEvent += _aimHelperShootHandler;
                }
            }
        }
    }

    /// <summary>
    /// With checking on, an unfinished lesson is marked finished before its UI is shown and true is
    /// returned, while a finished lesson returns false. With checking off, the lesson is shown
    /// again without touching progress.
    /// </summary>
    public bool TriggerShowTutorial(int lesson, Action onCloseTutorial, bool checkIsAvailable = true)
    {
        if (checkIsAvailable)
        {
            if (!IsLessonFinished(lesson))
            {
                SetLessonFinished(lesson);
                ShowTutorialUI(lesson, onCloseTutorial);
                return true;
            }
        }
        else
        {
            ShowTutorialUI(lesson, onCloseTutorial);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Finishing only raises the counter and unfinishing only lowers it. With a counter of 3,
    /// finishing lesson 5 sets it to 6, so lessons 3 and 4 also count as finished. Unfinishing
    /// lesson 1 sets it to 1, so lesson 2 becomes unfinished too. Every finish call sends an
    /// analytics event, even when the counter does not change.
    /// </summary>
    public void SetLessonFinished(int lesson, bool finished = true)
    {
        if (finished)
        {
            AnalyticsManager.TrackEvent("Tutorial", new Dictionary<string, object>() { { "type", lesson } });
            if (GameManager.Instance.GamesStats.TutorialLessson <= lesson)
            {
                GameManager.Instance.GamesStats.TutorialLessson = lesson + 1;
            }
        }
        else
        {
            if (GameManager.Instance.GamesStats.TutorialLessson > lesson)
            {
                GameManager.Instance.GamesStats.TutorialLessson = lesson;
            }
        }
    }

    public bool IsLessonFinished(int lesson)
    {
        // For example, a counter of 3 means lessons 0, 1 and 2 are finished.
        return (GameManager.Instance.GamesStats.TutorialLessson > lesson);
    }

    public void ClearTutorialProgress(int aboveLesson)
    {
        // Sets the counter directly: lessons below aboveLesson count as finished and the rest do
        // not, so 0 clears everything.
        GameManager.Instance.GamesStats.TutorialLessson = aboveLesson;
    }

    /// <summary>
    /// With a last suggested force of 10, a force of 9 or more passes, and the direction must then
    /// be less than the tolerance away. Returns false whenever the helper is missing or disabled.
    /// </summary>
    public bool CompareWeaponForceAndDirectionWithAimHelper(float force, Vector2 direction)
    {
        bool result = false;
        // If we do not have an aim helper rely on the other logic
        if (_trajectoryHelper != null && _trajectoryHelper.enabled)
        {
            // Force must reach at least 90% of what the aim helper suggested
            if (force >= (_trajectoryHelper.LastForce * 0.9f ))
            {
                // Compare if direction is aligned within the tolerance
                if (Vector2.Angle(direction, _trajectoryHelper.LastDirection) < AimHelperAngleDeltaToleranceDegrees)
                {
                    result = true;
                }
            }
        }
        return result;
    }

    private void ShowTutorialUI(int lesson, Action onClose)
    {
        _uiPanel.gameObject.SetActive(true);
        // Clicking OK hides the tutorial menu panel before calling onClose.
        _uiPanel.ShowTutorial(lesson, () =>
        {
            // On disable UI close
            MenuController.Instance.HideTutorialPanel();

            if (onClose != null)
            {
                onClose();
            }
        });
        MenuController.Instance.ShowTutorialPanel();
    }

    [ContextMenu("Clear finished tutorials")]
    private void DebugClearTutorials()
    {
        ClearTutorialProgress(0);
    }
}
