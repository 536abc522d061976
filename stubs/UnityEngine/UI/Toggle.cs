// Stand-in for Unity's Toggle (UnityEngine.UI): an on/off control (state only).
namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        private bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set => m_IsOn = value;
        }
    }
}
