using UnityEngine;

/// <summary>
/// One segment of a UI line chart. The object's RectTransform (with its Image) is stretched and
/// turned so that it runs from begin to end with the given width.
/// </summary>
public class UILine : MonoBehaviour
{
    public void SetVert(Vector2 begin, Vector2 end, float width)
    {
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 diff = end - begin;
        rt.anchoredPosition = (begin + end) / 2f;
        rt.sizeDelta = new Vector2(diff.magnitude, width);
        rt.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg);
    }
}
