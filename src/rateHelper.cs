/*
 * Shows a popup that hides itself after reporting the choice to the callback given to ShowPopup:
 * true for the OK button, false for the Close button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class RateHelper : MonoBehaviour
{
    public Button OkButton;
    public Button CloseButton;
    private Action<bool> _onClosed;
    void Start()
    {
        OkButton.onClick.AddListener(() =>
        {
            _onClosed?.Invoke(true);
            Deactivate();
        });
        CloseButton.onClick.AddListener(() =>
        {
            _onClosed?.Invoke(false);
            Deactivate();
        });

    }
    public void ShowPopup(Action<bool> onClosed){
        // Replaces any earlier callback, so only the latest caller hears the result.
        _onClosed=onClosed;
        Activate();
    }

    void Activate(){
        gameObject.SetActive(true);
    }
    void Deactivate(){
        gameObject.SetActive(false);
    }
}
