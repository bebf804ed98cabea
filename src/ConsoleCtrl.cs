using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The editor's consoles: the colour picker, the event value console and the trace editor, plus the
/// shortcut list. While a console is open EditSC handles no key.
/// </summary>
public class ConsoleCtrl : MonoBehaviour
{
    [SerializeField] Field field;
    [SerializeField] TraceCtrl traceCtrl;

    [SerializeField] GameObject colorConsole;
    [SerializeField] TextMeshProUGUI colorTitle;
    [SerializeField] TMP_InputField inputR, inputG, inputB, inputCode;
    [SerializeField] Image colorSample;

    [SerializeField] GameObject eventConsole;
    [SerializeField] Concon conEventValue;

    [SerializeField] GameObject traceConsole;
    [SerializeField] Concon conTraceSize, conTraceHeight, conTraceAlpha;

    [SerializeField] GameObject shortcutList;

    static bool colorOpen = false;
    static bool eventOpen = false;
    static bool traceOpen = false;
    static bool paramEditing = false;
    public static bool shotrcutOpen = false;

    Edit.Event editingEvent;
    bool editingEventIsNew;
    Trace editingTrace;

    public static bool AnyOpen()
    {
        return colorOpen || eventOpen || traceOpen;
    }

    /// <summary>
    /// True while a parameter field of the item panel has the focus.
    /// </summary>
    public static bool ParamEditing()
    {
        return paramEditing;
    }

    public void ParamEditBegin()
    {
        paramEditing = true;
    }

    public void ParamEditEnd()
    {
        paramEditing = false;
    }

    #region Color
    /// <summary>
    /// index is the lane (0 or more), -1 for the left side or -2 for the right; Field knows which from
    /// its mode when the colour is applied.
    /// </summary>
    public void ColorOpen(string title, int index, int r, int g, int b)
    {
        colorTitle.text = title;
        SetColorInputs(new Color(r / 255f, g / 255f, b / 255f));
        colorOpen = true;
        colorConsole.SetActive(true);
    }

    void SetColorInputs(Color color)
    {
        inputR.text = Mathf.FloorToInt(color.r * 255).ToString();
        inputG.text = Mathf.FloorToInt(color.g * 255).ToString();
        inputB.text = Mathf.FloorToInt(color.b * 255).ToString();
        inputCode.text = ColorCode(color);
        colorSample.color = color;
    }

    string ColorCode(Color color)
    {
        return "#" + Mathf.FloorToInt(color.r * 255).ToString("X2") + Mathf.FloorToInt(color.g * 255).ToString("X2") + Mathf.FloorToInt(color.b * 255).ToString("X2");
    }

    Color ColorFromInputs()
    {
        return new Color(Mathf.Clamp(KANGEKI.PInt(inputR.text), 0, 255) / 255f, Mathf.Clamp(KANGEKI.PInt(inputG.text), 0, 255) / 255f, Mathf.Clamp(KANGEKI.PInt(inputB.text), 0, 255) / 255f);
    }

    /// <summary>
    /// After R, G or B was typed.
    /// </summary>
    public void ColorValueChange()
    {
        SetColorInputs(ColorFromInputs());
    }

    /// <summary>
    /// After a colour code (#RRGGBB) was typed; a code that cannot be read is reported and undone.
    /// </summary>
    public void ColorCodeChange()
    {
        Color color;
        if (ColorUtility.TryParseHtmlString(inputCode.text, out color))
        {
            SetColorInputs(color);
        }
        else
        {
            field.PrintLog(EditLog.MessageKey.COLORPICK_FAILED_CODE);
            field.PlaySE(Field.SoundEffect.Failed);
            SetColorInputs(ColorFromInputs());
        }
    }

    public void ColorDefault()
    {
        SetColorInputs(field.GetDefaultColor());
        field.PlaySE(Field.SoundEffect.Button);
    }

    public void ColorApply()
    {
        field.SetColorParams(ColorFromInputs());
        field.PlaySE(Field.SoundEffect.Success);
        ColorClose();
    }

    public void ColorClose()
    {
        colorOpen = false;
        colorConsole.SetActive(false);
    }
    #endregion

    #region Event
    /// <summary>
    /// BPM (500), scroll speed (501) and warp (502) events take their value here. isNew marks an event
    /// just made by the click, which is dropped again when the console is cancelled.
    /// </summary>
    public void EventOpen(Edit.Event evt, bool isNew)
    {
        editingEvent = evt;
        editingEventIsNew = isNew;
        if (evt.belongs == Edit.BelongsCodes.BelongsCode500)
        {
            conEventValue.Default("BPM");
        }
        else if (evt.belongs == Edit.BelongsCodes.BelongsCode501)
        {
            conEventValue.Default("SCROLLSPEED");
        }
        else if (evt.belongs == Edit.BelongsCodes.BelongsCode502)
        {
            conEventValue.Default("WARP");
        }
        // An existing event shows its own value; a new one starts from the type's default.
        if (!isNew)
        {
            conEventValue.value = evt.speed;
        }
        conEventValue.UpdateValue();
        eventOpen = true;
        eventConsole.SetActive(true);
    }

    public void EventApply()
    {
        int before = editingEvent.speed;
        editingEvent.speed = conEventValue.value;
        field.SetEventParams(editingEvent, editingEventIsNew, before);
        EventClose();
    }

    public void EventCancel()
    {
        if (editingEventIsNew)
        {
            editingEvent.Delete();
        }
        EventClose();
    }

    void EventClose()
    {
        editingEvent = null;
        eventOpen = false;
        eventConsole.SetActive(false);
    }
    #endregion

    #region Trace
    public void InitTraceEditor()
    {
        conTraceSize.Default("TraceSize");
        conTraceHeight.Default("TraceHeight");
        conTraceAlpha.Default("TraceAlpha");
        traceOpen = false;
        traceConsole.SetActive(false);
    }

    public void TraceEditorOpen(System.Guid id)
    {
        editingTrace = traceCtrl.GetTrace(id);
        if (editingTrace == null)
        {
            return;
        }
        conTraceSize.value = editingTrace.size;
        conTraceHeight.value = editingTrace.height;
        conTraceAlpha.value = editingTrace.alpha;
        conTraceSize.UpdateValue();
        conTraceHeight.UpdateValue();
        conTraceAlpha.UpdateValue();
        traceOpen = true;
        traceConsole.SetActive(true);
        field.PlaySE(Field.SoundEffect.Open);
    }

    /// <summary>
    /// After any of the three values changed.
    /// </summary>
    public void TraceParamChange()
    {
        editingTrace.size = conTraceSize.value;
        editingTrace.height = conTraceHeight.value;
        editingTrace.alpha = conTraceAlpha.value;
        editingTrace.UpdateView();
    }

    /// <summary>
    /// Removes the trace open in the editor, with its row.
    /// </summary>
    public void TraceRemove()
    {
        if (editingTrace == null)
        {
            return;
        }
        traceCtrl.Remove(editingTrace);
        field.PlaySE(Field.SoundEffect.Delete);
        TraceEditorClose();
    }

    /// <summary>
    /// Replaces the image of the trace open in the editor by another PNG.
    /// </summary>
    public void TraceReload()
    {
        traceCtrl.TraceReload(editingTrace);
    }

    public void TraceEditorClose()
    {
        editingTrace = null;
        traceOpen = false;
        traceConsole.SetActive(false);
    }
    #endregion

    public void ShortcutOpen()
    {
        shotrcutOpen = true;
        shortcutList.SetActive(true);
    }

    public void ShortcutClose()
    {
        shotrcutOpen = false;
        shortcutList.SetActive(false);
    }
}
