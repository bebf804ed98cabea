using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The select screen's one-line message. It shows at once and fades out; tweening is static so
/// the card editor can wait until the message is gone.
/// </summary>
public class SelectLogger : MonoBehaviour
{
    public static bool tweening;

    [SerializeField] private TextMeshProUGUI textLog;
    [SerializeField] private CanvasGroup canvasGroup;

    public void Log(string message)
    {
        textLog.text = message;
        tweening = true;
        canvasGroup.alpha = 1f;
        canvasGroup.DOFade(0f, 0.5f).SetDelay(1f).OnComplete(() => tweening = false);
    }
}
