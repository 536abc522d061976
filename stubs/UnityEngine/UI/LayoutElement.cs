// Stand-in for Unity's LayoutElement (UnityEngine.UI): the size wishes of a child of a layout group (state only).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        private float m_FlexibleHeight = -1f;

        public virtual float flexibleHeight
        {
            get => m_FlexibleHeight;
            set => m_FlexibleHeight = value;
        }
    }
}
