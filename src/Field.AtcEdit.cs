/*
 * Edits points and notes in the field editor: selecting, copying, pasting, moving, mirroring and
 * deleting them, plus redrawing art rails. Selection state is held twice, in each object's
 * IsSelected flag inside editObjects and in the per-kind fields pointSelecting, noteSelecting,
 * itemSelecting and artPointSelecting, and the select and unselect methods keep the two in step,
 * refresh paramText and play a sound. Copy fills selectedPoints with clones. Paste turns them into
 * shifted or mirrored points, inserts them by the current mode, passes the collected history
 * entries to AddHistories, and leaves the inserted points in copiedPoints for AfterPastePoints to
 * select. Move and mirror change selected points in place and then call SelectingPointsRedraw to
 * flag what must be redrawn, while ReDrawArtRail rebuilds cubes and lanes for flagged art rail
 * points.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using BelongsCodes = Edit.BelongsCodes;

public partial class Field : MonoBehaviour
{
    /// <summary>
    /// Reads only the per-object IsSelected flags, not the per-kind selecting fields, and gives
    /// false when editObjects is empty.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public bool AnySelecting()
    {
        return editObjects.Any(x => x.IsSelected);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void UnSelectObjects()
    {
        // Returning early means an empty selection plays no unselect sound.
        if (!AnySelecting()) return;

        // Each kind whose flag is set is cleared in turn, and the point and note versions each
        // refresh paramText and play the unselect sound, so a mixed selection can play it more
        // than once.
        if (pointSelecting) UnSelectPoints();
        if (noteSelecting) UnSelectNotes();
        if (itemSelecting) UnSelectItems();
        if (laserSelecting) UnSelectLasers();
        if (eventSelecting) UnSelectEvents();
    }

    /// <summary>
    /// Gives a new list of the selected points when editObjects holds any point at all, which may
    /// be empty if none is selected. Otherwise, in art rail edit with moved points, it gives the
    /// movedPoints list itself, so changing the result changes movedPoints. Otherwise it gives
    /// null, which callers must handle.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> SelectingPoints()
    {
        if (editObjects.Any(x => x.IsPoint()))
        {
            List<Edit.Point> points = new List<Edit.Point>();
            foreach (Edit.Point point in editObjects.Where(x => x.IsSelected))
            {
                points.Add(point);
            }
            return points;
        }
        // Reached only when editObjects holds no point.
        if (CanArtRailEdit() && movedPoints.Count > 0)
        {
            return movedPoints;
        }
        return null;
    }

    /// <summary>
    /// The flag is set before the point is selected, so the parameter text refreshed next already
    /// sees pointSelecting as true.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void SelectPoint(Edit.Point point)
    {
        pointSelecting = true;
        point.Select();
        paramText.UpdateFieldParamText();
        PlaySE(SoundEffect.Select);
    }

    /// <summary>
    /// In art rail edit the points are also appended to movedPoints and artPointSelecting is set
    /// instead of pointSelecting. Unlike SelectPoint this does not refresh paramText, so
    /// AfterPastePoints does that after calling it.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void SelectPoints(List<Edit.Point> points)
    {
        if (CanArtRailEdit())
        {
            artPointSelecting = true;
            foreach (Edit.Point point in points)
            {
                point.Select();
                // movedPoints is only appended to here, so earlier entries stay until
                // UnSelectAllObjects clears it.
                movedPoints.Add(point);
            }
        }
        else
        {
            pointSelecting = true;
        }
        foreach (Edit.Point point in points)
        {
            point.Select();
        }
        PlaySE(SoundEffect.Select);
    }

    /// <summary>
    /// After unselecting, pointSelecting is cleared only when the point set of the current mode has
    /// no selected point left.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void UnSelectPoint(Edit.Point point)
    {
        point.UnSelect();

        // In field edit only the current field's points are counted.
        if (editUI.ModeFieldEdit())
        {
            if (CurrentFieldPoints().Count(x => x.IsSelected) == 0)
            {
                pointSelecting = false;
            }
        }
        else if (fieldModeCtrl.ModeRail() != -1)
        {
            // In three-rail mode a selection can span the current, alpha and beta rails, so the
            // flag drops only when all three lists have no selected point.
            if (editUI.Mode3Rails())
            {
                if (CurrentRailPoints().Count(x => x.IsSelected) == 0)
                {
                    if (AlphaRailPoints().Count(x => x.IsSelected) == 0)
                    {
                        if (BetaRailPoints().Count(x => x.IsSelected) == 0)
                        {
                            pointSelecting = false;
                        }
                    }
                }
            }
            else
            {
                if (CurrentRailPoints().Count(x => x.IsSelected) == 0)
                {
                    pointSelecting = false;
                }
            }
        }
        // When the mode is neither field edit nor a rail mode, pointSelecting is left as it was,
        // but the text and sound still update.
        paramText.UpdateFieldParamText();
        PlaySE(SoundEffect.UnSelect);
    }

    /// <summary>
    /// Unselects every selected object in editObjects, whatever its kind, but resets only
    /// pointSelecting, so the other kind flags keep their values.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void UnSelectPoints()
    {
        foreach (EditObject point in editObjects.Where(x => x.IsSelected))
        {
            point.UnSelect();
        }
        pointSelecting = false;
        paramText.UpdateFieldParamText();
        PlaySE(SoundEffect.UnSelect);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void SelectNote(Edit.Note note)
    {
        noteSelecting = true;
        note.Select();
        paramText.UpdateFieldParamText();
        PlaySE(SoundEffect.Select);
    }

    /// <summary>
    /// noteSelecting is set even when targets is empty.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void SelectNotes(List<Edit.Note> targets)
    {
        noteSelecting = true;
        foreach (Edit.Note target in targets)
        {
            target.Select();
        }
        paramText.UpdateFieldParamText();
        PlaySE(SoundEffect.Select);
    }

    /// <summary>
    /// The remaining-selection test scans the notes list rather than editObjects.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void UnSelectNote(Edit.Note note)
    {
        note.UnSelect();
        if (!notes.Any(x => x.IsSelected))
        {
            noteSelecting = false;
        }
        paramText.UpdateFieldParamText();
        PlaySE(SoundEffect.UnSelect);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void UnSelectNotes()
    {
        foreach (Edit.Note note in notes.Where(x => x.IsSelected))
        {
            note.UnSelect();
        }
        noteSelecting = false;
        paramText.UpdateFieldParamText();
        PlaySE(SoundEffect.UnSelect);
    }

    /// <summary>
    /// Full reset: every selected object is unselected, movedPoints and droppedPoints are emptied
    /// and four kind flags are cleared, while laserSelecting and eventSelecting are not touched
    /// here.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void UnSelectAllObjects()
    {
        foreach (EditObject editObject in editObjects.Where(x => x.IsSelected))
        {
            editObject.UnSelect();
        }
        movedPoints.Clear();
        droppedPoints.Clear();
        pointSelecting = false;
        noteSelecting = false;
        artPointSelecting = false;
        itemSelecting = false;
        paramText.UpdateFieldParamText();
        PlaySE(SoundEffect.UnSelect);
    }

    /// <summary>
    /// Walks every rail list in railPoints but unselects only points whose curve equals 1, and sets
    /// pointSelecting false regardless of what stays selected.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void UnSelectAllPoints()
    {
        foreach (List<Edit.Point> point in railPoints)
        {
            foreach (Edit.Point point2 in point.Where(x => x.curve == 1))
            {
                point2.UnSelect();
            }
        }
        pointSelecting = false;
        paramText.UpdateFieldParamText();
        PlaySE(SoundEffect.UnSelect);
    }

    /// <summary>
    /// Fails with a log and sound when pointSelecting is false. Otherwise it replaces the clipboard
    /// with new points built from each selected point's z, x, guard, line, curve, y, relativeX and
    /// belongs, so later edits to the originals leave the clipboard unchanged.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void CopyPoints()
    {
        if (!pointSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Point", EditLog.ActionKind.COPY);
            PlaySE(SoundEffect.Failed);
            return;
        }
        // The clear comes after the guard, so a failed copy keeps the previous clipboard.
        selectedPoints.Clear();
        foreach (Edit.Point point in editObjects.Where(x => x.IsSelected))
        {
            Edit.Point cloneP = new Edit.Point(point.z, point.x, point.guard, point.line, point.curve, point.y, point.relativeX, point.belongs);
            selectedPoints.Add(cloneP);
        }
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Point", selectedPoints.Count, EditLog.ActionKind.COPY);
        PlaySE(SoundEffect.Copy);
    }

    /// <summary>
    /// Pastes the clipboard so that its earliest point lands at z, which must be positive. With
    /// mirror set, x and relativeX are negated and belongs is swapped through MirrorBelongs.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void PastePoints(int z, bool mirror)
    {
        if (selectedPoints.Count == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONCOPY, "Point");
            PlaySE(SoundEffect.Failed);
            return;
        }
        else if (z <= 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_MINUSZ, "Point", EditLog.ActionKind.PASTE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        copiedPoints.Clear();
        List<TeamEntry> actions = new List<TeamEntry>();
        List<Edit.Point> pasters = new List<Edit.Point>();
        // Keeps the spacing of the copied points: copied z values 480, 600 and 720 pasted at z
        // 1000 give z0 480 and new z values 1000, 1120 and 1240.
        int z0 = selectedPoints.Min(x => x.z);
        // single is true when every copied point shares one z, as with a single point or one
        // horizontal row.
        bool single = selectedPoints.Min(x => x.z) == selectedPoints.Max(x => x.z);
        foreach (Edit.Point target in selectedPoints)
        {
            int belongs = mirror ? target.MirrorBelongs() : target.belongs;
            int x = mirror ? -target.x : target.x;
            int x2 = mirror ? -target.relativeX : target.relativeX;
            Edit.Point paster = new Edit.Point(z + target.z - z0, x, target.guard, target.line, target.curve, target.y, x2, belongs);
            paster.line = target.line;
            pasters.Add(paster);
        }
        // The current selection is dropped before inserting, so only the pasted points are
        // selected afterwards, through AfterPastePoints.
        UnSelectPoints();

        // A single-z paste inserts every point into the structure of the current mode. A multi-z
        // paste inserts every point in free mode, only the edited side's points in field edit, and
        // only MatchesPointMode points in rail mode.
        if (single)
        {
            if (fieldModeCtrl.ModeFree())
            {
                foreach (Edit.Point paster in pasters)
                {
                    actions.Add(InsertPointFree(paster));
                    copiedPoints.Add(paster);
                }
            }
            else if (editUI.ModeFieldEdit())
            {
                foreach (Edit.Point paster in pasters)
                {
                    actions.Add(InsertFieldPoint(paster));
                    copiedPoints.Add(paster);
                }
                // Field edits redraw the current field and set isDirty, which the free and rail
                // branches leave to the insert methods.
                CurrentRedrawField(true);
                isDirty = true;
            }
            else if (modeRail != -1)
            {
                foreach (Edit.Point paster in pasters)
                {
                    actions.AddRange(InsertRailPoint(paster));
                    copiedPoints.Add(paster);
                }
            }
        }
        else
        {
            if (fieldModeCtrl.ModeFree())
            {
                int index = 0;
                foreach (Edit.Point paster in pasters)
                {
                    actions.Add(InsertPointFree(paster));
                    copiedPoints.Add(paster);
                    Debug.Log(string.Format("count[{0}] belongs[{1}]", index, paster.belongs));
                    index++;
                }
            }
            else if (editUI.ModeFieldEdit())
            {
                // The left side keeps BelongsCode100 points and the right side keeps
                // BelongsCode101 points, and the rest of the clipboard is skipped.
                int belong = editUI.ModeFieldLeft() ? BelongsCodes.BelongsCode100 : BelongsCodes.BelongsCode101;
                foreach (Edit.Point paster in pasters.Where(x => x.belongs == belong))
                {
                    actions.Add(InsertFieldPoint(paster));
                    copiedPoints.Add(paster);
                }
                CurrentRedrawField(true);
                isDirty = true;
            }
            else if (modeRail != -1)
            {
                foreach (Edit.Point paster in pasters.Where(MatchesPointMode))
                {
                    actions.AddRange(InsertRailPoint(paster));
                    copiedPoints.Add(paster);
                }
            }
        }
        // The entries from all inserted points are passed to AddHistories in one call.
        AddHistories(actions);
        // The reported count is copiedPoints, which can be smaller than the clipboard when the
        // field or rail filter skipped points.
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Point", copiedPoints.Count, EditLog.ActionKind.PASTE);
        PlaySE(SoundEffect.Paste);
    }

    /// <summary>
    /// Gives null and changes nothing when z is not above 0, when z is at or beyond MAX_FIELD_Z, or
    /// when belongs is neither a field code nor within BelongsCode200 to BelongsCode225. Otherwise
    /// it inserts the point and gives its Create history entry.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private TeamEntry InsertPointFree(Edit.Point target)
    {
        if (target.z <= 0)
        {
            return null;
        }
        else if (MAX_FIELD_Z <= target.z)
        {
            return null;
        }
        else if (target.belongs == BelongsCodes.BelongsCode100 || target.belongs == BelongsCodes.BelongsCode101)
        {
            // BelongsCode100 points go to leftPoints and BelongsCode101 points go to rightPoints.
            var points = target.belongs == BelongsCodes.BelongsCode100 ? leftPoints : rightPoints;
            // The point goes before the first one with a larger z, so the list stays sorted: in a
            // list with z 0, 480 and 960, a point at z 600 gets index 2.
            int index = points.FindIndex((Edit.Point x) => target.z < x.z);
            points.Insert(index, target);
            editObjects.Add(target);
            // A left point sets isSelecting and a right point sets endPointPlaced, and both set
            // isDirty so the field is redrawn.
            if (target.belongs == BelongsCodes.BelongsCode100)
            {
                isSelecting = true;
            }
            else if (target.belongs == BelongsCodes.BelongsCode101)
            {
                endPointPlaced = true;
            }
            isDirty = true;
            return target.CreateHistory(EditCommand.Create, 0, 0, false, 0);
        }
        else if (BelongsCodes.BelongsCode200 <= target.belongs && target.belongs <= BelongsCodes.BelongsCode225)
        {
            // The rail list and its railEnabled entry are both indexed by belongs minus
            // BelongsCode200, so BelongsCode200 maps to rail 0.
            var points = railPoints[target.belongs - BelongsCodes.BelongsCode200];
            int index = points.FindIndex((Edit.Point x) => target.z < x.z);
            points.Insert(index, target);
            editObjects.Add(target);
            railEnabled[target.belongs - BelongsCodes.BelongsCode200] = true;
            return target.CreateHistory(EditCommand.Create, 0, 0, false, 0);
        }
        return null;
    }

    /// <summary>
    /// Runs after a paste: it selects the inserted points, then empties copiedPoints. In art rail
    /// edit SelectPoints has already copied the references into movedPoints, so the clear does not
    /// empty that list.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void AfterPastePoints()
    {
        SelectPoints(copiedPoints);
        copiedPoints.Clear();
        paramText.UpdateFieldParamText();
    }

    /// <summary>
    /// UP and DOWN shift z by one Target.gridZ step and LEFT and RIGHT shift x by one Target.gridX
    /// step, so DOWN with gridZ 240 gives moveZ -240. Any other string moves nothing and adds no
    /// history entries.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void MovePoints(string arrow)
    {
        if (!pointSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Point", EditLog.ActionKind.MOVE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        int moveZ = 0;
        int moveX = 0;
        switch (arrow)
        {
            case "UP":
                moveZ = Target.gridZ;
                break;
            case "DOWN":
                moveZ = Target.gridZ * -1;
                break;
            case "LEFT":
                moveX = Target.gridX * -1;
                break;
            case "RIGHT":
                moveX = Target.gridX;
                break;
        }
        List<TeamEntry> actions = new List<TeamEntry>();
        foreach (Edit.Point point in editObjects.Where(x => x.IsSelected))
        {
            switch (arrow)
            {
                case "UP":
                case "DOWN":
                    point.AddZ(moveZ);
                    // Each point records its own AddZ or AddX entry with the signed amount it
                    // moved.
                    actions.Add(point.CreateHistory(EditCommand.AddZ, moveZ, 0, false, 0));
                    break;
                case "LEFT":
                case "RIGHT":
                    point.AddX(moveX);
                    actions.Add(point.CreateHistory(EditCommand.AddX, moveX, 0, false, 0));
                    break;
            }
        }
        AddHistories(actions);
        // Redraw flags are set only after all points have moved, so lanes are rebuilt from their
        // final positions.
        SelectingPointsRedraw();
        PlaySE(SoundEffect.Move);
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void DeleteSelectingPoints()
    {
        if (!pointSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Point", EditLog.ActionKind.DELETE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        List<TeamEntry> actions = new List<TeamEntry>();
        int count = 0;
        // Field points are deleted first, then the current field is redrawn and isDirty is set.
        if (editObjects.Any(x => (x.IsField() || x.IsArtField()) && x.IsSelected))
        {
            // ToList takes a snapshot, so deletions do not change the sequence being walked.
            foreach (EditObject point in editObjects.Where(x => x.IsField() && x.IsSelected).ToList())
            {
                actions.AddRange(DeleteFieldPoint(DoPoint(point.id, point.belongs)));
                count++;
            }
            CurrentRedrawField(true);
            isDirty = true;
        }
        if (editObjects.Any(x => (x.IsRail() || x.IsArtRail()) && x.IsSelected))
        {
            // Rail points are deleted in order of x and then z, each resolved to its Edit.Point by
            // id and belongs through DoPoint.
            foreach (EditObject point in editObjects.Where(x => x.IsRail() && x.IsSelected).OrderBy(x => x.x).ThenBy(x => x.z).ToList())
            {
                Edit.Point p = DoPoint(point.id, point.belongs);
                Debug.Log(p);
                actions.AddRange(DeleteRailPoint(p));
                count++;
            }
        }
        // pointSelecting is cleared after deletion, and count is the number of delete calls made.
        AddHistories(actions);
        pointSelecting = false;
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Point", count, EditLog.ActionKind.DELETE);
        PlaySE(SoundEffect.Delete);
    }

    /// <summary>
    /// Each selected object is mirrored around the given x.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void MirrorPoints(int x)
    {
        if (!pointSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Point", EditLog.ActionKind.MIRROR);
            PlaySE(SoundEffect.Failed);
            return;
        }
        List<TeamEntry> actions = new List<TeamEntry>();
        int count = 0;
        foreach (EditObject point in editObjects.Where(o => o.IsSelected))
        {
            List<EffectParams> track = new List<EffectParams>();
            int x2 = point.x;
            int x3 = point.relativeX;
            point.Mirror(x);
            // The history stores the actual changes rather than the mirror call: if x goes from
            // 120 to 80, the AddX amount is -40, and relativeX is handled the same way. The two
            // changes are joined into one entry per point.
            track.AddRange(point.CreateAction(EditCommand.AddX, point.x - x2));
            track.AddRange(point.CreateAction(EditCommand.AddRelativeX, point.relativeX - x3));
            actions.Add(point.CreateHistory(track, 0));
            count++;
        }
        AddHistories(actions);
        SelectingPointsRedraw();
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Point", count, EditLog.ActionKind.MIRROR);
        PlaySE(SoundEffect.Mirror);
    }

    /// <summary>
    /// Flags what must be redrawn after selected points change. The mode tests run in order free,
    /// rail, field edit, so only the first matching branch acts.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void SelectingPointsRedraw()
    {
        if (fieldModeCtrl.ModeFree())
        {
            // In free mode each selected point flags its own target: a left field point sets
            // isSelecting, a right one sets endPointPlaced, and a rail point enables its rail by
            // belongs minus BelongsCode200.
            foreach (EditObject point in editObjects.Where(x => x.IsSelected))
            {
                if (point.IsField())
                {
                    if (point.belongs == BelongsCodes.BelongsCode100)
                    {
                        isSelecting = true;
                        isDirty = true;
                    }
                    if (point.belongs == BelongsCodes.BelongsCode101)
                    {
                        endPointPlaced = true;
                        isDirty = true;
                    }
                }
                else if (point.IsRail())
                {
                    railEnabled[point.belongs - BelongsCodes.BelongsCode200] = true;
                }
            }
        }
        else if (fieldModeCtrl.ModeRail() != -1)
        {
            // The current rail is always flagged. In three-rail mode the alpha and beta rails are
            // flagged too, but only when they hold a selected point.
            railEnabled[modeRail] = true;
            if (editUI.Mode3Rails())
            {
                if (AlphaRailPoints().Any(x => x.IsSelected))
                {
                    railEnabled[GetModeRailAlpha()] = true;
                }
                if (BetaRailPoints().Any(x => x.IsSelected))
                {
                    railEnabled[GetModeRailBeta()] = true;
                }
            }
        }
        else if (editUI.ModeFieldEdit())
        {
            if (CurrentFieldPoints().Any(x => x.IsSelected))
            {
                CurrentRedrawField(true);
                isDirty = true;
            }
        }
    }

    /// <summary>
    /// Rebuilds an art rail's visuals for points marked NeedsRedraw and does nothing for an empty
    /// rail. The colour and index come from the first point's belongs minus 300, so all points are
    /// taken to share that offset.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void ReDrawArtRail(ArtRail rail)
    {
        List<Edit.Point> artpoints = rail.Points;
        int count = artpoints.Count;
        if (count == 0)
        {
            return;
        }
        int index = artpoints[0].belongs - 300;
        Color color = artColors[artpoints[0].belongs - 300];
        for (int j = 0; j < count; j++)
        {
            if (artpoints[j].NeedsRedraw)
            {
                // A point with curve 1 uses a plain pointPrefab cube and any other value uses a
                // curvePrefab cube. A cube is rebuilt only when it is missing or its type no
                // longer matches curve.
                if (artpoints[j].pointCube == null)
                {
                    if (artpoints[j].curve == 1)
                    {
                        artpoints[j].isCurveCube = false;
                        artpoints[j].CreatePointCube(pointPrefab);
                    }
                    else
                    {
                        artpoints[j].isCurveCube = true;
                        artpoints[j].CreatePointCube(curvePrefab);
                    }
                    artpoints[j].SetPointColor(color);
                    artpoints[j].Scale(currentPointScale);
                }
                else if (artpoints[j].curve == 1 && artpoints[j].isCurveCube)
                {
                    artpoints[j].isCurveCube = false;
                    artpoints[j].CreatePointCube(pointPrefab);
                    artpoints[j].SetPointColor(color);
                    artpoints[j].Scale(currentPointScale);
                }
                else if (artpoints[j].curve != 1 && !artpoints[j].isCurveCube)
                {
                    artpoints[j].isCurveCube = true;
                    artpoints[j].CreatePointCube(curvePrefab);
                    artpoints[j].SetPointColor(GetPointColor(artpoints[j].belongs));
                    artpoints[j].Scale(currentPointScale);
                }
                artpoints[j].PositionPointCube();
                // The last point has no following segment, so its lane is removed and the walk
                // ends there.
                if (j == count - 1)
                {
                    artpoints[j].DeleteLane();
                    return;
                }
                // An interior curve point gets a new curve from the span between its neighbours: a
                // z gap of 960 and an x gap of 40 give 240 + 10 = 250, which is then clamped to
                // between 5 and MAX_FIELD_X.
                if (artpoints[j].curve != 1 && j != 0 && j != count - 1)
                {
                    int num3 = Math.Abs(artpoints[j + 1].z - artpoints[j - 1].z);
                    int num4 = Math.Abs(artpoints[j + 1].x - artpoints[j - 1].x);
                    artpoints[j].curve = Mathf.Clamp((num3 / 4) + (num4 / 4), 5, MAX_FIELD_X);
                }
                // If the next point is a curve point, that point's Update handles the segment.
                // Otherwise this point draws its lane to the next one, passing the previous point
                // as the extra reference, or the next point again for the first point.
                if (j != count - 1 && artpoints[j + 1].curve != 1)
                {
                    artpoints[j + 1].Update();
                }
                else if (j > 0)
                {
                    artpoints[j].DrawOneFieldLane(artpoints[j + 1], artpoints[j - 1], laneMaterial, artColors[index]);
                }
                else
                {
                    artpoints[j].DrawOneFieldLane(artpoints[j + 1], artpoints[j + 1], laneMaterial, artColors[index]);
                }
                artpoints[j].NeedsRedraw = false;
            }
            else if (j != count - 1 && artpoints[j + 1].NeedsRedraw)
            {
                if (artpoints[j + 1].curve != 1)
                {
                    artpoints[j].DeleteLane();
                }
                else if (j > 0)
                {
                    artpoints[j].DrawOneFieldLane(artpoints[j + 1], artpoints[j - 1], laneMaterial, artColors[index]);
                }
                else
                {
                    artpoints[j].DrawOneFieldLane(artpoints[j + 1], artpoints[j + 1], laneMaterial, artColors[index]);
                }
            }
        }
    }

    /// <summary>
    /// Evaluates a quadratic Bézier by repeated lerps. t 0 gives start, t 1 gives end, and t 0.5
    /// gives 0.25·start + 0.5·center + 0.25·end, so center pulls the curve but is generally not on
    /// it.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static Vector3 CurvePoints(Edit.Point start, Edit.Point center, Edit.Point end, float t)
    {
        Vector3 a = GetPosition(start.GetZ(), start.GetX());
        Vector3 b = GetPosition(center.GetZ(), center.GetX());
        Vector3 c = GetPosition(end.GetZ(), end.GetX());
        Vector3 p01 = Vector3.Lerp(a, b, t);
        Vector3 p12 = Vector3.Lerp(b, c, t);
        Vector3 p013 = Vector3.Lerp(p01, p12, t);
        return p013;
    }

    /// <summary>
    /// Same quadratic evaluation as the Edit.Point version, reading the z and x fields directly
    /// instead of through GetZ and GetX.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static Vector3 CurvePoints(JPoint0238 start, JPoint0238 center, JPoint0238 end, float t)
    {
        Vector3 a = GetPosition(start.z, start.x);
        Vector3 b = GetPosition(center.z, center.x);
        Vector3 c = GetPosition(end.z, end.x);
        Vector3 p01 = Vector3.Lerp(a, b, t);
        Vector3 p12 = Vector3.Lerp(b, c, t);
        Vector3 p013 = Vector3.Lerp(p01, p12, t);
        return p013;
    }

    /// <summary>
    /// Same quadratic evaluation again, for JPoint0400 values.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static Vector3 CurvePoints(JPoint0400 start, JPoint0400 center, JPoint0400 end, float t)
    {
        Vector3 a = GetPosition(start.z, start.x);
        Vector3 b = GetPosition(center.z, center.x);
        Vector3 c = GetPosition(end.z, end.x);
        Vector3 p01 = Vector3.Lerp(a, b, t);
        Vector3 p12 = Vector3.Lerp(b, c, t);
        Vector3 p013 = Vector3.Lerp(p01, p12, t);
        return p013;
    }

    /// <summary>
    /// Starts a new art rail at the given z and x in the current art mode.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void CreateArtRailPoint(int z, int x)
    {
        // A new art rail starts with a single plain point of division 1. Its belongs value is
        // modeArt + 300, matching the offset that ReDrawArtRail subtracts.
        Edit.Point target = new Edit.Point(z, x, false, true, 1, 1, 0, modeArt + 300);
        target.SetArt(true);
        target.CreatePointCube(pointPrefab);
        target.PositionPointCube();
        target.SetPointColor(artColors[modeArt]);
        target.Scale(currentPointScale);
        // Each call makes a new ArtRail with its own GameObject, and the point is linked to it
        // through belongsId before being added to its Points.
        ArtRail artRail = new ArtRail(artColors[modeArt], new GameObject());
        target.belongsId = artRail.Id;
        artRail.Points.Add(target);
        editObjects.Add(target);
        CurrentArtRails().Add(artRail);
        // The Create entry is recorded before the new point is selected through
        // SelectArtRailPoint.
        AddHistory(target.CreateHistory(EditCommand.Create, 0, 0, false, 0));
        SelectArtRailPoint(target);
    }
}
