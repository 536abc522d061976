using TMPro;
using UnityEngine;

namespace Scripts.UI.InGame
{
    /// <summary>
    /// The aim indicator placed at the shooting fighter: the aim angle in degrees and the power in
    /// percent. Its texts take the map's text colour, or the highlight colour while the tutorial
    /// marks the aim as right.
    /// </summary>
    public class DragHelper : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _angleText;
        [SerializeField] private TextMeshProUGUI _powerText;
        [SerializeField] private Color _highlightColor = Color.green;

        private Color _color = Color.white;
        private bool _highlight;

        public bool IsShown { get; private set; }

        public void SetVisible()
        {
            IsShown = true;
            gameObject.SetActive(true);
        }

        public void SetInvisible()
        {
            IsShown = false;
            gameObject.SetActive(false);
        }

        public void SetAngle(float angle)
        {
            _angleText.text = $"{angle:0}°";
        }

        /// <summary>
        /// Power runs from 0 to 1.
        /// </summary>
        public void SetPower(float power)
        {
            _powerText.text = $"{power * 100f:0}%";
        }

        public void SetColor(Color color)
        {
            _color = color;
            ApplyColor();
        }

        public void SetHighlight(bool highlight)
        {
            _highlight = highlight;
            ApplyColor();
        }

        private void ApplyColor()
        {
            Color color = _highlight ? _highlightColor : _color;
            _angleText.color = color;
            _powerText.color = color;
        }
    }
}
