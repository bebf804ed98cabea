/*
 * Edits the rails held in railPoints. Each rail is a z-ordered list of Edit.Point chosen by
 * modeRail, and each point's belongs holds its rail index plus BelongsCode200. Curve toggling,
 * deletion and insertion change these lists and editObjects, produce TeamEntry histories, and set
 * railEnabled for each rail they touch. In three-rail mode an edit is mirrored onto the other
 * rails of the group of three, offset in x by four times the connection distance.
 * ReDrawCurrentRail later re-sorts the rail, rebuilds point cubes and lanes through DrawOneLane,
 * refreshes railMeshVertices, clears railEnabled and moves notes near changed curves; the
 * remaining helpers pick rail lists by modeRail and art rails by modeArt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPS.Obfuscator.Attribute;
using UnityEngine;

public partial class Field
{
    // 補助レーンを作る点か判定
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<TeamEntry> CurveRailPoint(Edit.Point target)
    {
        // Toggles the helper-lane state of a point and returns the histories of every change, or
        // null on failure. The last point of the rail has no following segment, so it is refused
        // with a log message and the failed sound.
        int index = CurrentRailPoints().IndexOf(target);
        if (index == CurrentRailPoints().Count - 1)
        {
            PrintLog(EditLog.MessageKey.CURVE_FAILED_EDGE, "Point");
            PlaySE(SoundEffect.Failed);
            return null;
        }

        List<TeamEntry> histories = new List<TeamEntry>();
        Edit.Point nowPoint = CurrentRailPoints()[index];
        // 終端
        if (nowPoint.z == 0)
        {
            // A point at z 0 only has its line flag flipped, because the cases below read the
            // previous point, which the start point lacks.
            nowPoint.ToggleLine();
            histories.Add(nowPoint.CreateHistory(EditCommand.ToggleLine, 0, 0, nowPoint.line));
            railEnabled[modeRail] = true;
            PlaySE(SoundEffect.Curve);
            return histories;
        }
        Edit.Point nextPoint = CurrentRailPoints()[index + 1];
        Edit.Point prevPoint = CurrentRailPoints()[index - 1];

        // Three states are handled. Line on and straight removes the lane, line off and straight
        // creates a curved lane, and line on and curved goes back to straight. A point with line
        // off and a curve other than 1 changes nothing, yet the rail is still flagged and the
        // curve sound plays with an empty history list.
        if (nowPoint.line && nowPoint.curve == 1)
        {
            // 補助レーン消す
            if (nextPoint.curve != 1)
            {
                // The following point is reset to straight before this point's line is switched
                // off, and each change is recorded so it can be reverted.
                nextPoint.SetCurve(1);
                histories.Add(nextPoint.CreateHistory(EditCommand.ToggleCurve, 0, 0, false));
            }
            nowPoint.SetLine(false);
            histories.Add(nowPoint.CreateHistory(EditCommand.ToggleLine, 0, 0, false));
        }
        else if (!nowPoint.line && nowPoint.curve == 1)
        {
            // 補助レーン作る
            if (prevPoint.curve != 1)
            {
                // The previous point is made straight, matching ReDrawCurrentRail, which turns the
                // earlier of two neighbouring curve points straight. This point then gets its line
                // and curve 5, the lower bound of the automatic curve calculation.
                prevPoint.SetCurve(1);
                histories.Add(prevPoint.CreateHistory(EditCommand.ToggleCurve, 0, 0, false));
            }
            nowPoint.SetLine(true);
            histories.Add(nowPoint.CreateHistory(EditCommand.ToggleLine, 0, 0, true));
            nowPoint.SetCurve(5);
            histories.Add(nowPoint.CreateHistory(EditCommand.ToggleCurve, 0, 0, true));

        }
        else if (nowPoint.line && nowPoint.curve != 1)
        {
            // SetLine(true) leaves the line on; only the curve returns to 1, so the point draws a
            // straight segment again.
            nowPoint.SetLine(true);
            histories.Add(nowPoint.CreateHistory(EditCommand.ToggleLine, 0, 0, true));
            nowPoint.SetCurve(1);
            histories.Add(nowPoint.CreateHistory(EditCommand.ToggleCurve, 0, 0, false));
        }



        // Flagging the rail makes GetReDrawRail report that the current rail needs redrawing.
        railEnabled[modeRail] = true;
        PlaySE(SoundEffect.Curve);
        return histories;
    }

    // 折れ点削除
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<TeamEntry> DeleteRailPoint(Edit.Point target)
    {
        // Deletes a middle point of the rail named by target.belongs, which need not be the
        // current rail. The first and last points are kept and an empty list is returned for them.
        List<TeamEntry> histories = new List<TeamEntry>();
        List<Edit.Point> rails = DoPoints(target.belongs);
        // 間の線も届しないといけない
        int index = rails.IndexOf(target);


        // For a five-point rail only indexes 1 to 3 pass; a target not in the list gives -1 and
        // nothing happens.
        if ((0 < index) && (index < rails.Count - 1))
        {
            Edit.Point nextPoint = rails[index + 1];
            // 補助レーン消す
            if (nextPoint.curve != 1 && !nextPoint.IsSelected)
            {
                // The following point is reset to straight unless it is selected, and that reset
                // is recorded before the delete entry.
                nextPoint.SetCurve(1);
                histories.Add(nextPoint.CreateHistory(EditCommand.ToggleCurve, 0, 0, false));
            }


            // The delete history is captured before Delete runs. The previous point is then
            // updated because its segment now leads to the former following point.
            histories.Add(target.CreateHistory(EditCommand.Delete));
            target.Delete();
            rails[index - 1].Update();
            rails.RemoveAt(index);
            editObjects.Remove(target);
            // belongs minus BelongsCode200 gives the rail index, so the flag lands on the target's
            // own rail even when it is not the current one.
            railEnabled[target.belongs - Edit.BelongsCodes.BelongsCode200] = true;

            PlaySE(SoundEffect.Delete);

            // pointSelecting is cleared once no edit object remains selected.
            if (!editObjects.Any(p => p.IsSelected)) pointSelecting = false;

        }

        return histories;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<TeamEntry> DeleteClickRailPoint(Edit.Point target)
    {
        // Handles a delete click. The start point at z 0 can't be deleted. When no rail is chosen
        // (modeRail -1), the target's rail is used for this call and -1 is restored at the end.
        if (target.z == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_ZZERO, "Point", EditLog.ActionKind.DELETE);
            PlaySE(SoundEffect.Failed);
            return null;
        }

        bool noRail = modeRail == -1;

        List<TeamEntry> histories = new List<TeamEntry>();
        if (noRail)
        {
            modeRail = target.belongs - Edit.BelongsCodes.BelongsCode200;
        }

        // In three-rail mode the alpha and beta rails are searched first for the last point with
        // the target's z and x. When none matches, IndexOf receives null, returns -1, and that
        // rail is left alone.
        if (editUI.Mode3Rails())
        {
            int i = modeRail;
            List<Edit.Point> alpha = AlphaRailPoints();
            List<Edit.Point> beta = BetaRailPoints();
            if (alpha.Any(p => p.GetZ() == target.GetZ()))
            {
                int index = alpha.IndexOf(alpha.LastOrDefault(p => p.GetZ() == target.GetZ() && p.GetX() == target.GetX()));
                if (0 < index && index < alpha.Count - 1)
                {
                    // 補助レーン消す
                    if (alpha[index + 1].curve != 1)
                    {
                        alpha[index + 1].SetCurve(1);
                        histories.Add(alpha[index + 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false));
                    }

                    // Points are unselected before deletion, as in the current-rail path below.
                    if (alpha[index].IsSelected) UnSelectPoint(alpha[index]);

                    histories.Add(alpha[index].CreateHistory(EditCommand.Delete));
                    alpha[index].Delete();
                    alpha[index - 1].Update();
                    // editObjects.Remove runs before RemoveAt so that alpha[index] still refers to
                    // the deleted point.
                    editObjects.Remove(alpha[index]);
                    alpha.RemoveAt(index);
                    // The flags use GetModeRailAlpha and GetModeRailBeta, not modeRail, since
                    // those are the rails whose lists changed.
                    railEnabled[GetModeRailAlpha()] = true;
                }
            }

            if (beta.Any(p => p.GetZ() == target.GetZ()))
            {
                int index = beta.IndexOf(beta.LastOrDefault(p => p.GetZ() == target.GetZ() && p.GetX() == target.GetX()));
                if (0 < index && index < beta.Count - 1)
                {
                    // 補助レーン消す
                    if (beta[index + 1].curve != 1)
                    {
                        beta[index + 1].SetCurve(1);
                        histories.Add(beta[index + 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false));
                    }

                    if (beta[index].IsSelected) UnSelectPoint(beta[index]);

                    histories.Add(beta[index].CreateHistory(EditCommand.Delete));
                    beta[index].Delete();
                    beta[index - 1].Update();
                    editObjects.Remove(beta[index]);
                    beta.RemoveAt(index);
                    railEnabled[GetModeRailBeta()] = true;
                }
            }
            modeRail = i;
        }

        // 間の線も届しないといけない
        int index2 = CurrentRailPoints().IndexOf(target);


        // Same middle-point rule as DeleteRailPoint, applied to the current rail, where the target
        // is looked up by reference.
        if ((0 < index2) && (index2 < CurrentRailPoints().Count - 1))
        {
            if (CurrentRailPoints()[index2 + 1].curve != 1)
            {
                CurrentRailPoints()[index2 + 1].SetCurve(1);
                histories.Add(CurrentRailPoints()[index2 + 1].CreateHistory(EditCommand.ToggleCurve, 0, 0, false));
            }

            // 削除前に選択解除
            if (target.IsSelected) UnSelectPoint(target);

            histories.Add(target.CreateHistory(EditCommand.Delete));
            target.Delete();
            CurrentRailPoints()[index2 - 1].Update();
            // The target is removed from the list by reference here, while the alpha and beta
            // paths remove by index.
            CurrentRailPoints().Remove(target);
            editObjects.Remove(target);
            railEnabled[modeRail] = true;
            PlaySE(SoundEffect.Delete);
        }

        // レーン指定した場合は削除後に解除
        if (noRail)
        {
            modeRail = -1;
        }

        return histories;
    }

    // 折れ点挿入(クリック位置)
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void InsertRailPoint(int z, int x)
    {
        // Inserts a new point at the clicked z and x and records the histories itself through
        // AddHistories, instead of returning them. z 0 is refused because the start point sits
        // there.
        if (z == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_ZZERO, "Point", EditLog.ActionKind.INSERT);
            PlaySE(SoundEffect.Failed);
            return;
        }

        bool railInvi = editUI.ModeRailInvisible();
        // RI becomes the new point's y. A negative y makes DrawOneLane use GetRailColor's 0.2
        // alpha, which happens in rail-invisible mode and always for rails 24 and 25.
        int RI = railInvi ? -1 : 1;
        if (modeRail == 24 || modeRail == 25) RI = -1;

        List<TeamEntry> histories = new List<TeamEntry>();
        // In three-rail mode a point goes into each of the three rails of the group, allowed only
        // while none of them already holds two points at this z.
        if (CanInsert3Rails(z))
        {
            int i = modeRail;
            int c3 = editUI.GetConDistance() * 4;
            int x2 = x;
            for (int h = 0; h < 3; h++)
            {
                // x is taken as the position on the current rail, and the other slots are offset
                // by c3 each. Example: connection distance 2 gives c3 8; with modeRail 4 (slot 1)
                // and x 20, slots 0, 1 and 2 get x 12, 20 and 28.
                x2 = x + c3 * h - c3 * (i % 3);
                // modeRail is switched to each slot so that CurrentRailPoints and belongs target
                // that rail; it is restored from i after the loop.
                modeRail = modeRail - modeRail % 3 + h;
                // Inserting before the first point with a greater z keeps the list ordered by z
                // and places the new point after any point already at this z.
                int index3 = CurrentRailPoints().IndexOf(CurrentRailPoints().FirstOrDefault(p => p.GetZ() > z));
                // New points start with guard off, line on, curve 1 (straight) and relativeX 0.
                Edit.Point newPoint = new Edit.Point(z, x2, false, true, 1, RI, 0, modeRail + Edit.BelongsCodes.BelongsCode200);
                CurrentRailPoints().Insert(index3, newPoint);
                editObjects.Add(newPoint);
                railEnabled[modeRail] = true;
                histories.Add(newPoint.CreateHistory(EditCommand.Create));
            }
            modeRail = i;
            // All three creations go into one AddHistories call, and this path plays no insert
            // sound.
            AddHistories(histories);
            return;
        }
        else if (editUI.Mode3Rails())
        {
            // Three-rail mode whose group already has two points at this z ends with only the
            // failed sound and no log message.
            PlaySE(SoundEffect.Failed);
            return;
        }
        List<Edit.Point> rails = CurrentRailPoints();
        int index = CurrentRailPoints().IndexOf(CurrentRailPoints().FirstOrDefault(p => p.GetZ() > z));

        {
            Edit.Point newPoint = new Edit.Point(z, x, false, true, 1, RI, 0, modeRail + Edit.BelongsCodes.BelongsCode200);
            CurrentRailPoints().Insert(index, newPoint);
            editObjects.Add(newPoint);
            histories.Add(newPoint.CreateHistory(EditCommand.Create));
            AddHistories(histories);
            railEnabled[modeRail] = true;
            PlaySE(SoundEffect.Insert);
        }
    }


    // 折れ点挿入(クリックした折れ点の位置 + 1)
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<TeamEntry> InsertRailPoint(Edit.Point target)
    {
        // Inserts the given point object itself, not a copy, into the current rail and returns the
        // histories for the caller to record. Points at z 0 or below, or at MAX_FIELD_Z or beyond,
        // are refused with a log message.
        if (target.z <= 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_MINUSZ, "Point", EditLog.ActionKind.INSERT);
            PlaySE(SoundEffect.Failed);
            return null;
        }
        if (MAX_FIELD_Z <= target.z)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_LIMITZ, "Point", MAX_FIELD_Z, EditLog.ActionKind.INSERT);
            PlaySE(SoundEffect.Failed);
            return null;
        }

        List<TeamEntry> histories = new List<TeamEntry>();

        List<Edit.Point> rails = CurrentRailPoints();
        // FindIndex picks the first point further along z, so the target lands after any point at
        // an equal z.
        int index = rails.FindIndex(p => p.GetZ() > target.GetZ());


        // belongs is overwritten so the point joins the current rail, whatever rail it came from.
        target.belongs = modeRail + Edit.BelongsCodes.BelongsCode200;
        rails.Insert(index, target);
        editObjects.Add(target);
        histories.Add(target.CreateHistory(EditCommand.Create));
        railEnabled[modeRail] = true;

        if (editUI.Mode3Rails())
        {
            int c3 = editUI.GetConDistance() * 4;

            List<Edit.Point> alpha = AlphaRailPoints();
            List<Edit.Point> beta = BetaRailPoints();
            // Alpha and beta each get a copy only while they hold fewer than two points at this z.
            // The copy keeps every field of target except x and belongs. Example: c3 8, modeRail 3
            // and alpha rail 4 place the copy at target.x + 8.
            if (alpha.Count(p => p.GetZ() == target.GetZ()) < 2)
            {
                int index2 = alpha.FindIndex(p => p.GetZ() > target.GetZ());
                Edit.Point newPoint = new Edit.Point(target.z, target.x + c3 * (GetModeRailAlpha() - modeRail), target.guard, target.line, target.curve, target.y, target.relativeX, GetModeRailAlpha() + Edit.BelongsCodes.BelongsCode200);
                alpha.Insert(index2, newPoint);
                editObjects.Add(newPoint);
                histories.Add(newPoint.CreateHistory(EditCommand.Create));

                railEnabled[GetModeRailAlpha()] = true;
                // Copies are also appended to copiedPoints, a list shared with other code that
                // this method only adds to.
                copiedPoints.Add(newPoint);
            }
            if (beta.Count(p => p.GetZ() == target.GetZ()) < 2)
            {
                int index2 = beta.FindIndex(p => p.GetZ() > target.GetZ());
                Edit.Point newPoint = new Edit.Point(target.z, target.x + c3 * (GetModeRailBeta() - modeRail), target.guard, target.line, target.curve, target.y, target.relativeX, GetModeRailBeta() + Edit.BelongsCodes.BelongsCode200);
                beta.Insert(index2, newPoint);
                editObjects.Add(newPoint);
                histories.Add(newPoint.CreateHistory(EditCommand.Create));

                railEnabled[GetModeRailBeta()] = true;
                copiedPoints.Add(newPoint);
            }
        }
        PlaySE(SoundEffect.Insert);
        return histories;
    }


    // 指定レーン
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void RedrawRail(int rail)
    {
        // Redraws the given rail by pointing modeRail at it while ReDrawCurrentRail runs and then
        // restoring the previous value. When no rail is chosen, -1 is restored and nothing more is
        // done.
        if (modeRail == -1)
        {
            modeRail = rail;
            ReDrawCurrentRail();
            modeRail = -1;
            return;
        }
        int old = modeRail;
        // ロードに使ったりするときはまとめて一つ変更してないとちょっと怖い
        modeRail = rail;
        ReDrawCurrentRail();
        modeRail = old;
        // この上下に書かないと、2レーン中でのロード時にレーン処理を2回通ることになる
        if (old != rail)
        {
            // A rail other than the current one has its points deactivated after redrawing. The
            // exception is three-rail mode, where the alpha and beta rails stay active beside the
            // current rail.
            if (!editUI.Mode3Rails() || (rail != GetModeRailAlpha() && rail != GetModeRailBeta()))
            {
                foreach (Edit.Point point in railPoints[rail])
                {
                    point.Activate(false);
                }
            }
        }
    }


    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void ReDrawCurrentRail()
    {
        // Rebuilds the current rail from its points' state. The scan stops at the first pair out
        // of z order; that point gets Update(true) and the whole list is replaced by a z-sorted
        // copy.
        int length = railPoints[modeRail].Count;

        // Zで並び変える
        for (int i = 0; i < length - 1; i++)
        {
            // 前が後より大きい
            if (railPoints[modeRail][i].GetZ() > railPoints[modeRail][i + 1].GetZ())
            {
                railPoints[modeRail][i].Update(true);
                railPoints[modeRail] = railPoints[modeRail].OrderBy(p => p.GetZ()).ToList();
                break;
            }
        }
        // rails is fetched after the sort because sorting stores a new list in railPoints;
        // fetching it earlier would keep the unsorted list.
        List<Edit.Point> rails = CurrentRailPoints();

        // minWaitZ and maxWaitZ bound the notes moved at the end. When no point needs redrawing
        // they stay 0 and no notes are touched.
        int minWaitZ = 0;
        int maxWaitZ = 0;
        bool contain = rails.Any(p => p.NeedsRedraw == true);
        if (contain)
        {
            Edit.Point first = rails.Where(p => p.NeedsRedraw == true).OrderBy(p => p.GetZ()).FirstOrDefault();
            Edit.Point end = rails.Where(p => p.NeedsRedraw == true).OrderBy(p => p.GetZ()).LastOrDefault();

            // レーンのCheck始め 
            int checkFirst = Math.Max(1, rails.IndexOf(first));
            // レーンのCheck終わり
            int checkLast = Math.Min(rails.IndexOf(end), rails.Count() - 2);

            // The range reaches back one more point when the point before the first changed one is
            // a curve. It reaches forward to the next point when the last changed one draws a
            // line. Example: changed points at indexes 3 to 5 of a ten-point rail, with rails[2]
            // straight and rails[5] drawing a line, give minWaitZ rails[2].z and maxWaitZ
            // rails[6].z.
            minWaitZ = rails[checkFirst - 1].curve <= 1 ? rails[checkFirst - 1].z : rails[checkFirst - 2].z;
            maxWaitZ = rails[checkLast].line ? rails[checkLast + 1].z : rails[checkLast].z;
        }



        for (int i = 0; i < length; i++)
        {
            // 先のレーンでカーブが変更されていた場合
            if (contain)
            {
                rails[i].Update();
                // When any point changed, every point is updated, and the earlier of two
                // neighbouring curve points is made straight.
                if (rails[i].curve != 1 && i != length - 1 && rails[i + 1].curve != 1)
                {
                    rails[i].SetCurve(1);
                }
            }

            // 変更されているポイントをスライダなどから取ってくる
            if (rails[i].NeedsRedraw)
            {
                if (i == 0)
                {
                    // The first point is pinned to z 0 with no offset.
                    rails[i].z = 0;
                    rails[i].offsetZ = 0;
                }

                // 参照が失われていた場合
                if (!rails[i].pointCube)
                {
                    // Straight points (curve 1) get pointPrefab and curve points get curvePrefab.
                    // isCurveCube records which prefab the cube came from, so the two branches
                    // below swap the cube when the curve changes.
                    if (rails[i].curve == 1)
                    {
                        rails[i].isCurveCube = false;
                        rails[i].CreatePointCube(pointPrefab);
                    }
                    else
                    {
                        rails[i].isCurveCube = true;
                        rails[i].CreatePointCube(curvePrefab);
                    }

                    rails[i].SetPointColor(GetPointColor(rails[i].belongs));
                    rails[i].Scale(currentPointScale);

                }
                else if (rails[i].curve == 1 && rails[i].isCurveCube)
                {
                    // カーブ型から直線型に変更する場合
                    rails[i].isCurveCube = false;
                    rails[i].CreatePointCube(pointPrefab);
                    rails[i].SetPointColor(GetPointColor(rails[i].belongs));
                    rails[i].Scale(currentPointScale);
                }
                else if (rails[i].curve != 1 && !rails[i].isCurveCube)
                {
                    // 直線型からカーブ型に変更する場合
                    rails[i].isCurveCube = true;
                    rails[i].CreatePointCube(curvePrefab);
                    rails[i].SetPointColor(GetPointColor(rails[i].belongs));
                    rails[i].Scale(currentPointScale);
                }

                // ポイント位置更新
                rails[i].PositionPointCube();

                // 線点の位置更新
                if (rails[i].relativeX != 0)
                {
                    // A non-zero relativeX gives the point one child point at x + relativeX, with
                    // curve 1, y 1 and belongs 0. The child is created once, moved on later
                    // redraws, and deleted when relativeX returns to 0.
                    if (rails[i].ChildPoints.Count == 0)
                    {
                        // 中に入れる
                        Edit.Point zPoint = new Edit.Point(rails[i].z, rails[i].x + rails[i].relativeX, rails[i].guard, rails[i].line, 1, 1, 0, 0);
                        zPoint.CreatePointCube(curvePrefab);
                        zPoint.PositionPointCube();
                        rails[i].Scale(currentPointScale);
                        rails[i].ChildPoints.Add(zPoint);
                    }
                    else if (rails[i].ChildPoints.Count == 1)
                    {
                        // 中で位置更新
                        rails[i].ChildPoints[0].SetZ(rails[i].GetZ());
                        rails[i].ChildPoints[0].SetX(rails[i].GetX() + rails[i].relativeX);
                        rails[i].ChildPoints[0].PositionPointCube();
                    }
                }
                else
                {
                    if (rails[i].ChildPoints.Count != 0)
                    {
                        rails[i].ChildPoints[0].Delete();
                        rails[i].ChildPoints.Clear();
                    }
                }

                // カーブが不確かなら計算で出す
                if (rails[i].curve != 1)
                {
                    // Interior curve points get their segment count from the span between their
                    // neighbours: L/12 + R/12 with integer division, clamped to 5..MAX_FIELD_X.
                    // Example: neighbours at z 100 and 220 and x 10 and 46 give 10 + 3 = 13, while
                    // a span of z 24 and x 0 gives 2, raised to 5.
                    if (i != 0 && i != length - 1)
                    {
                        // 　　　　|     c
                        //   L 　  |          緑の線が一番長い長さ
                        //   12 　 |   R      これのZ方向（１２）で割り、X方向で割る
                        //     　  |          
                        //   m-1          m+1

                        int L = rails[i + 1].z - rails[i - 1].z;
                        int R = Math.Abs(rails[i + 1].x - rails[i - 1].x);
                        rails[i].curve = Mathf.Clamp(L / 12 + R / 12, 5, Field.MAX_FIELD_X);
                    }
                }

                // レーン描画
                if (rails[i].line)
                {
                    // 先のポイントにカーブ描画の参照を渡す
                    if (rails[i + 1].curve != 1) rails[i + 1].Update();
                    else DrawOneLane(i);
                }
                else
                {
                    // With a line and a curve point next, the next point is only updated, so its
                    // own pass draws the curve spanning both segments; with a straight point next,
                    // DrawOneLane draws this segment. Without a line the lane is removed.
                    rails[i].DeleteLane();
                }
                rails[i].NeedsRedraw = false;
            }
            else if (i != length - 1
            && rails[i + 1].NeedsRedraw)
            {
                // 先のレーンでカーブが変更されていた場合
                if (rails[i + 1].curve != 1)
                {

                    // A changed curve point ahead redraws this segment as part of its curve, so
                    // this point's own lane is deleted. Otherwise a point with a line redraws its
                    // straight segment to the changed point.
                    rails[i].DeleteLane();
                }
                else if (rails[i].line)
                {
                    DrawOneLane(i);
                }

            }
        }

        // 表示順の変更があったらソートするついでに先頭にやる
        foreach (Edit.Point z in rails.Where(p => p.IsSelected))
        {
            z.Update(false);
        }

        // 現在編集中のに、最新の配置情報を渡す
        railMeshVertices[modeRail].Clear();
        foreach (Edit.Point point in rails)
        {
            if (point.line) railMeshVertices[modeRail].AddRange(point.LanePoints);
            else railMeshVertices[modeRail].Add(GetPosition(point.z, point.x));
        }

        // Clearing the flag makes GetReDrawRail false until another edit sets it again.
        railEnabled[modeRail] = false;


        // UpdatePrehorming runs only for rail 24 while ModePrehorming is on.
        if (editUI.ModePrehorming() && modeRail == 24)
        {
            UpdatePrehorming();
        }

        // カーブが変更されていたら、ノーツの更新とレーンの再生成
        if (contain)
        {
            // Only notes with z inside [minWaitZ, maxWaitZ] are moved. BaseX comes from GetLaneX
            // for the note's belongs, and a child note uses its own z with the parent's belongs.
            // Long trails are redrawn afterwards because their notes may have moved.
            foreach (Edit.Note targetNote in notes.Where(p => minWaitZ <= p.z && p.z <= maxWaitZ))
            {
                targetNote.Update();

                // レーンの描画方法が曲線に変わっているため、ノーツの位置をレーンの現在の位置まで下げる
                targetNote.BaseX = GetLaneX(targetNote.z, targetNote.belongs);
                targetNote.PositionPointCube();

                if (targetNote.Child != null)
                {
                    targetNote.Child.BaseX = GetLaneX(targetNote.Child.z, targetNote.belongs);
                    targetNote.Child.PositionPointCube();
                }
            }

            RedrawLongTrails();
        }
    }

    // レーンを指定するタイプ
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void DrawOneLane(int index)
    {
        // Draws the lane of point index on the current rail as a Lane with curve + 1 vertices and
        // stores its meshes on that point. Points with curve 2 or less, and the first and last
        // points, draw one straight segment to the next point, with each end taking its own
        // point's y.
        railPoints[modeRail][index].DeleteLane();
        int curve = railPoints[modeRail][index].curve;
        Lane lane = new Lane(curve + 1);
        lane.SetEditMode(true);
        lane.SetMaterial(laneMaterial);
        // A negative y on the point selects GetRailColor's 0.2 alpha.
        lane.SetColor(GetRailColor(modeRail, railPoints[modeRail][index].y < 0));
        string laneName = "EditLaneLane";
        lane.SetName(laneName);
        lane.SetY(1);

        if (curve <= 2 || index == 0 || index == railPoints[modeRail].Count - 1)
        {
            Vector3 start = GetPosition(railPoints[modeRail][index].GetZ(), railPoints[modeRail][index].GetX());
            Vector3 end = GetPosition(railPoints[modeRail][index + 1].GetZ(), railPoints[modeRail][index + 1].GetX());
            // Only the start vertex goes into LanePoints; the next point adds its own position or
            // lane vertices when railMeshVertices is built.
            railPoints[modeRail][index].LanePoints.Add(start);
            lane.SetPosition(0, start, KANGEKI.EDIT_RAIL_WIDTH, railPoints[modeRail][index].y, false);
            lane.SetPosition(1, end, KANGEKI.EDIT_RAIL_WIDTH, railPoints[modeRail][index + 1].y, false);
        }
        else
        {
            // A curve point replaces both segments around it. The previous point's lane is
            // deleted, and curve + 1 samples of CurvePoints over the previous, this and the next
            // point are drawn at t = i / curve. Example: curve 5 samples t 0, 0.2, ..., 1, giving
            // six vertices.
            railPoints[modeRail][index - 1].DeleteLane();
            for (int i = 0; i <= curve; i++)
            {
                Vector3 point = CurvePoints(railPoints[modeRail][index - 1], railPoints[modeRail][index], railPoints[modeRail][index + 1], (float)i / (float)railPoints[modeRail][index].curve);
                lane.SetPosition(i, point, KANGEKI.EDIT_RAIL_WIDTH, railPoints[modeRail][index - 1].y, false);
                // All samples but the last are appended to the previous point's LanePoints, which
                // ReDrawCurrentRail copies into railMeshVertices.
                if (i != curve) railPoints[modeRail][index - 1].LanePoints.Add(point);
            }
        }

        lane.Render();
        railPoints[modeRail][index].LaneObject = lane.laneMeshs;
    }


    // =================================================================================

    // 全折れ点解放
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private void DestroyCurrentRailPointObj()
    {
        // Calls DeletePointCube on each point of the current rail; the point lists themselves are
        // not changed.
        foreach (Edit.Point point in CurrentRailPoints())
        {
            point.DeletePointCube();
        }
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> Current1of3Rails()
    {
        // The group of three starts at modeRail rounded down to a multiple of 3, so for modeRail 7
        // these helpers return rails 6, 7 and 8.
        return railPoints[modeRail - modeRail % 3];
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> Current2of3Rails()
    {
        return railPoints[modeRail - modeRail % 3 + 1];
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> Current3of3Rails()
    {
        return railPoints[modeRail - modeRail % 3 + 2];
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private bool CanInsert3Rails(int z)
    {
        // Insertion across the group is allowed only when each of its three rails has at most one
        // point at z.
        return editUI.Mode3Rails()
            && Current1of3Rails().Count(p => p.GetZ() == z) <= 1
            && Current2of3Rails().Count(p => p.GetZ() == z) <= 1
            && Current3of3Rails().Count(p => p.GetZ() == z) <= 1;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private bool CanMove3Rails(int z)
    {
        // Moving across the group needs each of the three rails to have a point at z.
        return editUI.Mode3Rails()
            && Current1of3Rails().Any(p => p.GetZ() == z)
            && Current2of3Rails().Any(p => p.GetZ() == z)
            && Current3of3Rails().Any(p => p.GetZ() == z);
    }


    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public Color GetRailColor(int lane, bool transparent = false)
    {
        // Keeps the RGB from laneColors and uses alpha 0.2 for transparent lanes, 1 otherwise.
        float alpha = transparent ? 0.2f : 1;
        return new Color(laneColors[lane].r, laneColors[lane].g, laneColors[lane].b, alpha);
    }


    /// <summary>
    /// Art rail editing needs ModeDerection on and an art group chosen, meaning modeArt is not -1.
    /// </summary>
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private bool CanArtRailEdit() { return editUI.ModeDerection() && !(modeArt == -1); }


    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private ref List<Edit.Point> CurrentRailPoints()
    {
        // Returned by ref so that callers can assign a new list into the railPoints slot.
        return ref railPoints[modeRail];
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private ref List<Edit.Point> AlphaRailPoints()
    {
        return ref railPoints[GetModeRailAlpha()];
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private ref List<Edit.Point> BetaRailPoints()
    {
        return ref railPoints[GetModeRailBeta()];
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private ref List<Edit.Point> CurrentRailPoints(int i)
    {
        // Picks slot i, from 0 to 2, of the current group of three rails.
        return ref railPoints[modeRail - modeRail % 3 + i];
    }
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private ref List<ArtRail> CurrentArtRails()
    {
        // Returns the art rails of the group chosen by modeArt.
        return ref RailGroups[modeArt];
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private ArtRail FindSelectingArtRailObj()
    {
        // Returns the only art rail in the group with exactly one selected point, or null when no
        // rail or several rails qualify.
        List<ArtRail> findRails = new List<ArtRail>();
        foreach (ArtRail a in CurrentArtRails())
        {
            if (a.Points.Count(o => o.IsSelected == true) == 1)
            {
                findRails.Add(a);
            }
        }
        if (findRails.Count == 1)
        {
            return findRails[0];
        }
        return null;
    }


    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> CurrentArtRailPoints()
    {
        // Returns the points of the art rail at barCursor within group modeArt.
        return RailGroups[modeArt][barCursor].Points;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private List<Edit.Point> FindArtRailPoints(Edit.Point target)
    {
        // Returns the points of the first art rail in the group that contains target, or null.
        foreach (ArtRail a in CurrentArtRails())
        {
            if (a.Points.Contains(target)) return a.Points;
        }
        return null;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private ArtRail FindArtRailObj(Edit.Point target)
    {
        // Same search as FindArtRailPoints, returning the rail object instead of its points.
        foreach (ArtRail a in CurrentArtRails())
        {
            if (a.Points.Contains(target)) return a;
        }
        return null;
    }


    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private bool GetReDrawRail()
    {
        // The rail choice is read from fieldModeCtrl, while the flag is read at modeRail.
        return fieldModeCtrl.ModeRail() != -1
            && railEnabled[modeRail];
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    private bool PointSelecting()
    {
        // Points count as selected while any edit object is selected or movedPoints still holds
        // entries.
        if (editObjects.Any(p => p.IsSelected))
        {
            return true;
        }
        return movedPoints.Count > 0;
    }
}
