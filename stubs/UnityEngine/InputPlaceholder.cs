// TEMPORARY placeholder for Input's mouse members until the Input stand-in lands on main. DELETE before finishing.
namespace UnityEngine
{
    internal static class Input
    {
        internal static bool s_Held, s_Down, s_Up;
        internal static Vector3 s_Position;

        internal static Vector3 mousePosition => s_Position;

        internal static bool GetMouseButton(int button) => button == 0 && s_Held;

        internal static bool GetMouseButtonDown(int button) => button == 0 && s_Down;

        internal static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
    }
}
