/*
 * Copies a UI slider's value into a text label, either as a whole number or as a percentage.
 */
using OPS.Obfuscator.Attribute;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[NotObfuscated]
public class OnChangeSlider : MonoBehaviour
{
    [SerializeField] Slider slider;
    [SerializeField] TextMeshProUGUI valueText;

    [NotObfuscated]
    public void InitValue(float value)
    {
        slider.value = value;
        // InitValue always shows the percent format, where P0 scales by 100, so 0.25 shows as 25
        // percent.
        OnChangeValuePercent();
    }

    [NotObfuscated]
    public void OnChangeValueInt()
    {
        // F0 rounds to no decimals, so 3.6 shows as 4.
        valueText.text = slider.value.ToString("F0");
    }

    [NotObfuscated]
    public void OnChangeValuePercent()
    {
        valueText.text = slider.value.ToString("P0");
    }
}
