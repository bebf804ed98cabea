/*
 * Fades the target image to full opacity over 0.2 seconds when the pointer enters this element,
 * and back to transparent when it leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class HoverActive : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Image target;

    public void OnPointerEnter(PointerEventData eventData)
    {
        target.DOFade(1, 0.2f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        target.DOFade(0, 0.2f);
    }
}
