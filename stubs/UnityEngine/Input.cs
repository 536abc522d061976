// Stand-in for Unity's Input (UnityEngine): the pointer (mouse button 0) that the host program gives through EngineInput; no keys.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => EngineInput.s_Position;

        public static bool GetMouseButton(int button)
        {
            return button == 0 && EngineInput.s_Pressed;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && EngineInput.s_PressedThisFrame;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && EngineInput.s_ReleasedThisFrame;
        }

        // The device has no keyboard.
        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }

    // Not Unity API: the host program's side of Input. What it sets takes effect from the next frame, as a device
    // event does in Unity: a press or release makes GetMouseButtonDown/Up true during that one frame.
    public static class EngineInput
    {
        private struct PointerEvent
        {
            internal Vector2 m_Position;
            internal bool m_Pressed;
            internal bool m_OverUi;
        }

        private static readonly Queue<PointerEvent> s_PointerEvents = new Queue<PointerEvent>();
        internal static Vector3 s_Position;
        internal static bool s_Pressed;
        internal static bool s_PressedThisFrame;
        internal static bool s_ReleasedThisFrame;
        internal static bool s_OverUi;

        static EngineInput()
        {
            EngineHost.BeforeUpdate += Latch;
            EngineHost.FrameEnded += EndFrame;
            EngineHost.Cleared += Reset;
        }

        // Moves the pointer (screen pixels, (0,0) bottom-left) and presses or releases it; overUi tells the event
        // system that the pointer is on a UI element (a button being tapped).
        public static void SetPointer(Vector2 screenPosition, bool pressed, bool overUi = false)
        {
            s_PointerEvents.Enqueue(new PointerEvent { m_Position = screenPosition, m_Pressed = pressed, m_OverUi = overUi });
        }

        // One press or release per frame, so a press and a release given together come in two frames.
        private static void Latch()
        {
            var changed = false;
            while (s_PointerEvents.Count > 0)
            {
                var pointer = s_PointerEvents.Peek();
                if (pointer.m_Pressed != s_Pressed)
                {
                    if (changed)
                    {
                        break;
                    }
                    changed = true;
                    s_Pressed = pointer.m_Pressed;
                    s_PressedThisFrame = s_Pressed;
                    s_ReleasedThisFrame = !s_Pressed;
                }
                s_Position = pointer.m_Position;
                s_OverUi = pointer.m_OverUi;
                s_PointerEvents.Dequeue();
            }
        }

        private static void EndFrame()
        {
            s_PressedThisFrame = false;
            s_ReleasedThisFrame = false;
        }

        private static void Reset()
        {
            s_PointerEvents.Clear();
            EndFrame();
            s_Pressed = false;
            s_OverUi = false;
            s_Position = Vector3.zero;
        }
    }
}
