/*
 * Shows one shared hover tooltip. Enter2 looks up localized text, then a coroutine waits 0.3
 * seconds, sizes the box, places it at a corner of the hovered element and scales it in. Exit2
 * cancels it or scales it out. The isOpening and isOpen flags allow one box at a time, and
 * SetEnable can block new ones.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections;

public class HoverMessageCtrl : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textarea;
    [SerializeField]
    private RectTransform messagebox;
    [SerializeField]
    private RectTransform canvas;
    [SerializeField]
    private ContentSizeFitter sizeFitter;
    [SerializeField]
    private Dropdown ddLanguage;
    [SerializeField]
    private HelpText message;
    [SerializeField]
    private Color textColor;

    /// <summary>
    /// Padding added to the text's width and height when sizing the box.
    /// </summary>
    private float outside = 16;
    private Coroutine messageRoutine = null;
    private bool isOpen = false;
    private bool isOpening = false;
    private bool isActive = true;

    public void Enter(string key)
    {
    }

    public void Enter2(string key, HoverMessage.Corner align, RectTransform parent)
    {
        // Ignored while disabled or while a box is already pending or shown.
        if (!isActive || isOpen || isOpening)
            return;
        isOpening = true;

        // Dropdown index 1 selects Japanese, and every other index falls back to English.
        string lang = (ddLanguage.value == 1) ? "ja" : "en";
        string comment = message.GetHoverText(key, lang);
        if (comment == "")
            return;
        textarea.text = comment;
        // Text stays transparent until layout and placement finish, so it never shows at a wrong
        // size.
        textarea.color = new Color(0, 0, 0, 0);
        messageRoutine = StartCoroutine(MessageBox(align, parent));
    }

    private IEnumerator MessageBox(HoverMessage.Corner align, RectTransform parent)
    {
        yield return new WaitForSeconds(0.3f);
        isOpening = false;
        isOpen = true;

        Vector3[] corners = new Vector3[4];
        parent.GetWorldCorners(corners);

        // Text wider than 600 is fixed at 600 so it wraps onto more lines. Narrower text lets the
        // fitter size it exactly.
        float width = Mathf.Min(textarea.preferredWidth, 600f);
        if (width >= 600f) {
            sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            textarea.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 24f);
        } else {
            sizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        sizeFitter.SetLayoutHorizontal();

        // Waits one frame so preferredHeight reflects the wrapping.
        yield return null;

        // Parented to the hovered element so the edge calls anchor to its corners. For
        // BottomRight, the anchor is its bottom-right corner and the pivot is the box's top-left,
        // so after anchoredPosition is zeroed the box hangs below and to the right. A text height
        // of 40 gives a box 56 tall.
        messagebox.parent = parent;
        if (align == HoverMessage.Corner.BottomRight)
        {
            messagebox.pivot = new Vector2(0, 1);
            messagebox.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 1, textarea.preferredHeight + outside);
            messagebox.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, 1, width + outside);
        } else if (align == HoverMessage.Corner.TopRight)
        {
            messagebox.pivot = new Vector2(0, 0);
            messagebox.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, textarea.preferredHeight + outside);
            messagebox.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, 1, width + outside);
        } else if (align == HoverMessage.Corner.BottomLeft)
        {
            messagebox.pivot = new Vector2(1, 1);
            messagebox.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 1, textarea.preferredHeight + outside);
            messagebox.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 1, width + outside);
        } else
        {
            messagebox.pivot = new Vector2(1, 0);
            messagebox.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, textarea.preferredHeight + outside);
            messagebox.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 1, width + outside);
        }
        messagebox.anchoredPosition = Vector2.zero;
        messagebox.localScale = Vector3.zero;
        // Setting parent keeps the world position, so the box stays at that corner while it moves
        // under the canvas.
        messagebox.parent = canvas;
        textarea.color = textColor;

        messagebox.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);

        yield break;
    }

    public void Exit2()
    {
        if (isOpening || isOpen)
        {
            // Stops a routine still in its delay, so a hover shorter than 0.3 seconds never shows
            // the box.
            StopCoroutine(messageRoutine);
            messagebox.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack);
            isOpening = false;
            isOpen = false;
        }
    }

    public void Exit(string key)
    {
        if (!isActive)
            return;
        textarea.text = "";
    }

    /// <summary>
    /// While disabled, Enter2 and Exit do nothing, but Exit2 still closes an open box.
    /// </summary>
    public void SetEnable(bool b)
    {
        isActive = b;
    }
}
