using System;
using TMPro;
using UnityEngine;

public class FindingPlayersPanel : MonoBehaviour
{
    [SerializeField]
    private string _formattedText = "Estimated waiting time: {0} sec.";

    [SerializeField] private TextMeshProUGUI _timerTextComponent;

    /// <summary>
    /// Shows the remaining time in whole seconds: 10 of 70 gives 60; a negative gap shows negative
    /// seconds.
    /// </summary>
    public void UpdateTimer(float currentTime, float targetTime)
    {
        TimeSpan startTimeSpan = TimeSpan.FromSeconds(currentTime);
        TimeSpan targetTimeSpan = TimeSpan.FromSeconds(targetTime);
        TimeSpan timeSpan = targetTimeSpan - startTimeSpan;
        _timerTextComponent.text = string.Format(_formattedText, (int)timeSpan.TotalSeconds);
    }
}
