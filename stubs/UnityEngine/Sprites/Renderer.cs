// Stand-in for Unity's Renderer (UnityEngine): whether the object is drawn and on which sorting layer.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private string m_SortingLayerName = "Default";

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public string sortingLayerName
        {
            get => m_SortingLayerName;
            set => m_SortingLayerName = value;
        }
    }
}
