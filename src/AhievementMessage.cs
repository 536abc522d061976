/*
 * Queues achievements reported by AchievementManager and shows them one at a time as a fading
 * banner with name, optional stage, icon and reward. While a banner is up, a lock flag blocks
 * further displays, and the reward is credited through CurrencyManager when that banner starts.
 */
using System.Collections;
using System.Collections.Generic;
using Achievements;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AhievementMessage : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _textMesh;

    [SerializeField] private CanvasGroup _canvasGroup;

    public List<AchievementData> Messages;

    private bool _coroutineIsLocked;

    [SerializeField]
    private float _showTime;
    [SerializeField]
    private float _hideTime;

    private void Start()
    {
        _coroutineIsLocked = false;
        AchievementManager.Instance.OnAchievementUpdate += AddMessage;
    }

    private void Update()
    {
        // A coroutine starts each frame while the queue is non-empty; any started while the lock
        // is set does nothing, so only one banner runs.
        if (Messages.Count > 0)
        {
            StartCoroutine(ShowMessage());
        }
    }

    private IEnumerator ShowMessage()
    {
        if (_coroutineIsLocked == false)
        {
            _coroutineIsLocked = true;
            string message;
            if (Messages[0].AchievementStages.Count > 0)
            {
                message = $"{Messages[0].Name} {Messages[0].LastStage}";
            }
            else
            {
                message = $"{Messages[0].Name}";
            }
            if (Messages[0].Reward == 0)
            {
                _textMesh.text = $"{message}";
                _canvasGroup.transform.Find("Coin").GetComponent<CanvasGroup>().alpha = 0;
            }
            else
            {
                _textMesh.text = $"{message} +{Messages[0].Reward}";
                _canvasGroup.transform.Find("Coin").GetComponent<CanvasGroup>().alpha = 1;
            }
            _canvasGroup.transform.Find("Icon").GetComponent<Image>().sprite = Messages[0].Icon;
            
            // The reward is credited at display time, not when it is queued; a zero reward changes
            // no balance, because AddCurrency only acts on positive amounts.
            CurrencyManager.Instance.AddCurrency(Messages[0].Reward,"Achievment");
            _canvasGroup.DOFade(1, _showTime);
            yield return new WaitForSeconds(_showTime);
            _canvasGroup.DOFade(0, _hideTime);
            yield return new WaitForSeconds(_hideTime);
            _coroutineIsLocked = false;
            // The head is removed only after the fade-out, so Update keeps retrying the same entry
            // until then.
            Messages.RemoveAt(0);
        }
    }

    public void AddMessage(AchievementData achievement)
    {
        Messages.Add(achievement);
    }
}
