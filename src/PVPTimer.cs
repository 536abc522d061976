/*
 * Sets a radial image's fillAmount, logging a warning when no image is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVPTimer : MonoBehaviour
{
    [SerializeField] private Image _timeCircle;

    public void SetCircleValue(float value)
    {
        if (_timeCircle != null)
        {
            _timeCircle.fillAmount = value;
        }
        else
        {
            Debug.LogWarning("TimeCircle is null!");
        }
    }
}
