/*
 * Queues text messages and shows them one at a time by fading a canvas group in, then out. Update
 * starts the next message only once no coroutine is running, and FastHide cuts the current one
 * short and drops the queue.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class MessageHelper : MonoBehaviour
{
    public List<string> Messages;

    [SerializeField]
    private TextMeshProUGUI _textMesh;

    [SerializeField] private CanvasGroup _canvasGroup;

    [SerializeField]
    private float _showTime;
    [SerializeField]
    private float _hideTime;

    /// <summary>
    /// Non-null while a message is on screen; Update waits for it to clear.
    /// </summary>
    private Coroutine _currentCoroutine;

    private Tweener _tweenAction;

    private void Update()
    {
        if (Messages.Count > 0 && _currentCoroutine == null)
        {
            _currentCoroutine = StartCoroutine(ShowMessage());
        }
    }

    private IEnumerator ShowMessage()
    {
        _textMesh.text = Messages[0];
        
        _tweenAction = _canvasGroup.DOFade(1, _showTime);
        yield return new WaitForSeconds(_showTime);
        _tweenAction = _canvasGroup.DOFade(0, _hideTime);
        yield return new WaitForSeconds(_hideTime);
        // The message leaves the queue only after its fade-out.
        Messages.RemoveAt(0);
        _currentCoroutine = null;
    }

    public void AddMessage(string message)
    {
        Messages.Add(message);
    }

    public void FastHide()
    {
        // Stops the running message, kills its fade, empties the queue and hides the group at
        // once.
        if(_currentCoroutine != null)
        {
            StopCoroutine(_currentCoroutine);
            _currentCoroutine = null;
        }

        _tweenAction.Kill();
        Messages.Clear();
        _canvasGroup.alpha = 0.0f;
    }
}
