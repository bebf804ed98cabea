/*
 * Computes field and lane geometry, timing lookups and colors during play, and builds lane and
 * field-wall meshes from per-lane NoteSpec lists. Beat lookups read the static beatmap: BPM,
 * scroll and warp queries scan its change lists by beat, and depth comes from beat times hiSpeed.
 * The renderers turn each lane's points into a Lane, color it from the tone and mirror options,
 * and parent the resulting meshes under laneObjects or lineObjects. Per-frame helpers move the
 * hidden transform with the current beat and track whether the player has left the field. The
 * offset handlers scale input by held modifier keys, and audio loading runs as a coroutine that
 * fills audioSource.clip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.Networking;

public partial class GameCtrl : MonoBehaviour
{
    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public bool GetFieldRightGard(float beat)
    {
        return GetLaneGard(LANE_RIGHT, beat);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public float GetFieldCenterX(float beat)
    {
        // Midpoint of the field at beat: with left -2 and right 6 the result is -2 + 8 / 2 = 2.
        float left = GetFieldLeft(beat);
        float right = GetFieldRight(beat);
        return left + (right - left) / 2;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public float GetBossCenterX()
    {
        // Dividing depth by hiSpeed gives beats, so this is the beat at the far edge
        // FIELD_SPACE_MAXZ of the visible field. For example, max z 100, hiSpeed 10 and current
        // beat 5 give beat 15, and the field center is taken there.
        float lastBeat = KANGEKI.FIELD_SPACE_MAXZ / hiSpeed + currentJusticeBeat;
        float left = GetFieldLeft(lastBeat);
        float right = GetFieldRight(lastBeat);
        return left + (right - left) / 2;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public bool GetLaneActive(int lane, float beat)
    {
        var laneList = beatmap.Lanes[lane];
        // A note whose span from Position to PlayBeat contains beat, with both ends inclusive,
        // decides first; the earliest such note in list order wins.
        if (laneList.Any(t => beat >= t.Position && beat <= t.PlayBeat))
        {
            return laneList.First(t => beat >= t.Position && beat <= t.PlayBeat).IsHold;
        }
        else
        {
            NoteSpec data;
            // With no covering note, the last note that starts at or before beat decides.
            data = laneList.LastOrDefault(t => beat >= t.Position);
            if (data != null)
            {
                return data.IsHold;
            }
            else
            {
                // If no note has started yet, the lane counts as hold after a log line.
                Debug.Log($"Not Found. lane:{lane} beat:{beat}");
                return true;
            }
        }
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public float GetCurrentBPM()
    {
        // BpmChanges must hold at least one entry. Before the first change its BPM applies;
        // afterwards the last entry in list order with Beat at or below the current beat wins, so
        // the list is read as sorted by beat.
        if (currentJusticeBeat < beatmap.BpmChanges[0].Beat)
        {
            return beatmap.BpmChanges[0].Bpm;
        }
        return beatmap.BpmChanges.Where(t => t.Beat <= currentJusticeBeat).Last().Bpm;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public float GetCurrentJusticeBPM()
    {
        // Same lookup as GetCurrentBPM, but over JusticeBpmChanges.
        if (currentJusticeBeat < beatmap.JusticeBpmChanges[0].Beat)
        {
            return beatmap.JusticeBpmChanges[0].Bpm;
        }
        return beatmap.JusticeBpmChanges.Where(t => t.Beat <= currentJusticeBeat).Last().Bpm;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public float GetCurrentSpd()
    {
        // Scroll speed, chosen by the same rule as GetCurrentBPM.
        if (currentJusticeBeat < beatmap.BpmChanges[0].Beat)
        {
            return beatmap.BpmChanges[0].Scroll;
        }
        return beatmap.BpmChanges.Where(t => t.Beat <= currentJusticeBeat).Last().Scroll;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public BpmChange GetCurrentBpmChange()
    {
        // Returns the whole change entry chosen by the GetCurrentBPM rule.
        if (currentJusticeBeat < beatmap.BpmChanges[0].Beat)
        {
            return beatmap.BpmChanges[0];
        }
        return beatmap.BpmChanges.Where(t => t.Beat <= currentJusticeBeat).Last();
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public float GetCurrentJusticeBPM(float beat)
    {
        // Unlike the parameterless overload, there is no fallback before the first change: when no
        // entry has Beat at or below beat, Last throws InvalidOperationException.
        return beatmap.JusticeBpmChanges.Where(t => t.Beat <= beat).Last().Bpm;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    List<Placement> GetTrailsOnLane(int lane, float begin, float end)
    {
        // Builds trail points for lane from begin to end: a start point, one point per note
        // strictly between them, and an end point whose fourth and fifth arguments are end. The
        // loop breaks at the first note at or past end, so later notes are skipped and the lane
        // list is read as sorted by Position.
        var list = beatmap.Lanes[lane];
        List<Placement> trails = new List<Placement>();
        bool isFieldLane = (lane == LANE_LEFT || lane == LANE_RIGHT);
        // When several notes share the begin position, each gets its own start point at its
        // Offset; with one or none, a single start point is placed at the lane's interpolated x.
        if (list.Count(t => t.Position == begin) > 1)
        {
            foreach (var item in list.Where(t => t.Position == begin))
            {
                trails.Add(new Placement(item.Offset, begin, GetLaneY(lane, begin), 0, 0, GameCtrl.IsTurning(begin)));
            }
        }
        else
        {
            trails.Add(new Placement(GetLaneX(lane, begin, isFieldLane), begin, GetLaneY(lane, begin), 0, 0, GameCtrl.IsTurning(begin)));
        }

        foreach (var item in list)
        {
            if (item.Position >= end)
            {
                break;
            }
            if (item.Position > begin)
            {
                // Field lanes add RelativeX to Offset to get their x; other lanes use Offset alone.
                // Y is passed into the Y slot, which the loop below then replaces.
                float x = (isFieldLane ? item.Offset + item.RelativeX : item.Offset);
                trails.Add(new Placement(x, item.Position, item.Y, 0, 0, GameCtrl.IsTurning(item.Position)));
            }
        }

        trails.Add(new Placement(GetLaneX(lane, end, isFieldLane), end, GetLaneY(lane, end), end, end, GameCtrl.IsTurning(end)));

        // Each point's Y value moves into Scale, and Y becomes that value run through
        // Chart.JBeatToPBeat with BpmChanges.
        for (int i = 0; i < trails.Count; i++)
        {
            trails[i].Scale = trails[i].Y;
            trails[i].Y = Chart.JBeatToPBeat(trails[i].Scale, beatmap.BpmChanges);
        }
        return trails;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static bool IsWarpZone(float z)
    {
        // Warp ranges are half-open: a warp from 8 to 12 covers z = 8 but not z = 12.
        return beatmap.Warps.Any(t => t.Position <= z && t.EndBeat > z);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static bool IsTurning(float z)
    {
        // Compares the first and the last BpmChange in list order that lie before z, and reports a
        // turn when their Scroll values have opposite signs. Scrolls 1 then -0.5 give true, while
        // a zero scroll on either side gives false.
        if (beatmap.BpmChanges.Any(t => t.Beat < z))
        {
            BpmChange beat = beatmap.BpmChanges.FirstOrDefault(t => t.Beat < z);
            BpmChange next = beatmap.BpmChanges.LastOrDefault(t => t.Beat < z);
            if (next != null && ((next.Scroll < 0 && beat.Scroll > 0) || (next.Scroll > 0 && beat.Scroll < 0)))
            {
                return true;
            }
        }
        return false;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    void SetFieldTransform()
    {
        // Nothing moves before beat 0. The hidden transform's depth is -currentBeat * hiSpeed +
        // fieldOffset, so beat 4, hiSpeed 10 and offset 0.5 give -39.5; x and y are copied from
        // its world position.
        if (currentBeat >= 0)
        {
            hiddenTransform.localPosition = new Vector3(hiddenTransform.position.x, hiddenTransform.position.y, -currentBeat * hiSpeed + fieldOffset);
        }
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    void FieldOutInCtrl()
    {
        // fieldOut and fieldIn are one-call flags. They are cleared on every call and set only on
        // the call where the state flips, while fieldOuting holds the state between calls.
        if (fieldOut)
            fieldOut = false;
        if (fieldIn)
            fieldIn = false;

        if (!fieldOuting)
        {
            // The field edges are widened by allowableField on both sides: with edges -3 and 3 and
            // allowance 0.5, the player is out below -3.5 or above 3.5.
            if (PlayerCtrl.playerX < currentFieldLeft - allowableField || currentFieldRight + allowableField < PlayerCtrl.playerX)
            {
                fieldOut = true;
                fieldOuting = true;
                if (options.ShowLane)
                {
                    fieldOutMask.SetActive(true);
                }
                // Leaving the field darkens every unreleased note and re-entering restores their
                // default color, so these two blocks must stay paired.
                foreach (var note in allNotes.Where(t => !t.isReleased))
                {
                    note.noteProp.Note.SetBlackColor();
                }
            }
        }

        if (fieldOuting)
        {
            // On the call that detects leaving, this test fails for the same position, so the
            // state flips at most once per call.
            if (currentFieldLeft - allowableField <= PlayerCtrl.playerX && PlayerCtrl.playerX <= currentFieldRight + allowableField)
            {
                fieldIn = true;
                fieldOuting = false;
                if (options.ShowLane)
                {
                    fieldOutMask.SetActive(false);
                }
                foreach (var note in allNotes.Where(t => !t.isReleased))
                {
                    note.noteProp.Note.SetDefaultColor();
                }
            }
        }
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void OnchangeFieldOffset(float value)
    {
        // Modifier multipliers stack: Alt, Control and Shift together scale the step by 3 * 4 * 5
        // = 60.
        if (Field.GetKeyAlt())
        {
            value *= 3;
        }
        if (Field.GetKeyControl())
        {
            value *= 4;
        }
        if (Field.GetKeyShift())
        {
            value *= 5;
        }

        fieldOffset += value;
        UpdateFieldOffset();
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void OnchangeJudgeOffset(float value)
    {
        // Same stacking as the field offset; a step of 0.001 with Alt and Shift adds 0.015.
        if (Field.GetKeyAlt())
        {
            value *= 3;
        }
        if (Field.GetKeyControl())
        {
            value *= 4;
        }
        if (Field.GetKeyShift())
        {
            value *= 5;
        }

        judgeOffset += value;
        UpdateJudgeOffset();
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void ResetFieldOffset()
    {
        fieldOffset = 0;
        UpdateFieldOffset();
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void ResetJudgeOffset()
    {
        judgeOffset = 0;
        UpdateJudgeOffset();
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void UpdateFieldOffset()
    {
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void UpdateJudgeOffset()
    {
        // judgeOffset is in seconds and is shown in whole milliseconds with an explicit sign, so
        // 0.015 reads +15ms and -0.02 reads -20ms. The value is also copied into the player
        // profile.
        textJudgeOffset.text = (judgeOffset * 1000).ToString("+0;-0") + "ms";

        UserdataCtrl.playerProp.JudgeOffset = judgeOffset;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    void DestroyBarLine()
    {
        // Only bar lines not yet released are destroyed.
        foreach (var item in allBarLines.Where(t => !t.isReleased))
        {
            item.DestroyNote();
        }
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    void LaneRenderer(List<NoteSpec> laneProps)
    {
        // Player and boss lanes get no line, and the None tone hides all lane lines.
        if (laneProps[0].Index == LANE_PLAYER || laneProps[0].Index == LANE_BOSS)
            return;
        if (options.Tone == PlayOptions.ColorTone.None)
            return;

        Lane currentLane = new Lane(laneProps.Count);
        // Art lanes are numbered from 100. Their render order is Index + 20 and their parent is
        // lineObjects[Index - 100], matching the ArtColors lookup in GetArtLaneColor.
        bool isArt = (laneProps[0].LaneType == global::NoteType.Art);
        currentLane.SetMaterial(materialLane);
        currentLane.SetName("LaneLine");
        currentLane.SetY(KANGEKI.LANE_Y);
        for (int i = 0; i < laneProps.Count; i++)
        {
            // Each point lies at the note's Offset across and at PlayBeat * hiSpeed in depth.
            Vector3 pos = new Vector3(laneProps[i].Offset, 0, laneProps[i].PlayBeat * hiSpeed);
            int renderY = (isArt ? laneProps[i].Index + 20 : GetLaneRenderY(laneProps[i].Index, laneProps[i].Y));
            currentLane.SetPosition(i, pos, KANGEKI.LANE_WIDTH, laneProps[i].Y, false, 0, renderY);
        }
        if (isArt)
        {
            currentLane.SetColor(GetArtLaneColor(laneProps[0].Index));
            currentLane.ArtRender();
        }
        else
        {
            currentLane.SetColor(GetLaneColor(laneProps[0].Index));
            currentLane.Render();
        }

        // Render may leave laneMeshs null, and then nothing is parented. Ordinary lanes also get a
        // LaneCtrl, which receives its props and mesh and is registered in laneCtrls for its lane
        // before Init runs.
        if (currentLane.laneMeshs != null)
        {
            if (isArt)
            {
                currentLane.laneMeshs.transform.parent = lineObjects[laneProps[0].Index - 100].transform;
            }
            else
            {
                currentLane.laneMeshs.transform.parent = laneObjects[laneProps[0].Index].transform;
                var laneCtrl = currentLane.laneMeshs.AddComponent<LaneCtrl>();
                laneCtrl.laneProps = laneProps;
                laneCtrl.laneObject = currentLane.laneMeshs;
                laneCtrls[laneProps[0].Index].Add(laneCtrl);
                laneCtrl.Init();
            }
        }
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    void SideLaneRenderer(List<NoteSpec> laneProps)
    {
        // Draws a narrower side line whose width is LANE_WIDTH scaled by
        // SIDE_LANE_NOTIFICATION_WIDTH. Unlike LaneRenderer, it ignores the tone option and
        // attaches no LaneCtrl.
        Lane leftLane = new Lane(laneProps.Count);
        leftLane.SetMaterial(materialLane);
        leftLane.SetName("LaneLineField");
        leftLane.SetY(KANGEKI.LANE_Y);
        for (int i = 0; i < laneProps.Count; i++)
        {
            Vector3 pos = new Vector3(laneProps[i].Offset, 0, laneProps[i].PlayBeat * hiSpeed);
            int renderY = GetLaneRenderY(laneProps[i].Index, laneProps[i].Y);
            leftLane.SetPosition(i, pos, KANGEKI.LANE_WIDTH * KANGEKI.SIDE_LANE_NOTIFICATION_WIDTH, laneProps[i].Y, false, 0, renderY);
        }
        leftLane.SetColor(GetLaneColor(laneProps[0].Index));
        leftLane.Render();
        if (leftLane.laneMeshs != null)
        {
            leftLane.laneMeshs.transform.parent = laneObjects[laneProps[0].Index].transform;
        }
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    void FieldLaneRenderer(List<NoteSpec> leftProps, List<NoteSpec> rightProps)
    {
        Lane leftLane = new Lane(leftProps.Count);
        Lane rightLane = new Lane(rightProps.Count);
        leftLane.SetMaterial(materialFieldLane);
        rightLane.SetMaterial(materialFieldLane);

        leftLane.SetColor(Color.white);
        rightLane.SetColor(Color.white);
        leftLane.SetName("LaneLineField");
        rightLane.SetName("LaneLineField");
        leftLane.SetY(KANGEKI.FIELD_LINE_HEIGHT);
        rightLane.SetY(KANGEKI.FIELD_LINE_HEIGHT);

        leftLane.SetFieldLane(true);
        rightLane.SetFieldLane(true);

        leftLane.prefab = prefabFieldWall;
        rightLane.prefab = prefabFieldWall;

        int diffBeatOrder;
        // Left and right points are read in pairs by index, so rightProps needs at least as many
        // entries as leftProps.
        for (int i = 0; i < leftProps.Count; i++)
        {
            diffBeatOrder = 0;
            var leftPos = new Vector3(leftProps[i].Offset, 0, leftProps[i].PlayBeat * hiSpeed);
            var rightPos = new Vector3(rightProps[i].Offset, 0, rightProps[i].PlayBeat * hiSpeed);

            // When both sides share the same x at this point and at the next, the field has no
            // width over that segment, and the point is flagged with -1 instead of 0.
            if (i < leftProps.Count - 1 && leftPos.x == rightPos.x && leftProps[i + 1].Offset == rightProps[i + 1].Offset)
            {
                diffBeatOrder = -1;
            }

            leftLane.SetPosition(i, leftPos, KANGEKI.FIELD_LINE_WIDTH, diffBeatOrder, false, 0, -2);
            rightLane.SetPosition(i, rightPos, KANGEKI.FIELD_LINE_WIDTH, diffBeatOrder, false, 0, -2);
        }

        // Walls are drawn in two passes: half-transparent primary color at slope 0.075, then
        // accent color at 0.1725, each scaled by FIELD_WALL_SLOPE. The left line takes the inner
        // wall in the first pass and the outer wall in the second, the right line the reverse, and
        // the slope's sign follows the side.
        var baseColor = KANGEKI.COLOR_PRIMARY;
        baseColor.a = 0.5f;
        leftLane.SetColor(baseColor);
        rightLane.SetColor(baseColor);
        leftLane.InsideWallRender((-0.075f) * KANGEKI.FIELD_WALL_SLOPE);
        rightLane.OutsideWallRender((0.075f) * KANGEKI.FIELD_WALL_SLOPE);

        var accentColor = KANGEKI.COLOR_ACCENT;
        accentColor.a = 0.5f;
        leftLane.SetColor(accentColor);
        rightLane.SetColor(accentColor);
        leftLane.OutsideWallRender((-0.1725f) * KANGEKI.FIELD_WALL_SLOPE);
        rightLane.InsideWallRender((0.1725f) * KANGEKI.FIELD_WALL_SLOPE);

        // Per-point mesh and wall objects exist only for segments, so the last point is skipped;
        // each object present is moved under its side's lane object.
        for (int i = 0; i < leftProps.Count - 1; i++)
        {
            if (leftLane.points[i].MeshObject != null)
                leftLane.points[i].MeshObject.transform.parent = laneObjects[LANE_LEFT].transform;
            if (rightLane.points[i].MeshObject != null)
                rightLane.points[i].MeshObject.transform.parent = laneObjects[LANE_RIGHT].transform;
            if (leftLane.points[i].InsideWallObject != null)
                leftLane.points[i].InsideWallObject.transform.parent = laneObjects[LANE_LEFT].transform;
            if (rightLane.points[i].InsideWallObject != null)
                rightLane.points[i].InsideWallObject.transform.parent = laneObjects[LANE_RIGHT].transform;
            if (leftLane.points[i].OutsideWallObject != null)
                leftLane.points[i].OutsideWallObject.transform.parent = laneObjects[LANE_LEFT].transform;
            if (rightLane.points[i].OutsideWallObject != null)
                rightLane.points[i].OutsideWallObject.transform.parent = laneObjects[LANE_RIGHT].transform;
        }

        leftLane.laneMeshs.transform.parent = laneObjects[0].transform;
        rightLane.laneMeshs.transform.parent = laneObjects[LANE_RIGHT].transform;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static int GetLaneRenderY(int lane, int y)
    {
        // The sort value is clamp(y, 0, 6) * 10 plus a lane rank, so height dominates and the lane
        // breaks ties. Lane 4 with y 9 clamps to 6 and gives 62, and lane 0 with y -1 gives 4.
        int laneY = 0;

        int clampY = Mathf.Clamp(y, 0, 6);
        // Lane 0 ranks 4 and lane 25 ranks 3. Lanes 1 to 24 rank 2, 1 and 0 by their position
        // within each group of three, and any other lane ranks 0.
        switch (lane)
        {
            case 0:
                laneY = 4;
                break;
            case 25:
                laneY = 3;
                break;
            case 1:
            case 4:
            case 7:
            case 10:
            case 13:
            case 16:
            case 19:
            case 22:
                laneY = 2;
                break;
            case 2:
            case 5:
            case 8:
            case 11:
            case 14:
            case 17:
            case 20:
            case 23:
                laneY = 1;
                break;
            case 3:
            case 6:
            case 9:
            case 12:
            case 15:
            case 18:
            case 21:
            case 24:
                laneY = 0;
                break;
        }
        return clampY * 10 + laneY;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    Color GetNoteColor(int lane)
    {
        int noteLane = lane;
        // Mirror swaps lane 0 with LANE_RIGHT and lane 25 with LANE_LEFT. It also swaps the outer
        // lanes of each group of three (1 with 3, 4 with 6 and so on) and leaves the middle lane
        // unchanged.
        if (options.Mirror)
        {
            switch (lane)
            {
                case 0:
                    noteLane = LANE_RIGHT;
                    break;
                case 25:
                    noteLane = LANE_LEFT;
                    break;
                case 1:
                case 4:
                case 7:
                case 10:
                case 13:
                case 16:
                case 19:
                case 22:
                    noteLane = lane + 2;
                    break;
                case 3:
                case 6:
                case 9:
                case 12:
                case 15:
                case 18:
                case 21:
                case 24:
                    noteLane = lane - 2;
                    break;
            }
        }
        // Only lanes from LANE_LEFT to LANE_RIGHT read a beatmap color; any other lane falls back
        // to opaque white.
        if (LANE_LEFT <= noteLane && noteLane <= LANE_RIGHT)
            return beatmap.LaneColors[noteLane];
        return new Color(1f, 1f, 1f, 1f);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    Color GetLaneColor(int lane)
    {
        // Player and boss lanes are fully transparent.
        if (lane == LANE_PLAYER || lane == LANE_BOSS)
            return new Color(0f, 0f, 0f, 0f);
        float alpha = 1;

        int laneColor = lane;
        if (options.Mirror)
        {
            switch (lane)
            {
                case 0:
                    laneColor = LANE_RIGHT;
                    break;
                case 25:
                    laneColor = LANE_LEFT;
                    break;
                case 1:
                case 4:
                case 7:
                case 10:
                case 13:
                case 16:
                case 19:
                case 22:
                    laneColor = lane + 2;
                    break;
                case 3:
                case 6:
                case 9:
                case 12:
                case 15:
                case 18:
                case 21:
                case 24:
                    laneColor = lane - 2;
                    break;
            }
        }

        // None and Gray return before any beatmap color is read, and their field-lane test uses
        // the unmirrored lane. Pale, Vivid and the remaining tones only set alpha, to 0.45, 1 and
        // 0.75.
        switch (options.Tone)
        {
            case PlayOptions.ColorTone.None:
                if (lane == LANE_LEFT || lane == LANE_RIGHT)
                    return new Color(1f, 1f, 1f, 0.2f);
                return new Color(0f, 0f, 0f, 0f);
            case PlayOptions.ColorTone.Gray:
                if (lane == LANE_LEFT || lane == LANE_RIGHT)
                    return new Color(1f, 1f, 1f, 0.2f);
                return new Color(0.5f, 0.5f, 0.5f, 0.8f);
            case PlayOptions.ColorTone.Pale:
                alpha = 0.45f;
                break;
            case PlayOptions.ColorTone.Vivid:
                alpha = 1f;
                break;
            default:
                alpha = 0.75f;
                break;
        }

        // Each channel is lowered by 0.1 and capped at 1, so (0.9, 0.5, 0.2) becomes (0.8, 0.4,
        // 0.1).
        float k = -0.1f;
        float r = Mathf.Min(1, beatmap.LaneColors[laneColor].r + k);
        float g = Mathf.Min(1, beatmap.LaneColors[laneColor].g + k);
        float b = Mathf.Min(1, beatmap.LaneColors[laneColor].b + k);
        return new Color(r, g, b, alpha);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    Color GetArtLaneColor(int lane)
    {
        float alpha = 1;
        // Mirror swaps art lanes 100 and 102 and leaves other indices as they are.
        if (options.Mirror && lane == 100)
        {
            lane = 102;
        }
        else if (options.Mirror && lane == 102)
        {
            lane = 100;
        }

        // Tones with no case here keep alpha 1; None and Gray return fixed colors before ArtColors
        // is read.
        switch (options.Tone)
        {
            case PlayOptions.ColorTone.Vivid:
                alpha = 1f;
                break;
            case PlayOptions.ColorTone.Bright:
                alpha = 0.75f;
                break;
            case PlayOptions.ColorTone.Pale:
                alpha = 0.45f;
                break;
            case PlayOptions.ColorTone.None:
                return new Color(0f, 0f, 0f, 0f);
            case PlayOptions.ColorTone.Gray:
                return new Color(0.5f, 0.5f, 0.5f, 0.7f);
        }
        // Darkened by 0.1 per channel as in GetLaneColor, read from ArtColors at lane - 100.
        float k = -0.1f;
        float r = Mathf.Min(1, beatmap.ArtColors[lane - 100].r + k);
        float g = Mathf.Min(1, beatmap.ArtColors[lane - 100].g + k);
        float b = Mathf.Min(1, beatmap.ArtColors[lane - 100].b + k);
        return new Color(r, g, b, alpha);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    Color GetRandomNoteColor()
    {
        // Each channel is Random.value plus 0.3, so it falls between 0.3 and 1.3.
        float limit = 0.3f;
        float r = UnityEngine.Random.value + limit;
        float g = UnityEngine.Random.value + limit;
        float b = UnityEngine.Random.value + limit;
        return new Color(r, g, b);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    float GetMusicLastTime()
    {
        // Collects the latest time from each non-empty source: note start and end seconds, bullet
        // beats, and the last point of each laser, with beats converted to seconds through
        // BpmChanges. IntroSeconds is used only when all three sources are empty.
        var timelist = new List<float>();
        if (existingNotes.Any())
        {
            timelist.Add(existingNotes.Max(t => t.noteProp.EndSec));
            timelist.Add(existingNotes.Max(t => t.noteProp.StartSec));
        }
        if (existingBullets.Any())
        {
            timelist.Add(existingBullets.Max(t => Chart.ToSec(t.bulletProp.Beat, beatmap.BpmChanges)));
        }
        if (existingLasers.Any())
        {
            timelist.Add(existingLasers.Max(t => Chart.ToSec(t.laserPoints[t.laserPoints.Count - 1].Beat, beatmap.BpmChanges)));
        }
        if (!timelist.Any())
        {
            timelist.Add(beatmap.IntroSeconds);
        }
        return timelist.Max();
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    float GetMusicLastBeat()
    {
        // Converts that time back to a beat through JusticeBpmChanges.
        return Chart.ToBeat(GetMusicLastTime(), beatmap.JusticeBpmChanges);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static void SetODTime()
    {
        isODTime = true;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static float GetPuddingCurveValue(float value)
    {
        return puddingAnimatecurve.Evaluate(value);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public static float CurrentPuddingCurveValue(float value)
    {
        // Shifts the curve position by the current beat fraction and wraps once past 1, so 0.7 +
        // 0.5 = 1.2 evaluates at 0.2.
        var animatebeat = value + currentOneBeat;
        if (animatebeat > 1)
        {
            animatebeat -= 1;
        }
        return puddingAnimatecurve.Evaluate(animatebeat);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    IEnumerator LoadAudioFile(string filePath)
    {
        Debug.Log("Load Audio:" + filePath);
        // The local path becomes a file URL and the clip type comes from the extension; the yield
        // suspends the coroutine until the request completes.
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip($"file://{filePath}", GetAudioType(filePath)))
        {
            yield return www.SendWebRequest();
            // Only a connection error is logged and skipped; on the other branch the clip is taken
            // from the response.
            if (www.result == UnityWebRequest.Result.ConnectionError)
            {
                Debug.LogError(www.error);
            }
            else
            {
                // The clip is named after the folder holding the file, so songs/abc/music.ogg
                // gives abc.
                var songname = Path.GetFileName(Path.GetDirectoryName(filePath));
                audioSource.clip = DownloadHandlerAudioClip.GetContent(www);
                audioSource.clip.name = songname;
                Debug.Log($"ロードしました {filePath}");
            }
        }
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    AudioType GetAudioType(string filePath)
    {
        // Lowercasing lets .OGG or .Mp3 match; any other extension maps to UNKNOWN.
        string extension = Path.GetExtension(filePath).ToLower();

        switch (extension)
        {
            case ".ogg":
                return AudioType.OGGVORBIS;
            case ".mp3":
                return AudioType.MPEG;
            case ".wav":
                return AudioType.WAV;
            default:
                return AudioType.UNKNOWN;
        }
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public (float, float) HoldingValue()
    {
        float a = 0f;
        float b = 0f;

        // For each long note, x is its lane's position at the current beat. a is a running
        // pairwise average starting from 0, so later notes weigh more: x values 2 then 4 give a =
        // 1 then 2.5, while b sums their absolute values to 6. With no long notes, both stay 0.
        if (beatmap.Notes.Any(t => t.Track == NoteKind.Long))
        {
            foreach (var item in beatmap.Notes.Where(t => t.Track == NoteKind.Long))
            {
                var x = GetLaneX(item.Kind, currentJusticeBeat, true);
                a = (a + x) / 2;
                b += Mathf.Abs(x);
            }
        }
        else
        {
            a = 0f;
            b = 0f;
        }
        return (a, b);
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void F1Panel(bool b)
    {
        // Opening the panel pauses play, closes the F2 panel if it is open, and sets
        // Scorer.permitted to false. Closing only unpauses and hides the panel, leaving
        // Scorer.permitted as it is.
        isPaused = b;
        f1Panel.SetActive(b);
        if (b && isF2PanelOpen)
        {
            F2Panel(false);
        }
        if (b)
        {
            Scorer.permitted = false;
        }
    }
}
