/*
 * Manages editor-side laser paths, event markers and preview copies of speed items on the chart
 * field. Preview copies are rebuilt from SpeedItems into removedItems. Each copy is shifted
 * sideways by the lane X sampled horming units earlier in z, and UpdatePrehorming re-samples those
 * offsets without rebuilding anything. Laser operations keep three collections in step: lasers
 * holds the EditLaser objects, editObjects holds their points, and selectLasers with the
 * laserSelecting flag tracks selection. Edits become TeamEntry histories; some methods record them
 * through AddHistory or AddHistories, while methods that return a history list leave recording to
 * the caller.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class Field : MonoBehaviour
{
    public void CreatePrehomingTapioca()
    {
        // Old copies are deleted first so repeated calls replace the preview set instead of piling
        // up cubes.
        ClearPrehorming();

        foreach (Edit.Item item in SpeedItems)
        {
            // Stays 0 when the item has no horming or the sampled z is off the line, so the copy
            // sits at the item's own x. Example: z 960 with horming 192 samples the lane at z 768.
            float lanePosPerBPM = 0f;
            if (item.horming > 0 && GetOnLine(Edit.BelongsCodes.BelongsLane26 - Edit.BelongsCodes.BelongsLane1, item.z - item.horming))
            {
                lanePosPerBPM = GetLaneX(item.z - item.horming, Edit.BelongsCodes.BelongsLane26);
            }
            // The copy gets no cube here; InstantiatePrehorming creates it. The source item in
            // SpeedItems is read but not changed.
            Edit.Item newItem = new Edit.Item(item.z, item.x, item.speed, item.upperX, null, item.type, item.horming, item.size, item.level, 0);
            // PreOffset and the child counts and deltas must be set before InstantiatePrehorming,
            // which reads them to place the cube and to build the child lists.
            newItem.PreOffset = lanePosPerBPM;
            newItem.children = item.children;
            newItem.childZ = item.childZ;
            newItem.childX = item.childX;
            newItem.childUpperX = item.childUpperX;
            newItem.childSpeed = item.childSpeed;
            newItem.childSize = item.childSize;
            newItem.children2 = item.children2;
            newItem.child2Z = item.child2Z;
            newItem.child2X = item.child2X;
            newItem.child2UpperX = item.child2UpperX;
            newItem.child2Speed = item.child2Speed;
            newItem.child2Size = item.child2Size;
            // The copy is registered before its cube exists, so ClearPrehorming will find it on
            // the next rebuild.
            removedItems.Add(newItem);

            InstantiatePrehorming(newItem);
        }
    }

    public void ClearPrehorming()
    {
        // Delete is called on every preview copy; the Children and Companions built under it are
        // not deleted one by one here.
        foreach (Edit.Item item in removedItems)
        {
            item.Delete();
        }
        removedItems.Clear();
    }

    /// <summary>
    /// Re-samples the lane offset for existing preview copies and moves their cubes without
    /// recreating them. Copies with horming 0 are skipped. When the sampled z is off the line, the
    /// previous PreOffset and position are kept, not reset.
    /// </summary>
    public void UpdatePrehorming()
    {
        foreach (Edit.Item item in removedItems)
        {
            if (item.horming > 0)
            {
                if (GetOnLine(Edit.BelongsCodes.BelongsLane26 - Edit.BelongsCodes.BelongsLane1, item.z - item.horming))
                {
                    item.PreOffset = GetLaneX(item.z - item.horming, Edit.BelongsCodes.BelongsLane26);
                    item.PositionPreCube();
                }
                // Children and Companions exist only because InstantiatePrehorming built them for
                // the same nonzero children and children2 counts, so this walk mirrors that
                // construction.
                if (item.children > 0)
                {
                    foreach (Edit.Item roop in item.Children)
                    {
                        // Every nested level samples at its own z minus the top item's horming,
                        // matching how InstantiatePrehorming placed it.
                        if (GetOnLine(Edit.BelongsCodes.BelongsLane26 - Edit.BelongsCodes.BelongsLane1, roop.z - item.horming))
                        {
                            roop.PreOffset = GetLaneX(roop.z - item.horming, Edit.BelongsCodes.BelongsLane26);
                            roop.PositionPreCube();
                        }
                        // Grandchildren hang under each child's Children list when children2 is
                        // set, so they are refreshed inside the child loop.
                        if (item.children2 > 0)
                        {
                            foreach (Edit.Item trans in roop.Children)
                            {
                                if (GetOnLine(Edit.BelongsCodes.BelongsLane26 - Edit.BelongsCodes.BelongsLane1, trans.z - item.horming))
                                {
                                    trans.PreOffset = GetLaneX(trans.z - item.horming, Edit.BelongsCodes.BelongsLane26);
                                    trans.PositionPreCube();
                                }
                            }
                        }
                    }
                }
                // Companions are the children2 copies hung directly on the top item, separate from
                // the grandchildren under each child.
                if (item.children2 > 0)
                {
                    foreach (Edit.Item trans in item.Companions)
                    {
                        if (GetOnLine(Edit.BelongsCodes.BelongsLane26 - Edit.BelongsCodes.BelongsLane1, trans.z - item.horming))
                        {
                            trans.PreOffset = GetLaneX(trans.z - item.horming, Edit.BelongsCodes.BelongsLane26);
                            trans.PositionPreCube();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the cube for a preview copy and a grid of generated sub-items from the children and
    /// children2 step values.
    /// </summary>
    void InstantiatePrehorming(Edit.Item item)
    {
        item.CreatePointCube(prehormingPrefab);
        item.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
        item.SetImageRotateZ();
        // Position uses x plus PreOffset, so the offset must already be set by the caller.
        item.pointCube.transform.localPosition = GetPosition(item.z, item.x + item.PreOffset);
        if (item.children > 0)
        {
            item.Children = new List<Edit.Item>();
            // Runs children + 1 times, so index 0 is a copy at the parent's own position. Example:
            // childZ 48 and children 2 give z offsets 0, 48 and 96.
            for (int roop = 0; roop < item.children + 1; roop++)
            {
                int addZ = item.childZ * roop;
                int addTrans = item.childSize * roop;
                int addX = item.childX * roop;
                int addY = item.childSpeed * roop;
                int addHandY = item.childUpperX * roop;
                float preLanePos = 0f;
                // Each generated position gets its own lane sample at that position's z minus
                // horming, so the offsets can differ along the run.
                if (item.horming > 0 && GetOnLine(Edit.BelongsCodes.BelongsLane26 - Edit.BelongsCodes.BelongsLane1, item.z + addZ - item.horming))
                {
                    preLanePos = GetLaneX(item.z + addZ - item.horming, Edit.BelongsCodes.BelongsLane26);
                }
                Edit.Item preItem = new Edit.Item(item.z + addZ, item.x + addX, item.speed + addY, item.upperX + addHandY, Instantiate(prehormingPrefab, GetPosition(item.z + addZ, item.x + addX + preLanePos), Quaternion.identity), item.type, item.horming, item.size + addTrans, item.level, 0);
                preItem.y = item.y;
                preItem.rotation = item.rotation;
                // Generated items are marked with no children of their own; the nesting depth
                // comes only from the top item's counts.
                preItem.children = 0;
                item.Children.Add(preItem);
                // The cube is attached under the parent's cube in the hierarchy.
                preItem.pointCube.transform.parent = item.pointCube.transform;
                preItem.CubeView = preItem.pointCube.GetComponent<EditNote>();
                // Sprite, type, level and ex are taken from the top item, so every generated cube
                // looks like its parent.
                preItem.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
                preItem.SetImageRotateZ();
            }
        }
        if (item.children2 > 0)
        {
            item.Companions = new List<Edit.Item>();
            // Starts at 1, so unlike Children there is no zero-offset copy. Example: child2Z 24
            // and children2 3 give offsets 24, 48 and 72.
            for (int trans = 1; trans < item.children2 + 1; trans++)
            {
                int addZ = item.child2Z * trans;
                int addTrans = item.child2Size * trans;
                int addX = item.child2X * trans;
                int addY = item.child2Speed * trans;
                int addHandY = item.child2UpperX * trans;
                float preLanePos = 0f;
                if (item.horming > 0 && GetOnLine(Edit.BelongsCodes.BelongsLane26 - Edit.BelongsCodes.BelongsLane1, item.z + addZ - item.horming))
                {
                    preLanePos = GetLaneX(item.z + addZ - item.horming, Edit.BelongsCodes.BelongsLane26);
                }
                Edit.Item transItem = new Edit.Item(item.z + addZ, item.x + addX, item.speed + addY, item.upperX + addHandY, Instantiate(prehormingPrefab, GetPosition(item.z + addZ, item.x + addX + preLanePos), Quaternion.identity), item.type, item.horming, item.size + addTrans, item.level, 0);
                transItem.y = item.y;
                transItem.rotation = item.rotation;
                transItem.children = 0;
                item.Companions.Add(transItem);
                transItem.pointCube.transform.parent = item.pointCube.transform;
                transItem.CubeView = transItem.pointCube.GetComponent<EditNote>();
                transItem.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
                transItem.SetImageRotateZ();
            }

            // Each child, including the zero-offset one, gets its own children2 run using the
            // child's values as the base. This yields (children + 1) × children2 grandchildren,
            // each parented to its child's cube.
            for (int index = 0; index < item.Children.Count; index++)
            {
                Edit.Item roop = item.Children[index];
                roop.Children = new List<Edit.Item>();
                for (int trans = 1; trans < item.children2 + 1; trans++)
                {
                    int addZ = item.child2Z * trans;
                    int addTrans = item.child2Size * trans;
                    int addX = item.child2X * trans;
                    int addY = item.child2Speed * trans;
                    int addHandY = item.child2UpperX * trans;
                    float preLanePos = 0f;
                    
                    if (item.horming > 0 && GetOnLine(Edit.BelongsCodes.BelongsLane26 - Edit.BelongsCodes.BelongsLane1, roop.z + addZ - item.horming))
                    {
                        preLanePos = GetLaneX(roop.z + addZ - item.horming, Edit.BelongsCodes.BelongsLane26);
                    }
                    // Type and rotation still come from the top item, while z, x, speed, upperX,
                    // size, level and horming come from the child.
                    Edit.Item transItem = new Edit.Item(roop.z + addZ, roop.x + addX, roop.speed + addY, roop.upperX + addHandY, Instantiate(prehormingPrefab, GetPosition(roop.z + addZ, roop.x + addX + preLanePos), Quaternion.identity), item.type, roop.horming, roop.size + addTrans, roop.level, 0);
                    transItem.y = roop.y;
                    transItem.rotation = item.rotation;
                    transItem.children = 0;
                    roop.Children.Add(transItem);
                    transItem.pointCube.transform.parent = roop.pointCube.transform;
                    transItem.CubeView = transItem.pointCube.GetComponent<EditNote>();
                    transItem.CubeView.Init(sprites.GetSprite(item.type, item.level, item.ex), item.type);
                    transItem.SetImageRotateZ();
                }
            }
        }
    }

    private void Recovery0Rail()
    {
        for (int rail = 0; rail < RAILS; rail++)
        {
            int cnt = railPoints[rail].Count;
        }
    }

    /// <summary>
    /// Creates a two-point laser 192 units long at the clicked spot and records both points as one
    /// history group. Example: z 960 ends at 1152, and both points have size 24.
    /// </summary>
    private void CreateNewLaser(int z, int x)
    {
        List<Edit.Laser> laserPoint = new List<Edit.Laser>();
        Edit.Laser startPoint = new Edit.Laser(z, x, 0, 24, Edit.BelongsCodes.BelongsCode450);
        Edit.Laser endPoint = new Edit.Laser(z+ 192, x, 0, 24, Edit.BelongsCodes.BelongsCode450);
        // HasTrail marks the first point and IsLast the final one; CreateLoadNewLaser and
        // CopyLasers keep the same convention.
        startPoint.HasTrail = true;
        endPoint.IsLast = true;
        laserPoint.Add(startPoint);
        laserPoint.Add(endPoint);

        EditLaser editLaser = Instantiate(laserPointPrefab).GetComponent<EditLaser>();
        editLaser.Init(laserPoint);
        lasers.Add(editLaser);
        editLaser.Draw();

        // belongsId is read from the EditLaser after Init, tying both points to the laser that
        // FindEditLaser and RedrawSelectLaser look up.
        startPoint.belongsId = editLaser.laserId;
        endPoint.belongsId = editLaser.laserId;
        editObjects.Add(startPoint);
        editObjects.Add(endPoint);
        List<TeamEntry> history = new List<TeamEntry>();
        history.Add(startPoint.CreateHistory(EditCommand.Create));
        history.Add(endPoint.CreateHistory(EditCommand.Create));
        AddHistories(history);
        PlaySE(SoundEffect.Insert);
    }

    private void InsertNewLaserPoint(EditLaser eLaser, int z, int x)
    {
        // The EditLaser decides where the new point goes among its points; this method only
        // redraws, registers the point and records one history entry.
        Edit.Laser point = eLaser.Insert(z, x);
        eLaser.Draw();
        editObjects.Add(point);
        AddHistory(point.CreateHistory(EditCommand.Create));
    }

    /// <summary>
    /// Returns the history instead of recording it, so the caller must pass it to AddHistories. The
    /// point is expected to belong to a laser in lasers.
    /// </summary>
    private List<TeamEntry> DeleteNewLaserPoint(Edit.Laser point)
    {
        EditLaser eLaser = FindEditLaser(point);
        List<TeamEntry> history = new List<TeamEntry>();
        if(selectLasers.Any(p => p == point))
        {
            selectLasers.Remove(point);
        }
        // A laser with two or fewer points cannot lose one and remain a path, so the whole laser
        // and all its points are removed instead.
        if(eLaser.Lasers.Count <= 2)
        {
            foreach (Edit.Laser p in eLaser.Lasers)
            {
                history.Add(p.CreateHistory(EditCommand.Delete));
                editObjects.Remove(p);
            }
            eLaser.AllDelete();
            lasers.Remove(eLaser);
        }
        else
        {
            history.Add(point.CreateHistory(EditCommand.Delete));
            eLaser.Delete(point);
            editObjects.Remove(point);
        }
        PlaySE(SoundEffect.Delete);
        return history;
    }

    /// <summary>
    /// Builds a fresh EditLaser from point data, used by PasteLasers. The belongs code is forced to
    /// BelongsCode450. It returns Create histories for the caller to record.
    /// </summary>
    private List<TeamEntry> CreateLoadNewLaser(List<Edit.Laser> newEditLaser)
    {
        // The laser is instantiated first so its laserId exists before the loop stamps it into
        // each new point's belongsId.
        EditLaser eLaser = Instantiate(laserPointPrefab).GetComponent<EditLaser>();
        List<Edit.Laser> laserPoint = new List<Edit.Laser>();
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (Edit.Laser point in newEditLaser)
        {
            Edit.Laser newPoint = new Edit.Laser(point.z, point.x, point.upperX, point.size, Edit.BelongsCodes.BelongsCode450);
            newPoint.y = point.y;
            newPoint.level = point.level;
            newPoint.belongsId = eLaser.laserId;
            histories.Add(newPoint.CreateHistory(EditCommand.Create));
            laserPoint.Add(newPoint);
            editObjects.Add(newPoint);
        }
        // Trail and last flags are reassigned from list order, overriding any flags on the input.
        // An empty list makes First throw, so the input needs at least one point.
        laserPoint.First().HasTrail = true;
        laserPoint.Last().IsLast = true;
        eLaser.Init(laserPoint);
        eLaser.Draw();
        lasers.Add(eLaser);
        return histories;
    }

    /// <summary>
    /// Finds the first point whose z equals the target's z exactly and whose x span covers the
    /// target inclusively. Example: x 0 and size 24 cover -24 to 24. Lasers are searched in list
    /// order.
    /// </summary>
    private Edit.Laser FindLaserPoint(Transform target)
    {
        foreach (EditLaser eLaser in lasers)
        {
            foreach (Edit.Laser point in eLaser.Lasers.Where(p => p.z == target.position.z))
            {
                if (point.x - point.size <= target.position.x && target.position.x <= point.x + point.size)
                {
                    return point;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Matches only when the target sits exactly on a point's left edge. Example: x 48 and size 24
    /// give 24.
    /// </summary>
    private Edit.Laser FindLaserLeftPoint(Transform target)
    {
        foreach (EditLaser eLaser in lasers)
        {
            foreach (Edit.Laser point in eLaser.Lasers.Where(p => p.z == target.position.z))
            {
                if (point.x - point.size == target.position.x)
                {
                    return point;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Matches only when the target sits exactly on a point's right edge. Example: x 48 and size 24
    /// give 72.
    /// </summary>
    private Edit.Laser FindLaserRightPoint(Transform target)
    {
        foreach (EditLaser eLaser in lasers)
        {
            foreach (Edit.Laser point in eLaser.Lasers.Where(p => p.z == target.position.z))
            {
                if (target.position.x == point.x + point.size)
                {
                    return point;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first laser whose point list holds this point, compared with ==, or null when no
    /// laser owns it.
    /// </summary>
    private EditLaser FindEditLaser(Edit.Laser point)
    {
        foreach (EditLaser eLaser in lasers)
        {
            if (eLaser.Lasers.Any(p => p == point))
            {
                return eLaser;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects the distinct owning lasers in the order their points appear. Points that no laser
    /// owns are skipped.
    /// </summary>
    private List<EditLaser> FindEditLasers(List<Edit.Laser> points)
    {
        List<EditLaser> result = new List<EditLaser>();
        foreach (Edit.Laser point in points)
        {
            if (lasers.Any(el => el.Lasers.Any(p => p == point)))
            {
                EditLaser eLaser = lasers.Find(el => el.Lasers.Any(p => p == point));
                if (!result.Contains(eLaser))
                {
                    result.Add(eLaser);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Selection is tracked both on the point through Select and in selectLasers; laserSelecting
    /// gates CopyLasers and MirrorLaserPoints.
    /// </summary>
    void SelectLaser(Edit.Laser laser)
    {
        laserSelecting = true;
        laser.Select();
        selectLasers.Add(laser);
        PlaySE(SoundEffect.Select);
    }

    void SelectLasers(List<Edit.Laser> laserps)
    {
        laserSelecting = true;
        foreach (Edit.Laser laser in laserps)
        {
            laser.Select();
            selectLasers.Add(laser);
        }
        PlaySE(SoundEffect.Select);
    }

    /// <summary>
    /// Selects every point with z from hoveredRow to hoveredLane inclusive, across all lasers.
    /// </summary>
    void SelectAllLasers()
    {
        laserSelecting = true;
        foreach (EditLaser eLaser in lasers)
        {
            foreach (Edit.Laser point in eLaser.Lasers.Where(p => p.z >= hoveredRow && p.z <= hoveredLane))
            {
                point.Select();
                selectLasers.Add(point);
            }
        }
        PlaySE(SoundEffect.Select);
    }

    void UnSelectLaser(Edit.Laser laser)
    {
        laser.UnSelect();
        selectLasers.Remove(laser);
        // The flag is cleared only once the last selected point is removed.
        if (selectLasers.Count() == 0)
        {
            laserSelecting = false;
        }
        PlaySE(SoundEffect.UnSelect);
    }

    /// <summary>
    /// Unselects and clears every selected point and resets the flag in one step.
    /// </summary>
    void UnSelectLasers()
    {
        foreach (Edit.Laser laser in selectLasers)
        {
            laser.UnSelect();
        }
        selectLasers.Clear();
        laserSelecting = false;
        PlaySE(SoundEffect.UnSelect);
    }

    /// <summary>
    /// Each selected point moves one grid step, and the history is built before the move with the
    /// same signed amount. Example: gridZ 48 with DOWN records AddZ -48. Any other arrow string
    /// moves nothing, but the redraw and sound still run.
    /// </summary>
    void MoveLasers(string arrow)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (Edit.Laser laser in selectLasers)
        {
            switch (arrow)
            {
                case "UP":
                    histories.Add(laser.CreateHistory(EditCommand.AddZ, Target.gridZ));
                    laser.AddZ(Target.gridZ);
                    break;
                case "DOWN":
                    histories.Add(laser.CreateHistory(EditCommand.AddZ, Target.gridZ*-1));
                    laser.AddZ(Target.gridZ*-1);
                    break;
                case "LEFT":
                    histories.Add(laser.CreateHistory(EditCommand.AddX, Target.gridX*-1));
                    laser.AddX(Target.gridX*-1);
                    break;
                case "RIGHT":
                    histories.Add(laser.CreateHistory(EditCommand.AddX, Target.gridX));
                    laser.AddX(Target.gridX);
                    break;
            }
        }
        AddHistories(histories);
        // Only lasers with a selected point are redrawn; NeedsRedraw is then cleared on all their
        // points, since the whole laser has just been drawn.
        foreach (EditLaser eLaser in lasers)
        {
            if (eLaser.Lasers.Any(p => p.IsSelected))
            {
                eLaser.Draw();
                foreach (Edit.Laser point in eLaser.Lasers)
                {
                    point.NeedsRedraw = false;
                }
            }
        }
        PlaySE(SoundEffect.Move);
    }

    /// <summary>
    /// Deletes whole lasers, not only the selected points: any laser owning a selected point loses
    /// all of its points. The history is returned for the caller to record.
    /// </summary>
    public List<TeamEntry> DeleteSelectLaser()
    {
        List<TeamEntry> history = new List<TeamEntry>();
        foreach (EditLaser eLaser in FindEditLasers(selectLasers))
        {
            // ToList snapshots the points before AllDelete runs.
            foreach (Edit.Laser point in eLaser.Lasers.ToList())
            {
                history.Add(point.CreateHistory(EditCommand.Delete));
                //現在の譜面の表示中オブジェクトから削除
                editObjects.Remove(point);
            }
            eLaser.AllDelete();
            lasers.Remove(eLaser);
        }
        laserSelecting = false;
        selectLasers.Clear(); //laserリストは空に
        PlaySE(SoundEffect.Delete);
        return history;
    }

    /// <summary>
    /// Copies every laser that owns a selected point into lasersBuffer, replacing what it held
    /// before. The log count is points, not lasers.
    /// </summary>
    public void CopyLasers(bool isCut = false)
    {
        if (!laserSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Laser", EditLog.ActionKind.COPY);
            PlaySE(SoundEffect.Failed);
            return;
        }
        List<EditLaser> linkLasers = FindEditLasers(selectLasers);
        int cnt = 0;
        lasersBuffer.Clear();
        foreach (EditLaser eLaser in linkLasers)
        {
            //コピーしたバーを新しく作る
            EditLaser copy = new EditLaser();
            List<Edit.Laser> laserPoint = new List<Edit.Laser>();
            foreach (Edit.Laser point in eLaser.Lasers)
            {
                // Each point is copied with z, x, upperX, size, belongs, level and the trail and
                // last flags; y is not copied.
                Edit.Laser newPoint = new Edit.Laser(point.z, point.x, point.upperX, point.size, point.belongs);
                newPoint.level = point.level;
                newPoint.HasTrail = point.HasTrail;
                newPoint.IsLast = point.IsLast;
                laserPoint.Add(newPoint);
                cnt++;
            }
            copy.Lasers = laserPoint;
            lasersBuffer.Add(copy);
        }
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Laser", cnt, EditLog.ActionKind.COPY);
        // Cut removes the same lasers through DeleteSelectLaser and records the deletion as one
        // history group; plain copy clears selection instead.
        if (isCut)
        {
            List<TeamEntry> history = new List<TeamEntry>();
            history = DeleteSelectLaser();
            AddHistories(history);
            PlaySE(SoundEffect.Copy);
        }
        else
        {
            PlaySE(SoundEffect.Copy);
            UnSelectArtRailAll();
        }
    }

    void PasteLasers(bool mirror = false)
    {
        if (lasersBuffer.Count < 1)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONCOPY, "Laser");
            PlaySE(SoundEffect.Failed);
            return;
        }
        // The smallest z across all buffered points is the anchor. A buffered laser with no points
        // would make Min throw.
        int minZ = 99999999;
        foreach (EditLaser eLaser in lasersBuffer)
        {
            minZ = Mathf.Min(minZ, eLaser.Lasers.Min(p => p.z));
        }
        // Shifts the earliest point to Target.z while keeping spacing. Example: buffer z 960 and
        // 1152 with Target.z 1920 gives addZ 960, pasting at 1920 and 2112.
        int addZ = Target.z - minZ;

        List<TeamEntry> history = new List<TeamEntry>();
        int cnt = 0;
        foreach (EditLaser eLaser in lasersBuffer)
        {
            List<Edit.Laser> laserPoint = new List<Edit.Laser>();
            foreach (Edit.Laser point in eLaser.Lasers)
            {
                // Mirroring negates x and upperX, flipping around 0.
                int x = mirror ? point.x * -1 : point.x;
                int handY = mirror ? point.upperX * -1 : point.upperX;
                Edit.Laser newPoint = new Edit.Laser(addZ + point.z, x, handY, point.size, point.belongs);
                newPoint.level = point.level;
                laserPoint.Add(newPoint);
            }
            // CreateLoadNewLaser reassigns belongs, belongsId and the trail and last flags. The
            // log count here is lasers, not points.
            history.AddRange(CreateLoadNewLaser(laserPoint));
            cnt++;
        }
        AddHistories(history);
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Laser", cnt, EditLog.ActionKind.PASTE);
        PlaySE(SoundEffect.Paste);
    }

    /// <summary>
    /// Mirrors each selected point through Mirror(x). The AddX history is built after the change
    /// from the measured difference. Example: x 24 becoming -24 records AddX -48.
    /// </summary>
    void MirrorLaserPoints(int x)
    {
        if (!laserSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Laser", EditLog.ActionKind.MIRROR);
            PlaySE(SoundEffect.Failed);
            return;
        }
        List<TeamEntry> history = new List<TeamEntry>();
        int cnt = 0;
        foreach (Edit.Laser point in selectLasers)
        {
            int beforeX = point.x;
            point.Mirror(x);
            history.Add(point.CreateHistory(EditCommand.AddX, point.x - beforeX));
            cnt++;
        }
        AddHistories(history);
        foreach (EditLaser eLaser in lasers)
        {
            if (eLaser.Lasers.Any(p => p.IsSelected))
            {
                eLaser.Draw();
                foreach(Edit.Laser point in eLaser.Lasers)
                {
                    point.NeedsRedraw = false;
                }
            }
        }
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Laser", cnt, EditLog.ActionKind.MIRROR);
        PlaySE(SoundEffect.Mirror);
    }

    /// <summary>
    /// Collects the distinct laser ids among the selected points, then reorders with OrderBy and
    /// redraws each matching laser. Ids with no matching laser are skipped.
    /// </summary>
    public void RedrawSelectLaser()
    {
        List<System.Guid> redList = new List<System.Guid>();
        foreach (Edit.Laser laser in selectLasers)
        {
            if (!redList.Contains(laser.belongsId))
            {
                Debug.Log($"laser.bid[{laser.belongsId}]");
                redList.Add(laser.belongsId);
            }
        }
        foreach (System.Guid bid in redList)
        {
            if (lasers.Any(p => p.laserId == bid))
            {
                EditLaser editLaser = lasers.Find(p => p.laserId == bid);
                Debug.Log($"laser.points==null[{editLaser.Lasers == null}]");
                editLaser.OrderBy();
                editLaser.Draw();
            }
        }
    }

    /// <summary>
    /// Maps the editor's current mode to an event belongs code. Modes are tested in this order and
    /// the first match wins; -1 means no event mode is active.
    /// </summary>
    int CurrentEventBelongs()
    {
        if (editUI.ModeBPM())
        {
            return Edit.BelongsCodes.BelongsCode500;
        }
        else if (editUI.ModeSSpeed())
        {
            return Edit.BelongsCodes.BelongsCode501;
        }
        else if (editUI.ModeWarp())
        {
            return Edit.BelongsCodes.BelongsCode502;
        }
        else if (editUI.ModeExtraBarLine())
        {
            return Edit.BelongsCodes.BelongsCode503;
        }
        else if(editUI.ModeBossTiming())
        {
            return Edit.BelongsCodes.BelongsCode510;
        }
        else if (editUI.ModePreview())
        {
            return Edit.BelongsCodes.BelongsCode520;
        }
        return -1;
    }

    /// <summary>
    /// Creates the event and its cube, but does not add it to events or editObjects; the caller
    /// must register it.
    /// </summary>
    Edit.Event InsertEventNote(int z, int value, int belongs)
    {
        Edit.Event newEvent = new Edit.Event(z, value, belongs);
        GameObject eNote = Instantiate(editEventPrefab);
        newEvent.pointCube = eNote;
        newEvent.Behaviour = eNote.GetComponent<EditEvent>();
        newEvent.Behaviour.Init(belongs);
        newEvent.SetPosition();
        Debug.Log("Create Event: " + belongs);
        PlaySE(SoundEffect.Insert);
        return newEvent;
    }

    void AddNewEventNote(Edit.Event newEvent)
    {
        GameObject eNote = Instantiate(editEventPrefab);
        newEvent.pointCube = eNote;
        // Behaviour is not assigned here, so Init is relied on to provide it before Behaviour.Init
        // is called.
        newEvent.Init();
        newEvent.Behaviour.Init(newEvent.belongs);
        newEvent.SetPosition();
        // Unlike InsertEventNote, this registers the event in both events and editObjects, and it
        // records no history and plays no sound.
        newEvent.SetValue(IsNoBar(newEvent));
        events.Add(newEvent);
        editObjects.Add(newEvent);
    }

    /// <summary>
    /// Deletes the event of the current mode's kind at z. Preview and boss timing events are
    /// refused with a log.
    /// </summary>
    void DeleteEventNote(int z)
    {
        int belongs = CurrentEventBelongs();
        if (belongs == Edit.BelongsCodes.BelongsCode520)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_EVENTDELETE, "Preview event");
            PlaySE(SoundEffect.Failed);
            return;
        }
        else if( belongs == Edit.BelongsCodes.BelongsCode510)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_EVENTDELETE, "Boss timing event");
            PlaySE(SoundEffect.Failed);
            return;
        }
        // Only the first match at that z is removed, and its history is built before Delete runs.
        // The delete sound plays even when nothing matched.
        if (events.Any(p => p.z == z && p.belongs == belongs))
        {
            Edit.Event evt = events.First(p => p.z == z && p.belongs == belongs);
            AddHistory(evt.CreateHistory(EditCommand.Delete));
            evt.Delete();
            events.Remove(evt);
            editObjects.Remove(evt);
        }
        PlaySE(SoundEffect.Delete);
    }

    void MoveEventNote(int z, int belongs)
    {
        // Takes the first event of that kind regardless of z.
        Edit.Event evt = events.FirstOrDefault(p => p.belongs == belongs);
        if (evt == null)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NOTFOUND, "Event", EditLog.ActionKind.DELETE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        int beforeZ = evt.z;
        // The event moves to Target.z, while the history delta uses z. Callers are expected to
        // pass z equal to Target.z. Example: 480 to 960 records AddZ 480.
        evt.SetZ(Target.z);
        evt.SetPosition();
        evt.SetValue(IsNoBar(evt));
        AddHistory(evt.CreateHistory(EditCommand.AddZ, z - beforeZ));
        PlaySE(SoundEffect.Insert);
    }
}
