/*
 * Fades a single turn message in and out through a canvas group, reached via a static Instance.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TurnMessageHelper : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _message;
    [SerializeField] private CanvasGroup _canvasGroup;

    public static TurnMessageHelper Instance { get; private set; }

    /// <summary>
    /// The first instance is kept and later ones destroy themselves; the instance is not carried
    /// across scene loads.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ShowMessage(string message)
    {
        _message.text = message;
        // Fades in over 10 s; HideMessage fades out over 2 s.
        _canvasGroup.DOFade(1, 10f);
    }

    public void HideMessage()
    {
        _canvasGroup.DOFade(0, 2f);
    }
}
