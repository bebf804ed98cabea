/*
 * Edits art rails, which are ordered lists of Edit.Point objects kept per art mode, and builds
 * item notes with their stacked and grouped copies. Selection is shared state: movedPoints holds
 * points picked one at a time, droppedPoints holds points added by selecting a whole rail, and
 * artPointSelecting says whether anything is selected; several commands refuse to run while it is
 * false. Each rail edit changes a rail's Points list and keeps editObjects in step by adding or
 * removing the same points. It then either records TeamEntry histories through AddHistory or
 * AddHistories, or returns them to its caller, and redraws touched rails with ReDrawArtRail. Copy
 * fills artRailsCache with detached point copies that paste turns back into live rails, and items
 * are laid out by InstantiateItem before ItemEasingUpdate moves their copies along eased curves.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class Field : MonoBehaviour
{
    // アートレーンの位置更新
    #region ArtRailsTransform
    void MoveArtRailPoint(string arrow)
    {
        // Moves every selected art point, from movedPoints and droppedPoints alike, by one grid
        // step in the named direction; with nothing selected it logs a failure and stops.
        if (!artPointSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Art point", EditLog.ActionKind.MOVE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        // The step is Target's grid size: with Target.gridZ at 4, UP adds 4 to z and DOWN adds -4.
        // A direction matching no case leaves both at 0, and the second switch then records no
        // history for any point.
        int addZ = 0; int addX = 0;
        switch (arrow)
        {
            case "UP":
                addZ = Target.gridZ;
                break;
            case "DOWN":
                addZ = Target.gridZ * -1;
                break;
            case "LEFT":
                addX = Target.gridX * -1;
                break;
            case "RIGHT":
                addX = Target.gridX;
                break;
        }

        var allPoints = movedPoints.Concat(droppedPoints);
        var historics = new List<TeamEntry>();
        foreach (var point in allPoints)
        {
            // The index is read before the move, so the history entry names the point's place in
            // the list DoPoints returns for its belongs and belongsId.
            var index = DoPoints(point.belongs, point.belongsId).IndexOf(point);
            switch (arrow)
            {
                case "UP":
                case "DOWN":
                    point.AddZ(addZ);
                    historics.Add(point.CreateHistory(EditCommand.AddZ, addZ, 0, false, index));
                    break;
                case "LEFT":
                case "RIGHT":
                    point.AddX(addX);
                    historics.Add(point.CreateHistory(EditCommand.AddX, addX, 0, false, index));
                    break;
            }
        }
        // All the moves go in as a single batch of histories.
        AddHistories(historics);
        // Only rails that hold at least one selected point are redrawn, not every rail of the
        // mode.
        foreach (var rail in CurrentArtRails().Where(rail => rail.Points.Any(point => point.IsSelected)))
            ReDrawArtRail(rail);
        PlaySE(SoundEffect.Move);
    }
    #endregion

    // アートレーンの作成、削除など
    #region ArtRails
    void InsertArtRailPoint(int z, int x)
    {
        // Adds a point at (z, x) to the rail FindSelectingArtRailObj returns and moves the
        // selection onto it; with no such rail nothing happens.
        var rail = FindSelectingArtRailObj();
        if (rail != null)
        {
            // Arguments follow the order z, x, guard, line, curve, y, relativeX, belongs used
            // elsewhere in this class, so the new point has guard false, line true, curve 1, y 1
            // and relativeX 0, and takes belongs from the rail's first point.
            var point = new Edit.Point(z, x, false, true, 1, 1, 0, rail.Points[0].belongs);
            point.belongsId = rail.Id;
            point.SetArt();
            editObjects.Add(point);

            // The point goes right after the last selected point when that point lies inside the
            // rail: on a 4-point rail with the last selection at index 1 it lands at index 2. When
            // the selection is the rail's last point or is not on this rail (index -1), the point
            // is appended instead.
            var lastIndex = rail.Points.IndexOf(movedPoints.Last());
            if (0 <= lastIndex && lastIndex < rail.Points.Count - 1)
            {
                rail.Points.Insert(lastIndex + 1, point);
                UnSelectArtRail(movedPoints.Last());
            }
            else
            {
                rail.Points.Add(point);
                // After the append, Count - 2 is the former last point, which is unselected so the
                // selection follows the rail's new end.
                UnSelectArtRail(rail.Points[rail.Points.Count - 2]);
            }
            // The recorded index is where the point now stands, also when it was appended.
            AddHistory(point.CreateHistory(EditCommand.Create, 0, 0, false, rail.Points.IndexOf(point)));
            ReDrawArtRail(rail);
            // Selecting the new point makes it the last entry of movedPoints, so the next insert
            // continues right after it.
            SelectArtRailPoint(point);
            PlaySE(SoundEffect.Insert);
        }
    }

    /// <summary>
    /// Removes one point from its rail and returns the histories for the caller to record, or null
    /// when no rail is found for the point.
    /// </summary>
    List<TeamEntry> DeleteArtRailPoint(Edit.Point point)
    {
        var rail = FindArtRailObj(point);
        var list = new List<TeamEntry>();
        if (rail != null)
        {
            // A rail of two points is removed whole: this block drops index 1, the count falls to
            // 1, and the next block drops index 0 and the rail itself, whichever point was passed
            // in. A one-point rail goes through the second block alone.
            if (rail.Points.Count == 2)
            {
                list.Add(rail.Points[1].CreateHistory(EditCommand.Delete, 0, 0, false, 1));
                rail.Points[1].UnSelect();
                movedPoints.Remove(rail.Points[1]);
                editObjects.Remove(rail.Points[1]);
                rail.Points[1].Delete();
                rail.Points.RemoveAt(1);
            }
            if (rail.Points.Count == 1)
            {
                list.Add(rail.Points[0].CreateHistory(EditCommand.Delete, 0, 0, false, 0));
                rail.Points[0].UnSelect();
                movedPoints.Remove(rail.Points[0]);
                editObjects.Remove(rail.Points[0]);
                rail.Points[0].Delete();
                artPointSelecting = false;
                rail.Points.RemoveAt(0);
                // The rail leaves CurrentArtRails, and the method returns before the redraw and
                // delete sound further down.
                CurrentArtRails().Remove(rail);
                return list;
            }
            // Unselecting first takes the point out of movedPoints or droppedPoints and clears
            // artPointSelecting if nothing else remains selected.
            if (point.IsSelected)
                UnSelectArtRail(point);

            var index = rail.Points.IndexOf(point);
            // Deleting an end point sets the new end's curve to 1; deleting an inner point sets
            // both neighbours to 1. Each change is recorded as ToggleCurve, and a neighbour
            // already at 1 only gets Update.
            if (index == 0)
            {
                if (rail.Points[1].curve != 1)
                {
                    rail.Points[1].SetCurve(1);
                    list.Add(rail.Points[1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, 0));
                }
                else
                    rail.Points[1].Update();
            }
            else if (index == rail.Points.Count - 1)
            {
                if (rail.Points[index - 1].curve != 1)
                {
                    rail.Points[index - 1].SetCurve(1);
                    list.Add(rail.Points[index - 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, 0));
                }
                else
                    rail.Points[index - 1].Update();
            }
            else
            {
                rail.Points[index - 1].Update();
                if (rail.Points[index - 1].curve != 1)
                {
                    rail.Points[index - 1].SetCurve(1);
                    list.Add(rail.Points[index - 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, 0));
                }
                if (rail.Points[index + 1].curve != 1)
                {
                    rail.Points[index + 1].SetCurve(1);
                    list.Add(rail.Points[index + 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, 0));
                }
            }
            // The delete entry follows any curve entries and stores the index the point held
            // before removal.
            list.Add(point.CreateHistory(EditCommand.Delete, 0, 0, false, index));
            rail.Points.Remove(point);
            point.Delete();
            editObjects.Remove(point);
            ReDrawArtRail(rail);
            PlaySE(SoundEffect.Delete);
            return list;
        }
        PrintLog(EditLog.MessageKey.ACTION_FAILED_NOTFOUND, "Art point", EditLog.ActionKind.DELETE);
        PlaySE(SoundEffect.Failed);
        return null;
    }

    /// <summary>
    /// Deletes every rail that holds a point in movedPoints, unselected points included, and clears
    /// the whole selection.
    /// </summary>
    void DeleteArtRail()
    {
        if (!artPointSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Art point", EditLog.ActionKind.DELETE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        // A rail is listed once even when several of its points are selected.
        var raillist = new List<ArtRail>();
        foreach (var point in movedPoints)
        {
            var rail = FindArtRailObj(point);
            if (!raillist.Contains(rail))
                raillist.Add(rail);
        }
        movedPoints.Clear();
        droppedPoints.Clear();
        artPointSelecting = false;

        // All delete histories are built before any point is deleted, so each index is read from a
        // list that is still whole.
        var list = new List<TeamEntry>();
        var hcount = 0;
        foreach (var rail in raillist)
            foreach (var point in rail.Points)
            {
                var index = DoPoints(point.belongs, point.belongsId).IndexOf(point);
                list.Add(point.CreateHistory(EditCommand.Delete, 0, 0, false, index));
            }
        foreach (var rail in raillist)
        {
            foreach (var point in rail.Points)
            {
                point.Delete();
                editObjects.Remove(point);
                // hcount counts deleted points for the log message.
                hcount++;
            }
            // Destroying the rail's Container GameObject also destroys any child objects under it
            // in the scene.
            Destroy(rail.Container);
            RailGroups[modeArt].Remove(rail);
        }
        AddHistories(list);
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Art point", hcount, EditLog.ActionKind.DELETE);
        PlaySE(SoundEffect.Delete);
        return;
    }

    /// <summary>
    /// Switches an inner point's curve and returns the histories, or null on failure; the rail is
    /// not redrawn here.
    /// </summary>
    List<TeamEntry> ChangeArtCurve(Edit.Point point)
    {
        var rail = FindArtRailObj(point);
        if (rail == null)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NOTFOUND, "Art rail", EditLog.ActionKind.CURVE);
            PlaySE(SoundEffect.Failed);
            return null;
        }

        var list = rail.Points;
        var index = list.IndexOf(point);
        // The first and last points are refused, and index -1 from a point not on the rail fails
        // the same test: on a 5-point rail only indexes 1 to 3 pass.
        if (index < 1 || list.Count - 1 <= index)
        {
            PrintLog(EditLog.MessageKey.CURVE_FAILED_EDGE, "Art point");
            PlaySE(SoundEffect.Failed);
            return null;
        }
        var histories = new List<TeamEntry>();
        // A point at curve 1 becomes 5 and both neighbours are set to 1, so the points beside it
        // hold 1 after the call; any other value goes back to 1 with no neighbour change.
        if (point.curve == 1)
        {
            list[index].SetCurve(5);
            histories.Add(list[index].CreateHistory(EditCommand.ToggleCurve, 0, 0, true, index));
            if (list[index - 1].curve != 1)
            {
                list[index - 1].SetCurve(1);
                histories.Add(list[index - 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, index - 1));
            }
            else
                list[index - 1].Update();

            if (list[index + 1].curve != 1)
            {
                list[index + 1].SetCurve(1);
                histories.Add(list[index + 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, index + 1));
            }
            else
                list[index + 1].Update();

        }
        else
        {
            list[index].SetCurve(1);
            histories.Add(list[index].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, index));
        }
        PlaySE(SoundEffect.Curve);
        return histories;
    }

    /// <summary>
    /// Adds every unselected point of each rail touched by movedPoints to droppedPoints and selects
    /// them, so those rails become fully selected.
    /// </summary>
    void QuickAllSelectArtRail()
    {
        var raillist = new List<ArtRail>();
        foreach (var point in movedPoints)
        {
            var rail = FindArtRailObj(point);
            if (!raillist.Contains(rail))
                raillist.Add(rail);
        }

        // Points that are already selected, such as those in movedPoints, are skipped here.
        foreach (var rail in raillist)
            foreach (var point in rail.Points)
                if (!point.IsSelected)
                    droppedPoints.Add(point);

        // This loop also calls Select again on points that were already in droppedPoints.
        foreach (var point in droppedPoints)
            point.Select();

        PlaySE(SoundEffect.Select);
    }

    /// <summary>
    /// Undoes only the whole-rail selection; points in movedPoints stay selected, and
    /// artPointSelecting is left unchanged.
    /// </summary>
    void QuickAllUnSelectArtRail()
    {
        foreach (var point in droppedPoints)
            point.UnSelect();

        droppedPoints.Clear();
        PlaySE(SoundEffect.UnSelect);
    }

    /// <summary>
    /// Copies every point of each rail touched by movedPoints into artRailsCache, so one selected
    /// point on a 5-point rail copies all five.
    /// </summary>
    void CopyArtRail(bool isCut = false)
    {
        if (!artPointSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Art point", EditLog.ActionKind.COPY);
            PlaySE(SoundEffect.Failed);
            return;
        }
        var raillist = new List<ArtRail>();
        foreach (var point in movedPoints)
        {
            var rail = FindArtRailObj(point);
            if (!raillist.Contains(rail))
                raillist.Add(rail);
        }

        var clipboardCount = 0;
        artRailsCache.Clear();
        foreach (var rail in raillist)
        {
            // Cached rails have no Container, and each copy keeps only z, x, guard, line and
            // curve, with y 1, relativeX 0 and belongs 0.
            var newrail = new ArtRail(artColors[modeArt], null);
            foreach (var point in rail.Points)
            {
                var clip = new Edit.Point(point.z, point.x, point.guard, point.line, point.curve, 1, 0, 0);
                newrail.Points.Add(clip);
                clipboardCount++;
            }
            artRailsCache.Add(newrail);
        }
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Art point", clipboardCount, EditLog.ActionKind.COPY);

        // Cut copies first and then deletes through DeleteArtRail, which records the deletion and
        // clears the selection.
        if (isCut)
        {
            DeleteArtRail();
            PlaySE(SoundEffect.Copy);
            return;
        }

        PlaySE(SoundEffect.Copy);
        // A plain copy drops the selection once the cache is filled.
        UnSelectArtRailAll();
    }

    /// <summary>
    /// Rebuilds the cached rails as new rails of the current art mode and selects them.
    /// </summary>
    void PasteArtRail(bool mirror)
    {
        if (artRailsCache.Count < 1)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONCOPY, "Art point");
            PlaySE(SoundEffect.Failed);
            return;
        }
        var raillist = new List<ArtRail>();
        // The earliest cached z sets the shift: with a minimum of 1200 and Target.z at 3000, every
        // point moves by 1800, so one at 1500 is pasted at 3300 and the spacing between rails is
        // kept.
        var minZ = 99999999;
        foreach (var rail in artRailsCache)
            minZ = Mathf.Min(minZ, rail.Points.Min(point => point.z));

        var addValueX = Target.z - minZ;
        var hdata = new List<TeamEntry>();
        var count = 0;
        var hcount = 0;
        foreach (var rail in artRailsCache)
        {
            count = 0;
            var newrail = new ArtRail(artColors[modeArt], new GameObject());
            foreach (var point in rail.Points)
            {
                // Mirroring negates x, so a point at x 3 is pasted at -3.
                var mirrorX = mirror ? point.x * -1 : point.x;
                // Pasted points use lane modeArt + 300.
                var apoint = new Edit.Point(addValueX + point.z, mirrorX, point.guard, point.line, point.curve, 1, 0, modeArt + 300);
                apoint.belongsId = newrail.Id;
                apoint.SetArt();
                apoint.CreatePointCube(pointPrefab);
                apoint.PositionPointCube();
                apoint.SetPointColor(artColors[modeArt]);
                apoint.Scale(currentPointScale);
                newrail.Points.Add(apoint);
                editObjects.Add(apoint);
                // count restarts at 0 for each rail, so each Create entry stores the point's index
                // within its own new rail.
                hdata.Add(apoint.CreateHistory(EditCommand.Create, 0, 0, false, count));
                count++;
                hcount++;
            }
            raillist.Add(newrail);
            ReDrawArtRail(newrail);
        }
        // The rails join RailGroups[modeArt] only after all of them are built, and their histories
        // go in as one batch.
        RailGroups[modeArt].AddRange(raillist);
        AddHistories(hdata);
        // Pasted points are added to movedPoints alongside any selection already there, so they
        // can be moved at once.
        foreach (var rail in raillist)
            foreach (var point in rail.Points)
            {
                point.Select();
                movedPoints.Add(point);
            }
        artPointSelecting = true;
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Art point", hcount, EditLog.ActionKind.PASTE);
        PlaySE(SoundEffect.Paste);
    }
    #endregion

    // アートレーンの選択
    #region ArtRailsSelect
    void MirrorArtPoints(int x)
    {
        // Mirrors every selected point by calling Mirror with x and records each change as an AddX
        // history.
        if (!artPointSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Art point", EditLog.ActionKind.MIRROR);
            PlaySE(SoundEffect.Failed);
            return;
        }
        var histories = new List<TeamEntry>();
        var hCount = 0;
        foreach (var point in movedPoints.Concat(droppedPoints))
        {
            var horigin = point.x;
            point.Mirror(x);
            // The entry stores the change in x: if Mirror takes a point from 3 to -5, it holds -8.
            histories.Add(point.CreateHistory(EditCommand.AddX, point.x - horigin));
            hCount++;
        }
        AddHistories(histories);
        foreach (var rail in CurrentArtRails().Where(rail => rail.Points.Any(p => p.IsSelected)))
            ReDrawArtRail(rail);
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Art point", hCount, EditLog.ActionKind.MIRROR);
        PlaySE(SoundEffect.Mirror);
    }

    /// <summary>
    /// Joins the rail of the single point in movedPoints (alpha) with the rail of the clicked point
    /// beta; both must be end points of different rails.
    /// </summary>
    void MergeArtRail(Edit.Point beta)
    {
        if (movedPoints.Count != 1)
        {
            PrintLog(EditLog.MessageKey.MERGE_FAILED_NOTONE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        var alpha = movedPoints.First();
        var alphaRail = FindArtRailObj(alpha);
        var alphaIndex = alphaRail.Points.IndexOf(alpha);
        var betaRail = FindArtRailObj(beta);
        var betaIndex = betaRail.Points.IndexOf(beta);
        var alphaRailIndex = CurrentArtRails().IndexOf(alphaRail);
        var betaRailIndex = CurrentArtRails().IndexOf(betaRail);

        // Rails are compared by their place in CurrentArtRails, so two points on the same rail
        // fail here.
        if (alphaRailIndex == betaRailIndex)
        {
            PrintLog(EditLog.MessageKey.MERGE_FAILED_SAMEPOINT);
            PlaySE(SoundEffect.Failed);
            return;
        }

        // A one-point rail counts as both top and end, and alphaTop is tested first.
        var alphaTop = alphaIndex == 0;
        var alphaEnd = alphaIndex == alphaRail.Points.Count - 1;
        var betaTop = betaIndex == 0;
        var betaEnd = betaIndex == betaRail.Points.Count - 1;
        var historylist = new List<TeamEntry>();
        // The Merge entry on alpha opens the batch, ahead of the Create and Delete entries.
        historylist.Add(alpha.CreateHistory(EditCommand.Merge));
        // alpha[top], alpha[end], beta[top], beta[end] 
        if ((alphaTop || alphaEnd) && (betaTop || betaEnd))
        {
            if (alphaTop)
            {
                // Copies of beta's points are placed so the joined ends meet. With alpha A0..A2
                // and beta B0..B2, top to top inserts B0, B1, B2 each at index 0, giving B2 B1 B0
                // A0 A1 A2; top to end walks beta backwards, giving B0 B1 B2 A0 A1 A2.
                if (betaTop)
                    foreach (var point in betaRail.Points)
                    {
                        var npoint = new Edit.Point(point.z, point.x, point.guard, point.line, point.curve, point.y, point.relativeX, point.belongs);
                        npoint.belongsId = alphaRail.Id;
                        npoint.SetArt();
                        alphaRail.Points.Insert(0, npoint);
                        editObjects.Add(npoint);
                        historylist.Add(npoint.CreateHistory(EditCommand.Create, 0, 0, false, 0));
                    }
                else if (betaEnd)
                    foreach (var point in betaRail.Points.Reverse<Edit.Point>())
                    {
                        var npoint = new Edit.Point(point.z, point.x, point.guard, point.line, point.curve, point.y, point.relativeX, point.belongs);
                        npoint.belongsId = alphaRail.Id;
                        npoint.SetArt();
                        alphaRail.Points.Insert(0, npoint);
                        editObjects.Add(npoint);
                        historylist.Add(npoint.CreateHistory(EditCommand.Create, 0, 0, false, 0));
                    }
            }
            else if (alphaEnd)
            {
                // At alpha's end, beta's top appends B0 B1 B2 after A2, and beta's end appends B2
                // B1 B0.
                if (betaTop)
                    foreach (var point in betaRail.Points)
                    {
                        var npoint = new Edit.Point(point.z, point.x, point.guard, point.line, point.curve, point.y, point.relativeX, point.belongs);
                        npoint.belongsId = alphaRail.Id;
                        npoint.SetArt();
                        alphaRail.Points.Add(npoint);
                        editObjects.Add(npoint);
                        historylist.Add(npoint.CreateHistory(EditCommand.Create, 0, 0, false, alphaRail.Points.Count - 1));
                    }
                else if (betaEnd)
                    foreach (var point in betaRail.Points.Reverse<Edit.Point>())
                    {
                        var npoint = new Edit.Point(point.z, point.x, point.guard, point.line, point.curve, point.y, point.relativeX, point.belongs);
                        npoint.belongsId = alphaRail.Id;
                        npoint.SetArt();
                        alphaRail.Points.Add(npoint);
                        editObjects.Add(npoint);
                        historylist.Add(npoint.CreateHistory(EditCommand.Create, 0, 0, false, alphaRail.Points.Count - 1));
                    }
            }
            // Beta's original points are then deleted from last to first, with count rising from 0
            // in each Delete entry.
            var count = 0;
            foreach (var point in betaRail.Points.Reverse<Edit.Point>())
            {
                historylist.Add(point.CreateHistory(EditCommand.Delete, 0, 0, false, count));
                point.Delete();
                editObjects.Remove(point);
                count++;
            }
            // Only beta's Container is destroyed; the copies now on alpha are drawn by the redraw
            // of alphaRail.
            Destroy(betaRail.Container);
            CurrentArtRails().Remove(betaRail);
            ReDrawArtRail(alphaRail);
            UnSelectArtRail(alpha);
            AddHistories(historylist);
            PrintLog(EditLog.MessageKey.MERGE_SUCCESS);
            PlaySE(SoundEffect.Merge);
            return;
        }
        else
        {
            PrintLog(EditLog.MessageKey.MERGE_FAILED_NOTEDGE);
            PlaySE(SoundEffect.Failed);
            return;
        }
    }

    /// <summary>
    /// Splits a rail at an inner point into two rails that both hold that point: slicing a 5-point
    /// rail at index 2 keeps points 0 to 2 in place and copies points 2 to 4 into a new rail.
    /// </summary>
    void SliceArtRailPoint(Edit.Point point)
    {
        var prail = DoRailObj(point.belongs, point.belongsId);
        var pathlist = prail.Points;
        var index = pathlist.IndexOf(point);
        // The first and last points cannot be split at, and index -1 fails the same test.
        if (index <= 0 || pathlist.Count - 1 <= index)
        {
            PrintLog(EditLog.MessageKey.SPLIT_FAILED_EDGE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        var historylist = new List<TeamEntry>();
        // The batch opens with an EditCommand.Merge entry on the split point.
        historylist.Add(point.CreateHistory(EditCommand.Merge, 0, 0, false, 0));
        var lrail = new ArtRail(artColors[modeArt], new GameObject());
        for (var num = 0; num < pathlist.Count; num++)
        {
            if (num >= index)
            {
                if (num == index)
                {
                    // The new rail joins CurrentArtRails when the loop reaches the split point,
                    // before any of its points are added.
                    CurrentArtRails().Add(lrail);
                    pathlist[num].DeleteLane();
                }
                // Copies have y 1 and relativeX 0 and take belongs from the split point after
                // construction; each Create entry stores the copy's index in the new rail, num -
                // index.
                var lpoint = new Edit.Point(pathlist[num].z, pathlist[num].x, pathlist[num].guard, pathlist[num].line, pathlist[num].curve, 1, 0, 0);
                lpoint.SetArt();
                lpoint.belongsId = lrail.Id;
                lpoint.belongs = point.belongs;
                lrail.Points.Add(lpoint);
                editObjects.Add(lpoint);
                historylist.Add(lpoint.CreateHistory(EditCommand.Create, 0, 0, false, num - index));
            }
        }
        PlaySE(SoundEffect.Slice);
        pathlist[index].Update();
        pathlist[index - 1].Update();
        // Removal runs from the end down to index + 1, so each lower pathlist[num] still names the
        // intended point; the split point stays as the old rail's last point.
        for (var num = pathlist.Count - 1; num > index; num--)
        {
            historylist.Add(pathlist[num].CreateHistory(EditCommand.Delete, 0, 0, false, num));
            pathlist[num].Delete();
            editObjects.Remove(pathlist[num]);
            pathlist.Remove(pathlist[num]);
        }
        AddHistories(historylist);
        ReDrawArtRail(prail);
        ReDrawArtRail(lrail);
        PrintLog(EditLog.MessageKey.SPLIT_SUCCESS);
        PlaySE(SoundEffect.Slice);
    }

    /// <summary>
    /// Marks a point selected, appends it to movedPoints and sets artPointSelecting; it does not
    /// check whether the list already holds the point.
    /// </summary>
    void SelectArtRailPoint(Edit.Point point)
    {
        artPointSelecting = true;
        point.Select();
        movedPoints.Add(point);
        PlaySE(SoundEffect.Select);
    }

    void UnSelectArtRail(Edit.Point point)
    {
        point.UnSelect();
        // A point is taken out of movedPoints first, or else droppedPoints, and the flag drops
        // only when both lists are empty.
        if (movedPoints.Contains(point))
            movedPoints.Remove(point);
        else if (droppedPoints.Contains(point))
            droppedPoints.Remove(point);

        if (movedPoints.Count == 0 && droppedPoints.Count == 0)
            artPointSelecting = false;

        PlaySE(SoundEffect.UnSelect);
    }

    void UnSelectArtRailAll()
    {
        // A lone selected point on a one-point rail is deleted along with its rail instead of
        // being unselected, so a rail never extended past its first point is discarded; no history
        // is recorded for this.
        if (movedPoints.Count == 1)
        {
            var p = movedPoints[0];
            var rail = DoRailObj(p.belongs, p.belongsId);
            if (rail.Points.Count == 1)
            {
                editObjects.Remove(p);
                p.Delete();
                // The rail is removed from the list DoArtRail returns for the point's belongs and
                // the rail's Id.
                DoArtRail(p.belongs, rail.Id).Remove(rail);
            }
            else
                p.UnSelect();
        }
        else
        {
            foreach (var point in movedPoints)
                point.UnSelect();
        }
        // Both lists are emptied and the flag cleared whichever branch ran above.
        foreach (var point in droppedPoints)
            point.UnSelect();
        movedPoints.Clear();
        droppedPoints.Clear();
        artPointSelecting = false;
        PlaySE(SoundEffect.UnSelect);
    }
    #endregion

    // アートノーツの処理
    #region ArtNotes
    public Color GetArtColor(int lane)
    {
        // lane is used directly as the index into artColors.
        return artColors[lane];
    }
    #endregion

    // 外部ノーツの処理
    #region ItemNotes
    void CreateItem(Edit.Item item, int type = -1, List<Edit.Item> list = null)
    {
        // A type of -1 means the item takes the type currently chosen in editUI.
        if (type == -1)
            type = editUI.GetCurrentItemType();
        item.type = type;
        InstantiateItem(item);
        // Without a list, the item goes into the list GetItems returns for its type; either way it
        // is also added to editObjects.
        if (list == null)
            GetItems(item.type).Add(item);
        else
            list.Add(item);
        editObjects.Add(item);
        PlaySE(SoundEffect.Insert);
    }

    /// <summary>
    /// Builds the item's cube and view, then its stack and group copies as child objects of that
    /// cube, and applies easing last.
    /// </summary>
    private void InstantiateItem(Edit.Item item)
    {
        item.CreatePointCube(itemPrefab);
        item.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
        // The Ex look is applied only to ex items whose type is BelongsCode410 or BelongsCode411.
        if (item.ex)
            if (item.type == Edit.BelongsCodes.BelongsCode410 || item.type == Edit.BelongsCodes.BelongsCode411)
                item.CubeView.SetEx();
        item.SetImageRotateZ();
        item.Scale(currentPointScale);
        // The view is marked selected when the item's IsSelected is already true.
        if (item.IsSelected)
            item.CubeView.Select();
        if (item.children > 0)
        {
            item.Children = new List<Edit.Item>();
            // Stack copies start at num 1, where growing puts the children, and offsets grow
            // linearly: stackAddX 2 with stackNum 3 gives Z offsets 2, 4 and 6.
            for (var num = 1; num < item.children + 1; num++)
            {
                var ax = item.childZ * num;
                var ay = item.childX * num;
                var az = item.childUpperX * num;
                var ar = item.childSpeed * num;
                var arz = item.childSize * num;
                // Each stack copy adds num times the child offsets to z, x, speed, upperX and
                // size, and shares the item's type, level and sprite.
                var stackItem = new Edit.Item(item.z + ax, item.x + ay, item.speed + ar, item.upperX + az, Instantiate(itemPrefab, GetPosition(item.z + ax, item.x + ay), Quaternion.identity), item.type, item.horming, item.size + arz, item.level);
                stackItem.y = item.y;
                stackItem.rotation = item.rotation;
                stackItem.children = 0;
                item.Children.Add(stackItem);
                // Parenting the copy's cube under the item's cube makes it follow the item's
                // transform and be destroyed along with it in Unity.
                stackItem.pointCube.transform.parent = item.pointCube.transform;
                stackItem.CubeView = stackItem.pointCube.GetComponent<EditNote>();
                stackItem.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
                stackItem.SetImageRotateZ();
                stackItem.Scale(currentPointScale);
                stackItem.CubeView.SetChildMaterial();
            }
        }
        if (item.children2 > 0)
        {
            item.Companions = new List<Edit.Item>();
            // Group copies use the child2 offsets, so child2X 1 with children2 2 places them at x
            // + 1 and x + 2, and they are stored in Companions, not Children.
            for (var num = 1; num < item.children2 + 1; num++)
            {
                var gx = item.child2Z * num;
                var gy = item.child2X * num;
                var gz = item.child2UpperX * num;
                var gr = item.child2Speed * num;
                var grz = item.child2Size * num;
                var groupItem = new Edit.Item(item.z + gx, item.x + gy, item.speed + gr, item.upperX + gz, Instantiate(itemPrefab, GetPosition(item.z + gx, item.x + gy), Quaternion.identity), item.type, item.horming, item.size + grz, item.level);
                groupItem.y = item.y;
                groupItem.rotation = item.rotation;
                groupItem.children = 0;
                item.Companions.Add(groupItem);
                groupItem.pointCube.transform.parent = item.pointCube.transform;
                groupItem.CubeView = groupItem.pointCube.GetComponent<EditNote>();
                groupItem.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
                groupItem.SetImageRotateZ();
                groupItem.Scale(currentPointScale);
                groupItem.CubeView.SetChildMaterial();
            }
            // Every stack copy gets its own row of group copies, stored in that copy's Children,
            // so a stack of 3 with a group of 2 adds 3 stack copies and 6 nested group copies.
            for (int stackDepth = 0; stackDepth < item.Children.Count; stackDepth++)
            {
                var stackItem = item.Children[stackDepth];
                stackItem.Children = new List<Edit.Item>();
                for (var num = 1; num < item.children2 + 1; num++)
                {
                    var gx = item.child2Z * num;
                    var gy = item.child2X * num;
                    var gz = item.child2UpperX * num;
                    var gr = item.child2Speed * num;
                    var grz = item.child2Size * num;
                    // Offsets here start from the stack copy's own z, x, speed, upperX and size,
                    // while type, rotation and sprite still come from the base item.
                    var groupItem = new Edit.Item(stackItem.z + gx, stackItem.x + gy, stackItem.speed + gr, stackItem.upperX + gz, Instantiate(itemPrefab, GetPosition(stackItem.z + gx, stackItem.x + gy), Quaternion.identity), item.type, stackItem.horming, stackItem.size + grz, stackItem.level);
                    groupItem.y = stackItem.y;
                    groupItem.rotation = item.rotation;
                    groupItem.children = 0;
                    stackItem.Children.Add(groupItem);
                    groupItem.pointCube.transform.parent = stackItem.pointCube.transform;
                    groupItem.CubeView = groupItem.pointCube.GetComponent<EditNote>();
                    groupItem.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
                    groupItem.SetImageRotateZ();
                    groupItem.Scale(currentPointScale);
                    groupItem.CubeView.SetChildMaterial();
                }
            }
        }
        // Easing runs last because it moves the cubes placed above.
        ItemEasingUpdate(item);
    }

    private void ItemEasingUpdate(Edit.Item item)
    {
        // When all four easings are Linear, the method returns and the even spacing from
        // InstantiateItem stays.
        if (item.childEaseZ == CurveEasing.Linear && item.childEaseX == CurveEasing.Linear && item.grandEaseZ == CurveEasing.Linear && item.grandEaseX == CurveEasing.Linear)
            return;
        if (item.children > 0)
        {
            // Stack copies are spread between the item's cell and the cell of the last linear
            // copy: z 100, childZ 2 and children 4 give endZ 108, and copy 1 uses t = 1/4.
            float startZ = item.z;
            float endZ = item.z + item.children * item.childZ;
            float startX = item.x;
            float endX = item.x + item.children * item.childX;

            int num = 1;
            foreach (var sitem in item.Children)
            {
                // The float casts keep t fractional; integer division would give 0 for every copy
                // except the last.
                var easedZ = CurveEasing.GetEasingPosition(item.childEaseZ, startZ, endZ, (float)num / (float)item.children);
                var easedX = CurveEasing.GetEasingPosition(item.childEaseX, startX, endX, (float)num / (float)item.children);
                var pos = GetPosition(easedZ, easedX);
                // Only the cube's transform moves; the copy's z and x fields keep their linear
                // values.
                sitem.pointCube.transform.position = pos;
                if (item.children2 > 0)
                {
                    // Each stack copy's group row is eased from that copy's already eased grid
                    // cell, so the group follows the stack curve.
                    float gstartZ = easedZ;
                    float gendZ = easedZ + item.child2Z * item.children2;
                    float gstartX = easedX;
                    float gendX = easedX + item.child2X * item.children2;
                    int num2 = 1;
                    foreach (var gsitem in sitem.Children)
                    {
                        gsitem.pointCube.transform.position = GetPosition(CurveEasing.GetEasingPosition(item.grandEaseZ, gstartZ, gendZ, (float)num2 / (float)item.children2), CurveEasing.GetEasingPosition(item.grandEaseX, gstartX, gendX, (float)num2 / (float)item.children2));
                        num2++;
                    }
                }
                num++;
            }
        }
        if (item.children2 > 0)
        {
            // The companions of the base item are eased from its grid cell, using the same two
            // group easings as the nested rows.
            float gstartZ = item.z;
            float gendZ = item.z + item.child2Z * item.children2;
            float gstartX = item.x;
            float gendX = item.x + item.child2X * item.children2;
            int num2 = 1;
            foreach (var gitem in item.Companions)
            {
                gitem.pointCube.transform.position = GetPosition(CurveEasing.GetEasingPosition(item.grandEaseZ, gstartZ, gendZ, (float)num2 / (float)item.children2), CurveEasing.GetEasingPosition(item.grandEaseX, gstartX, gendX, (float)num2 / (float)item.children2));
                num2++;
            }
        }
    }
    #endregion
}
