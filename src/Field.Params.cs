/*
 * Handles the editor's parameter buttons: opening the color picker for the current lane, art lane
 * or side, cycling the label drawn on bullet items, saving editor options into the player
 * properties, and reading or writing numeric values of the selected points and notes. GetParam
 * reads from the first selected object. The two Set methods create a history entry for each object
 * before changing it, pass the batch to AddHistories, and then refresh the parameter text. X-like
 * point values are stored at four times the value the buttons use, so GetParam divides by 4 and
 * SetPointParams multiplies by 4. SaveEditProp adds heightCount into EditIntimacy and then clears
 * it, so each accumulated count is added once.
 */
using System.Collections.Generic;
using System.Linq;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using TMPro;
using static Edit;
using static Edit.Note;

public partial class Field : MonoBehaviour
{
    /// <summary>
    /// Chooses the color target from the edit mode, in this order: field mode with a lane selected,
    /// direction mode with an art lane selected, left side mode, then right side mode. The index
    /// passed on is the lane or art lane index, or -1 for the left side color and -2 for the right.
    /// Channels go from 0–1 floats to 0–255 by flooring, so r = 0.5 gives 127.5, which becomes 127,
    /// and 1.0 gives 255.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void OpenColorPicker()
    {
        var defTitle = "Change color";

        var int_color = 0;
        var int_R = 0;
        var int_G = 0;
        var int_B = 0;

        // A modeRail of -1 means no lane is selected, so this case is skipped and the checks below
        // are tried.
        if (editUI.ModeField() && modeRail != -1)
        {
            int_color = modeRail;
            int_R = Mathf.FloorToInt(laneColors[int_color].r * 255);
            int_G = Mathf.FloorToInt(laneColors[int_color].g * 255);
            int_B = Mathf.FloorToInt(laneColors[int_color].b * 255);
            // The title shows a 1-based number, so modeRail 0 gives "Change Lane[1] color".
            defTitle = $"Change Lane[{modeRail + 1}] color";
        }
        else if (editUI.ModeDerection() && modeArt != -1)
        {
            int_color = modeArt;
            int_R = Mathf.FloorToInt(artColors[int_color].r * 255);
            int_G = Mathf.FloorToInt(artColors[int_color].g * 255);
            int_B = Mathf.FloorToInt(artColors[int_color].b * 255);
            defTitle = $"Change ArtLane[{modeArt + 1}] color";
        }
        else if (editUI.ModeFieldLeft())
        {
            // Negative indices mark the side colors. They cannot collide with a lane or art lane
            // index, which is at least 0 here.
            int_color = -1;
            int_R = Mathf.FloorToInt(sideColors[0].r * 255);
            int_G = Mathf.FloorToInt(sideColors[0].g * 255);
            int_B = Mathf.FloorToInt(sideColors[0].b * 255);
            defTitle = "Change Left color";
        }
        else if (editUI.ModeFieldRight())
        {
            int_color = -2;
            int_R = Mathf.FloorToInt(sideColors[1].r * 255);
            int_G = Mathf.FloorToInt(sideColors[1].g * 255);
            int_B = Mathf.FloorToInt(sideColors[1].b * 255);
            defTitle = "Change Right color";
        }
        else
        {
            // With nothing to recolor, the picker stays closed and only the failure log and sound
            // are produced.
            PrintLog(EditLog.MessageKey.COLORPICK_FAILED_NONSELECT);
            PlaySE(SoundEffect.Failed);
            return;
        }
        console.ColorOpen(defTitle, int_color, int_R, int_G, int_B);
        PlaySE(SoundEffect.Open);
    }

    /// <summary>
    /// Cycles bulletTextMode through 0, 1, 2, 3 and back to 0, then redraws every bullet label to
    /// match.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void ChangeBulletText()
    {
        // Only an exact 3 wraps to 0. Any other value is incremented, so a mode outside 0..3
        // reaches DrawBulletText's "None" case.
        bulletTextMode = (bulletTextMode == 3) ? 0 : bulletTextMode + 1;
        DrawBulletText();
    }

    /// <summary>
    /// Maps bulletTextMode to a label and writes that label to each speed item, to its children,
    /// and to the header text, so all of them show the same mode.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void DrawBulletText()
    {
        string txt = "";
        switch (bulletTextMode)
        {
            case 0:
                txt = "Speed";
                break;

            case 1:
                txt = "X-Top";
                break;

            case 2:
                txt = "Size";
                break;

            case 3:
                txt = "Damage";
                break;

            default:
                txt = "None";
                break;
        }

        foreach (var item in SpeedItems)
        {
            item.DrawText(txt);
            // Children are only visited when the item's children count is positive.
            if (item.children > 0)
            {
                foreach (var child in item.Children)
                {
                    child.DrawText(txt);
                }
            }
        }
        textBulletTMP.text = txt;
    }

    #region ウインドウボタン
    /// <summary>
    /// Saves the editor options and player properties first, then clears editSession and hands
    /// control to FadeManager to load "SelectScene" with 1f as its fade argument. Settings changed
    /// in this scene are written before it is left.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void JumpToSelectScene()
    {
        PlaySE(SoundEffect.Exit);
        SaveEditProp();
        playerData.SavePlayerProp();
        editSession = null;
        FadeManager.Instance.LoadScene("SelectScene", 1f);
    }

    /// <summary>
    /// Does the same two saves as JumpToSelectScene before Application.Quit. It plays no sound and
    /// leaves editSession as it is.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void QuitGame()
    {
        SaveEditProp();
        playerData.SavePlayerProp();
        Application.Quit();
    }

    /// <summary>
    /// Copies the editor UI state into UserdataCtrl.playerProp.EditOptions and then calls
    /// setting.SaveLanguages. It is called from both exit paths, and heightCount is reset at the
    /// end.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void SaveEditProp()
    {
        bool sw1 = editUI.switchAutoLoad.isOn;
        UserdataCtrl.playerProp.EditOptions.AutoLoadKngk = sw1;
        // The auto-load path is kept only while auto-load is on. Turning the switch off clears the
        // stored path to an empty string, so a later re-enable does not reuse an old path.
        if (sw1)
        {
            UserdataCtrl.playerProp.EditOptions.AutoLoadKngkPath = currentKngkPath;
        }
        else
        {
            UserdataCtrl.playerProp.EditOptions.AutoLoadKngkPath = "";
        }
        UserdataCtrl.playerProp.EditOptions.Volume = scrollSpeed;
        UserdataCtrl.playerProp.EditOptions.LimitX = editUI.switchLimitX.isOn;
        UserdataCtrl.playerProp.EditOptions.Hint = editUI.switchHint.isOn;
        UserdataCtrl.playerProp.EditOptions.ShortcutHeader = editUI.switchHelp1.isOn;
        UserdataCtrl.playerProp.EditOptions.ShortcutMain = editUI.switchHelp2.isOn;
        // Slider values are floored to whole numbers, so 2.7 is stored as 2 and -0.5 as -1.
        UserdataCtrl.playerProp.EditOptions.CameraSensitivityX = (int)Mathf.FloorToInt(editorCamera.xSensitivitySlider.value);
        UserdataCtrl.playerProp.EditOptions.CameraSensitivityY = (int)Mathf.FloorToInt(editorCamera.ySensitivitySlider.value);
        UserdataCtrl.playerProp.EditOptions.CameraSensitivityZ = (int)Mathf.FloorToInt(editorCamera.zSensitivitySlider.value);
        // heightCount is added to the stored total here and zeroed below. Without the reset, a
        // second save would add the same count again.
        UserdataCtrl.playerProp.EditIntimacy += heightCount;

        setting.SaveLanguages();

        heightCount = 0;
    }
    #endregion

    #region 外部ボタン設定

    /// <summary>
    /// Returns one parameter of the first selected object, found by First over editObjects, or over
    /// notes for Width and Height. LINQ First throws InvalidOperationException when nothing
    /// matches, so a caller must make sure something is selected. Unknown type strings return 0.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public int GetParam(string type)
    {
        switch (type)
        {
            // "PointY" and "ItemY" read the same y field.
            case "PointY":
            case "ItemY":
                return editObjects.First(a => a.IsSelected).y;

            case "RelativeX":
                // Stored X values are four times the button value. Integer division truncates
                // toward zero, so relativeX 10 returns 2 and -6 returns -1.
                return editObjects.First(a => a.IsSelected).relativeX / 4;

            case "Width":
                return notes.First(a => a.IsSelected).width;

            case "Height":
                return notes.First(a => a.IsSelected).height;

            case "Rotation":
                return editObjects.First(a => a.IsSelected).rotation;

            // "FlickRotation" reads the same rotation field as "Rotation".
            case "FlickRotation":
                return editObjects.First(a => a.IsSelected).rotation;

            case "UpperX":
                return editObjects.First(a => a.IsSelected).upperX / 4;

            case "Speed":
                return editObjects.First(a => a.IsSelected).speed;

            case "Size":
                return editObjects.First(a => a.IsSelected).size;

            case "Type":
                return editObjects.First(a => a.IsSelected).type;

            case "Level":
                return editObjects.First(a => a.IsSelected).level;

            case "Horming":
                return editObjects.First(a => a.IsSelected).horming;

            case "Children":
                return editObjects.First(a => a.IsSelected).children;

            case "ChildX":
                return editObjects.First(a => a.IsSelected).childX / 4;

            case "ChildUpperX":
                return editObjects.First(a => a.IsSelected).childUpperX / 4;

            case "ChildSpeed":
                return editObjects.First(a => a.IsSelected).childSpeed;

            case "ChildSize":
                return editObjects.First(a => a.IsSelected).childSize;

            case "GrandChildren":
                return editObjects.First(a => a.IsSelected).children2;

            case "GrandChildX":
                return editObjects.First(a => a.IsSelected).child2X / 4;

            case "GrandChildUpperX":
                return editObjects.First(a => a.IsSelected).child2UpperX / 4;

            case "GrandChildSpeed":
                return editObjects.First(a => a.IsSelected).child2Speed;

            case "GrandChildSize":
                return editObjects.First(a => a.IsSelected).child2Size;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Applies a Set, Add or toggle action to every selected point for the parameters "Guard",
    /// "PointY" or "RelativeX". Nothing happens unless PointSelecting() is true. Each change
    /// records a history entry before the point is changed, because delta entries are computed from
    /// the point's current value.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void SetPointParams(string type, string action, int value = 0)
    {
        if (!PointSelecting())
        {
            return;
        }

        // RelativeX is stored at four times the button value, so value 2 becomes val 8. PointY
        // uses value unscaled.
        int val = value * 4;

        // count tracks how many points actually changed. It decides whether a success message is
        // logged and is the number shown in that message.
        int count = 0;
        var selectPoints = SelectingPoints();
        List<TeamEntry> historyList = new List<TeamEntry>();

        Debug.Log($"SetPointParams type[{type}] action[{action}] value[{value}] points[{selectPoints.Count()}]");

        foreach (var item in selectPoints)
        {
            if (type == "Guard")
            {
                // Guard only applies to points whose belongs code is BelongsCode100 or
                // BelongsCode101. Other points are skipped and not counted.
                if (item.belongs == BelongsCodes.BelongsCode100 || item.belongs == BelongsCodes.BelongsCode101)
                {
                    // "Valid" and "Invalid" touch only points whose guard differs from the target,
                    // so points already in that state add no history and no count. "Toggle" flips
                    // every eligible point.
                    if (action == "Valid" && !item.guard)
                    {
                        historyList.Add(item.CreateHistory(EditCommand.ToggleGard, 0, 0, true));
                        item.SetGard(true);
                        count++;
                    }
                    else if (action == "Invalid" && item.guard)
                    {
                        historyList.Add(item.CreateHistory(EditCommand.ToggleGard, 0, 0, false));
                        item.SetGard(false);
                        count++;
                    }
                    else if (action == "Toggle")
                    {
                        // The new state !item.guard is taken for the history entry before SetGard
                        // runs, so the entry and the change agree.
                        historyList.Add(item.CreateHistory(EditCommand.ToggleGard, 0, 0, !item.guard));
                        item.SetGard(!item.guard);
                        count++;
                    }
                }
            }
            else if (type == "PointY")
            {
                if (action == "Set")
                {
                    // For Set, the entry stores a delta from the old value: y 3 set to 7 records
                    // AddY with 4.
                    historyList.Add(item.CreateHistory(EditCommand.AddY, value - item.y));
                    item.SetY(value);
                    count++;
                }
                else if (action == "Add")
                {
                    historyList.Add(item.CreateHistory(EditCommand.AddY, value));
                    item.AddY(value);
                    count++;
                }
            }
            else if (type == "RelativeX")
            {
                if (action == "Set")
                {
                    // The Set delta is in stored units: relativeX 4 with value 3 gives val 12 and
                    // a recorded delta of 8.
                    historyList.Add(item.CreateHistory(EditCommand.AddRelativeX, val - item.relativeX));
                    item.SetRelativeX(val);
                    count++;
                }
                else if (action == "Add")
                {
                    historyList.Add(item.CreateHistory(EditCommand.AddRelativeX, val));
                    item.AddRelativeX(val);
                    count++;
                }
            }
        }

        // A message is logged only when a point changed. It shows value in button units, not the
        // scaled val.
        if (count > 0)
        {
            switch (type)
            {
                case "Guard":
                    if (action == "Valid")
                    {
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Point({count})", type, "ON");
                    }
                    else if (action == "Invalid")
                    {
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Point({count})", type, "OFF");
                    }
                    else if (action == "Toggle")
                    {
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Point({count})", type, "ON/OFF");
                    }
                    break;

                case "PointY":
                    if (action == "Set")
                    {
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Point({count})", type, value);
                    }
                    else if (action == "Add")
                    {
                        PrintLog(EditLog.MessageKey.ADD_PARAM_SUCCESS, $"Point({count})", type, value);
                    }
                    break;

                case "RelativeX":
                    if (action == "Set")
                    {
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Point({count})", type, value);
                    }
                    else if (action == "Add")
                    {
                        PrintLog(EditLog.MessageKey.ADD_PARAM_SUCCESS, $"Point({count})", type, value);
                    }
                    break;
            }
        }
        // History and redraw run even when nothing changed, with a possibly empty list.
        // SelectingPointsRedraw and the parameter text then show the new values.
        AddHistories(historyList);
        SelectingPointsRedraw();
        paramText.UpdateFieldParamText();
    }

    /// <summary>
    /// Applies a flag action ("Valid", "Invalid", "Toggle") or a numeric action ("Set", "Add") to
    /// all selected notes. It works only while noteSelecting is true and, inside each case, only in
    /// note mode. Values are used without the ×4 scaling that point X values get.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void SetNoteParams(string type, string action, int value = 0)
    {
        if (!noteSelecting)
        {
            return;
        }
        // The selection is copied into a list once, so every case works on the same set of notes
        // even while their fields change.
        var list = notes.Where(a => a.IsSelected == true).ToList();

        List<TeamEntry> historyList = new List<TeamEntry>();

        switch (type)
        {
            case "NoteEX":
                if (editUI.ModeNote())
                {
                    if (action == "Valid")
                    {
                        foreach (var item in list)
                        {
                            // Only notes not already EX get an entry and a change, so "Valid" on
                            // an all-EX selection adds no history.
                            if (!item.ex)
                            {
                                historyList.Add(item.CreateHistory(EditCommand.ToggleEX, 0, 0, true));
                                item.SetEX(true);
                            }
                        }
                        // The count in the message is the whole selection, including notes that
                        // were left unchanged.
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Note({list.Count()})", "EX", "ON");
                    }
                    else if (action == "Invalid")
                    {
                        foreach (var item in list)
                        {
                            if (item.ex)
                            {
                                historyList.Add(item.CreateHistory(EditCommand.ToggleEX, 0, 0, false));
                                item.SetEX(false);
                            }
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Note({list.Count()})", "EX", "OFF");
                    }
                    else if (action == "Toggle")
                    {
                        foreach (var item in list)
                        {
                            // The flipped value is read before SetEX, so the entry records the
                            // state the note is changed to.
                            historyList.Add(item.CreateHistory(EditCommand.ToggleEX, 0, 0, !item.ex));
                            item.SetEX(!item.ex);
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Note({list.Count()})", "EX", "ON/OFF");
                    }
                }
                break;

            case "NoteIgnoreBPM":
                if (editUI.ModeNote())
                {
                    if (action == "Valid")
                    {
                        foreach (var item in list)
                        {
                            if (!item.ignoreBpm)
                            {
                                // IgnoreBPM follows the same pattern as EX: an entry is made only
                                // for notes whose flag changes, and "Toggle" flips every note.
                                historyList.Add(item.CreateHistory(EditCommand.ToggleIgnoreBpm, 0, 0, true));
                                item.SetIgnoreBPM(true);
                            }
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Note({list.Count()})", "IgnoreBPM", "ON");
                    }
                    else if (action == "Invalid")
                    {
                        foreach (var item in list)
                        {
                            if (item.ignoreBpm)
                            {
                                historyList.Add(item.CreateHistory(EditCommand.ToggleIgnoreBpm, 0, 0, false));
                                item.SetIgnoreBPM(false);
                            }
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Note({list.Count()})", "IgnoreBPM", "OFF");
                    }
                    else if (action == "Toggle")
                    {
                        foreach (var item in list)
                        {
                            historyList.Add(item.CreateHistory(EditCommand.ToggleIgnoreBpm, 0, 0, !item.ignoreBpm));
                            item.SetIgnoreBPM(!item.ignoreBpm);
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Note({list.Count()})", "IgnoreBPM", "ON/OFF");
                    }
                }
                break;

            case "NoteIgnoreSSpeed":
                if (editUI.ModeNote())
                {
                    if (action == "Valid")
                    {
                        foreach (var item in list)
                        {
                            if (!item.ignoreSSpeed)
                            {
                                // The scroll speed flag works the same way, and its message labels
                                // it "IgnoreScrollSpeed".
                                historyList.Add(item.CreateHistory(EditCommand.ToggleIgnoreSSpeed, 0, 0, true));
                                item.SetIgnoreSSpeed(true);
                            }
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Note({list.Count()})", "IgnoreScrollSpeed", "ON");
                    }
                    else if (action == "Invalid")
                    {
                        foreach (var item in list)
                        {
                            if (item.ignoreSSpeed)
                            {
                                historyList.Add(item.CreateHistory(EditCommand.ToggleIgnoreSSpeed, 0, 0, false));
                                item.SetIgnoreSSpeed(false);
                            }
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Note({list.Count()})", "IgnoreScrollSpeed", "OFF");
                    }
                    else if (action == "Toggle")
                    {
                        foreach (var item in list)
                        {
                            historyList.Add(item.CreateHistory(EditCommand.ToggleIgnoreSSpeed, 0, 0, !item.ignoreSSpeed));
                            item.SetIgnoreSSpeed(!item.ignoreSSpeed);
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Note({list.Count()})", "IgnoreScrollSpeed", "ON/OFF");
                    }
                }
                break;

            case "Width":
                if (editUI.ModeNote())
                {
                    if (action == "Set")
                    {
                        foreach (var item in list)
                        {
                            // The entry records the delta from each note's own width, so notes of
                            // widths 2 and 5 set to 4 record +2 and -1.
                            historyList.Add(item.CreateHistory(EditCommand.AddWidth, value - item.width));
                            item.SetWidth(value);
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Point({list.Count()})", type, value);
                    }
                    else if (action == "Add")
                    {
                        foreach (var item in list)
                        {
                            // For Add, every note records the same delta, the unchanged value.
                            historyList.Add(item.CreateHistory(EditCommand.AddWidth, value));
                            item.AddWidth(value);
                        }
                        PrintLog(EditLog.MessageKey.ADD_PARAM_SUCCESS, $"Point({list.Count()})", type, value);
                    }
                }
                break;

            case "Height":
                if (editUI.ModeNote())
                {
                    if (action == "Set")
                    {
                        foreach (var item in list)
                        {
                            // Height keeps the same rule: a delta from the note's current height,
                            // taken before SetHeight.
                            historyList.Add(item.CreateHistory(EditCommand.AddHeight, value - item.height));
                            item.SetHeight(value);
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Point({list.Count()})", type, value);
                    }
                    else if (action == "Add")
                    {
                        foreach (var item in list)
                        {
                            historyList.Add(item.CreateHistory(EditCommand.AddHeight, value));
                            item.AddHeight(value);
                        }
                        PrintLog(EditLog.MessageKey.ADD_PARAM_SUCCESS, $"Point({list.Count()})", type, value);
                    }
                }
                break;

            case "Rotation":
                if (editUI.ModeNote())
                {
                    if (action == "Set")
                    {
                        foreach (var item in list)
                        {
                            // Rotation Set records value minus the old rotation: 90 set to 45
                            // records -45.
                            historyList.Add(item.CreateHistory(EditCommand.AddRotation, value - item.rotation));
                            item.SetRotation(value);
                        }
                        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Point({list.Count()})", type, value);
                    }
                    else if (action == "Add")
                    {
                        foreach (var item in list)
                        {
                            historyList.Add(item.CreateHistory(EditCommand.AddRotation, value));
                            item.AddRotation(value);
                        }
                        PrintLog(EditLog.MessageKey.ADD_PARAM_SUCCESS, $"Point({list.Count()})", type, value);
                    }
                }
                break;
        }

        // ヒストリー用
        AddHistories(historyList);
        // The parameter text is refreshed after the history batch is added, even when no case
        // matched.
        paramText.UpdateFieldParamText();
    }
    #endregion
}
