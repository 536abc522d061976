// Stand-in for Unity's Gizmos (UnityEngine): the editor's scene-view drawing; a player never draws gizmos, so this only keeps the colour.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
