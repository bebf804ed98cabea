/*
 * Drives one integer parameter row of an editor panel: a slider, a text field and step buttons all
 * feed the same value field, and each path pushes the result back to the other widgets.
 * Default(type) loads a per-type preset of label, slider range, hard limits, default and step,
 * while Start only shows whatever the inspector fields already hold. Slider moves go through
 * SliderChange. Typed text goes through TextEnd and ClampParse. Button presses are clamped against
 * minLimit/maxLimit before UpdateValue syncs the widgets. For four preset labels the value is also
 * shown as a fraction of 192 in measureZ.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UniVRM10;

public class Concon : MonoBehaviour
{
    //UI
    [SerializeField]
    public TMP_InputField input;

    [SerializeField]
    public TextMeshProUGUI measureZ;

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

    /// <summary>
    /// min and max set the slider range and the end labels, while minLimit and maxLimit are the
    /// wider bounds enforced on typed and stepped values, so value can sit outside the slider
    /// range.
    /// </summary>
    public int min;

    public int minLimit;

    public int max;

    public int maxLimit;

    public int value;

    /// <summary>
    /// Preset default: ValueZero returns to it, and TextEnd falls back to it when the text cannot
    /// be parsed.
    /// </summary>
    public int exValue;

    /// <summary>
    /// Amount added or removed per button press, before being multiplied by Field.GetAddValue().
    /// </summary>
    public int stepValue;

    public enum Type
    {
        PointY,
        RelativeX,
        Gard,
    }

    /// <summary>
    /// Only the labels, range and input text are set here; the slider handle is not moved to value.
    /// </summary>
    private void Start()
    {
        slider.minValue = (float)min;
        slider.maxValue = (float)max;
        labelMain.text = main;
        labelMin.text = min.ToString("0");
        labelMax.text = max.ToString("0");
        input.text = value.ToString("0");
    }

    /// <summary>
    /// An unknown type string matches no case, leaving value 0, exValue 0, stepValue 1 and the
    /// previous label, ranges and limits untouched.
    /// </summary>
    public void Default(string type)
    {
        // Reset before the switch so that presets which omit value, exValue or stepValue end up
        // with 0, 0 and 1.
        value = 0;
        exValue = 0;
        stepValue = 1;

        switch (type)
        {
            case "PointY":
                main = "Y";
                min = -6;
                minLimit = -7;
                max = 6;
                maxLimit = 6;
                break;
            case "RelativeX":
                main = "Relative X";
                min = -48;
                minLimit = -999;
                max = 48;
                maxLimit = 999;
                break;
            // Width and Height share ranges and the default 100; only Height steps by 10.
            case "Width":
                main = "Width";
                min = 10;
                minLimit = 1;
                max = 400;
                maxLimit = 1000;
                value = 100;
                exValue = 100;
                break;

            case "Height":
                main = "Height";
                min = 10;
                minLimit = 1;
                max = 400;
                maxLimit = 1000;
                value = 100;
                exValue = 100;
                stepValue = 10;
                break;

            case "ItemY":
                main = "Y";
                min = -6;
                minLimit = -7;
                max = 6;
                maxLimit = 6;
                break;

            // Both rotation types share one preset.
            case "Rotation":
            case "FlickRotation":
                main = "Rotation";
                min = -90;
                minLimit = -90;
                max = 90;
                maxLimit = 90;
                value = 0;
                exValue = 0;
                stepValue = 10;
                break;

            case "Speed":
                main = "Speed";
                min = 10;
                minLimit = -9999;
                max = 200;
                maxLimit = 9999;
                value = 100;
                exValue = 100;
                stepValue = 10;
                break;

            case "Size":
                main = "Size";
                min = 10;
                minLimit = -100;
                max = 200;
                maxLimit = 1000;
                value = 100;
                exValue = 100;
                stepValue = 10;
                break;

            case "UpperX":
                main = "Upper X";
                min = -48;
                minLimit = -999;
                max = 48;
                maxLimit = 999;
                break;

            case "Level":
                main = "Level";
                min = -3;
                minLimit = -3;
                max = 4;
                maxLimit = 4;
                value = 1;
                exValue = 1;
                break;

            // A step of 48 displays as "1\n/4" in measureZ through ZtoMeasure.
            case "Horming":
                main = "Horming";
                min = -192;
                minLimit = -9999;
                max = 384;
                maxLimit = 9999;
                stepValue = 48;
                break;

            case "Children":
                main = "Children";
                min = -12;
                minLimit = -99;
                max = 24;
                maxLimit = 99;
                break;

            case "ChildZ":
                main = "Child Z";
                min = -48;
                minLimit = -9999;
                max = 48;
                maxLimit = 9999;
                break;

            case "ChildX":
                main = "Child X";
                min = -24;
                minLimit = -999;
                max = 24;
                maxLimit = 999;
                break;

            case "ChildUpperX":
                main = "Child upper X";
                min = -24;
                minLimit = -999;
                max = 24;
                maxLimit = 999;
                break;

            case "ChildSpeed":
                main = "Child speed";
                min = -50;
                minLimit = -999;
                max = 50;
                maxLimit = 999;
                value = 0;
                exValue = 0;
                break;

            case "ChildSize":
                main = "Child size";
                min = -50;
                minLimit = -999;
                max = 50;
                maxLimit = 999;
                break;

            case "GrandChildren":
                main = "Grandchildren";
                min = -12;
                minLimit = -999;
                max = 24;
                maxLimit = 999;
                break;

            case "GrandChildZ":
                main = "Grandchild Z";
                min = -48;
                minLimit = -9999;
                max = 48;
                maxLimit = 9999;
                break;

            case "GrandChildX":
                main = "Grandchild X";
                min = -24;
                minLimit = -999;
                max = 24;
                maxLimit = 999;
                break;

            case "GrandChildUpperX":
                main = "Grandchild upper X";
                min = -24;
                minLimit = -999;
                max = 24;
                maxLimit = 999;
                break;

            case "GrandChildSpeed":
                main = "Grandchild speed";
                min = -50;
                minLimit = -999;
                max = 50;
                maxLimit = 999;
                break;

            case "GrandChildSize":
                main = "Grandchild size";
                min = -50;
                minLimit = -999;
                max = 50;
                maxLimit = 999;
                break;

            case "BPM":
                main = "BPM";
                value = 150;
                exValue = 150;
                stepValue = 10;

                min = 1;
                minLimit = 1;
                max = 500;
                maxLimit = 9999;
                break;

            case "SCROLLSPEED":
                main = "SCROLLSPEED";
                value = 100;
                exValue = 100;
                stepValue = 10;

                min = -50;
                minLimit = -9999;
                max = 200;
                maxLimit = 9999;
                break;

            // The default 192 displays as "4\n/4" in measureZ.
            case "WARP":
                main = "WARP";
                value = 192;
                exValue = 192;
                stepValue = 48;

                min = 1;
                minLimit = 1;
                max = 568;
                maxLimit = 9999;
                break;

            case "TraceSize":
                main = "Size";
                value = 100;
                exValue = 100;
                stepValue = 1;

                min = 1;
                minLimit = 1;
                max = 200;
                maxLimit = 999;
                break;

            case "TraceHeight":
                main = "Height";
                value = 100;
                exValue = 100;
                stepValue = 1;

                min = 1;
                minLimit = 1;
                max = 100;
                maxLimit = 100;
                break;

            case "TraceAlpha":
                main = "Alpha";
                value = 100;
                exValue = 100;
                stepValue = 1;

                min = 1;
                minLimit = 1;
                max = 100;
                maxLimit = 100;
                break;

            case "EXUpperX":
                main = "Random upper X";
                min = -48;
                minLimit = -999;
                max = 48;
                maxLimit = 999;
                break;


            case "EXSpeed":
                main = "Extra speed";
                min = -100;
                minLimit = -9999;
                max = 200;
                maxLimit = 9999;
                value = 100;
                exValue = 100;
                stepValue = 10;
                break;

            case "EXSize":
                main = "Extra size";
                min = -100;
                minLimit = -100;
                max = 200;
                maxLimit = 1000;
                value = 100;
                exValue = 100;
                stepValue = 10;
                break;

            case "EXItemX":
                main = "Random Range X";
                min = -48;
                minLimit = -999;
                max = 48;
                maxLimit = 999;
                break;

            case "RandomXMin":
                main = "X min range";
                min = -48;
                minLimit = -999;
                max = 48;
                maxLimit = 999;
                value = 0;
                exValue = 0;
                stepValue = 1;
                break;
            case "RandomMaxX":
                main = "X max range";
                min = -48;
                minLimit = -999;
                max = 48;
                maxLimit = 999;
                value = 0;
                exValue = 0;
                stepValue = 1;
                break;
            case "EXBegin":
                main = "Begin";
                min = -48;
                minLimit = -999;
                max = 192;
                maxLimit = 999;
                value = 0;
                exValue = 0;
                stepValue = 12;
                break;

            case "EXDuration":
                main = "Duration";
                min = -48;
                minLimit = -999;
                max = 192;
                maxLimit = 999;
                value = 0;
                exValue = 0;
                stepValue = 12;
                break;

            case "RandomizeXMin":
                main = "Min X";
                min = -48;
                minLimit = -9999;
                max = 48;
                maxLimit = 9999;
                value = 0;
                exValue = 0;
                stepValue = 1;
                break;
            case "RandomizeXMax":
                main = "Max X";
                min = -48;
                minLimit = -9999;
                max = 48;
                maxLimit = 9999;
                value = 0;
                exValue = 0;
                stepValue = 1;
                break;
            case "RandomizeZMin":
                main = "Min Z";
                min = 0;
                minLimit = 0;
                max = 19200;
                maxLimit = 57600;
                value = 0;
                exValue = 0;
                stepValue = 48;
                break;
            case "RandomizeZMax":
                main = "Max Z";
                min = 0;
                minLimit = 0;
                max = 19200;
                maxLimit = 57600;
                value = 0;
                exValue = 0;
                stepValue = 48;
                break;
            case "RandomizeUpperXMin":
                main = "Upper X";
                min = -48;
                minLimit = -9999;
                max = 48;
                maxLimit = 9999;
                value = 0;
                exValue = 0;
                stepValue = 1;
                break;
            case "RandomizeUpperXMax":
                main = "Upper X";
                min = -48;
                minLimit = -9999;
                max = 48;
                maxLimit = 9999;
                value = 0;
                exValue = 0;
                stepValue = 1;
                break;
            case "RandomizeSpeedMin":
                main = "Min Speed";
                min = 0;
                minLimit = -9999;
                max = 200;
                maxLimit = 9999;
                value = 0;
                exValue = 0;
                stepValue = 10;
                break;
            case "RandomizeSpeedMax":
                main = "Max Speed";
                min = 0;
                minLimit = -9999;
                max = 200;
                maxLimit = 9999;
                value = 0;
                exValue = 0;
                stepValue = 10;
                break;
            case "RandomizeSizeMin":
                main = "Min Size";
                min = 0;
                minLimit = -9999;
                max = 200;
                maxLimit = 9999;
                value = 0;
                exValue = 0;
                stepValue = 10;
                break;
            case "RandomizeSizeMax":
                main = "Max Size";
                min = 0;
                minLimit = -9999;
                max = 200;
                maxLimit = 9999;
                value = 0;
                exValue = 0;
                stepValue = 10;
                break;
            case "RandomizeRotationMin":
                main = "Min Rotation";
                min = -90;
                minLimit = -90;
                max = 90;
                maxLimit = 90;
                value = 0;
                exValue = 0;
                stepValue = 10;
                break;
            case "RandomizeRotationMax":
                main = "Max Rotation";
                min = -90;
                minLimit = -90;
                max = 90;
                maxLimit = 90;
                value = 0;
                exValue = 0;
                stepValue = 10;
                break;
        }

        // Changing the slider range makes Unity's Slider re-clamp its own value and possibly fire
        // its change event, so value is saved first and written back afterwards.
        int v = value;
        slider.maxValue = (float)max;
        slider.minValue = (float)min;
        value = v;

        labelMain.text = main;
        labelMin.text = min.ToString("0");
        labelMax.text = max.ToString("0");
        // Only the text shows the new value; the slider handle keeps its old position until
        // UpdateValue runs.
        input.text = value.ToString("0");

        // Cleared even for Z presets; it is refilled on the next slider move or UpdateValue.
        measureZ.text = "";
    }

    /// <summary>
    /// Floors the slider's float, e.g. 2.7 to 2 and -2.5 to -3. It does no clamping to
    /// minLimit/maxLimit, but every preset's slider range lies inside its limits.
    /// </summary>
    public void SliderChange()
    {
        value = Mathf.FloorToInt(slider.value);
        input.text = value.ToString("0");
        input.text = value.ToString("0");
        UpdateMeasureZ(value);
    }

    /// <summary>
    /// Empty or unparsable text becomes exValue, and the result is clamped to the hard limits, e.g.
    /// "5000" typed for Width gives 1000.
    /// </summary>
    public void TextEnd()
    {
        value = ClampParse(input.text, exValue, minLimit, maxLimit);
        UpdateValue();
    }

    public void ValuePlus()
    {
        // The step is stepValue times Field.GetAddValue(), clamped to the hard limits, so a press
        // at Width 995 with a product of 10 stops at 1000.
        value = Mathf.Clamp(value + stepValue*Field.GetAddValue(), minLimit, maxLimit);

        Field.PlaySEvalue();

        UpdateValue();
    }

    public void ValueMinus()
    {
        value = Mathf.Clamp(value - stepValue*Field.GetAddValue(), minLimit, maxLimit);

        Field.PlaySEvalue();

        UpdateValue();
    }

    /// <summary>
    /// Returns to the preset default rather than to 0, e.g. 150 for BPM or 192 for WARP.
    /// </summary>
    public void ValueZero()
    {
        value = exValue;

        Field.PlaySEvalue();

        UpdateValue();
    }

    /// <summary>
    /// Assigning slider.value clamps it into the slider range and may trigger the slider's change
    /// event. For that reason v is kept aside, the text is written after the slider, and v is
    /// restored at the end. A Width of 1000 therefore keeps 1000 in value and text while the handle
    /// sits at 400.
    /// </summary>
    public void UpdateValue()
    {
        int v = value;

        slider.value = (float)v;
        slider.value = (float)v;
        input.text = v.ToString("0");
        UpdateMeasureZ(v);
        value = v;
    }


    /// <summary>
    /// Strips one leading '-' and negates what int.Parse makes of the rest. Null or empty input
    /// returns target, as does anything int.Parse rejects, such as letters, a lone "-" or numbers
    /// beyond int range. A doubled sign such as "--5" parses the remaining "-5" and yields 5.
    /// </summary>
    private int PInt(string str, int target = 0)
    {
        int f = 1;

        if (string.IsNullOrEmpty(str))
        {
            return target;
        }

        if (str[0] == '-')
        {
            f = -1;
            str = str.Substring(1, str.Length - 1);
        }

        try
        {
            return int.Parse(str) * f;
        }
        catch (System.Exception)
        {
            return target;
        }
    }

    /// <summary>
    /// Uses the caller's default as the parse fallback, so unparsable text still ends up within
    /// range, e.g. exValue 100 with limits 1 to 1000 returns 100.
    /// </summary>
    private int ClampParse(string str, int exValue, int minValue, int maxValue)
    {
        return Mathf.Clamp(PInt(str, exValue), minValue, maxValue);
    }

    /// <summary>
    /// Shows or hides the whole row's GameObject together with all its widgets.
    /// </summary>
    public void ActivateSlider(bool b)
    {
        this.gameObject.SetActive(b);
    }

    /// <summary>
    /// Chooses by the label text, so only presets labelled Horming, Child Z, Grandchild Z and WARP
    /// show a fraction; all others get an empty measureZ.
    /// </summary>
    private void UpdateMeasureZ(int target)
    {
        if (main == "Horming" || main == "Child Z" || main == "Grandchild Z" || main == "WARP")
        {
            measureZ.text = ZtoMeasure(target);
        }
        else
        {
            measureZ.text = "";
        }
    }

    /// <summary>
    /// Writes target as a numerator over a denominator d, where one unit of d is 192/d. The first d
    /// whose unit divides target wins, tried in list order, so 4, 8, 16, 32 and 64 come before 12,
    /// 24, 48, 96 and 192. For example, 96 gives "2\n/4", 72 gives "3\n/8", 16 gives "1\n/12", 0
    /// gives "0\n/4" and -48 gives "-1\n/4".
    /// </summary>
    public string ZtoMeasure(int target)
    {
        int[] denoms = { 4, 8, 16, 32, 64, 12, 24, 48, 96 ,192};

        foreach (int d in denoms)
        {
            int divisor = 192 / d;
            if (target % divisor == 0)
            {
                return $"{target / divisor}\n/{d}";
            }
        }
        return $"{target} is not a multiple of 192 / n for any valid n";
    }
}
