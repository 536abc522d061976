// Stand-in for Unity's Physics2D, Physics (gravity only), RaycastHit2D, Collision2D and ContactPoint2D (UnityEngine).

namespace UnityEngine
{
    public static class Physics2D
    {
        // Unity's DefaultRaycastLayers: every layer except Ignore Raycast (2).
        private const int DefaultRaycastLayers = ~(1 << 2);

        private static Vector2 s_Gravity = new Vector2(0f, -9.81f);

        public static Vector2 gravity
        {
            get => s_Gravity;
            set => s_Gravity = value;
        }

        // The first collider along the ray (triggers too, as Unity's default); a ray that starts inside a collider
        // hits it at distance 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld2D.Raycast(origin, direction, distance, layerMask);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld2D.OverlapCircle(point, radius, layerMask);
        }
    }

    // The 3D gravity is the 2D one: the game solves throws with one and predicts them with the other.
    public static class Physics
    {
        public static Vector3 gravity => Physics2D.gravity;
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point;
        internal Vector2 m_Normal;
        internal float m_Distance;

        public Collider2D collider => m_Collider;

        public Vector2 point => m_Point;

        public Vector2 normal => m_Normal;

        public float distance => m_Distance;

        public Transform transform => m_Collider != null ? m_Collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }

    public class Collision2D
    {
        internal ContactPoint2D[] m_Contacts;

        // The normal of each contact points away from the other collider, toward the one that receives the callback.
        public ContactPoint2D[] contacts => m_Contacts;
    }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point;
        internal Vector2 m_Normal;

        public Vector2 point => m_Point;

        public Vector2 normal => m_Normal;
    }
}
