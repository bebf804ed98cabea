/*
 * Builds lane geometry for the track editor. The static MakeNewField turns left and right lane
 * point lists into an ordered list of FieldSegment cross-sections: it samples each lane into world
 * positions, curved points in several steps and straight points as single positions, then pairs
 * the two sides by z. The instance methods edit the Edit.Point lists behind the lanes. Insert,
 * delete and curve toggles return or record history entries, set the isSelecting or endPointPlaced
 * flags for the side they touched, and rely on ReDrawCurrentField to re-sort the list, rebuild
 * cubes, child points and lane meshes for points flagged NeedsRedraw. AddBeforeMaxZ does the same
 * kind of insert for rails through modeRail and ReDrawCurrentRail.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Field : MonoBehaviour
{
    /// <summary>
    /// Produces the segment list in three stages: sample each lane into posListL and posListR,
    /// merge their distinct z values in ascending order, then emit one or two segments per z,
    /// padding with fixed segments before and after.
    /// </summary>
    public static List<FieldSegment> MakeNewField(
        List<JPoint0400> left,
        List<JPoint0400> right
    )
    {
        List<FieldSegment> dataElements = new List<FieldSegment>();
        // Two fixed unguarded segments, at z -192 and 0 and each spanning x -96 to 96, always come
        // before any lane-derived segment.
        dataElements.Add(new FieldSegment(-192, -96, 96, false, false, 0, 0, null));
        dataElements.Add(new FieldSegment(0, -96, 96, false, false, 0, 0, null));

        // 左右のレーンポイントを回して[曲線]の座標を作成したリストを作る
        List<Vector3> posListL = new List<Vector3>();
        List<Vector3> posListR = new List<Vector3>();
        for (int i = 0; i < left.Count; i++)
        {
            // A curve value of 2 or more marks a curved point; fin is how many t samples it gets.
            // For example, curve 4 gives fin 5, so t is 0, 0.25, 0.5, 0.75 and 1, and four
            // positions are kept.
            int fin = left[i].curve + 1;
            // A curved point reads left[i - 1] and left[i + 1], so it needs a neighbour on each
            // side in the list.
            if (fin > 2)
            {
                // 細かさを設定していたら細かさを見る
                if (KANGEKI.CURVE_FINENESS < 1)
                {
                    // The fineness factor only ever thins the samples and keeps them between 2 and
                    // 15. For example, fin 5 with fineness 0.5 becomes ceil(2.5) = 3, giving t 0,
                    // 0.5 and 1 and two kept positions.
                    fin = Mathf.Clamp(Mathf.CeilToInt(fin * KANGEKI.CURVE_FINENESS), 2, 15);
                }

                for (int j = 0; j < fin; j++)
                {
                    // t runs from 0 to 1 over the fin samples; the last sample is dropped because
                    // the next point supplies it.
                    Vector3 pos = CurvePoints(left[i - 1], left[i], left[i + 1], (float)j / (fin - 1));
                    if (j != fin - 1) posListL.Add(pos);
                }
            }
            else if (i != left.Count - 1 && left[i + 1].curve == 1)
            {
                // A straight point adds its own position only when the next point is also
                // straight. The last point, and a straight point followed by a curved one, add
                // nothing here.
                Vector3 pos = GetPosition(left[i].z, left[i].x);
                posListL.Add(pos);
            }
        }
        // Same sampling as the left loop, applied to the right lane.
        for (int i = 0; i < right.Count; i++)
        {
            int fin = right[i].curve + 1;
            if (fin > 2)
            {
                // 細かさを設定していたら細かさを見る
                if (KANGEKI.CURVE_FINENESS < 1)
                {
                    fin = Mathf.Clamp(Mathf.CeilToInt(fin * KANGEKI.CURVE_FINENESS), 2, 15);
                }

                for (int j = 0; j < fin; j++)
                {
                    Vector3 pos = CurvePoints(right[i - 1], right[i], right[i + 1], (float)j / (fin - 1));
                    if (j != fin - 1) posListR.Add(pos);
                }
            }
            else if (i != right.Count - 1 && right[i + 1].curve == 1)
            {
                Vector3 pos = GetPosition(right[i].z, right[i].x);
                posListR.Add(pos);
            }
        }

        // Zをセットしなおす
        List<float> zlist = new List<float>();
        // zlist gathers each z that appears in either lane once. The check uses exact float
        // equality, so nearly equal z values stay separate.
        foreach (var item in posListL)
        {
            if (!zlist.Contains(item.z)) zlist.Add(item.z);
        }
        foreach (var item in posListR)
        {
            if (!zlist.Contains(item.z)) zlist.Add(item.z);
        }
        bool guardL = false;
        bool guardR = false;
        float relativeL = 0;
        float relativeR = 0;
        // Walks z in ascending order. Guard and relativeX for each side come from the last point
        // in that side's list whose z is at or below the current z. Last throws if no point
        // qualifies, so each side needs a point at or below the smallest sampled z.
        foreach (var z in zlist.OrderBy(x => x))
        {
            guardL = left.Last(p => p.z <= z).guard;
            guardR = right.Last(p => p.z <= z).guard;
            relativeL = left.Last(p => p.z <= z).relativeX;
            relativeR = right.Last(p => p.z <= z).relativeX;

            // 左側データ
            if (posListL.Any(p => p.z == z))
            {
                // Cases are split by how many samples each side has at this z. One or two samples
                // produce one or two segments; three or more produce none.
                if (posListL.Count(p => p.z == z) == 1)
                {
                    // 右側データ
                    if (posListR.Any(p => p.z == z))
                    {
                        if (posListR.Count(p => p.z == z) == 1)
                        {
                            // The simple case: each side has exactly one sample at this z, so one
                            // segment joins them.
                            dataElements.Add(new FieldSegment(z, posListL.FirstOrDefault(p => p.z == z).x, posListR.FirstOrDefault(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                        }
                        else if (posListR.Count(p => p.z == z) == 2)
                        {
                            // Two right samples at one z give two segments at the same z. The
                            // single left x is paired first with the earlier right x, then with
                            // the later one.
                            dataElements.Add(new FieldSegment(z, posListL.FirstOrDefault(p => p.z == z).x, posListR.First(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                            dataElements.Add(new FieldSegment(z, posListL.FirstOrDefault(p => p.z == z).x, posListR.Last(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                        }
                    }
                    else // 右側が無ければ左の情報をもとにレールに対して垂直かつ接触する面を作る
                    {
                        // With no right sample at this z, GetXfromZ derives the right x from
                        // posListR at this z.
                        dataElements.Add(new FieldSegment(z, posListL.FirstOrDefault(p => p.z == z).x, GetXfromZ(z, posListR), guardL, guardR, relativeL, relativeR, null));
                    }
                }
                else if (posListL.Count(p => p.z == z) == 2)
                {
                    // 右側にデータ
                    if (posListR.Any(p => p.z == z))
                    {
                        if (posListR.Count(p => p.z == z) == 1)
                        {
                            dataElements.Add(new FieldSegment(z, posListL.First(p => p.z == z).x, posListR.FirstOrDefault(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                            dataElements.Add(new FieldSegment(z, posListL.Last(p => p.z == z).x, posListR.FirstOrDefault(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                        }
                        else if (posListR.Count(p => p.z == z) == 2)
                        {
                            // Two samples on each side are paired in order: first with first, and
                            // last with last.
                            dataElements.Add(new FieldSegment(z, posListL.First(p => p.z == z).x, posListR.First(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                            dataElements.Add(new FieldSegment(z, posListL.Last(p => p.z == z).x, posListR.Last(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                        }
                    }
                    else // 右側が無ければ左の情報をもとにレールに対して垂直かつ接触する面を作る
                    {
                        // Each of the two left samples gets its own segment. Both use the same x
                        // derived for the missing right side.
                        dataElements.Add(new FieldSegment(z, posListL.First(p => p.z == z).x, GetXfromZ(z, posListR), guardL, guardR, relativeL, relativeR, null));
                        dataElements.Add(new FieldSegment(z, posListL.Last(p => p.z == z).x, GetXfromZ(z, posListR), guardL, guardR, relativeL, relativeR, null));
                    }
                }
            }
            // 右側データ
            else if (posListR.Any(p => p.z == z))
            {
                // Only the right lane has samples at this z, so the left x is derived from
                // posListL through GetXfromZ.
                if (posListR.Count(p => p.z == z) == 1)
                {
                    // 左側が無ければ右の情報をもとにレールに対して垂直かつ接触する面を作る
                    dataElements.Add(new FieldSegment(z, GetXfromZ(z, posListL), posListR.FirstOrDefault(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                }
                else if (posListR.Count(p => p.z == z) == 2)
                {
                    // 左側が無ければ右の情報をもとにレールに対して垂直かつ接触する面を作る
                    dataElements.Add(new FieldSegment(z, GetXfromZ(z, posListL), posListR.First(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                    dataElements.Add(new FieldSegment(z, GetXfromZ(z, posListL), posListR.Last(p => p.z == z).x, guardL, guardR, relativeL, relativeR, null));
                }
            }
            else
            {
                Debug.Log("l-0,r-0");
            }
        }

        // Closes the field with one more unguarded -96..96 segment. It goes at MAX_FIELD_Z if the
        // last segment's Start2 is below that value, otherwise 192 past it. For example, with
        // Start2 at 500 and MAX_FIELD_Z at 400, the segment is added at 692.
        if (dataElements.Last().Start2 < MAX_FIELD_Z)
        {
            dataElements.Add(new FieldSegment(MAX_FIELD_Z, -96, 96, false, false, 0, 0, null));
        }
        else
        {
            dataElements.Add(new FieldSegment(dataElements.Last().Start2 + 192, -96, 96, false, false, 0, 0, null));
        }

        return dataElements;
    }
    /// <summary>
    /// Side chooses the list: CENTER uses whichever list CurrentFieldPoints returns, LEFT and RIGHT
    /// name one directly. Any other string leaves an empty list, and points.Last() below would then
    /// throw.
    /// </summary>
    private void ReDrawCurrentField(string side = "CENTER")
    {
        List<Edit.Point> points = new List<Edit.Point>();
        if (side == "CENTER")
        {
            points = CurrentFieldPoints();
        }
        else if (side == "LEFT")
        {
            points = leftPoints;
        }
        else if (side == "RIGHT")
        {
            points = rightPoints;
        }

        // cnt is read before any re-sort. Sorting keeps the same number of points, so cnt stays
        // valid.
        int cnt = points.Count;
        // いったんlistにして突入順で並び変え
        for (int i = 0; i < cnt - 1; i++)
        {
            // At the first adjacent pair out of z order, the point is updated and the whole list
            // is re-sorted once. The break is enough because a full sort fixes every pair.
            if (points[i].GetZ() > points[i + 1].GetZ())
            {
                points[i].Update(true);

                // OrderBy(...).ToList() makes a new list, so it is stored back into leftPoints or
                // rightPoints. Otherwise the field would keep the unsorted order.
                points = points.OrderBy(p => p.GetZ()).ToList();
                if (side == "CENTER")
                {
                    if (editUI.ModeFieldLeft())
                    {
                        leftPoints = points;
                        points = leftPoints;
                    }
                    else
                    {
                        rightPoints = points;
                        points = rightPoints;
                    }
                }
                else if (side == "LEFT")
                {
                    leftPoints = points;
                    points = leftPoints;
                }
                else if (side == "RIGHT")
                {
                    rightPoints = points;
                    points = rightPoints;
                }
                break;
            }
        }

        // レーンの書き換え
        bool anchor = points.Any(p => p.guard);
        // The loop stops before the last point. The last point's cube is handled after the loop.
        for (int i = 0; i < cnt - 1; i++)
        {
            // When any point in the list is a guard, every point is updated. A curved point
            // followed by another curved point is forced straight, so no two curved points stay
            // adjacent.
            if (anchor)
            {
                points[i].Update();
                if (points[i].curve != 1 && i != cnt - 1 && points[i + 1].curve != 1)
                {
                    points[i].SetCurve(1);
                }
            }

            // Only points flagged NeedsRedraw get their cube, child point and lane rebuilt. The
            // flag is cleared at the end of this branch.
            if (points[i].NeedsRedraw)
            {
                // 最初
                if (i == 0)
                {
                    // The first point is pinned to z 0, and its pending x offset dropped, whenever it is redrawn.
                    points[i].z = 0;
                    points[i].offsetX = 0;
                }

                // オブジェクトが無かったら生成する
                if (points[i].pointCube == null)
                {
                    // Straight points use pointPrefab and curved points use curvePrefab.
                    // isCurveCube records which one was used, so a later curve toggle can be
                    // detected.
                    if (points[i].curve == 1)
                    {
                        points[i].isCurveCube = false;
                        points[i].CreatePointCube(pointPrefab);
                    }
                    else
                    {
                        points[i].isCurveCube = true;
                        points[i].CreatePointCube(curvePrefab);
                    }
                    points[i].SetPointColor(GetPointColor(points[i].belongs));
                    points[i].Scale(currentPointScale);
                    points[i].lastGuard = points[i].guard;
                }
                else
                {
                    // 曲線かつ今は[1]なら作り直し
                    if (points[i].curve == 1 && points[i].isCurveCube)
                    {
                        // The cube is rebuilt only when the curve state no longer matches the
                        // prefab in use. Colour, scale and lastGuard are reapplied because the new
                        // cube starts fresh.
                        points[i].isCurveCube = false;
                        points[i].CreatePointCube(pointPrefab);
                        points[i].SetPointColor(GetPointColor(points[i].belongs));
                        points[i].Scale(currentPointScale);
                        points[i].lastGuard = points[i].guard;
                    }
                    else if (points[i].curve != 1 && !points[i].isCurveCube)
                    {
                        points[i].isCurveCube = true;
                        points[i].CreatePointCube(curvePrefab);
                        points[i].SetPointColor(GetPointColor(points[i].belongs));
                        points[i].Scale(currentPointScale);
                        points[i].lastGuard = points[i].guard;
                    }
                    else if ((points[i].guard && !points[i].lastGuard)
                        || (!points[i].guard && points[i].lastGuard)
                        )
                    {
                        // When only the guard flag changed since the last colouring, the colour is
                        // refreshed without rebuilding the cube. lastGuard stores the guard value
                        // that colour reflects.
                        points[i].SetPointColor(GetPointColor(points[i].belongs));
                        points[i].lastGuard = points[i].guard;
                    }
                }

                // 位置は必ず入れている
                points[i].PositionPointCube();

                // Deactivates the point when a left or right field mode is active but both-sides
                // mode is not, and the pending isSelecting or endPointPlaced flag belongs to the
                // side other than the current mode.
                if ((isSelecting && !editUI.ModeFieldLeft())
                    || (endPointPlaced && !editUI.ModeFieldRight()))
                {
                    if (editUI.ModeFieldLeft() || editUI.ModeFieldRight())
                    {
                        if (!editUI.ModeBothSide())
                            points[i].Activate(false);
                    }
                }

                // 現状をみて左右のファールを作り直す
                if (points[i].relativeX != 0)
                {
                    // A nonzero relativeX keeps one child point at the same z, offset by relativeX
                    // in x. It is created on first need and moved afterwards. Only ChildPoints[0]
                    // is maintained.
                    if (points[i].ChildPoints.Count == 0)
                    {
                        Edit.Point added = new Edit.Point(points[i].z, points[i].x + points[i].relativeX, points[i].guard, points[i].line, 1, 1, 0, 0);
                        added.CreatePointCube(curvePrefab);
                        added.PositionPointCube();
                        points[i].ChildPoints.Add(added);
                    }
                    else if (points[i].ChildPoints.Count == 1)
                    {
                        points[i].ChildPoints[0].SetZ(points[i].GetZ());
                        // x 移設
                        points[i].ChildPoints[0].SetX(points[i].GetX() + points[i].relativeX);
                        points[i].ChildPoints[0].PositionPointCube();
                    }
                }
                else if (points[i].ChildPoints.Count != 0)
                {
                    // With relativeX back to 0, the child cube is deleted and the list is emptied,
                    // so the next nonzero value creates a fresh child.
                    points[i].ChildPoints[0].Delete();
                    points[i].ChildPoints.Clear();
                }

                // 曲線の連続を調整するための細かさを決める要素を生成
                if (points[i].curve != 1 && i != 0 && i != cnt - 1)
                {
                    // z=0ではなく、曲線の長さからいい感じに曲線をスケールさせたい
                    int zz = points[i + 1].z - points[i - 1].z;
                    // An interior curved point's curve value is recomputed from the span between
                    // its neighbours, using integer quarters, clamped to at least 5 and at most
                    // MAX_FIELD_X. For example, neighbours 40 apart in z and 20 apart in x give 10
                    // + 5 = 15.
                    int xx = Mathf.Abs(points[i + 1].x - points[i - 1].x);
                    points[i].curve = Mathf.Clamp(zz / 4 + xx / 4, 5, MAX_FIELD_X);
                }

                // ラインの書き換え
                if (i != cnt - 1 && points[i + 1].curve != 1)
                {
                    // When the next point is curved, only that point is updated and no straight
                    // lane is drawn from here.
                    points[i + 1].Update();
                }
                else if (i > 0)
                {
                    // The straight lane to the next point is drawn with the previous point passed
                    // in as well.
                    points[i].DrawOneFieldLane(points[i + 1], points[i - 1], GetLaneMaterial(points[i]), Color.white);
                }
                else // 指定サイドのレーンが1点だけの時 but never come
                {
                    points[i].DrawOneFieldLane(points[i + 1], points[i + 1], GetLaneMaterial(points[i]), Color.white);
                }
                points[i].NeedsRedraw = false;
            }
            else if (i != cnt - 1 && points[i + 1].NeedsRedraw)
            {
                // This point is clean but its successor changed. The lane into a curved successor
                // is removed, and a straight one is redrawn.
                if (points[i + 1].curve != 1)
                {
                    points[i].DeleteLane();
                }
                else if (i > 0)
                {
                    points[i].DrawOneFieldLane(points[i + 1], points[i - 1], GetLaneMaterial(points[i]), Color.white);
                }
                else // 指定サイドのレーンが1点だけの時 but never come
                {
                    points[i].DrawOneFieldLane(points[i + 1], points[i + 1], GetLaneMaterial(points[i]), Color.white);
                }
            }
        }

        // 末端判定
        if (!points.Last().pointCube)
        {
            // The loop never visits the last point, so its cube is created here if it has none.
            // The Unity object check also treats a destroyed cube as missing.
            points.Last().CreatePointCube(pointPrefab);
        }

        // リスト書き換えているので最初に戻す
        foreach (var item in points.Where(p => p.IsSelected))
        {
            // Selected points get Update(false) after the list may have been replaced by sorting.
            item.Update(false);
        }

        // CENTER redraws finish with CurrentRedrawField(false); LEFT and RIGHT calls stop here.
        if (side == "CENTER") CurrentRedrawField(false);
    }
    /// <summary>
    /// Guard points take the left or right lane material by belongs code. Non-guard points, and
    /// guard points with any other code, get laneMaterial.
    /// </summary>
    private Material GetLaneMaterial(Edit.Point point)
    {
        if (point.guard)
        {
            if (point.belongs == Edit.BelongsCodes.BelongsCode100)
            {
                return laneLeftMaterial;
            }
            else if (point.belongs == Edit.BelongsCodes.BelongsCode101)
            {
                return laneRightMaterial;
            }
        }
        return laneMaterial;
    }

    /// <summary>
    /// Maps editor coordinates to world space: x stays as given, y defaults to 1, and z is
    /// multiplied by KANGEKI.EDIT_ZZ. The float overload does the same.
    /// </summary>
    public static Vector3 GetPosition(int z, int x = 0, int y = 1)
    {
        return new Vector3(x, y, (z * KANGEKI.EDIT_ZZ));
    }
    public static Vector3 GetPosition(float z, float x, float y = 1)
    {
        return new Vector3(x, y, (z * KANGEKI.EDIT_ZZ));
    }

    /// <summary>
    /// Inserts a new straight point into the current side and, in both-sides mode, a mirrored one
    /// on the other side. All created entries go into one AddHistories call, followed by a redraw.
    /// </summary>
    private void InsertFieldPoint(int z, int x)
    {
        if (z == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_MINUSZ, "Point", EditLog.ActionKind.INSERT);
            PlaySE(SoundEffect.Failed);
            return;
        }

        List<Edit.Point> points = CurrentFieldPoints();
        // index=0にはなりえない
        int index = points.FindIndex(p => p.GetZ() > z);
        // The new point goes before the first point with a greater z. For example, with points at
        // 0, 50 and 100, z 70 goes at index 2, and z 50 also lands after the existing 50. A z past
        // the last point finds -1, and a negative z finds 0; both are rejected.
        if (index < 1 || points.Count - 1 < index)
        {
            PlaySE(SoundEffect.Failed);
            return;
        }

        // The new point is straight (curve 1). Its guard flag comes from the UI mode, and its
        // belongs code marks it as left or right.
        Edit.Point first = new Edit.Point(z, x, editUI.ModeFieldGard(), true, 1, 1, 0, editUI.ModeFieldLeft() ? Edit.BelongsCodes.BelongsCode100 : Edit.BelongsCodes.BelongsCode101);
        points.Insert(index, first);
        editObjects.Add(first);

        List<TeamEntry> hlist = new List<TeamEntry>();
        hlist.Add(first.CreateHistory(EditCommand.Create, 0, 0, false, 0));

        // 2つ同時に突っ込む
        if (editUI.ModeBothSide())
        {
            // The mirrored point is only added when the other side has no point at exactly this z.
            List<Edit.Point> another = AnotherFieldPoints();
            if (!another.Any(p => p.GetZ() == z))
            {
                // The other side's point is offset by four times the configured side distance: to
                // larger x when editing left, to smaller x when editing right. For example, a
                // distance of 10 places it at x + 40 from the left side.
                int arb = editUI.GetConSideDistance() * 4;
                arb = editUI.ModeFieldLeft() ? arb : -arb;
                Edit.Point second = new Edit.Point(z, x + arb, editUI.ModeFieldGard(), true, 1, 1, 0, first.MirrorBelongs());
                int index2 = another.FindIndex(p => p.GetZ() > z);
                another.Insert(index2, second);
                editObjects.Add(second);
                hlist.Add(second.CreateHistory(EditCommand.Create, 0, 0, false, 0));
                AnotherRedrawField(true);
            }
        }

        AddHistories(hlist);
        CurrentRedrawField(true);

        PlaySE(SoundEffect.Insert);
    }
    /// <summary>
    /// Unlike the coordinate overload, this only accepts z strictly between 0 and MAX_FIELD_Z. It
    /// inserts the given point and returns its Create history, leaving recording and redrawing to
    /// the caller. It returns null on rejection.
    /// </summary>
    private TeamEntry InsertFieldPoint(Edit.Point target)
    {
        if (target.z <= 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_MINUSZ, "Point", EditLog.ActionKind.INSERT);
            PlaySE(SoundEffect.Failed);
            return null;
        }
        else if (MAX_FIELD_Z <= target.z)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_LIMITZ, "Point", MAX_FIELD_Z, EditLog.ActionKind.INSERT);
            PlaySE(SoundEffect.Failed);
            return null;
        }

        // Belongs is overwritten to match the current side mode, whatever the incoming point
        // carried.
        target.belongs = editUI.ModeFieldLeft() ? Edit.BelongsCodes.BelongsCode100 : Edit.BelongsCodes.BelongsCode101;

        List<Edit.Point> points = CurrentFieldPoints();
        // index=0にはなりえない
        int index = points.FindIndex(p => p.GetZ() > target.z);
        points.Insert(index, target);
        editObjects.Add(target);

        PlaySE(SoundEffect.Insert);

        return target.CreateHistory(EditCommand.Create, 0, 0, false, 0);
    }
    /// <summary>
    /// Deletes an interior point from the list its belongs code selects. It returns null for a
    /// point at z 0, an empty list for the first or last point, and otherwise the ToggleCurve and
    /// Delete history entries.
    /// </summary>
    private List<TeamEntry> DeleteFieldPoint(Edit.Point target)
    {
        // 指定座標0は消せない、
        if (target.z == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_ZZERO, "Point", EditLog.ActionKind.DELETE);
            PlaySE(SoundEffect.Failed);
            return null;
        }

        List<TeamEntry> eh = new List<TeamEntry>();
        List<Edit.Point> points = DoPoints(target.belongs);
        int index = (points.IndexOf(target));

        // firstとlastは消すことができない
        if (0 < index && index < points.Count - 1)
        {
            // A curved successor is straightened first and its toggle is recorded, because a
            // curved point needs a neighbour on each side and this deletion changes them.
            if (points[index + 1].curve != 1)
            {
                points[index + 1].SetCurve(1);
                eh.Add(points[index + 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, 0));
            }
            if (points[index].IsSelected) UnSelectPoint(points[index]);
            eh.Add(points[index].CreateHistory(EditCommand.Delete, 0, 0, false, 0));

            // この行に入る前にdeleteのundoを突っ込んでおかなきゃだめ
            points[index].Delete();
            // The previous point is updated because its lane now leads to a different next point.
            points[index - 1].Update();
            // Removal from editObjects uses points[index] before RemoveAt shifts the list.
            editObjects.Remove(points[index]);


            points.RemoveAt(index);

            // Sets the side flag that ReDrawCurrentField uses to decide whether to deactivate
            // points.
            if (target.belongs == Edit.BelongsCodes.BelongsCode100)
                isSelecting = true;
            else if (target.belongs == Edit.BelongsCodes.BelongsCode101)
                endPointPlaced = true;

            PlaySE(SoundEffect.Delete);
        }

        return eh;
    }
    /// <summary>
    /// Toggles a point between straight and curved, keeping its neighbours straight. The returned
    /// list holds every ToggleCurve history entry it caused, and is empty on rejection.
    /// </summary>
    private List<TeamEntry> CurveFieldPoint(Edit.Point point)
    {
        List<Edit.Point> points = DoPoints(point.belongs);
        // Only indices 1 through Count - 3 are accepted; a point not in the list gives -1 and is
        // rejected too. For example, with 5 points only indices 1 and 2 can be toggled.
        int index = (points.IndexOf(point));

        // firstとlastは消すことができない
        if (index <= 0 || index >= points.Count - 2)
        {
            PrintLog(EditLog.MessageKey.CURVE_FAILED_EDGE, "Point");
            PlaySE(SoundEffect.Failed);
            return new List<TeamEntry>();  // 出て行け～
        }
        Debug.Log(string.Format("point.z[{0}] index[{1}]", point.z, index));

        List<TeamEntry> ehlist = new List<TeamEntry>();
        // 曲線に切り替え
        if (point.curve == 1)
        {
            // Straight becomes curve 5. Each curved neighbour is forced straight and its toggle is
            // recorded. Neighbours that were already straight only get Update.
            point.SetCurve(5);
            ehlist.Add(point.CreateHistory(EditCommand.ToggleCurve, 0, 0, true, 0));
            // 1なら1スルーを1にする
            if (points[index - 1].curve != 1)
            {
                points[index - 1].SetCurve(1);
                ehlist.Add(points[index - 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, 0));
            }
            else
            {
                points[index - 1].Update();
            }
            if (points[index + 1].curve != 1)
            {
                points[index + 1].SetCurve(1);
                ehlist.Add(points[index + 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false, 0));
            }
            else
            {
                points[index + 1].Update();
            }
        }
        else
        {
            // Curved goes straight to 1 with no change to the neighbours.
            point.SetCurve(1);
            ehlist.Add(point.CreateHistory(EditCommand.ToggleCurve, 0, 0, false, 0));
        }

        if (point.belongs == Edit.BelongsCodes.BelongsCode100)
            isSelecting = true;
        else if (point.belongs == Edit.BelongsCodes.BelongsCode101)
            endPointPlaced = true;

        PlaySE(SoundEffect.Curve);

        return ehlist;
    }
    /// <summary>
    /// Steps a curve value through the cycle 1, 5, 2, 4, 0 and back to 1. Any value outside the
    /// cycle maps to 0.
    /// </summary>
    private int GetNextCurve(int current)
    {
        switch (current)
        {
            case 0: return 1;
            case 1: return 5;
            case 2: return 4;
            case 4: return 0;
            case 5: return 2;
            default: return 0;
        }
    }

    /// <summary>
    /// Adds a point at MAX_FIELD_Z - 1 just before the last point of every rail, then redraws each
    /// rail. Each rail list must already hold at least one point.
    /// </summary>
    public void AddBeforeMaxZ()
    {
        for (int i = 0; i < RAILS; i++)
        {
            int edgeIndex = railPoints[i].Count - 1;
            // Inserting at Count - 1 keeps the existing end point last.
            railPoints[i].Insert(edgeIndex, new Edit.Point(MAX_FIELD_Z - 1, 0, false, true, 1, 1, 0, 0));
        }
        for (int i = 0; i < RAILS; i++)
        {
            // ReDrawCurrentRail works on the rail selected by modeRail, so modeRail is set before
            // each call.
            modeRail = i;
            ReDrawCurrentRail();
        }
        // modeRail is reset to -1 once all rails are redrawn.
        modeRail = -1;
    }
}
