/*
 * Applies edits from the editor's parameter controls to the selected items or lasers. Each public
 * method works in the same order: it returns early when nothing of the needed kind is selected,
 * then collects the targets and records one history entry per change. Each entry is made before
 * the value is written, because a Set entry stores the difference from the old value. The method
 * then applies the change and hands the whole batch to AddHistories. Most methods then redraw the
 * changed objects and refresh paramText. The X-type fields are stored at four times the value the
 * caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Edit;

#pragma warning disable IDE0040
#pragma warning disable IDE0060
#pragma warning disable CA1822
#pragma warning disable CA1845
#pragma warning disable IDE0028
#pragma warning disable IDE0305
#pragma warning disable IDE0029
#pragma warning disable IDE0039
#pragma warning disable CS0649

public partial class Field : MonoBehaviour
{
    #region Public methods

    /// <summary>
    /// Changes one scalar or flag field on every selected item. action "Set" and "Add" handle
    /// numeric fields, "Valid" and "Invalid" force a flag on or off, and "Toggle" flips it. An
    /// unknown type changes nothing, but the branch still prints its success log. An unknown action
    /// skips the log but still redraws and pushes an empty history batch.
    /// </summary>
    public void SetItemParams(string type, string action, int value = 0)
    {
        // With no item selection, nothing is recorded, redrawn or logged.
        if (!itemSelecting)
        {
            return;
        }

        // The X-type fields (UpperX, ChildX, ChildUpperX, GrandChildX, GrandChildUpperX) are kept
        // at four times the caller's value, so they use this scaled value. For example, value 3 is
        // stored as 12.
        int changefineness = value * 4;

        // ToList takes a snapshot, so the same items are edited, redrawn and counted in the log
        // even after their fields change.
        List<Item> items = GetCurrentItems().Where(x => x.IsSelected).ToList();
        List<TeamEntry> histories = new();
        // In Set mode every history entry stores target minus current value as a delta. This keeps
        // Set and Add on the same Add* edit commands.
        if (action == "Set")
        {
            switch (type)
            {
                case "ItemY":
                    foreach (var item in items)
                    {
                        // The delta is read before SetY runs. Swapping these two lines would
                        // record a delta of zero. For example, y 5 set to 8 records +3.
                        histories.Add(item.CreateHistory(EditCommand.AddY, value - item.y));
                        item.SetY(value);
                    }

                    break;
                case "UpperX":
                    foreach (var item in items)
                    {
                        // The target and the stored field are both in the scaled unit. For
                        // example, value 2 with upperX 4 records 8 - 4 = +4 and stores 8.
                        histories.Add(item.CreateHistory(EditCommand.AddUpperX, changefineness - item.upperX));
                        item.SetUpperX(changefineness);
                    }

                    break;
                case "Speed":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddSpeed, value - item.speed));
                        item.SetSpeed(value);
                    }

                    break;
                case "Size":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddSize, value - item.size));
                        item.SetSize(value);
                    }

                    break;
                case "FlickRotation":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddRotation, value - item.rotation));
                        item.SetRotation(value);
                    }

                    break;
                case "Horming":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddHorming, value - item.horming));
                        item.SetHorming(value);
                    }

                    break;
                case "Children":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildren, value - item.children));
                        item.SetChildren(value);
                    }

                    break;
                case "ChildZ":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildZ, value - item.childZ));
                        item.SetChildZ(value);
                    }

                    break;
                case "ChildX":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildX, changefineness - item.childX));
                        item.SetChildX(changefineness);
                    }

                    break;
                case "ChildUpperX":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildUpperX, changefineness - item.childUpperX));
                        item.SetChildUpperX(changefineness);
                    }

                    break;
                case "ChildSpeed":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildSpeed, value - item.childSpeed));
                        item.SetChildSpeed(value);
                    }

                    break;
                case "ChildSize":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildSize, value - item.childSize));
                        item.SetChildSize(value);
                    }

                    break;

                case "GrandChildren":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildren, value - item.children2));
                        item.SetGrandChildren(value);
                    }

                    break;
                case "GrandChildZ":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildZ, value - item.child2Z));
                        item.SetGrandZ(value);
                    }

                    break;
                case "GrandChildX":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildX, changefineness - item.child2X));
                        item.SetGrandX(changefineness);
                    }

                    break;
                case "GrandChildUpperX":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildUpperX, changefineness - item.child2UpperX));
                        item.SetGrandUpperX(changefineness);
                    }

                    break;
                case "GrandChildSpeed":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildSpeed, value - item.child2Speed));
                        item.SetGrandSpeed(value);
                    }

                    break;
                case "GrandChildSize":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildSize, value - item.child2Size));
                        item.SetGrandSize(value);
                    }

                    break;
            }

            // The log reports the selected count and the raw unscaled value, even for the fields
            // that were stored times four.
            PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Item({items.Count()})", type, value);
        }
        else if (action == "Add")
        {
            // In Add mode the delta is the increment itself, so the history entry and the mutation
            // use the same number. The X-type fields again use the scaled increment.
            switch (type)
            {
                case "ItemY":
                    foreach (var item in items)
                    {
                        // Recording value directly works because AddY shifts by exactly that
                        // amount.
                        histories.Add(item.CreateHistory(EditCommand.AddY, value));
                        item.AddY(value);
                    }

                    break;
                case "UpperX":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddUpperX, changefineness));
                        item.AddUpperX(changefineness);
                    }

                    break;
                case "Speed":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddSpeed, value));
                        item.AddSpeed(value);
                    }

                    break;
                case "Size":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddSize, value));
                        item.AddSize(value);
                    }

                    break;
                case "FlickRotation":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddRotation, value));
                        item.AddRotation(value);
                    }

                    break;
                case "Horming":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddHorming, value));
                        item.AddHorming(value);
                    }

                    break;
                case "Children":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildren, value));
                        item.AddChildren(value);
                    }

                    break;
                case "ChildZ":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildZ, value));
                        item.AddChildZ(value);
                    }

                    break;
                case "ChildX":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildX, changefineness));
                        item.AddChildX(changefineness);
                    }

                    break;
                case "ChildUpperX":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildUpperX, changefineness));
                        item.AddChildUpperX(changefineness);
                    }

                    break;
                case "ChildSpeed":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildSpeed, value));
                        item.AddChildSpeed(value);
                    }

                    break;
                case "ChildSize":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddChildSize, value));
                        item.AddChildSize(value);
                    }

                    break;

                case "GrandChildren":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildren, value));
                        item.AddGrandChildren(value);
                    }

                    break;
                case "GrandChildZ":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildZ, value));
                        item.AddGrandZ(value);
                    }

                    break;
                case "GrandChildX":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildX, changefineness));
                        item.AddGrandX(changefineness);
                    }

                    break;
                case "GrandChildUpperX":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildUpperX, changefineness));
                        item.AddGrandUpperX(changefineness);
                    }

                    break;
                case "GrandChildSpeed":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildSpeed, value));
                        item.AddGrandSpeed(value);
                    }

                    break;
                case "GrandChildSize":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.AddGrandChildSize, value));
                        item.AddGrandSize(value);
                    }

                    break;
            }

            PrintLog(EditLog.MessageKey.ADD_PARAM_SUCCESS, $"Item({items.Count()})", type, value);
        }
        else if (action == "Valid")
        {
            // Valid only touches items whose flag is currently off. Items already on get no
            // history entry, so undo does not produce redundant toggles.
            switch (type)
            {
                case "EX":
                    // The Where filter is read before SetEX changes each item. That is the order
                    // the current code depends on.
                    foreach (var item in items.Where(x => !x.ex))
                    {
                        // The two zeros are passed only to fill the numeric slots. The boolean
                        // carries the new flag state.
                        histories.Add(item.CreateHistory(EditCommand.ToggleEX, 0, 0, true));
                        item.SetEX(true);
                    }

                    break;
                case "IgnoreBPM":
                    foreach (var item in items.Where(x => !x.ignoreBpm))
                    {
                        histories.Add(item.CreateHistory(EditCommand.ToggleIgnoreBpm, 0, 0, true));
                        item.SetIgnoreBPM(true);
                    }

                    break;
                case "IgnoreScrollSpeed":
                    foreach (var item in items.Where(x => !x.ignoreSSpeed))
                    {
                        histories.Add(item.CreateHistory(EditCommand.ToggleIgnoreSSpeed, 0, 0, true));
                        item.SetIgnoreSSpeed(true);
                    }

                    break;
            }
            // The count is of all selected items, including those the filter skipped because they
            // were already on.
            PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Item({items.Count()})", type, "ON");
        }
        else if (action == "Invalid")
        {
            switch (type)
            {
                case "EX":
                    // Invalid is the mirror of Valid: only items whose flag is on are switched off
                    // and recorded.
                    foreach (var item in items.Where(x => x.ex))
                    {
                        histories.Add(item.CreateHistory(EditCommand.ToggleEX, 0, 0, false));
                        item.SetEX(false);
                    }

                    break;
                case "IgnoreBPM":
                    foreach (var item in items.Where(x => x.ignoreBpm))
                    {
                        histories.Add(item.CreateHistory(EditCommand.ToggleIgnoreBpm, 0, 0, false));
                        item.SetIgnoreBPM(false);
                    }

                    break;
                case "IgnoreScrollSpeed":
                    foreach (var item in items.Where(x => x.ignoreSSpeed))
                    {
                        histories.Add(item.CreateHistory(EditCommand.ToggleIgnoreSSpeed, 0, 0, false));
                        item.SetIgnoreSSpeed(false);
                    }

                    break;
            }
            PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Item({items.Count()})", type, "OFF");
        }
        else if (action == "Toggle")
        {
            // Toggle flips each selected item on its own. A mixed selection therefore stays mixed,
            // with every item inverted.
            switch (type)
            {
                case "EX":
                    foreach (var item in items)
                    {
                        // The history entry takes the negation of the current value before the
                        // setter runs. Both lines read the same pre-toggle state.
                        histories.Add(item.CreateHistory(EditCommand.ToggleEX, 0, 0, !item.ex));
                        item.SetEX(!item.ex);
                    }

                    break;
                case "IgnoreBPM":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.ToggleIgnoreBpm, 0, 0, !item.ignoreBpm));
                        item.SetIgnoreBPM(!item.ignoreBpm);
                    }

                    break;
                case "IgnoreScrollSpeed":
                    foreach (var item in items)
                    {
                        histories.Add(item.CreateHistory(EditCommand.ToggleIgnoreSSpeed, 0, 0, !item.ignoreSSpeed));
                        item.SetIgnoreSSpeed(!item.ignoreSSpeed);
                    }

                    break;
            }
            PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Item({items.Count()})", type, "ON/OFF");
        }

        // This filter runs after the edits, so it sees each item's new ex state. An item just
        // switched to EX is not re-instantiated here, and one just switched off is.
        foreach (var item in items.Where(x => !x.ex))
        {
            InstantiateItem(item);
            // Clearing the flag after InstantiateItem marks the item as already drawn.
            item.NeedsRedraw = false;
        }

        // All entries from this call go in as one batch. This happens after the mutations, which
        // is safe because every delta was captured earlier.
        AddHistories(histories);
        paramText.UpdateItemParamText();
    }

    /// <summary>
    /// Looks up an extra parameter of the first selected item only. Returns the first entry whose
    /// ParamType matches the requested kind, or null if the item has none.
    /// </summary>
    public Item.ExtraParam GetEXParam(string type)
    {
        Item item = GetCurrentItems().FirstOrDefault(x => x.IsSelected);
        // An unrecognised type leaves intType at 0, and the lookup then searches for ParamType 0.
        int intType = 0;
        switch (type)
        {
            case "ItemX":
                intType = ExtraParamType.ExtraRandomX;
                break;
            case "UpperX":
                intType = ExtraParamType.ExtraUpperX;
                break;
            case "Speed":
                intType = ExtraParamType.ExtraSpeed;
                break;
            case "Size":
                intType = ExtraParamType.ExtraSize;
                break;
        }


        // Any followed by FirstOrDefault gives the same result as FirstOrDefault alone. Both
        // return the first match or null.
        if (item.extra.Any(x => x.ParamType == intType))
        {
            return item.extra.FirstOrDefault(x => x.ParamType == intType);
        }

        return null;
    }

    /// <summary>
    /// Overwrites the four fields of one extra parameter (value, begin, duration, ease) on every
    /// selected item, recording four history deltas per item. Unlike SetItemParams, it writes no
    /// log and does not redraw or refresh paramText.
    /// </summary>
    public void SetEXParams(string type, int value, int begin, int duration, int ease)
    {
        if (!itemSelecting)
        {
            return;
        }

        // Only ItemX and UpperX store the scaled value. Speed and Size store value unchanged.
        int changefineness = value * 4;

        List<Item> items = GetCurrentItems().Where(x => x.IsSelected).ToList();
        List<TeamEntry> histories = new();
        switch (type)
        {
            case "ItemX":
                foreach (Item item in items)
                {
                    // The fields are assigned on the object GetExtraParam returns, so the item's
                    // stored parameter is changed through it.
                    Item.ExtraParam param = item.GetExtraParam(ExtraParamType.ExtraRandomX);
                    // Each delta compares the new stored-unit value with the old one. For example,
                    // value 2 with param.Value 4 records 8 - 4 = +4.
                    histories.Add(item.CreateHistory(EditCommand.AddExtraRandomXValue, changefineness - param.Value));
                    // ItemX also scales begin and duration by four. For example, begin 3 is stored
                    // as 12 and its delta is 12 - param.Begin.
                    histories.Add(item.CreateHistory(EditCommand.AddExtraRandomXBegin, begin * 4 - param.Begin));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraRandomXDuration, duration * 4 - param.Duration));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraRandomXEase, ease - param.Ease));
                    param.Value = changefineness;
                    param.Begin = begin * 4;
                    param.Duration = duration * 4;
                    param.Ease = ease;
                }

                break;
            case "UpperX":
                foreach (Item item in items)
                {
                    Item.ExtraParam param = item.GetExtraParam(ExtraParamType.ExtraUpperX);
                    histories.Add(item.CreateHistory(EditCommand.AddExtraUpperXValue, changefineness - param.Value));
                    // For UpperX only the value is scaled. Begin and duration are stored exactly
                    // as passed in.
                    histories.Add(item.CreateHistory(EditCommand.AddExtraUpperXBegin, begin - param.Begin));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraUpperXDuration, duration - param.Duration));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraUpperXEase, ease - param.Ease));
                    param.Value = changefineness;
                    param.Begin = begin;
                    param.Duration = duration;
                    param.Ease = ease;
                }

                break;
            case "Speed":
                foreach (Item item in items)
                {
                    Item.ExtraParam param = item.GetExtraParam(ExtraParamType.ExtraSpeed);
                    // Speed and Size store all four fields unscaled.
                    histories.Add(item.CreateHistory(EditCommand.AddExtraSpeedValue, value - param.Value));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraSpeedBegin, begin - param.Begin));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraSpeedDuration, duration - param.Duration));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraSpeedEase, ease - param.Ease));
                    param.Value = value;
                    param.Begin = begin;
                    param.Duration = duration;
                    param.Ease = ease;
                }

                break;
            case "Size":
                foreach (Item item in items)
                {
                    Item.ExtraParam param = item.GetExtraParam(ExtraParamType.ExtraSize);
                    histories.Add(item.CreateHistory(EditCommand.AddExtraSizeValue, value - param.Value));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraSizeBegin, begin - param.Begin));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraSizeDuration, duration - param.Duration));
                    histories.Add(item.CreateHistory(EditCommand.AddExtraSizeEase, ease - param.Ease));
                    param.Value = value;
                    param.Begin = begin;
                    param.Duration = duration;
                    param.Ease = ease;
                }

                break;
        }
        // No item is re-instantiated here, so the new extra parameters show up only on a later
        // redraw.
        AddHistories(histories);
    }

    /// <summary>
    /// Gives each selected item its own random value for one field, drawn from the inclusive range
    /// min..max. For Z and X the draw is snapped to a grid chosen by the quantize index.
    /// </summary>
    public void SetRandomParams(string type, int min, int max, int quantize)
    {
        if (!itemSelecting)
        {
            return;
        }

        List<Item> items = GetCurrentItems().Where(x => x.IsSelected).ToList();
        List<TeamEntry> histories = new();
        switch (type)
        {
            case "RandomizeZ":
                // Turns the quantize index into a grid step: 0 to 8 map to 48, 24, 12, 6, 3, 16,
                // 8, 4 and 2, and any other index maps to 1, which means no snapping.
                switch (quantize)
                {
                    case 0:
                        quantize = 48;
                        break;
                    case 1:
                        quantize = 24;
                        break;
                    case 2:
                        quantize = 12;
                        break;
                    case 3:
                        quantize = 6;
                        break;
                    case 4:
                        quantize = 3;
                        break;
                    case 5:
                        quantize = 16;
                        break;
                    case 6:
                        quantize = 8;
                        break;
                    case 7:
                        quantize = 4;
                        break;
                    case 8:
                        quantize = 2;
                        break;
                    default:
                        quantize = 1;
                        break;
                }

                foreach (Item item in items)
                {
                    // Random.Range on ints excludes its upper bound, so max + 1 makes max
                    // reachable. Both bounds are clamped at zero first, so Z is never drawn
                    // negative.
                    int newValue = UnityEngine.Random.Range(Mathf.Max(0, min), Mathf.Max(0, max + 1));
                    // Rounds to the nearest multiple of the step, with an exact half rounding
                    // down. For example, step 12: a draw of 79 has remainder 7, which is over 6,
                    // so it becomes 84; a draw of 77 has remainder 5, so it becomes 72.
                    if (newValue % quantize > quantize / 2)
                    {
                        newValue += quantize - (newValue % quantize);
                        // If rounding up passed max, the value drops back one step. For example,
                        // step 48 with max 90: a draw of 80 rounds to 96, then falls back to 48.
                        if (newValue > max)
                        {
                            newValue -= quantize;
                        }
                    }
                    else
                    {
                        newValue -= newValue % quantize;
                        // Rounding down below min moves the value up one step, the mirror of the
                        // max check above.
                        if (newValue < min)
                        {
                            newValue += quantize;
                        }
                    }

                    // The delta against the current z is recorded before SetZ, as in the other
                    // setters.
                    histories.Add(item.CreateHistory(EditCommand.AddZ, newValue - item.z));
                    item.SetZ(newValue);
                }

                break;
            case "RandomizeX":
                // X uses a shorter table: indices 0 to 3 map to 12, 8, 4 and 2, and anything else
                // maps to 1.
                switch (quantize)
                {
                    case 0:
                        quantize = 12;
                        break;
                    case 1:
                        quantize = 8;
                        break;
                    case 2:
                        quantize = 4;
                        break;
                    case 3:
                        quantize = 2;
                        break;
                    default:
                        quantize = 1;
                        break;
                }

                foreach (Item item in items)
                {
                    // The draw is made in caller units and then scaled by four. Because of this,
                    // steps 1, 2 and 4 always give remainder 0, and only steps 8 and 12 actually
                    // move the value.
                    int newValue = UnityEngine.Random.Range(min, max + 1) * 4;
                    // C# remainders take the sign of the dividend. A negative draw gives a
                    // negative remainder that fails this test, so the else branch moves it toward
                    // zero. For example, -8 with step 12 becomes 0.
                    if (newValue % quantize > quantize / 2)
                    {
                        newValue += quantize - (newValue % quantize);
                        // The range checks compare against min and max scaled by four, because
                        // newValue is already in stored units.
                        if (newValue > max * 4)
                        {
                            newValue -= quantize;
                        }
                    }
                    else
                    {
                        newValue -= newValue % quantize;
                        if (newValue < min * 4)
                        {
                            newValue += quantize;
                        }
                    }

                    histories.Add(item.CreateHistory(EditCommand.AddX, newValue - item.x));
                    item.SetX(newValue);
                }

                break;
            case "RandomizeUpperX":
                foreach (Item item in items)
                {
                    // UpperX is scaled by four but not snapped to a grid.
                    int newValue = UnityEngine.Random.Range(min, max + 1) * 4;
                    histories.Add(item.CreateHistory(EditCommand.AddUpperX, newValue - item.upperX));
                    item.SetUpperX(newValue);
                }

                break;
            case "RandomizeSpeed":
                foreach (Item item in items)
                {
                    // Speed, Size and Rotation take the drawn value unchanged, with no scaling or
                    // snapping.
                    int newValue = UnityEngine.Random.Range(min, max + 1);
                    histories.Add(item.CreateHistory(EditCommand.AddSpeed, newValue - item.speed));
                    item.SetSpeed(newValue);
                }

                break;
            case "RandomizeSize":
                foreach (Item item in items)
                {
                    int newValue = UnityEngine.Random.Range(min, max + 1);
                    histories.Add(item.CreateHistory(EditCommand.AddSize, newValue - item.size));
                    item.SetSize(newValue);
                }

                break;
            case "RandomizeRotation":
                foreach (Item item in items)
                {
                    int newValue = UnityEngine.Random.Range(min, max + 1);
                    histories.Add(item.CreateHistory(EditCommand.AddRotation, newValue - item.rotation));
                    item.SetRotation(newValue);
                }

                break;
        }

        // Same redraw step as in SetItemParams: only items that are not EX are re-instantiated.
        foreach (var item in items.Where(x => !x.ex))
        {
            InstantiateItem(item);
            item.NeedsRedraw = false;
        }

        AddHistories(histories);
        paramText.UpdateItemParamText();
    }

    /// <summary>
    /// Edits UpperX, Size or Level on the selected lasers. Set supports all three, while Add
    /// supports only UpperX and Size. Afterwards it redraws the selection, records history and
    /// refreshes the laser parameter text.
    /// </summary>
    public void SetLaserParams(string type, string action, int value = 0)
    {
        // This scaled value is computed before the selection check. Only the UpperX cases use it.
        int changefineness = value * 4;
        if (!laserSelecting)
        {
            return;
        }

        List<TeamEntry> histories = new();
        if (action == "Set")
        {
            switch (type)
            {
                case "UpperX":
                    // Unlike items, lasers come straight from selectLasers and not from a filter
                    // over the current items.
                    foreach (var laser in selectLasers)
                    {
                        histories.Add(laser.CreateHistory(EditCommand.AddUpperX, changefineness - laser.upperX));
                        laser.SetUpperX(changefineness);
                    }

                    break;
                case "Size":
                    foreach (var laser in selectLasers)
                    {
                        histories.Add(laser.CreateHistory(EditCommand.AddSize, value - laser.size));
                        laser.SetSize(value);
                    }

                    break;
                case "Level":
                    // Setting Level on one selected point also sets it on the unselected points of
                    // the same family. idCache holds each distinct belongsId once, so every family
                    // is handled a single time.
                    List<Guid> idCache = new();
                    foreach (var laser in selectLasers)
                    {
                        histories.Add(laser.CreateHistory(EditCommand.AddLevel, value - laser.level));
                        laser.SetLevel(value);
                        // The Contains check stops duplicates when several selected points share a
                        // family.
                        if (!idCache.Contains(laser.belongsId))
                        {
                            idCache.Add(laser.belongsId);
                        }
                    }
                    foreach (var id in idCache)
                    {
                        Debug.Log($"Level SET family bid[{id}]");
                        // A family is found through the laser in lasers whose laserId equals the
                        // cached belongsId. Ids with no match are skipped.
                        if (lasers.Any(x => x.laserId == id))
                        {
                            EditLaser editLaser = lasers.Find(x => x.laserId == id);
                            Debug.Log($"Level SET family found");
                            foreach (var l in editLaser.Lasers)
                            {
                                Debug.Log($"Level SET family laser z[{l.z}] isSelect[{l.IsSelected} isUpdate[{l.NeedsRedraw}]]");
                            }
                            // Only unselected points are handled here, because selected ones were
                            // already set and recorded in the loop above. Handling them again
                            // would add a second history entry with delta 0.
                            foreach (var line in editLaser.Lasers.Where(x => !x.IsSelected))
                            {
                                Debug.Log($"Level SET family point found");
                                histories.Add(line.CreateHistory(EditCommand.AddLevel, value - line.level));
                                line.SetLevel(value);
                            }
                        }
                    }
                    break;
            }

            // The count in this log is taken from lasers.
            PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, $"Laser({lasers.Count()})", type, value);
        }
        else if (action == "Add")
        {
            // Types other than UpperX and Size fall through without changes in Add mode.
            switch (type)
            {
                case "UpperX":
                    foreach (var laser in selectLasers)
                    {
                        histories.Add(laser.CreateHistory(EditCommand.AddUpperX, changefineness));
                        laser.AddUpperX(changefineness);
                    }

                    break;
                case "Size":
                    foreach (var laser in selectLasers)
                    {
                        histories.Add(laser.CreateHistory(EditCommand.AddSize, value));
                        laser.AddSize(value);
                    }
                    break;
            }

            PrintLog(EditLog.MessageKey.ADD_PARAM_SUCCESS, $"Laser({lasers.Count()})", type, value);
        }

        // The selected lasers are redrawn before the history batch is added.
        RedrawSelectLaser();

        AddHistories(histories);
        paramText.UpdateLaserParamText();
    }

    /// <summary>
    /// Sets type and level on every selected item. Only fields that actually differ are written and
    /// recorded, so an item already matching gets no history entry.
    /// </summary>
    public void SetTypeParams(int type, int level)
    {
        if (!itemSelecting)
        {
            return;
        }

        List<Item> items = GetCurrentItems().Where(x => x.IsSelected).ToList();
        List<TeamEntry> histories = new();

        bool isChanged = false;
        foreach (Item item in items)
        {
            // The flag is reset for each item so that a change on one item does not force a sprite
            // rebuild on the next.
            isChanged = false;
            if (item.type != type)
            {
                histories.Add(item.CreateHistory(EditCommand.AddType, type - item.type));
                item.SetType(type);
                isChanged = true;
            }
            if (item.level != level)
            {
                histories.Add(item.CreateHistory(EditCommand.AddLevel, level - item.level));
                item.SetLevel(level);
                isChanged = true;
            }
            // The sprite is rebuilt from the new type, level and ex state only when one of them
            // changed. These items are not re-instantiated here.
            if (isChanged)
            {
                item.UpdateSprites(sprites.GetSprite(item.type, item.level, item.ex));
            }
        }

        // The log is printed even when no item changed. The type name comes from BelongsName,
        // indexed by type.
        PrintLog(EditLog.MessageKey.SET_TYPE_SUCCESS, $"Item({items.Count()})", BelongsName[type], level);
        AddHistories(histories);
        paramText.UpdateItemParamText();
    }

    #endregion Public methods
}
