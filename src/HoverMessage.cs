/*
 * Forwards hover events to a shared HoverMessageCtrl, passing its message key, the chosen corner
 * and its own RectTransform so the box opens beside this element. Any exception, such as an
 * unassigned controller, is logged with the object's name instead of being thrown.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoverMessage : MonoBehaviour, IPointerEnterHandler,IPointerExitHandler
{
    [SerializeField]
    private HoverMessageCtrl hmc = null;
    [SerializeField]
    private string message;
    [SerializeField]
    private Corner align = Corner.TopRight;

    /// <summary>
    /// The corner of this element the box attaches to, which sets the way the box grows.
    /// </summary>
    public enum Corner
    {
        TopRight,
        BottomRight,
        TopLeft,
        BottomLeft,
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        try
        {
            hmc.Enter2(message, align, GetComponent<RectTransform>());
        }
        catch (System.Exception e)
        {
            Debug.Log("HM Enter Exception! name[" + name + "] message[" + e.Message + "]");
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        try
        {
            hmc.Exit2();
        }

        catch (System.Exception e)
        {
            Debug.Log("HM Exit Exception! name[" + name + "] message[" + e.Message + "]");
        }
    }
}
