/*
 * Drives the game menu's play and options buttons, a loader object and a fade-able button group.
 * For the first two PvE games, Play skips the main menu: it resets the right tutorial lesson and
 * starts a versus-computer game with a chosen character.
 */
using System;
using Purchases;
using Scripts.UI.Menu;
using GameManagment;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class GameMenuHelper : MonoBehaviour
{
    [SerializeField] private Button _playButton;
    [SerializeField] private Button _optionsButton;
    [SerializeField] private CanvasGroup _buttonsGroup;

    /// <summary>
    /// Keeps a value serialized under the old "_loader" field name.
    /// </summary>
    [FormerlySerializedAsAttribute("_loader")]
    public GameObject Loader;

    public event Action OnHideLoaderEvent;

    private void Start()
    {
        // Listeners added from script are dropped first, so the button gets this one handler.
        _optionsButton.onClick.RemoveAllListeners();
        _optionsButton.onClick.AddListener(() =>
        {
            MenuController.Instance.ShowMenuOptions();
        });

        _playButton.onClick.RemoveAllListeners();
        _playButton.onClick.AddListener(() =>
        {

            // The normal path runs with no tutorial manager or after two or more PvE games.
            if(TutorialManager.Instance == null || GameManager.Instance.GamesStats.PveGamesCount >= 2)
            {
                MenuController.Instance.HideGameMenu();
                MenuController.Instance.ShowMainMenu();
            }
            else
            {
                GameDataBase dataBase = GameDataBase.Instance;
                CharacterData firstCharacterToPlay = null;

                // With zero games played, lesson 0 is reset and the first unlocked character is
                // used. With one game played, lesson 0 is marked finished, lesson 1 is reset, and
                // the tutorial's second character is granted if not owned.
                if(GameManager.Instance.GamesStats.PveGamesCount == 0)
                {
                    TutorialManager.Instance.ClearTutorialProgress(0);
                    firstCharacterToPlay = dataBase.GetFirstUnlockedCharacter();
                }
                else
                {
                    TutorialManager.Instance.SetLessonFinished(0, true);
                    TutorialManager.Instance.ClearTutorialProgress(1);
                    firstCharacterToPlay = dataBase.GetCharacterById(TutorialManager.Instance.SecondCharacterWithSkill.Id);
                    if (!firstCharacterToPlay.IsBuyed)
                    {
                        firstCharacterToPlay.IsBuyed = true;
                        dataBase.SetDirty();
                    }
                }

                MenuController.Instance.HideGameMenu();
                MenuController.Instance.SelectVSComputerMode();
                MenuController.Instance.SelectCharacter(firstCharacterToPlay);
            }
        });
    }

    public void ShowLoader()
    {
        if (Loader != null)
        {
            Loader.gameObject.SetActive(true);
        }
    }

    public bool IsLoaderActive()
    {
        // True only when the loader and all its parents are active.
        return Loader != null && Loader.activeSelf && Loader.activeInHierarchy;
    }

    public void HideLoader()
    {
        if (Loader != null)
        {
            Loader.gameObject.SetActive(false);
        }
        // Raised even when no Loader is assigned.
        OnHideLoaderEvent?.Invoke();
    }

    public void ShowButtons()
    {
        if (_buttonsGroup != null)
        {
            // Alpha, interactable and blocksRaycasts change together, so a hidden group can't
            // receive clicks.
            _buttonsGroup.alpha = 1.0f;
            _buttonsGroup.interactable = true;
            _buttonsGroup.blocksRaycasts = true;
        }
    }

    public void HideButtons()
    {
        if (_buttonsGroup != null)
        {
            _buttonsGroup.alpha = 0.0f;
            _buttonsGroup.interactable = false;
            _buttonsGroup.blocksRaycasts = false;
        }
    }
}
