// Stand-in for Unity's SpriteRenderer (UnityEngine): the tint of a 2D sprite (drawing is state only).
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        private Color m_Color = Color.white;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }
}
