/*
 * Float version of the integer parameter row. Init stores a starting value, shows the
 * inspector-set range and syncs the widgets. Slider moves, typed text and fine-step buttons then
 * each update value, with text shown to four decimals. Buttons move by 0.01 times
 * Field.GetAddValue() within minLimit/maxLimit.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UniVRM10;

public class ConconOffset : MonoBehaviour
{
    //UI
    [SerializeField]
    public TMP_InputField input;

    [SerializeField]
    public Slider slider;

    [SerializeField]
    public TextMeshProUGUI labelMain;

    [SerializeField]
    public TextMeshProUGUI labelMin;

    [SerializeField]
    public TextMeshProUGUI labelMax;

    //Value
    public string main;

    public float min;

    public float minLimit;

    public float max;

    public float maxLimit;

    public float value;

    public float exValue;

    public float stepValue;

    public void Init(float v)
    {
        value = v;
        slider.minValue = min;
        slider.maxValue = max;
        labelMain.text = main;
        labelMin.text = min.ToString("0.0");
        labelMax.text = max.ToString("0.0");

        UpdateValue();
    }

    /// <summary>
    /// Takes the raw slider float without rounding or limit clamping; only the text is rounded to
    /// four decimals.
    /// </summary>
    public void SliderFloatChange()
    {
        input.text = slider.value.ToString("0.0000");
        value = slider.value;
    }

    public void TextEnd()
    {
        value = ClampParse(input.text, exValue, minLimit, maxLimit);
        UpdateValue();
    }

    /// <summary>
    /// v is saved and written back because assigning slider.value clamps it to the slider range and
    /// may fire the slider's change event, which would replace value with the clamped float.
    /// </summary>
    public void UpdateValue()
    {
        float v = value;

        slider.value = v;
        slider.value = v;
        input.text = v.ToString("0.0000");
        value = v;
    }

    /// <summary>
    /// Same sign handling as an integer parse. float.Parse follows the current culture, so the
    /// accepted decimal separator depends on it, and any failure returns v.
    /// </summary>
    private float PFloat(string str, float v = 0)
    {
        float f = 1f;

        if (string.IsNullOrEmpty(str))
        {
            return v;
        }

        if (str[0] == '-')
        {
            f = -1;
            str = str.Substring(1, str.Length - 1);
        }

        try
        {
            return float.Parse(str) * f;
        }
        catch (System.Exception)
        {
            return v;
        }
    }

    private float ClampParse(string str, float exValue, float minValue, float maxValue)
    {
        return Mathf.Clamp(PFloat(str, exValue), minValue, maxValue);
    }

    public void ValueOffsetPlus()
    {
        value = Mathf.Clamp(value + 0.01f * Field.GetAddValue(), minLimit, maxLimit);

        Field.PlaySEvalue();

        UpdateValue();
    }

    public void ValueOffsetMinus()
    {
        value = Mathf.Clamp(value - 0.01f * Field.GetAddValue(), minLimit, maxLimit);

        Field.PlaySEvalue();

        UpdateValue();
    }
}
