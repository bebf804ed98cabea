/*
 * Keeps eight on/off flags set by menu toggle callbacks, adds up the lengths of the selected ones
 * into one bar length, and passes that sum to the field when applied.
 */
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Edit;

public class EditDropDown : MonoBehaviour
{
    [SerializeField]
    private Field field;
    [SerializeField]
    private DropdownMultiSelect ddBarLength;
    [SerializeField]
    private Target target;

    /// <summary>
    /// All flags start off, so with nothing selected GetBarLength returns 0.
    /// </summary>
    bool barLength192 = false;
    bool barLength144 = false;
    bool barLength96 = false;
    bool barLength48 = false;
    bool barLength36 = false;
    bool barLength24 = false;
    bool barLength12 = false;
    bool barLengthExtra = false;

    /// <summary>
    /// Selected values add up: choosing 192 and 48 gives 240, and choosing 48, 24 and 12 gives 84.
    /// </summary>
    public int GetBarLength()
    {
        int index = 0;
        if (barLength192) index += 192;
        if (barLength144) index += 144;
        if (barLength96) index += 96;
        if (barLength48) index += 48;
        if (barLength36) index += 36;
        if (barLength24) index += 24;
        if (barLength12) index += 12;
        return index;
    }

    /// <summary>
    /// The menu's apply button: the chosen length goes to the bars of the range selection.
    /// </summary>
    public void ApplyBarLength()
    {
        field.ApplyBarLength(GetBarLength());
    }

    /// <summary>
    /// Each callback flips its flag rather than setting it, so a flag stays in step with its toggle
    /// only if the callback runs exactly once per click.
    /// </summary>
    public void ChangeBarLengthToggle0()
    {
        barLength192 = !barLength192;
    }

    public void ChangeBarLengthToggle1()
    {
        barLength144 = !barLength144;
    }

    public void ChangeBarLengthToggle2()
    {
        barLength96 = !barLength96;
    }

    public void ChangeBarLengthToggle3()
    {
        barLength48 = !barLength48;
    }

    public void ChangeBarLengthToggle4()
    {
        barLength36 = !barLength36;
    }

    public void ChangeBarLengthToggle5()
    {
        barLength24 = !barLength24;
    }

    public void ChangeBarLengthToggle6()
    {
        barLength12 = !barLength12;
    }

    /// <summary>
    /// The eighth flag is flipped and reported like the others but adds no length in GetBarLength.
    /// </summary>
    public void ChangeBarLengthToggle7()
    {
        barLengthExtra = !barLengthExtra;
    }

    /// <summary>
    /// Indices 0 to 7 follow the same order as the ChangeBarLengthToggle0 to 7 callbacks; any other
    /// index reports false.
    /// </summary>
    public bool GetBarLengthToggle(int index)
    {
        switch (index)
        {
            case 0:
                return barLength192;
            case 1:
                return barLength144;
            case 2:
                return barLength96;
            case 3:
                return barLength48;
            case 4:
                return barLength36;
            case 5:
                return barLength24;
            case 6:
                return barLength12;
            case 7:
                return barLengthExtra;
            default:
                return false;
        }
    }
}
