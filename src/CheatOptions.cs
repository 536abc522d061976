/*
 * Enables a runtime log window when the player taps hidden corner buttons in a fixed 16-tap order.
 * Start wires each configured button to OnRectClicked with its corner type. OnRectClicked maps the
 * corner to a number and compares it with the expected entry at the current position; a correct
 * tap advances the position and a wrong one restarts the sequence.
 */
using Purchases;
using Scripts.UI.Menu;
using UnityEngine;
using UnityEngine.UI;

public class CheatOptions : MonoBehaviour
{
    [SerializeField] private CheatSecretContainer[] _containers;

    /// <summary>
    /// Read through GetIntFromRecrType, this is four LeftBottom taps, four RightUpper, four
    /// LeftUpper, then four RightBottom.
    /// </summary>
    private int[] _successFlow = {0, 0, 0, 0,  2, 2, 2, 2,    1, 1, 1, 1,  3, 3, 3, 3   };
    private int _iterator;
    private int[] _flow;

    // Start is called before the first frame update
    void Start()
    {
        _flow = new int[_successFlow.Length];

        if (_containers != null)
        {
            for (int i = 0; i < _containers.Length; i++)
            {
                var container = _containers[i];
                // container is declared inside the loop, so each listener captures its own
                // element's RectType.
                container.ContainerButton.onClick.AddListener(() => OnRectClicked(container.RectType));
            }
        }
    }

    private void OnRectClicked(RectType containerRectType)
    {
        // After the final correct tap the index is 16, so the next tap wraps back to the start.
        if (_iterator >= _successFlow.Length)
        {
            _iterator = 0;
        }

        _flow[_iterator] = GetIntFromRecrType(containerRectType);

        if (_flow[_iterator] == _successFlow[_iterator])
        {
            if (_iterator == _successFlow.Length - 1)
            {
                var console = FindObjectOfType<RuntimeLogWindow>();
                console.EnableLogWindow(true);
            }

            _iterator++;
        }

        else
        {
            // The wrong tap is not rechecked as the first tap of a new attempt.
            _iterator = 0;
        }
    }

    private int GetIntFromRecrType(RectType rectType)
    {
        switch(rectType)
        {
            case RectType.LeftBottom:
                return 0;

            case RectType.LeftUpper:
                return 1;

            case RectType.RightUpper:
                return 2;

            case RectType.RightBottom:
                return 3;

            // Unknown corner types count as LeftBottom.
            default:
                return 0;
        }
    }
}

[System.Serializable]
public class CheatSecretContainer
{
    public Button ContainerButton;
    public RectType RectType;    
}
