/*
 * Shows a mm:ss timer and, in the final minute, blinks once for each of the last ten seconds. A
 * blink scales the text and tints it, then restores white and normal scale when the tween is
 * killed. _lastSecond tracks the next second due a blink, so a blink fires once per second even
 * though updates arrive more often.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UITimer : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _textComponent;

    private int _secondsForRed = 10;

    /// <summary>
    /// The next seconds value that should blink; it stops repeated blinks within one second.
    /// </summary>
    private int _lastSecond;
    private Tween _dotweenAnimation;

    [Header("DOTween settings")]
    [SerializeField]
    private float _scale;
    [SerializeField]
    private float _scaleTime;
    [SerializeField]
    private Color _addColor;
    [SerializeField]
    private Color _lowTimeColor;

    public void InitTimer()
    {
        _lastSecond = _secondsForRed;
    }

    public void UpdateTimer(TimeSpan time)
    {
        string timeAsString = String.Format("{0:00}:{1:00}", time.Minutes, time.Seconds);
        _textComponent.text = timeAsString;

        // Above the threshold the tracker resets to 10, so the next countdown blinks from 10
        // again.
        if (time.Seconds > _secondsForRed)
        {
            if (_lastSecond != _secondsForRed)
            {
                _lastSecond = _secondsForRed;
            }
        }

        if (time.Seconds <= _secondsForRed && time.Seconds > 0)
        {
            // E.g. 00:10 blinks and sets the tracker to 9, a repeated 00:10 does nothing, and
            // 00:09 blinks next. At 01:05 the tracker still advances but nothing blinks, because
            // minutes are above zero.
            if (time.Seconds == _lastSecond)
            {
                if (time.Minutes <= 0)
                {
                    BlinkTimer();
                }
                _lastSecond = time.Seconds-1;
            }
        }
    }

    public void BlinkTimer(bool green = false)
    {
        // Killing the previous tween runs its OnKill, which restores white and scale 1 before the
        // new blink starts.
        if (_dotweenAnimation != null)
            _dotweenAnimation.Kill();
        // A green blink tints to _addColor and the default tints to _lowTimeColor; the tint tween
        // starts when the scale tween plays.
        if (green)
        {
            _dotweenAnimation = _textComponent.transform
                .DOScale(_scale, _scaleTime)
                .OnPlay(() => { ((Graphic)_textComponent).DOColor(_addColor, _scaleTime); })
                .OnKill(() =>
                {
                    ((Graphic)_textComponent).DOColor(Color.white, 0.1f)
                        .OnPlay(() => { _textComponent.transform.DOScale(1f, 0.1f); });
                });
        }
        else
        {
            _dotweenAnimation = _textComponent.transform
                .DOScale(_scale, _scaleTime)
                .OnPlay(() => { ((Graphic)_textComponent).DOColor(_lowTimeColor, _scaleTime); })
                .OnKill(() =>
                {
                    ((Graphic)_textComponent).DOColor(Color.white, 0.1f)
                        .OnPlay(() => { _textComponent.transform.DOScale(1f, 0.1f); });
                });
        }
    }
}
