// Stand-in for TextMeshPro's TMP_Text (TMPro): the text and font size of a text element (drawing is state only).
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private string m_Text = "";
        private float m_FontSize = 36f;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value;
        }

        public float fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }
    }
}
