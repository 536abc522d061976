// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): the scene's current event system, which tells
// whether the pointer is on a UI element (the host program says so through EngineInput).
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

        public static EventSystem current => s_Current;

        private void OnEnable()
        {
            s_Current = this;
        }

        private void OnDisable()
        {
            if (s_Current == this)
            {
                s_Current = null;
            }
        }

        public bool IsPointerOverGameObject()
        {
            return EngineInput.s_OverUi;
        }
    }
}
