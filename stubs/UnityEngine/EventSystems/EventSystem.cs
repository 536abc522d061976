// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): only named by the event data it sends.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
    }
}
