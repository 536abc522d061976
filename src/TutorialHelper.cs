using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one lesson object at a time and reveals the OK button after a delay.
/// </summary>
public class TutorialHelper : MonoBehaviour
{
    public float ShowExitButtonDelay = 3f;
    public GameObject[] Lessons;
    public Button OkButton;

    private Action _onOkClicked;

    private void Awake()
    {
        for (int i = 0; i < Lessons.Length; i++)
        {
            Lessons[i].SetActive(false);
        }

        // The lambda reads _onOkClicked at click time, so it always calls the latest ShowTutorial
        // callback.
        OkButton.onClick.AddListener(() => { _onOkClicked(); });
        OkButton.gameObject.SetActive(false);
    }

    public void ShowTutorial(int lesson, Action onOkClick)
    {
        _onOkClicked = onOkClick;
        Lessons[lesson].SetActive(true);
        Lessons[lesson].GetComponent<Animation>().Play();
        // Realtime wait, so the button still appears while timeScale is 0. A wait left from an
        // earlier lesson is stopped, so it cannot show the button early.
        StopAllCoroutines();
        StartCoroutine(DoAfter(ShowExitButtonDelay, ShowOkButton));
        // The button is hidden again in case a previous lesson left it visible.
        OkButton.gameObject.SetActive(false);
    }

    void ShowOkButton()
    {
        OkButton.gameObject.SetActive(true);
    }

    IEnumerator DoAfter(float delay, Action action)
    {
        if (delay > 0)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        action();
    }
}
