/*
 * Handles the note side of the field editor: it creates single and long notes, and it deletes,
 * copies, pastes, moves and validates them, and it redraws the trail that joins a long note's head
 * to its tail. The editing mode decides which point list and which belongs code are current. That
 * mode comes from editUI's left and right queries, then modeRail, then defaultNoteType as set by
 * UpdateNearBelongs. Every note placed or removed here is kept in both notes and editObjects. Most
 * edits hand TeamEntry history records to AddHistory or AddHistories. Copy fills selectedNotes
 * with detached clones that have no cubes, and paste later rebuilds them at a Z offset. GetOnLine
 * and GetLaneX decide whether a note may sit at a Z and where its X falls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using OPS.Obfuscator.Attribute;

public partial class Field : MonoBehaviour
{
    /// <summary>
    /// Destroys every line visual, then clears the visuals of one side. "LEFT" destroys the left
    /// point cubes and clears isSelecting, and "RIGHT" destroys the right ones and clears
    /// endPointPlaced. "LOAD" only clears isEditing. The point lists keep their entries; only their
    /// cubes are destroyed.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void ReDrawField(string side)
    {
        for (int i = 0; i < lineObjects.Count; i++)
        {
            Destroy(lineObjects[i].Visual);
        }
        switch (side)
        {
            case "LEFT":
                for (int i = 0; i < leftPoints.Count; i++)
                {
                    Destroy(leftPoints[i].pointCube);
                }
                isSelecting = false;
                break;
            case "RIGHT":
                for (int i = 0; i < rightPoints.Count; i++)
                {
                    Destroy(rightPoints[i].pointCube);
                }
                endPointPlaced = false;
                break;
            case "LOAD":
                isEditing = false;
                break;
        }
        // Runs for every side string, an unknown one included, so the mesh is always rebuilt after
        // the visuals are gone.
        ReMeshField();
    }

    /// <summary>
    /// Maps a belongs code to a lightened color. The two side codes use sideColors, and codes
    /// BelongsCode200 to BelongsCode225 index laneColors by their offset from BelongsCode200. Any
    /// other code returns plain white without lightening.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private Color GetPointColor(int belongs)
    {
        Color c;
        if (belongs == Edit.BelongsCodes.BelongsCode100)
        {
            c = sideColors[0];
        }
        else if (belongs == Edit.BelongsCodes.BelongsCode101)
        {
            c = sideColors[1];
        }
        else if (Edit.BelongsCodes.BelongsCode200 <= belongs && belongs <= Edit.BelongsCodes.BelongsCode225)
        {
            c = laneColors[belongs - Edit.BelongsCodes.BelongsCode200];
        }
        else
        {
            return Color.white;
        }
        float intensity = 0.5f;
        // Adds 0.5 to each channel with no clamping, so a red channel of 0.8 becomes 1.3. The
        // three-argument constructor leaves alpha at 1.
        return new Color(c.r + intensity, c.g + intensity, c.b + intensity);
    }

    /// <summary>
    /// Returns the list that owns the point with this id, so the caller can edit that list in
    /// place. The left list is searched first, then the right, then each rail in index order. The
    /// first match wins, and null is returned when no list holds the id.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> CurrentPoints(System.Guid id)
    {
        if (leftPoints.Any(p => p.id == id)) //左側
        {
            return leftPoints;
        }

        if (rightPoints.Any(p => p.id == id)) //右側
        {
            return rightPoints;
        }

        for (int i = 0; i < RAILS; i++) //左右側以外
        {
            if (railPoints[i].Any(p => p.id == id))
            {
                return railPoints[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Chooses the list by editing mode, with left tested before right and right before the current
    /// rail. Null is returned when neither side is active and modeRail is -1.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> CurrentPoints()
    {
        if (editUI.ModeFieldLeft())
        {
            return leftPoints;
        }

        if (editUI.ModeFieldRight())
        {
            return rightPoints;
        }

        if (modeRail != -1)
        {
            return railPoints[modeRail];
        }

        return null; //左右側以外
    }

    /// <summary>
    /// Sets the redraw flag of the current target: isSelecting for the left side, endPointPlaced
    /// for the right, and railEnabled[modeRail] for a rail. It does nothing when none of these
    /// modes is active.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void SetCurrentReDraw(bool b)
    {
        if (editUI.ModeFieldLeft())
        {
            isSelecting = b;
        }
        else if (editUI.ModeFieldRight())
        {
            endPointPlaced = b;
        }
        else if (modeRail != -1)
        {
            railEnabled[modeRail] = b;
        }
    }

    /// <summary>
    /// Reads the same flag that SetCurrentReDraw writes, checked in the same order, and gives false
    /// when no side or rail is active.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private bool GetCurrentReDraw()
    {
        if (editUI.ModeFieldLeft())
        {
            return isSelecting;
        }
        else if (editUI.ModeFieldRight())
        {
            return endPointPlaced;
        }
        else if (modeRail != -1)
        {
            return railEnabled[modeRail];
        }
        return false;
    }

    /// <summary>
    /// Unlike CurrentPoints, this falls back to rightPoints whenever left mode is off, so it never
    /// returns null.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> CurrentFieldPoints()
    {
        if (editUI.ModeFieldLeft())
        {
            return leftPoints;
        }
        return rightPoints;
    }

    /// <summary>
    /// Returns the side opposite to CurrentFieldPoints, so right mode and the no-side case both
    /// give leftPoints.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> AnotherFieldPoints()
    {
        if (editUI.ModeFieldLeft())
        {
            return rightPoints;
        }
        return leftPoints;
    }

    /// <summary>
    /// Reads the same side flags as GetCurrentReDraw but ignores rails, so rail mode gives false.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private bool CurrentRedrawField()
    {
        if (editUI.ModeFieldLeft())
        {
            return isSelecting;
        }
        else if (editUI.ModeFieldRight())
        {
            return endPointPlaced;
        }
        return false;
    }

    /// <summary>
    /// Writes the side flag for the current side only, and leaves railEnabled untouched.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void CurrentRedrawField(bool b)
    {
        if (editUI.ModeFieldLeft())
        {
            isSelecting = b;
        }
        else if (editUI.ModeFieldRight())
        {
            endPointPlaced = b;
        }
    }

    /// <summary>
    /// Writes the flag of the side that is not being edited: endPointPlaced while in left mode and
    /// isSelecting while in right mode.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void AnotherRedrawField(bool b)
    {
        if (editUI.ModeFieldLeft())
        {
            endPointPlaced = b;
        }
        else if (editUI.ModeFieldRight())
        {
            isSelecting = b;
        }
    }


    #region // NOTES
    /// <summary>
    /// Checks in order: a zero Z, then the two belongs codes that cannot hold a note, then whether
    /// a rail note's Z lies on that rail's drawn extent. The two side codes skip the line check.
    /// Each failure logs a message, plays the failure sound and adds nothing.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void CreateSingleNote(int z)
    {
        if (z == 0) //Z=0で作れない
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_ZZERO, "Note", EditLog.ActionKind.INSERT);
            PlaySE(SoundEffect.Failed);
            return;
        }
        int currentMode = CurrentNoteBelongs();

        if (currentMode == Edit.BelongsCodes.BelongsLane26) //両側では作れない
        {
            PrintLog(EditLog.MessageKey.NOTE_CREATE_FAILED_PLANE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        else if (currentMode == Edit.BelongsCodes.BelongsLane27) //全レーンでは作れない
        {
            PrintLog(EditLog.MessageKey.NOTE_CREATE_FAILED_RLANE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        else if (Edit.BelongsCodes.BelongsLane1 <= currentMode && currentMode <= Edit.BelongsCodes.BelongsLane24)  //ライン上に作れない
        {
            // The rail index is the offset from BelongsLane1, so the third rail gives index 2 into
            // railPoints.
            if (!GetOnLine(currentMode - Edit.BelongsCodes.BelongsLane1, z))
            {
                PrintLog(EditLog.MessageKey.ACTION_FAILED_NOTONLANE, "Note", EditLog.ActionKind.INSERT);
                PlaySE(SoundEffect.Failed);
                return;
            }
        }

        //作成

        Edit.Note instance = new Edit.Note(z, GetLaneX(z, currentMode), editUI.ModeFieldGard(), 100, 100, 0, currentMode);

        // From its use in CopyNotes, the constructor takes Z, X, ex, width, height, rotation and
        // belongs, so a new note is 100 by 100 with no rotation. It is registered in both lists
        // before its history entry and its cubes are made.
        notes.Add(instance);
        editObjects.Add(instance);
        AddHistory(instance.CreateHistory(EditCommand.Create));
        InitNotePrefab(instance);
        PlaySE(SoundEffect.Insert);

    }

    /// <summary>
    /// Runs the same checks as CreateSingleNote, then builds a head together with its tail cube at
    /// the same Z. No history entry is recorded here.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void CreateLongNote(int z)
    {
        if (z == 0) //Z=0で作れない
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_ZZERO, "Note", EditLog.ActionKind.INSERT);
            PlaySE(SoundEffect.Failed);
            return;
        }
        int currentMode = CurrentNoteBelongs();

        if (currentMode == Edit.BelongsCodes.BelongsLane26) //両側では作れない
        {
            PrintLog(EditLog.MessageKey.NOTE_CREATE_FAILED_PLANE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        else if (currentMode == Edit.BelongsCodes.BelongsLane27) //全レーンでは作れない
        {
            PrintLog(EditLog.MessageKey.NOTE_CREATE_FAILED_RLANE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        else if (Edit.BelongsCodes.BelongsLane1 <= currentMode && currentMode <= Edit.BelongsCodes.BelongsLane24) //ライン上に作れない
        {
            if (!GetOnLine(currentMode - Edit.BelongsCodes.BelongsLane1, z))
            {
                PrintLog(EditLog.MessageKey.ACTION_FAILED_NOTONLANE, "Note", EditLog.ActionKind.INSERT);
                PlaySE(SoundEffect.Failed);
                return;
            }
        }

        //作成

        Edit.Note instance = new Edit.Note(z, GetLaneX(z, currentMode), editUI.ModeFieldGard(), 100, 100, 0, currentMode);

        // With withChild set, the head and child cubes are both made and colored. Child is read
        // only after this call, the same order that SingleToLongNoteDrag follows.
        InitNotePrefab(instance, true);

        // The tail is selected rather than the head, and both are added to notes and editObjects.
        instance.Child.Select();
        notes.Add(instance);
        notes.Add(instance.Child);

        editObjects.Add(instance);
        editObjects.Add(instance.Child);

        isCurveVisible = true;

        PlaySE(SoundEffect.Insert);
    }

    /// <summary>
    /// Turns an existing single note into a long one. It adds a tail cube from the off prefab with
    /// ex false, moves the selection from the head to the tail, and registers the tail in both
    /// lists.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void SingleToLongNoteDrag(Edit.Note note)
    {
        if (note.IsSide()) //両側
        {
            note.CreateChildCube(sideOffPrefab);
        }
        else //通常
        {
            note.CreateChildCube(noteOffPrefab);
        }
        note.Child.CubeView.InitNoteColor(GetNoteColor(note.belongs), false);

        if (note.IsSelected)
        {
            note.UnSelect();
        }

        note.Child.Select();
        notes.Add(note.Child);
        editObjects.Add(note.Child);
        isSideVisible = true;
        PlaySE(SoundEffect.Insert);
    }

    /// <summary>
    /// Uses the side prefabs when IsSide is true and the normal ones otherwise, and the child
    /// always takes the off variant. Both cubes are colored by GetNoteColor with the head's ex
    /// flag. Side notes are rotated with a flag that is true only for BelongsLane0, so the left
    /// side and the right side face differently.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void InitNotePrefab(Edit.Note note, bool withChild = false)
    {
        if (note.IsSide()) //両側
        {
            note.CreatePointCube(sidePrefab);
            if (withChild)
            {
                note.CreateChildCube(sideOffPrefab);
            }
        }
        else //通常
        {
            note.CreatePointCube(notePrefab);
            if (withChild)
            {
                note.CreateChildCube(noteOffPrefab);
            }
        }
        note.CubeView.InitNoteColor(GetNoteColor(note.GetBelongs()), note.ex);
        if (withChild)
        {
            note.Child.CubeView.InitNoteColor(GetNoteColor(note.GetBelongs()), note.ex);
        }
        //回転
        if (note.IsSide())
        {
            note.CubeView.SideNoteRotate(note.GetBelongs() == Edit.BelongsCodes.BelongsLane0);
            if (withChild)
            {
                note.Child.CubeView.SideNoteRotate(note.GetBelongs() == Edit.BelongsCodes.BelongsLane0);
            }
        }

        // SetEX runs after the cube exists and has been colored.
        if (note.ex) {
            note.SetEX(true);
        }
    }

    /// <summary>
    /// Builds a standalone tail cube, as PasteNotes uses it. It always uses the off prefab and ex
    /// false, and it applies the same side rotation rule as InitNotePrefab.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void InitEndNotePrefab(Edit.Note note)
    {
        if (note.IsSide()) //両側
        {
            note.CreatePointCube(sideOffPrefab);
        }
        else //通常
        {
            note.CreatePointCube(noteOffPrefab);
        }
        note.CubeView.InitNoteColor(GetNoteColor(note.GetBelongs()), false);
        //回転
        if (note.IsSide())
        {
            note.CubeView.SideNoteRotate(note.GetBelongs() == Edit.BelongsCodes.BelongsLane0);
        }
    }

    /// <summary>
    /// Recomputes the base X from the current Z and lane, because GetLaneX depends on Z as well as
    /// on belongs.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void UpdateNoteX(Edit.Note note)
    {
        note.BaseX = GetLaneX(note.z, note.belongs);
        note.PositionPointCube();
    }

    /// <summary>
    /// Returns the history entries instead of recording them, so the caller can group them. A long
    /// note gives the head's DeleteParent followed by the child's Delete, and only the head is
    /// removed from notes and editObjects here.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<TeamEntry> DeleteNote(Edit.Note note)
    {
        List<TeamEntry> hists = new List<TeamEntry>();
        if (note.Child != null)
        {
            hists.Add(note.CreateHistory(EditCommand.DeleteParent));
            hists.Add(note.Child.CreateHistory(EditCommand.Delete));
        }
        else
        {
            hists.Add(note.CreateHistory(EditCommand.Delete));
        }
        note.Delete();
        notes.Remove(note);
        editObjects.Remove(note); 
        return hists;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void DeleteNotes()
    {
        // noteSelecting gates the whole action, so nothing is deleted unless it is true.
        if (!noteSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Note", EditLog.ActionKind.DELETE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        List<TeamEntry> hists = new List<TeamEntry>();

        int successCount = 0;
        // ToList takes a snapshot first, because the loop removes entries from notes as it goes.
        foreach (var note in notes.Where(note => note.IsSelected).ToList())
        {
            // A selected head whose tail is not selected also takes its tail out of both lists.
            // When both are selected, the tail is removed on its own pass. successCount counts
            // each removed entry, so one long note with both ends selected reports 2.
            if (note.Child != null && !note.Child.IsSelected)
            {
                hists.Add(note.Child.CreateHistory(EditCommand.Delete));
                hists.Add(note.CreateHistory(EditCommand.DeleteParent));
                notes.Remove(note.Child);
                editObjects.Remove(note.Child);
            }
            else
            {
                hists.Add(note.CreateHistory(EditCommand.Delete));
            }
            note.Delete();
            notes.Remove(note);
            editObjects.Remove(note);
            successCount++;
        }
        noteSelecting = false;
        AddHistories(hists);
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Note", successCount, EditLog.ActionKind.DELETE);
        PlaySE(SoundEffect.Delete);
    }

    /// <summary>
    /// Clones only heads and single notes. A selected tail on its own is skipped, and a head's tail
    /// is cloned with it whether or not the tail is selected. The clones get no cubes and are not
    /// added to notes.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void CopyNotes()
    {
        if (!noteSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Note", EditLog.ActionKind.COPY);
            PlaySE(SoundEffect.Failed);
            return;
        }
        selectedNotes.Clear();
        foreach (var note in notes.Where(note => note.IsSelected))
        {
            if (!note.IsChild)
            {
                Edit.Note note1 = new Edit.Note(note.z, note.BaseX, note.ex, note.width, note.height, note.rotation, note.belongs);
                if (note.Child != null)
                {
                    Edit.Note note2 = new Edit.Note(note.Child.z, note.Child.BaseX, note.Child.ex, note.Child.width, note.Child.height, note.rotation, note.Child.belongs);
                    // belongsId links the cloned tail to the new head's id, not to the id of the
                    // original head.
                    note2.belongsId = note1.id;
                    note2.IsChild = true;
                    note1.Child = note2;
                }
                selectedNotes.Add(note1);
            }
        }
        // Clears the selection only after the clones exist, and the count logged is the number of
        // heads and singles copied.
        UnSelectNotes();
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Note", selectedNotes.Count(), EditLog.ActionKind.COPY);
        PlaySE(SoundEffect.Copy);
    }

    /// <summary>
    /// Pastes selectedNotes so that the earliest clone lands at z, keeping the gaps between them.
    /// mirrorMode 3 uses MirrorBelongs and any other mode uses Mirror6Belongs. A note that cannot
    /// be placed is skipped quietly, and successCount shows how many entries went in.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void PasteNotes(int z, bool mirror, int mirrorMode = 0)
    {
        if (selectedNotes.Count == 0) 
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONCOPY, "Note");
            PlaySE(SoundEffect.Failed);
            return;
        }
        if (z <= 0) 
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_MINUSZ, "Note", EditLog.ActionKind.PASTE);
            PlaySE(SoundEffect.Failed);
            return;
        }

        //貼り付けを状態を反映

        List<TeamEntry> hists = new List<TeamEntry>();
        List<Edit.Note> selected = new List<Edit.Note>();

        // For example, with clones at Z 480 and 960 and a paste at 1920, pasteZ becomes 1920 and
        // 2400.
        int minZ = selectedNotes.Min(note => note.z);
        int successCount = 0;


        foreach (var base_a in selectedNotes)
        {

            int pasteZ = z + base_a.z - minZ;
            // 正鏡像: どちらを使うか
            int belongs = mirror ? (mirrorMode == 3 ? base_a.MirrorBelongs() : base_a.Mirror6Belongs()) : base_a.belongs;

            //ペースト可能かを判定

            bool pastable = false;

            // Side notes can always be pasted. A rail note needs its head, and for a long note
            // also its tail, to lie on that rail's drawn extent.
            if (belongs == Edit.BelongsCodes.BelongsLane0 || belongs == Edit.BelongsCodes.BelongsSide) //両側
            {
                pastable = true;
            }
            else if (GetOnLine(belongs - Edit.BelongsCodes.BelongsLane1, pasteZ) && (base_a.Child == null || GetOnLine(belongs - Edit.BelongsCodes.BelongsLane1, z + base_a.Child.z - minZ))) //ライン上にペーストできる
            {
                pastable = true;
            }

            if (pastable)
            {
                //.貼り付け
                Edit.Note instance = new Edit.Note(pasteZ, GetLaneX(pasteZ, belongs), base_a.ex, base_a.width, base_a.height, base_a.rotation, belongs);
                if (base_a.Child != null)
                {
                    // The tail takes the head's belongs, mirrored or not, so both ends stay on the
                    // same lane.
                    Edit.Note ins = new Edit.Note(z + base_a.Child.z - minZ, GetLaneX(z + base_a.Child.z - minZ, belongs), base_a.Child.ex, base_a.Child.width, base_a.Child.height, base_a.Child.rotation, belongs);
                    ins.IsChild = true;
                    ins.belongsId = instance.id;

                    instance.Child = ins;
                    ins.Parent = instance;

                    // The tail is linked to the head before Update runs, and the tail is
                    // registered before the head.
                    instance.Update();

                    notes.Add(ins);
                    editObjects.Add(ins);
                    InitEndNotePrefab(ins);
                    selected.Add(ins);
                    successCount++;
                }
                InitNotePrefab(instance);
                notes.Add(instance);
                editObjects.Add(instance);
                
                // A long note records the tail's Create before the head's CreateParent, which is
                // the order that DeleteNotes uses in reverse.
                if (instance.Child != null)
                {
                    hists.Add(instance.Child.CreateHistory(EditCommand.Create));
                    hists.Add(instance.CreateHistory(EditCommand.CreateParent));
                }
                else
                {
                    hists.Add(instance.CreateHistory(EditCommand.Create));
                }
                selected.Add(instance);
                successCount++;
            }
        }
        // Selects everything that was pasted, records the histories, and then redraws trails so
        // that new long notes are drawn.
        SelectNotes(selected);
        AddHistories(hists);
        RedrawLongTrails();
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Note", successCount, EditLog.ActionKind.PASTE);
        PlaySE(SoundEffect.Paste);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void MoveNotes(string arrow)
    {
        // UP and DOWN move by one gridZ step. LEFT and RIGHT are refused without a sound, and any
        // other string leaves the step at 0 but still records entries and plays the sound.
        int step = 0;
        switch (arrow)
        {
            case "UP":
                step = Target.gridZ;
                break;
            case "DOWN":
                step = Target.gridZ * -1;
                break;
            case "LEFT":
            case "RIGHT":
                PrintLog(EditLog.MessageKey.NOTE_MOVE_FAILED);
                return;
        }

        List<TeamEntry> hists = new List<TeamEntry>();
        foreach (var note in notes.Where(note => note.IsSelected))
        {
            note.AddZ(step);
            hists.Add(note.CreateHistory(EditCommand.AddZ, step));
            // X is recomputed after the Z change, because a lane's X can vary with Z.
            note.BaseX = GetLaneX(note.z, note.belongs);
            note.PositionPointCube();
        }

        AddHistories(hists);

        PlaySE(SoundEffect.Move);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<TeamEntry> ValidateNotes()
    {
        List<Edit.Note> invalid = new List<Edit.Note>();
        List<TeamEntry> hists = new List<TeamEntry>();

        // Every long note that Validate reports is collected once, by its head or its tail. They
        // are unlinked in a second loop so that notes is not changed while it is being enumerated.
        foreach (var n in notes.Where(n => n.HasAnother() && n.Validate() && !invalid.Contains(n.Parent ?? n.Child)))
        {
            invalid.Add(n);
        }

        // When the tail was collected, the tail is removed and the parent's Child link is cut.
        // When the head was collected, its tail is removed and the head becomes a single note.
        // Each case records one Delete entry for the tail that is removed.
        foreach (var n in invalid)
        {
            if (n.IsChild)
            {
                hists.Add(n.CreateHistory(EditCommand.Delete));
                n.DeletePointCube();
                n.Parent.Child = null;
                notes.Remove(n);
                editObjects.Remove(n);
            }
            else
            {
                hists.Add(n.Child.CreateHistory(EditCommand.Delete));
                n.DeleteChildCube();
                notes.Remove(n.Child);
                editObjects.Remove(n.Child);
                n.Child = null;
            }
        }
        return hists;
    }

    /// <summary>
    /// Finds the lane nearest to the cursor at Target.z and stores it in defaultNoteType. The
    /// nearer side is taken first, and a tie goes to the right side. A rail replaces it only when
    /// the rail lies on its line at that Z and is strictly closer.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void UpdateNearBelongs()
    {
        bool[] isOnLines = new bool[24];
        float[] laneXs = new float[24];
        float nearX = 9999f;

        float xGardL = GetLaneX(Target.z, Edit.BelongsCodes.BelongsLane0);
        float xGardR = GetLaneX(Target.z, Edit.BelongsCodes.BelongsSide);

        // For example, with sides at X -3 and 3 and the cursor at 1, the right side wins at a
        // distance of 2. A rail on its line at X 0.5 is only 0.5 away, so the rail replaces it.
        if (Mathf.Abs(Target.x - xGardR) > Mathf.Abs(Target.x - xGardL))
        {
            nearX = xGardL;
            defaultNoteType = Edit.BelongsCodes.BelongsLane0;
        }
        else
        {
            nearX = xGardR;
            defaultNoteType = Edit.BelongsCodes.BelongsSide;
        }

        for (int i = 0; i < 24; i++)
        {
            isOnLines[i] = GetOnLine(i, Target.z);
            if (isOnLines[i])
            {
                laneXs[i] = GetLaneX(Target.z, Edit.BelongsCodes.BelongsLane1 + i);
                float distanceX = Mathf.Abs(Target.x - laneXs[i]);

                if (Mathf.Abs(Target.x - nearX) > distanceX)
                {
                    nearX = laneXs[i];
                    defaultNoteType = Edit.BelongsCodes.BelongsLane1 + i;
                }
            }
        }

        // The preview follows the mode's own lane when one is set, and only falls back to the
        // nearest lane otherwise. For a rail it takes laneXs, which holds a value only for rails
        // on their line at Target.z, and 0 for any other rail.
        int currentMode = CurrentNoteBelongs();

        if (currentMode == Edit.BelongsCodes.BelongsLane0)
        {
            editTarget.PositionPreviewNote(new Vector3(xGardL, 0.5f, Target.z));
        }
        else if (currentMode == Edit.BelongsCodes.BelongsSide)
        {
            editTarget.PositionPreviewNote(new Vector3(xGardR, 0.5f, Target.z));
        }
        else
        {
            editTarget.PositionPreviewNote(new Vector3(laneXs[currentMode - Edit.BelongsCodes.BelongsLane1], 0.5f, Target.z));
        }
    }

    /// <summary>
    /// Rebuilds the trail of each long-note end whose NeedsRedraw is set. The head branch builds
    /// its own trail, the tail branch rebuilds its parent's trail, and any other note only has its
    /// lane cleared.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void RedrawLongTrails()
    {
        foreach (var note in notes.Where(note => note.HasAnother()))
        { //レーンを再生成して描写
            if (note.NeedsRedraw)
            {
                if (note.Child != null)
                {
                    note.LanePoints.Clear();
                    note.DeleteLane();
                    // Clearing the tail's flag means that when the head is reached first, the
                    // tail's pass does not build the same trail again.
                    note.Child.NeedsRedraw = false;
                    note.LanePoints.Add(new Vector3(note.BaseX, 0f, note.z));
                    // The trail runs from the head, through the lane's mesh vertices between the
                    // head's Z and the tail's, to the tail. When the tail is redrawn, the parent's
                    // trail is rebuilt.
                    note.LanePoints.AddRange(GetLanePositions(note.belongs).Where(o => note.z < o.z && o.z < note.Child.z).ToList());
                    note.LanePoints.Add(new Vector3(note.Child.BaseX, 0f, note.Child.z));
                    note.DrawOneFieldLane(longTrailMaterial, GetNoteColor(note.belongs));
                }
                else if (note.IsChild)
                {
                    var s = note.Parent;
                    // A tail with no parent is skipped, so its Update is not called.
                    if (s == null) continue;
                    s.LanePoints.Clear();
                    s.DeleteLane();
                    s.LanePoints.Add(new Vector3(s.BaseX, 0f, s.z));
                    s.LanePoints.AddRange(GetLanePositions(s.belongs).Where(o => s.z < o.z && o.z < note.z).ToList());
                    s.LanePoints.Add(new Vector3(note.BaseX, 0f, note.z));
                    s.DrawOneFieldLane(longTrailMaterial, GetNoteColor(s.belongs));
                }
                else
                {
                    note.LanePoints.Clear();
                    note.DeleteLane();
                }
                note.Update(false);
            }
        }
    }

    /// <summary>
    /// Returns the stored vertex list itself, not a copy. Callers in this part only filter it with
    /// Where.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Vector3> GetLanePositions(int belongs)
    {
        if (belongs == Edit.BelongsCodes.BelongsLane0)
        {
            return leftMeshVertices;
        }
        else if (belongs == Edit.BelongsCodes.BelongsSide)
        {
            return rightMeshVertices;
        }
        else //レーン中央通常
        {
            int i = belongs - Edit.BelongsCodes.BelongsLane1;
            return railMeshVertices[i];
        }
    }

    /// <summary>
    /// Gives the unlightened lane color. BelongsLane0 and BelongsSide take sideColors, and codes
    /// BelongsLane1 to BelongsLane27 index laneColors by their offset, so laneColors needs an entry
    /// for every code in that range.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private Color GetNoteColor(int belongs)
    {
        if (belongs == Edit.BelongsCodes.BelongsLane0)
        {
            return sideColors[0];
        }
        else if (belongs == Edit.BelongsCodes.BelongsSide)
        {
            return sideColors[1];
        }
        else if (Edit.BelongsCodes.BelongsLane1 <= belongs && belongs <= Edit.BelongsCodes.BelongsLane27) //レーン中央通常
        {
            return laneColors[belongs - Edit.BelongsCodes.BelongsLane1];
        }
        else
        {
            return Color.white;
        }
    }

    /// <summary>
    /// Reports whether z lies on a lane's drawn extent. An exact match with a rail point counts.
    /// Otherwise the first point at or beyond z is found, and the segment leading to it counts only
    /// if the point before it draws a line. A z before the first point (index 0) or past the
    /// last point (no match, index -1) is off the lane.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public bool GetOnLine(int lane, float z)
    {
        var line = railPoints[lane];
        // Compares floats exactly. The search below relies on the rail's points being ordered by
        // Z.
        if (line.Any(o => o.z == z)) return true;

        var first = line.FirstOrDefault(o => o.z >= z);
        int index = -1;
        if (first != null) index = line.IndexOf(first);

        // For example, with points at Z 0 (line true), 960 (line false) and 1920: a Z of 480 finds
        // index 1 and reads point 0, so it is on the lane. A Z of 1200 finds index 2 and reads
        // point 1, so it is off.
        if (index < 1) return false;

        return line[index - 1].line;
    }

    /// <summary>
    /// An explicit left, right or rail mode wins, and a rail's code is modeRail plus BelongsLane1.
    /// Otherwise the nearest lane chosen by UpdateNearBelongs is used.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public int CurrentNoteBelongs()
    {
        if (editUI.ModeFieldLeft())
        {
            return Edit.BelongsCodes.BelongsLane0;
        }
        else if (editUI.ModeFieldRight())
        {
            return Edit.BelongsCodes.BelongsSide;
        }
        else if (modeRail != -1)
        {
            return modeRail + Edit.BelongsCodes.BelongsLane1;
        }
        return defaultNoteType;
    }
    #endregion

    #region // BUTTON METHODS
    /// <summary>
    /// Switches the view between placing notes and editing the field. In note mode it shows the
    /// notes and hides the active side or sides and the active rail. Outside note mode it shows
    /// those again. Mode3Rails acts on three rails together instead of one. Only rail indices 0 to
    /// 23 are handled, so the values 24 and 25 used by ModeMoveLane are left alone.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void ButtonPointNote()
    {
        if (editUI.ModeNote())
        {
            if (!viewingNotes)
            {
                SetActiveNotes(true);
            }

            if (editUI.ModeFieldLeft() || editUI.ModeBothSide())
            {
                SetActiveFieldLeft(false);
            }
            if (editUI.ModeFieldRight() || editUI.ModeBothSide())
            {
                SetActiveFieldRight(false);
            }
            if (0 <= modeRail && modeRail <= 23)
            {
                if (editUI.Mode3Rails())
                {
                    SetActive3Rail(false);
                }
                else
                {
                    SetActiveRail(modeRail, false);
                }
            }

        }
        else
        {
            if (!Field.viewingNotes)      //ノーツ入力な描写の有効化
            {
                SetActiveNotes(false); //ノーツ描写
            }
            if (editUI.ModeFieldLeft() || editUI.ModeBothSide())
            {
                SetActiveFieldLeft(true);
            }
            if (editUI.ModeFieldRight() || editUI.ModeBothSide())
            {
                SetActiveFieldRight(true);
            }
            if (0 <= modeRail && modeRail <= 23)
            {
                if (editUI.Mode3Rails())
                {
                    SetActive3Rail(true);
                }
                else
                {
                    SetActiveRail(modeRail, true);
                }
            }
        }

        // The preview note appears only in note mode, and the parameter list is refreshed after
        // each switch.
        editTarget.ActivatePreviewNote(editUI.ModeNote());
        editUI.UpdateFieldParamList();
        PlaySEButton();
    }

    /// <summary>
    /// Only shows the preview note, without changing any other visuals.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void StartNoteMode()
    {
        editTarget.ActivatePreviewNote(true);
    }

    /// <summary>
    /// Only hides the preview note.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void EndNoteMode()
    {
        editTarget.ActivatePreviewNote(false);
    }

    /// <summary>
    /// modeRail values 24 and 25 lie past the 0 to 23 rail range that is used elsewhere here, and
    /// these two mark the lane-moving modes.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public bool ModeMoveLane()
    {
        return (modeRail == 24 || modeRail == 25);
    }
    #endregion
}
