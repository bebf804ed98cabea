/*
 * Shows one event marker. The colours of its line and border and its value label depend on the
 * event's belongs code. Init sets the colours, SetValue rewrites the label from the event's speed,
 * and ActivateSelectBorder shows or hides the selection frame.
 */
using TMPro;
using UnityEngine;
using static Edit;

public class EditEvent : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI valueText;
    [SerializeField]
    private SpriteRenderer border;
    [SerializeField]
    private GameObject selectBorder;
    [SerializeField]
    private LineRenderer line;

    /// <summary>
    /// Only the line's start colour changes, and a code that matches none of the six branches
    /// leaves both colours as they were.
    /// </summary>
    public void Init(int belongs)
    {
        if (belongs == (int)BelongsCodes.BelongsCode501)
        {
            line.startColor = KANGEKI.COLOR_PRIMARY;
            border.color = KANGEKI.COLOR_PRIMARY;
        }
        else if (belongs == (int)BelongsCodes.BelongsCode500)
        {
            line.startColor = KANGEKI.COLOR_NOTE_MAGENTA;
            border.color = KANGEKI.COLOR_NOTE_MAGENTA;
        }
        else if (belongs == (int)BelongsCodes.BelongsCode502)
        {
            line.startColor = KANGEKI.COLOR_NOTE_CYAN;
            border.color = KANGEKI.COLOR_NOTE_CYAN;
        }
        else if (belongs == (int)BelongsCodes.BelongsCode503)
        {
            line.startColor = KANGEKI.COLOR_BASE;
            border.color = KANGEKI.COLOR_BASE;
        }
        else if (belongs == (int)BelongsCodes.BelongsCode510)
        {
            line.startColor = KANGEKI.COLOR_NOTE_RED;
            border.color = KANGEKI.COLOR_NOTE_RED;
        }
        else if (belongs == (int)BelongsCodes.BelongsCode520)
        {
            line.startColor = KANGEKI.COLOR_NOTE_BLUE;
            border.color = KANGEKI.COLOR_NOTE_BLUE;
        }
    }

    public void SetValue(Edit.Event eventNote, bool noLine)
    {
        // The "0" format rounds speed to a whole number, and codes not matched below show this
        // bare number.
        string text = eventNote.speed.ToString("0");
        if(eventNote.belongs == (int)BelongsCodes.BelongsCode501)
        {
            text += " %";
        }
        else if(eventNote.belongs == (int)BelongsCodes.BelongsCode500)
        {
            text += " BPM";
        }
        else if(eventNote.belongs == (int)BelongsCodes.BelongsCode502)
        {
            // Here speed counts 48 units per beat: 72 gives "1.50 beat" and 96 gives "2.00 beat".
            text = (eventNote.speed / 48f).ToString("0.00") + " beat";
        }
        else if(eventNote.belongs == (int)BelongsCodes.BelongsCode503)
        {
            // For this code the speed is ignored, and the caller's noLine flag alone picks the
            // label.
            if (noLine)
            {
                text = "NO LINE";
            }
            else
            {
                text = "BAR LINE";
            }
        }
        else if(eventNote.belongs == (int)BelongsCodes.BelongsCode510)
        {
            text = "BOSS";
        }
        else if(eventNote.belongs == (int)BelongsCodes.BelongsCode520)
        {
            text = "PREVIEW";
        }
        valueText.text = text;
    }

    /// <summary>
    /// The frame's visibility follows the flag directly; nothing else in this class touches it.
    /// </summary>
    public void ActivateSelectBorder(bool b)
    {
        selectBorder.SetActive(b);
    }
}
