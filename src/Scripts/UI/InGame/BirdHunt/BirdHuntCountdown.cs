using System.Collections;
using Scripts.UI.Menu;
using TMPro;
using UnityEngine;

namespace Scripts.UI.InGame.BirdHunt
{
    /// <summary>
    /// Counts down from _startValue, one number a second, before the hunt starts or resumes, then
    /// hides its panel.
    /// </summary>
    public class BirdHuntCountdown : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _countdownText;
        [SerializeField] private int _startValue = 3;

        public void Init()
        {
            StopAllCoroutines();
            StartCoroutine(Countdown());
        }

        private IEnumerator Countdown()
        {
            for (int i = _startValue; i > 0; i--)
            {
                _countdownText.text = i.ToString();
                yield return new WaitForSeconds(1f);
            }
            MenuController.Instance.HideBirdHuntCountdown();
        }
    }
}
