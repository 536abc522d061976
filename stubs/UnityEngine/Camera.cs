// Stand-in for Unity's Camera (UnityEngine): an orthographic 2D camera looking along +z from its transform; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private bool m_Orthographic = true;
        private float m_OrthographicSize = 5f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var gameObject in EngineHost.SceneGameObjects())
                {
                    if (!gameObject.activeInHierarchy || !gameObject.CompareTag("MainCamera"))
                    {
                        continue;
                    }
                    foreach (var component in gameObject.m_Components)
                    {
                        if (component is Camera camera && !camera.m_Destroyed && camera.m_Enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        // Only orthographic projection is worked out here (the game is 2D).
        public bool orthographic
        {
            get => m_Orthographic;
            set => m_Orthographic = value;
        }

        // Half the view height in world units.
        public float orthographicSize
        {
            get => m_OrthographicSize;
            set => m_OrthographicSize = value;
        }

        public float aspect => (float)Screen.width / Screen.height;

        // Screen pixels ((0,0) bottom-left) to world; z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var local = new Vector3(
                (position.x / Screen.width * 2f - 1f) * m_OrthographicSize * aspect,
                (position.y / Screen.height * 2f - 1f) * m_OrthographicSize,
                position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(
                (local.x / (m_OrthographicSize * aspect) + 1f) * 0.5f * Screen.width,
                (local.y / m_OrthographicSize + 1f) * 0.5f * Screen.height,
                local.z);
        }
    }
}
