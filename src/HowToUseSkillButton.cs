/*
 * Slides a help panel in from the left and, when its button is pressed, slides it back out and
 * starts a tutorial lesson. Nothing moves without a TutorialManager instance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameManagment;
using Purchases;
using Scripts.UI.Menu;

[System.Serializable]
public class CharacterForAchievement
{
    public string Id;
    public bool IsOpened;
}


public class HowToUseSkillButton : MonoBehaviour
{
    public int TutorialLessonIndex = 1;
    public GameObject HelpPanel;
    public Button helpButton;
    private RectTransform _helpPanelRoot;

    private void Awake()
    {
        _helpPanelRoot = HelpPanel.GetComponent<RectTransform>();

        helpButton.onClick.AddListener(() =>
        {
            if(TutorialManager.Instance != null)
            {
                // Slides out to x = -500 over 0.6 s; OnKill runs once the tween ends, and only
                // then is the lesson shown and the panel hidden.
                _helpPanelRoot.DOAnchorPosX(-500.0f, 0.6f).SetEase(Ease.InCubic).OnKill(() =>
                {
                    TutorialManager.Instance.TriggerShowTutorial(TutorialLessonIndex, null, false);
                    HelpPanel.SetActive(false);
                });
            }
        });
    }

    public void ShowButton()
    {
        if(TutorialManager.Instance != null)
        {
            // Snaps the panel to x = -500 before sliding it in to 0 over 1 s, so every show starts
            // from the same place.
            _helpPanelRoot.anchoredPosition = new Vector2(-500.0f, _helpPanelRoot.anchoredPosition.y);
            HelpPanel.SetActive(true);
            _helpPanelRoot.DOAnchorPosX(0.0f, 1.0f).SetEase(Ease.OutCubic);
        }
    }
}
