/*
 * Editor tool, run from the component's context menu, that lays out alternating white and black
 * segments in a ring around this RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.UI.Roulette
{
    public class RouletteBuilder : MonoBehaviour
    {
        [SerializeField] private int _segmentsCount = 24;
        [SerializeField] private float _radius = 100f;
        [SerializeField] private GameObject _segmentGameObject;
        [SerializeField] private Sprite _whiteSprite;
        [SerializeField] private Sprite _blackSprite;

        /// <summary>
        /// Not reset between builds, so a second build after an odd count starts with the other
        /// colour; each build adds segments without removing earlier ones.
        /// </summary>
        private bool _isWhite;
        private RectTransform _rectTransform;


        [ContextMenu("Build roulette")]
        private void Build()
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }

            for (int i = 0; i < _segmentsCount; i++)
            {
                GameObject go = Instantiate(_segmentGameObject);

                go.GetComponent<Image>().sprite = _isWhite ? _whiteSprite : _blackSprite;

                RectTransform rt = go.GetComponent<RectTransform>();
                rt.SetParent(_rectTransform);

                rt.localScale = Vector3.one;
                rt.anchoredPosition = _rectTransform.pivot;
                // Each segment turns by an equal share of a full circle, 15 degrees apart with 24
                // segments, then moves radius units along its own turned up axis.
                rt.Rotate(_rectTransform.forward, i * 360f / _segmentsCount);
                rt.Translate(_rectTransform.up * _radius, Space.Self);

                _isWhite = !_isWhite;
            }
        }
    }
}
