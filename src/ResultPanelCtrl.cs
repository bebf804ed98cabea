using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frame of the result panel, tinted with the colour of the chart's difficulty.
/// </summary>
public class ResultPanelCtrl : MonoBehaviour
{
    [SerializeField] private Image[] frames = null;

    public void SetFrameColor(Color color)
    {
        foreach (var frame in frames)
        {
            frame.color = color;
        }
    }
}
