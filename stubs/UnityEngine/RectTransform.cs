// Stand-in for Unity's RectTransform (UnityEngine): anchors, pivot, size and anchored position of a UI element.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        private RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => SetKeepingAnchoredPosition(() => m_AnchorMin = value);
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => SetKeepingAnchoredPosition(() => m_AnchorMax = value);
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => SetKeepingAnchoredPosition(() => m_Pivot = value);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        // The pivot's position relative to the anchor reference point (where the anchors are; for split anchors the
        // point between them placed as the pivot is placed in the rectangle).
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y) - AnchorReference();
            set
            {
                var reference = AnchorReference();
                m_LocalPosition = new Vector3(value.x + reference.x, value.y + reference.y, m_LocalPosition.z);
            }
        }

        // The lower left corner relative to the lower left anchor.
        public Vector2 offsetMin
        {
            get => anchoredPosition - Scale(m_SizeDelta, m_Pivot);
            set
            {
                var offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Scale(offset, Vector2.one - m_Pivot);
            }
        }

        // The upper right corner relative to the upper right anchor.
        public Vector2 offsetMax
        {
            get => anchoredPosition + Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                var offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Scale(offset, m_Pivot);
            }
        }

        // The rectangle in local space: the parent's size between the anchors plus sizeDelta, placed around the pivot.
        public Rect rect
        {
            get
            {
                var size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 Size()
        {
            var parentSize = m_Parent is RectTransform parent ? parent.Size() : Vector2.zero;
            return Scale(parentSize, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
        }

        private Vector2 AnchorReference()
        {
            if (!(m_Parent is RectTransform parent))
            {
                return Vector2.zero;
            }
            var parentRect = parent.rect;
            var anchor = new Vector2(
                m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x,
                m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
            return new Vector2(parentRect.x + parentRect.width * anchor.x, parentRect.y + parentRect.height * anchor.y);
        }

        private void SetKeepingAnchoredPosition(System.Action change)
        {
            var kept = anchoredPosition;
            change();
            anchoredPosition = kept;
        }

        private static Vector2 Scale(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }
    }
}
