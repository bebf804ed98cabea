/*
 * Shows a button's on/off state by setting a CanvasGroup's alpha to 1 or 0, mirrored in isOn, and
 * tints two gradient overlays with one shared gray-to-color gradient.
 */
using UnityEngine;
using UnityEngine.UI.Michsky.UI.ModernUIPack;

public class RailButton : MonoBehaviour
{
    [SerializeField] private UIGradient graNormal;
    [SerializeField] private UIGradient graHigh;
    [SerializeField] private CanvasGroup light;
    public bool isOn;
    public int index = -1;

    public void ChangeColor(Color color)
    {
        // Gray at 0 blends into the color by 0.9, leaving the last tenth solid color.
        GradientColorKey[] gck = new GradientColorKey[]
        {
            new(Color.gray, 0f),
            new(color, 0.9f),
            new(color, 1.0f)
        };
        GradientAlphaKey[] gak = new GradientAlphaKey[]
        {
            new(1.0f, 0.0f),
            new(1.0f, 1.0f)
        };

        Gradient gradient = new();
        gradient.SetKeys(gck, gak);
        graNormal.gradient = gradient;
        graHigh.gradient = gradient;
    }

    public void SetAlpha(bool b)
    {
        light.alpha = b ? 1f : 0f;
        isOn = b;
    }

    public void On()
    {
        SetAlpha(true);
    }

    public void Off()
    {
        SetAlpha(false);
    }

    /// <summary>
    /// Relies on isOn matching the light, which holds only while the state is changed through
    /// SetAlpha.
    /// </summary>
    public void Toggle()
    {
        SetAlpha(!isOn);
    }

    public void SetIndex(int i)
    {
        index = i;
    }
}
