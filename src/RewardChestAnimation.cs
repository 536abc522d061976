/*
 * Slides the reward chest into view, fires its open animation and reports when it is done.
 * OnEnable snaps the chest to x = 480. ShowAnimation starts a coroutine that plays the opening
 * sound, tweens the chest toward the centre, waits the move time, sets the Animator trigger, waits
 * the animation time and then invokes OnAnimationFinished, which ChestPanelHelper uses to open the
 * roulette.
 */
using System;
using System.Collections;
using DG.Tweening;
using Scripts.UI.Options;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RewardChestAnimation : MonoBehaviour
{
    [SerializeField] private Animator _animator;

    [SerializeField] private float _moveTime = 0.5f;
    [SerializeField] private float _animationTime = 2f;
    private string _startAnimationTriggerName = "reboot";
    private float _defaultPosition = 480;
    /// <summary>
    /// Not assigned anywhere, so it holds 0 and the chest moves to local x = 0.
    /// </summary>
    private float _centerPosition;

    public Action OnAnimationFinished;

    private void OnEnable()
    {
        MoveChest(_defaultPosition, 0);
    }

    public void ShowAnimation()
    {
        if (_animator == null)
        {
            // RequireComponent guarantees an Animator on this object to fall back to when none was
            // set in the inspector.
            _animator = GetComponent<Animator>();
        }

        StartCoroutine(AnimationFlow());
    }

    private IEnumerator AnimationFlow()
    {
        PlayChestStartSFX();
        MoveChest(_centerPosition, _moveTime);

        yield return new WaitForSeconds(_moveTime);

        SetTriggerActive();

        // The waits use scaled time. If the object is disabled mid-flow the coroutine stops and
        // OnAnimationFinished is not raised.
        yield return new WaitForSeconds(_animationTime);

        OnAnimationFinished?.Invoke();
    }

    private void MoveChest(float xPosition, float time)
    {
        float yPosition = transform.localPosition.y;
        Vector2 newPosition = new Vector2(xPosition, yPosition);

        // A time of zero moves the chest instantly, as OnEnable uses it; only the x coordinate
        // changes.
        if (time <= 0)
        {
            transform.localPosition = newPosition;
        }
        else
        {
            transform.DOLocalMove(newPosition, time);
        }
    }

    private void SetTriggerActive()
    {
        _animator.SetTrigger(_startAnimationTriggerName);
    }

    private void PlayChestStartSFX()
    {
        var audioManager = AudioController.Instance;
        if(audioManager.SoundsManager.GetVolume() > 0)
        {
            audioManager.SoundsManager.PlayOnce("ChestOpen");
            float duration = audioManager.SoundsManager.GetClipLength("ChestOpen") + audioManager.SoundsManager.GetClipLength("ChestRewardActivate");
            // Music is cut to 10% for the combined length of both clips; for example, 1.5 s plus 1
            // s ducks it for 2.5 s. Nothing plays and the music is left alone when sound volume is
            // 0.
            audioManager.MusicManager.ChangeVolumeByFactorForDuration(0.1f, duration);
        }
    }

}
