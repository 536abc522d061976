// Stand-in for Unity's ScrollRect (UnityEngine.UI): a pointer drag moves the content, which glides on after release with inertia.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        // Share of the velocity left after one second of gliding.
        private const float DecelerationRate = 0.135f;

        private RectTransform m_Content;
        private bool m_Horizontal = true;
        private bool m_Vertical = true;
        private bool m_Inertia = true;
        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private bool m_Dragging;
        [NonSerialized] private Vector2 m_LastPointer;

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public bool horizontal
        {
            get => m_Horizontal;
            set => m_Horizontal = value;
        }

        public bool vertical
        {
            get => m_Vertical;
            set => m_Vertical = value;
        }

        public bool inertia
        {
            get => m_Inertia;
            set => m_Inertia = value;
        }

        // Canvas units per second.
        public Vector2 velocity => m_Velocity;

        // As Unity's, after the frame's Updates and in real time: a press on the scroll view starts a drag that follows
        // the pointer (screen pixels are canvas units here) until release; then the content glides on.
        private void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            var deltaTime = Time.unscaledDeltaTime;
            Vector2 pointer = Input.mousePosition;
            if (Input.GetMouseButtonDown(0) && TakesPress(pointer))
            {
                m_Dragging = true;
                m_Velocity = Vector2.zero;
                m_LastPointer = pointer;
            }
            else if (m_Dragging && !Input.GetMouseButton(0))
            {
                m_Dragging = false;
            }

            if (m_Dragging)
            {
                var delta = pointer - m_LastPointer;
                m_LastPointer = pointer;
                if (!m_Horizontal)
                {
                    delta.x = 0f;
                }
                if (!m_Vertical)
                {
                    delta.y = 0f;
                }
                m_Content.anchoredPosition += delta;
                if (m_Inertia && deltaTime > 0f)
                {
                    m_Velocity = delta / deltaTime;
                }
                return;
            }

            if (m_Velocity.x == 0f && m_Velocity.y == 0f)
            {
                return;
            }
            if (!m_Inertia)
            {
                m_Velocity = Vector2.zero;
                return;
            }
            var decay = (float)Math.Pow(DecelerationRate, deltaTime);
            m_Velocity = new Vector2(Decelerate(m_Velocity.x, decay), Decelerate(m_Velocity.y, decay));
            m_Content.anchoredPosition += m_Velocity * deltaTime;
        }

        // As Unity's event system sends it the drag: the press is on its rectangle (an overlay canvas, whose world
        // units are screen pixels) and no canvas group on it or above it stops raycasts.
        private bool TakesPress(Vector2 pointer)
        {
            var rectTransform = (RectTransform)transform;
            var rect = rectTransform.rect;
            Vector2 local = rectTransform.InverseTransformPoint(pointer);
            if (local.x < rect.x || local.x > rect.x + rect.width || local.y < rect.y || local.y > rect.y + rect.height)
            {
                return false;
            }
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            return true;
        }

        private static float Decelerate(float speed, float decay)
        {
            speed *= decay;
            return Math.Abs(speed) < 1f ? 0f : speed;
        }

        private void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
        }
    }
}
