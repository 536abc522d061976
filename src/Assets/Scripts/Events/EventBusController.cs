/*
 * MonoBehaviour with no members; adding it to a GameObject adds no behaviour.
 */
using UnityEngine;

namespace Assets.Scripts.Events
{
    public class EventBusController : MonoBehaviour
    {
        
    }
}
