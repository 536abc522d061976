/*
 * Runs the reward chest panel: it picks whether the player gets a free chest or must watch a
 * rewarded ad, then plays the chest animation and hands off to the roulette. Both paths end in
 * ShowChestAnimation. When the chest animation reports it has finished, ShowRoulette passes the
 * character id and callback stored by SetActiveContinueButton to MenuController and hides the
 * panel. Those two fields are the state shared between the free-chest setup and the later
 * roulette, and ShowRoulette clears them so they are used once.
 */
using Scripts.UI.Menu;
using Scripts.UI.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MenuController = Scripts.UI.Menu.MenuController;

public class ChestPanelHelper : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _totalScoreText;
    [SerializeField] private TextMeshProUGUI _ribbonText;
    [SerializeField] private float _singleLineTextSize;
    [SerializeField] private float _multiLinesTextSize;
    [SerializeField] private Button _skipButton;
    [SerializeField] private Button _watchVideoButton;
    [SerializeField] private Button _takeFreeButton;
    [SerializeField] private bool _istournament;
    [SerializeField] private RewardChestAnimation _chestAnimation;

    /// <summary>
    /// Set only on the free path, and only if the tutorial's second skill character is not yet
    /// bought. After use it is cleared to null, not back to empty.
    /// </summary>
    private string _openNextCharacterId =  "";
    private System.Action _onRouletteFinished = null;

    private void Start()
    {
        // Placeholder score and two-line ribbon text written at start.
        SetTotalScore(300);
        SetRibbonText("asd", "qwe");

        RefreshButtons();

        if (_chestAnimation != null)
        {
            // Subscribed once in Start; without this the roulette never opens after the chest
            // animation.
            _chestAnimation.OnAnimationFinished += ShowRoulette;
        }
    }

    public void RefreshButtons()
    {

        // Tournament panels leave all three buttons as configured in the scene.
        if(!_istournament)
        {
            // The free chest is offered only in VS-computer mode, with a positive
            // FTUEFreeChestAfterBattles threshold, while fewer PvE games than that threshold have
            // been played. Example: with a threshold of 3, two games played gives the free button
            // and three games gives the ad button.
            if(TutorialManager.Instance != null && GameManagment.GameManager.Instance.CurrentGameMode is GameManagment.GameModeModule.VSComputerGameMode
                && TutorialManager.Instance.FTUEFreeChestAfterBattles > 0
                && GameManagment.GameManager.Instance.GamesStats.PveGamesCount < TutorialManager.Instance.FTUEFreeChestAfterBattles)
            {
                SetActiveContinueButton();
            }
            else
            {
                SetActiveWatchAdButton();
            }
        }
    }

    public void SetTotalScore(int value)
    {
        _totalScoreText.text = $"Total reward +{value}";
    }

    /// <summary>
    /// Both overloads set the font size before the text, so one-line and two-line ribbons each get
    /// their own size.
    /// </summary>
    public void SetRibbonText(string text)
    {
        _ribbonText.fontSize = _singleLineTextSize;
        _ribbonText.text = $"{text}";
    }

    public void SetRibbonText(string text, string secondLine)
    {
        _ribbonText.fontSize = _multiLinesTextSize;
        _ribbonText.text = $"{text}\n{secondLine}";
    }

    private void ShowRewardedVideo()
    {
        if (ADSManager.Instance.IsRewardedVideoReady)
        {
            Debug.Log("Start showing ads for chest bonus");
            ADSManager.Instance.ShowRewardedADS((finished) =>
            {
                Debug.Log("Received ad callback for chest bonus:" + finished.ToString());
                // When finished is false the panel is hidden and no chest or roulette follows.
                if (finished)
                {
                    ShowChestAnimation();
                }
                else
                {
                    MenuController.Instance.HideChestPanel();
                }
            });
        }
        else
        {
            // With no ad ready, the panel stays open and only a popup is shown.
            MenuController.Instance.PopupMenu.Show("Oops! We don't have any AD for you.");
        }
    }

    private void ShowChestAnimation()
    {
        // The panel is set inactive before the animation; ShowRoulette later hides it through
        // MenuController.
        MenuController.Instance.SetChestPanelInactive();
        _chestAnimation.ShowAnimation();
    }

    private void ShowRoulette()
    {
        // store action in local variable to avoid partial cleanup in following code
        var nextCharacter = _openNextCharacterId;
        var rouletteFinishedCallback = _onRouletteFinished;

        // cleanup so that handlers are called only once and during proper call (HideChestPanel or ShowRoulette)
        _openNextCharacterId = null;
        _onRouletteFinished = null;

        MenuController.Instance.ShowRoulette(nextCharacter, rouletteFinishedCallback);
        MenuController.Instance.HideChestPanel();
    }

    /// <summary>
    /// Context-menu test hook that forces the free-chest path regardless of tutorial state.
    /// </summary>
    [ContextMenu("Show chest panel")]
    private void DebugShowChestPanel()
    {
        if (Application.isPlaying)
        {
            MenuController.Instance.ShowChestPanel(0, "Test chest animation");
            SetActiveContinueButton();
        }
        else
        {
            Debug.Log("Doesn't work outside play mode");
        }
    }

    private void SetActiveContinueButton()
    {
        // Game data is saved as soon as the free chest is offered, before any button press.
        GameManagment.GameDataBase.Instance.SaveAllData();
        _watchVideoButton.gameObject.SetActive(false);
        _skipButton.gameObject.SetActive(false);
        _takeFreeButton.gameObject.SetActive(true);
        // Listeners are cleared first so that repeated calls never stack several chest animations
        // on one click.
        _takeFreeButton.onClick.RemoveAllListeners();
        _takeFreeButton.onClick.AddListener(() =>
        {
            var audioManager = AudioController.Instance;
            Debug.Log("Take free chest");
            audioManager.MusicManager.PlayClipInLoop("MainMenu");
            ShowChestAnimation();
        });

        var charData = GameManagment.GameDataBase.Instance.GetCharacterById(TutorialManager.Instance.SecondCharacterWithSkill.Id);
        if (!charData.IsBuyed)
        {
            _openNextCharacterId = charData.Id;
        }

        // The roulette callback is set only for a player with no PvE games or one who has not
        // finished lesson 1; otherwise the field keeps its earlier value.
        if (GameManagment.GameManager.Instance.GamesStats.PveGamesCount == 0 ||
            !TutorialManager.Instance.IsLessonFinished(1))
        {
            // Runs after the roulette ends: it switches to VS-computer mode with the offered
            // character selected, then saves.
            _onRouletteFinished = () =>
            {
                MenuController.Instance.SelectVSComputerMode();
                MenuController.Instance.SelectCharacter(charData);
                GameManagment.GameDataBase.Instance.SaveAllData();
            };
        }
    }

    private void SetActiveWatchAdButton()
    {
        _watchVideoButton.gameObject.SetActive(true);
        _skipButton.gameObject.SetActive(true);
        _takeFreeButton.gameObject.SetActive(false);

        // The music listener is added before ShowRewardedVideo, so the menu music loop starts
        // whether or not an ad is available.
        _watchVideoButton.onClick.RemoveAllListeners();
        _watchVideoButton.onClick.AddListener(() =>
        {
            Debug.Log("Watch ad for chest");
            AudioController.Instance.MusicManager.PlayClipInLoop("MainMenu");
        });
        _watchVideoButton.onClick.AddListener(ShowRewardedVideo);

        _skipButton.onClick.RemoveAllListeners();
        // Skipping closes the panel without the chest animation or roulette.
        _skipButton.onClick.AddListener(MenuController.Instance.HideChestPanel);
    }
}
