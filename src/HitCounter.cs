/*
 * Writes an integer hit count into a text label when one is assigned.
 */
using UnityEngine;
using TMPro;

public class HitCounter : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _counterText;

    public void UpdateCounter(int count)
    {
        if (_counterText != null)
        {
            _counterText.text = count.ToString();
        }
    }
}
