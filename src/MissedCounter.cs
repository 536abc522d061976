/*
 * Shows a miss count by switching on that many toggles from the start of a fixed list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissedCounter : MonoBehaviour
{
    [SerializeField] private List<Toggle> _missedSigns;

    private void Start()
    {
        ClearSigns();
    }

    public void UpdateSigns(int count)
    {
        ClearSigns();

        // The count is capped at the list size; e.g. 5 with 3 toggles turns on all 3, and zero or
        // negative turns on none.
        if (count < _missedSigns.Count)
        {
            for (var i = 0; i < count; i++)
            {
                _missedSigns[i].isOn = true;
            }
        }
        else
        {
            for (int i = 0; i < _missedSigns.Count; i++)
            {
                _missedSigns[i].isOn = true;
            }
        }
    }

    public void ClearSigns()
    {
        for (int i = 0; i < _missedSigns.Count; i++)
        {
            _missedSigns[i].isOn = false;
        }
    }
}
