/*
 * Drives two arrow pointers beside a spinning roulette, tilting them as each 15-degree step of the
 * roulette's z rotation passes and playing a tick sound once per step. Start caches the roulette
 * root, and Update reads its angle every frame, but only while the public IsRouletteRolling flag
 * is set by other code. When the flag is false, the arrows keep whatever angles they last had.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Scripts.UI.Options;

public class ArrowRotator : MonoBehaviour
{
    [SerializeField] private RectTransform _arrowTop;
    [SerializeField] private RectTransform _arrowBottom;
    /// <summary>
    /// Set when the tick sound plays and cleared again in the 5.5 to 9.5 band, so the sound fires
    /// once per 15-degree step.
    /// </summary>
    private bool _arrowIsClicked;
    [SerializeField, Range(0f, 5.5f)] private float _endBackAngle;
    [HideInInspector] public bool IsRouletteRolling;

    private RectTransform _rouletteRootRectTransform;

    private void Start()
    {
        // Requires the child path RouletteParts/RouletteRoot. Unity reports its eulerAngles.z in
        // the range 0 to 360, so the modulo 15 below is never negative.
        _rouletteRootRectTransform = transform.Find("RouletteParts").Find("RouletteRoot").GetComponent<RectTransform>();
    }

    private void Update()
    {
        if (IsRouletteRolling)
        {
            if (_rouletteRootRectTransform.eulerAngles.z % 15 > 5.5f && _rouletteRootRectTransform.eulerAngles.z % 15 < 9.5f)
            {
                _arrowIsClicked = false;
                // Division binds before subtraction: at z % 15 = 7.5 the top arrow gets 90 + (9.5
                // - 7.5 / 4 * 45) = 15.125 degrees, and the bottom arrow mirrors it with the
                // opposite sign.
                _arrowTop.localEulerAngles = new Vector3(0, 0, 90 + (9.5f - (_rouletteRootRectTransform.eulerAngles.z % 15) / 4 * 45));
                _arrowBottom.localEulerAngles = new Vector3(0, 0, -(90 + (9.5f - (_rouletteRootRectTransform.eulerAngles.z % 15) / 4 * 45)));
            }
            else if (_rouletteRootRectTransform.eulerAngles.z % 15 <= 5.5f && _rouletteRootRectTransform.eulerAngles.z % 15 >= _endBackAngle)
            {
                if(!_arrowIsClicked)
                {
                    AudioController.Instance.SoundsManager.PlayOnce("CharacterRouletteScroll");
                    _arrowIsClicked = true;
                }
                // Example: z % 15 = 4 gives 4 / 6 * 45 = 30 degrees. Values below _endBackAngle,
                // or at 9.5 and above, fall to the else branch and reset both arrows.
                _arrowTop.localEulerAngles = new Vector3(0, 0, (_rouletteRootRectTransform.eulerAngles.z % 15) / 6 * 45);
                _arrowBottom.localEulerAngles = new Vector3(0, 0, -((_rouletteRootRectTransform.eulerAngles.z % 15) / 6 * 45));
            }
            else
            {
                _arrowTop.localEulerAngles = Vector3.zero;
                _arrowBottom.localEulerAngles = Vector3.zero;
            }
        }

    }    
}
