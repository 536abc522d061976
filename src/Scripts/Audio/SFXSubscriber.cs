/*
 * Each pointer press on this button plays the clip named SFXName once, marked stoppable, through
 * AudioController's SoundsManager.
 */
using Scripts.UI.Options;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scripts.Audio
{
    [RequireComponent(typeof(Button))]
    public class SFXSubscriber : MonoBehaviour, IPointerDownHandler
    {
        public string SFXName;

        public void OnPointerDown(PointerEventData eventData)
        {
            AudioController.Instance.SoundsManager.PlayOnce(SFXName, true);
        }
    }
}
