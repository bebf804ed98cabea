/*
 * A clip list entry whose two labels both show the GameObject's name; on click its background
 * flashes the primary color and then fades back over 0.3 seconds.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class ClipListContent : MonoBehaviour {

    [SerializeField] private TextMeshProUGUI baseText;
    [SerializeField] private TextMeshProUGUI movableText;
    [SerializeField] private Image baseImage;
    private Color _originalColor;

    void Start()
    {
        baseText.text = this.name;
        movableText.text = this.name;
        // The resting color is captured here, so the click animation fades back to whatever color
        // the image had at Start.
        _originalColor = baseImage.color;
    }

    public void ClickAnimation()
    {
        baseImage.color = KANGEKI.COLOR_PRIMARY;
        baseImage.DOColor(_originalColor, 0.3f).SetEase(Ease.InSine);
    }
}
