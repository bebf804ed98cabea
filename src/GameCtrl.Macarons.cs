/*
 * Lays out and spawns the chart's macaron notes. InitMacarons, with Cross on, first shifts notes
 * to another lane within their group of three (through Cross, then RevertCross). On a second pass
 * it fills each note's play beats, may shift tap notes again after a check at their start point,
 * and spawns, styles and lane-links a tap or hold object whose NoteControllerBase goes into
 * existingNotes and allNotes. RandomMacaron, when its option is on, redraws the lane of every tap
 * and hold note not on LANE_LEFT or LANE_RIGHT, holds first and taps after. Each placement is
 * logged in laneEvents, laneTimes and laneKeys so that later draws steer clear of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// ゲームのコアメカニクスを管理するメインクラス
public partial class GameCtrl : MonoBehaviour {
    /// <summary>
    /// Makes two passes over beatmap.Notes. The first commits lane moves through Cross, checked
    /// over each note's whole span, and runs only under Cross without RandomMacaron. The second
    /// builds the scene objects, so any Kind changed in either pass decides the prefab, color and
    /// layer picked below. Both passes change the NoteState objects in place.
    /// </summary>
    private void InitMacarons() {
        for (int i = 0; i < beatmap.Notes.Count; i++) {
            var note = beatmap.Notes[i];
            // The Cross remap is skipped entirely under RandomMacaron, and a note that is not on a
            // listed lane only gets its X and Y here when Cross is on; in every other case
            // this loop leaves the note unchanged.
            if (options.RandomMacaron) continue;
            if (!options.Cross) continue;
            // Left lane of a three-lane group: try two lanes right first, then one right. Each
            // target is checked across the note's whole span from Position to EndBeat.
            if (note.Kind == 1 || note.Kind == 4 ||
                note.Kind == 7 || note.Kind == 10 ||
                note.Kind == 13 || note.Kind == 16 ||
                note.Kind == 19 || note.Kind == 22) {
                // Example: Kind 4 tries lane 6 first, then lane 5. The same three-lane pattern
                // repeats up to Kind 24.
                int i2 = note.Kind + 1;
                int i3 = note.Kind + 2;
                bool end2 = !GetLaneIsEnd(i2, note.Position, note.EndBeat);
                // The far lane wins: i3 is used when its check returns false, and i2 only when
                // i3's check returns true. When both return true the note stays on its lane.
                if (!GetLaneIsEnd(i3, note.Position, note.EndBeat)) Cross(note, i3);
                else if (end2) Cross(note, i2);
            } else if (note.Kind == 3 || note.Kind == 6 ||
                        note.Kind == 9 || note.Kind == 12 ||
                        note.Kind == 15 || note.Kind == 18 ||
                        note.Kind == 21 || note.Kind == 24) {
                // Right lane of a group, mirrored: Kind 6 tries lane 4 first, then lane 5.
                int i2 = note.Kind - 2;
                int i3 = note.Kind - 1;
                bool end2 = !GetLaneIsEnd(i2, note.Position, note.EndBeat);
                bool end3 = !GetLaneIsEnd(i3, note.Position, note.EndBeat);
                if (end2) Cross(note, i2);
                else if (end3) Cross(note, i3);
            } else if (note.Kind == 2 || note.Kind == 5 ||
                        note.Kind == 8 || note.Kind == 11 ||
                        note.Kind == 14 || note.Kind == 17 ||
                        note.Kind == 20 || note.Kind == 23) {
                // Middle lane: Kind 5 looks at lanes 4 and 6.
                int i2 = note.Kind - 1;
                int i3 = note.Kind + 1;
                bool end2 = !GetLaneIsEnd(i2, note.Position, note.EndBeat);
                bool end3 = !GetLaneIsEnd(i3, note.Position, note.EndBeat);
                // The move happens only when exactly one neighbour's check returns false. When
                // both or neither do, the note keeps its lane, so a middle note never has to
                // choose between two sides.
                if (end2 && !end3) Cross(note, i2);
                else if (!end2 && end3) Cross(note, i3);
            } else {
                // The three groups together cover Kinds 1 to 24, so this branch takes only Kinds
                // outside that range. Their position uses GetLaneX with the third argument true.
                note.X = GetLaneX(note.Kind, note.Position, true);
                note.Y = GetLaneY(note.Kind, note.Position);
            }
        }

        // RevertCross runs once, after every note has been through the first pass and before play
        // beats are filled in. It is skipped when Cross is off.
        if (options.Cross) RevertCross();
        for (var i = 0; i < beatmap.Notes.Count; i++) {
            var note = beatmap.Notes[i];
            // StartPlayBeat and EndPlayBeat are set for every note here, before any IsValidCrossed filter
            // reads StartPlayBeat in the Cross branches below.
            note.StartPlayBeat = Chart.JBeatToPBeat(note.Position, beatmap.BpmChanges);
            note.EndPlayBeat = Chart.JBeatToPBeat(note.EndBeat, beatmap.BpmChanges);
            // isLeftRight feeds GetLaneX only for tap notes when Cross is off. The Cross path
            // passes true for lanes outside 1 to 24 and the default for moved notes.
            var isLeftRight = note.Kind == LANE_LEFT || note.Kind == LANE_RIGHT;
            GameObject noteObj = null;
            // Only the Single and Long tracks build an object. The Cross lane move below applies
            // to taps only, so holds keep whatever Kind the first pass and RevertCross left them.
            if (note.Track == NoteKind.Single) {
                if (options.Cross) {
                    // Unlike the first pass, these checks ask GetLaneIsEnd about the note's start
                    // point only, not its whole span. A move is committed by writing Kind, X and Y
                    // directly instead of calling Cross.
                    if (note.Kind == 1 || note.Kind == 4 ||
                        note.Kind == 7 || note.Kind == 10 ||
                        note.Kind == 13 || note.Kind == 16 ||
                        note.Kind == 19 || note.Kind == 22) {
                        int i2 = note.Kind + 1;
                        int i3 = note.Kind + 2;
                        bool end2 = !GetLaneIsEnd(i2, note.Position);
                        // Keeps the first pass's preference for a left-lane note: lane Kind+2,
                        // then Kind+1. When none of the branches below moves the note, its Kind, X
                        // and Y stay as they were.
                        if (!GetLaneIsEnd(i3, note.Position))
                        {
                            // When notes have already crossed into the target lane, the move
                            // happens only when the note's current lane is free across their full
                            // StartPlayBeat range, earliest to latest.
                            if (beatmap.Notes.Any(n => IsValidCrossed(n, i3))) {
                                // crossedNotes is a deferred query, so Max and Min each rescan
                                // beatmap.Notes. The Any check above guarantees the set is
                                // non-empty, which Max and Min over floats need in order not to
                                // throw.
                                var crossedNotes = beatmap.Notes.Where(n => IsValidCrossed(n, i3));
                                float latest = crossedNotes.Max(n => n.StartPlayBeat);
                                float earliest = crossedNotes.Min(n => n.StartPlayBeat);
                                // The range is checked on the note's own current lane, not on the
                                // target. Example: crossed notes starting at play beats 8 and 12
                                // give earliest 8 and latest 12, and the move happens only if
                                // GetLaneIsEnd(note.Kind, 8, 12) is false.
                                if (!GetLaneIsEnd(note.Kind, earliest, latest)) {
                                    note.Kind = i3;
                                    note.X = GetLaneX(i3, note.Position);
                                    note.Y = GetLaneY(i3, note.Position);
                                }
                            } else {
                                note.Kind = i3;
                                note.X = GetLaneX(i3, note.Position);
                                note.Y = GetLaneY(i3, note.Position);
                            }
                        }
                        else if (end2)
                        {
                            // The fallback to the adjacent lane Kind+1 goes through the same
                            // crossed-note gate as above.
                            if (beatmap.Notes.Any(n => IsValidCrossed(n, i2))) {
                                var crossedNotes = beatmap.Notes.Where(n => IsValidCrossed(n, i2));
                                float latest = crossedNotes.Max(n => n.StartPlayBeat);
                                float earliest = crossedNotes.Min(n => n.StartPlayBeat);
                                if (!GetLaneIsEnd(note.Kind, earliest, latest)) {
                                    note.Kind = i2;
                                    note.X = GetLaneX(i2, note.Position);
                                    note.Y = GetLaneY(i2, note.Position);
                                }
                            } else {
                                note.Kind = i2;
                                note.X = GetLaneX(i2, note.Position);
                                note.Y = GetLaneY(i2, note.Position);
                            }
                        }
                    } else if (note.Kind == 3 || note.Kind == 6 ||
                               note.Kind == 9 || note.Kind == 12 ||
                               note.Kind == 15 || note.Kind == 18 ||
                               note.Kind == 21 || note.Kind == 24) {
                        // Right-lane case: Kind 9 prefers lane 7, then lane 8, and each move is
                        // gated by the crossed-note range check on lane 9.
                        int i2 = note.Kind - 2;
                        int i3 = note.Kind - 1;
                        bool end2 = !GetLaneIsEnd(i2, note.Position);
                        bool end3 = !GetLaneIsEnd(i3, note.Position);
                        if (end2)
                        {
                            if (beatmap.Notes.Any(n => IsValidCrossed(n, i2))) {
                                var crossedNotes = beatmap.Notes.Where(n => IsValidCrossed(n, i2));
                                float latest = crossedNotes.Max(n => n.StartPlayBeat);
                                float earliest = crossedNotes.Min(n => n.StartPlayBeat);
                                if (!GetLaneIsEnd(note.Kind, earliest, latest)) {
                                    note.Kind = i2;
                                    note.X = GetLaneX(i2, note.Position);
                                    note.Y = GetLaneY(i2, note.Position);
                                }
                            } else {
                                note.Kind = i2;
                                note.X = GetLaneX(i2, note.Position);
                                note.Y = GetLaneY(i2, note.Position);
                            }
                        }
                        else if (end3)
                        {
                            if (beatmap.Notes.Any(n => IsValidCrossed(n, i3))) {
                                var crossedNotes = beatmap.Notes.Where(n => IsValidCrossed(n, i3));
                                float latest = crossedNotes.Max(n => n.StartPlayBeat);
                                float earliest = crossedNotes.Min(n => n.StartPlayBeat);
                                if (!GetLaneIsEnd(note.Kind, earliest, latest)) {
                                    note.Kind = i3;
                                    note.X = GetLaneX(i3, note.Position);
                                    note.Y = GetLaneY(i3, note.Position);
                                }
                            } else {
                                note.Kind = i3;
                                note.X = GetLaneX(i3, note.Position);
                                note.Y = GetLaneY(i3, note.Position);
                            }
                        }
                    } else if (note.Kind == 2 || note.Kind == 5 ||
                               note.Kind == 8 || note.Kind == 11 ||
                               note.Kind == 14 || note.Kind == 17 ||
                               note.Kind == 20 || note.Kind == 23) {
                        // The middle-lane case moves only when exactly one neighbour checks false
                        // at the start point, and then applies the same crossed-note gate.
                        int i2 = note.Kind - 1;
                        int i3 = note.Kind + 1;
                        bool end2 = !GetLaneIsEnd(i2, note.Position);
                        bool end3 = !GetLaneIsEnd(i3, note.Position);
                        if (end2 && !end3)
                        {
                            if (beatmap.Notes.Any(n => IsValidCrossed(n, i2))) {
                                var crossedNotes = beatmap.Notes.Where(n => IsValidCrossed(n, i2));
                                float latest = crossedNotes.Max(n => n.StartPlayBeat);
                                float earliest = crossedNotes.Min(n => n.StartPlayBeat);
                                if (!GetLaneIsEnd(note.Kind, earliest, latest)) {
                                    note.Kind = i2;
                                    note.X = GetLaneX(i2, note.Position);
                                    note.Y = GetLaneY(i2, note.Position);
                                }
                            } else {
                                note.Kind = i2;
                                note.X = GetLaneX(i2, note.Position);
                                note.Y = GetLaneY(i2, note.Position);
                            }
                        }
                        else if (!end2 && end3)
                        {
                            if (beatmap.Notes.Any(n => IsValidCrossed(n, i3))) {
                                var crossedNotes = beatmap.Notes.Where(n => IsValidCrossed(n, i3));
                                float latest = crossedNotes.Max(n => n.StartPlayBeat);
                                float earliest = crossedNotes.Min(n => n.StartPlayBeat);
                                if (!GetLaneIsEnd(note.Kind, earliest, latest)) {
                                    note.Kind = i3;
                                    note.X = GetLaneX(i3, note.Position);
                                    note.Y = GetLaneY(i3, note.Position);
                                }
                            } else {
                                note.Kind = i3;
                                note.X = GetLaneX(i3, note.Position);
                                note.Y = GetLaneY(i3, note.Position);
                            }
                        }
                    } else {
                        // Lanes outside 1 to 24 never move here, and their position uses true as
                        // GetLaneX's third argument, as in the first pass.
                        note.X = GetLaneX(note.Kind, note.Position, true);
                        note.Y = GetLaneY(note.Kind, note.Position);
                    }
                } else {
                    // Without Cross, only LANE_LEFT and LANE_RIGHT pass true as GetLaneX's third
                    // argument.
                    note.X = GetLaneX(note.Kind, note.Position, isLeftRight);
                    note.Y = GetLaneY(note.Kind, note.Position);
                }
                // The prefab is chosen by the final Kind, so every lane change above must be done
                // before this line.
                noteObj = Instantiate(prefabManager.GetNoteMacaron(note.Kind));
                var comp = noteObj.GetComponent<Snote>();
                note.Note = comp;
                if (options.RealMacaron)
                    comp.SetImage(prefabManager.GetRealMacaron(), prefabManager.GetRealCream());
                if (note.IsEx)
                    comp.SetEX(true);
                if (options.Background == PlayOptions.BackgroundTone.White)
                    comp.SetBorderColor(KANGEKI.COLOR_DARK);
                // ColorfulMacaron draws a color per note from GetRandomNoteColor, so two notes on
                // one lane can differ. Otherwise the color follows the final Kind.
                if (options.ColorfulMacaron)
                    comp.SetColor(GetRandomNoteColor());
                else
                    comp.SetColor(GetNoteColor(note.Kind));
                comp.SetDefaultColor();
                // The arrow length is half the field width at the note's beat. With left 2 and
                // right 10, center is 6 and both side lanes get an arrow of 4.
                var left = GetFieldLeft(note.Position);
                var right = GetFieldRight(note.Position);
                var center = (left + right) / 2;
                if (note.Kind == LANE_LEFT) {
                    comp.SetRotateX(options.ScrollDistance, 0);
                    comp.SetArrow(center - left);
                }
                else if (note.Kind == LANE_RIGHT) {
                    // LANE_RIGHT gets 180 as its second SetRotateX argument unless RealMacaron is
                    // on. In that case it gets 0, like LANE_LEFT.
                    comp.SetRotateX(options.ScrollDistance, options.RealMacaron ? 0 : 180);
                    comp.SetArrow(right - center);
                }
                else
                    comp.SetRotateX(options.ScrollDistance, note.Rotation);
                comp.SetLayer(note.Kind);
                noteObj.transform.parent = notesSingle.transform;
                // Any and Find run the same overlap test, so Find returns the first controller in
                // laneCtrls[note.Kind] that GetTimingIsOverlap matches with this note's transform.
                if (laneCtrls[note.Kind].Any(l => GetTimingIsOverlap(l.transform, noteObj.transform))) {
                    var lane = laneCtrls[note.Kind].Find(l => GetTimingIsOverlap(l.transform, noteObj.transform));
                    noteObj.AddComponent<LaneCtrl>();
                    noteObj.GetComponent<NoteCtrlSingle>().parentLane = lane.GetComponent<LaneCtrl>();
                }
                else {
                    noteObj.GetComponent<NoteCtrlSingle>().parentLane = new LaneCtrl();
                }
                // Each tap note draws its own extraSpeed, so notes on one lane get different
                // values when RandomSpeed is on.
                if (options.RandomSpeed)
                    noteObj.GetComponent<NoteCtrlSingle>().extraSpeed = UnityEngine.Random.Range(KANGEKI.RANDOM_MIN_SPEED_NOTE, KANGEKI.RANDOM_MAX_SPEED_NOTE);
            } else if (note.Track == NoteKind.Long) {
                noteObj = Instantiate(prefabManager.GetNoteMacalong(note.Kind));
                var comp = noteObj.GetComponent<Snote>();
                note.Note = comp;
                comp.SetLong();
                if (options.RealMacaron)
                    comp.SetImage(prefabManager.GetRealMacaron(), prefabManager.GetRealCream());
                if (note.IsEx)
                    comp.SetEX(true);
                // The color is kept in a local because the hold's trail reuses it below. Drawing
                // it again under ColorfulMacaron would give the trail a different color from the
                // head.
                Color noteColor;
                if (options.ColorfulMacaron)
                    noteColor = GetRandomNoteColor();
                else
                    noteColor = GetNoteColor(note.Kind);
                comp.SetColor(noteColor);
                if (options.Background == PlayOptions.BackgroundTone.White)
                    comp.SetBorderColor(KANGEKI.COLOR_DARK);
                comp.SetDefaultColor();
                if (note.Kind == LANE_LEFT)
                    comp.SetRotateX(options.ScrollDistance, 0);
                else if (note.Kind == LANE_RIGHT)
                    comp.SetRotateX(options.ScrollDistance, options.RealMacaron ? 0 : 180);
                else
                    comp.SetRotateX(options.ScrollDistance, note.Rotation);
                comp.SetLayer(note.Kind);
                // Trail placements come from the whole Position-to-EndBeat span on the final lane,
                // so they follow any lane change made by the first pass.
                List<Placement> trailProps = GetTrailsOnLane(note.Kind, note.Position, note.EndBeat);
                var noteCtrlLong = noteObj.GetComponent<NoteCtrlLong>();
                noteCtrlLong.trailProps = trailProps;
                noteCtrlLong.trailColor = noteColor;
                noteObj.transform.parent = notesLong.transform;
                // Links the hold to a lane controller the same way as for tap notes, but writes to
                // NoteCtrlLong instead.
                if (laneCtrls[note.Kind].Any(l => GetTimingIsOverlap(l.transform, noteObj.transform))) {
                    var lane = laneCtrls[note.Kind].Find(l => GetTimingIsOverlap(l.transform, noteObj.transform));
                    noteObj.AddComponent<LaneCtrl>();
                    noteObj.GetComponent<NoteCtrlLong>().parentLane = lane.GetComponent<LaneCtrl>();
                }
                else {
                    noteObj.GetComponent<NoteCtrlLong>().parentLane = new LaneCtrl();
                }
            }
            // The same NoteControllerBase goes into both lists and receives the NoteState, so
            // changes made through either list or through noteProp act on one object.
            existingNotes.Add(noteObj.GetComponent<NoteControllerBase>());
            allNotes.Add(noteObj.GetComponent<NoteControllerBase>());
            noteObj.GetComponent<NoteControllerBase>().noteProp = note;
        }
    }
    /// <summary>
    /// Redraws the Kind of every tap and hold note in noteProps except those on LANE_LEFT and
    /// LANE_RIGHT, editing the NoteState objects in place. It reads StartPlayBeat, EndPlayBeat,
    /// StartSec and EndSec, which must already hold their values. laneEvents is emptied at the
    /// start, but laneTimes and laneKeys are only appended to here, so entries already in them also
    /// block lanes.
    /// </summary>
    private void RandomMacaron(List<NoteState> noteProps) {
        if (!options.RandomMacaron) return;
        laneEvents.Clear();
        // The longest holds are placed first, with ties broken by earlier start, so the longest
        // spans get the widest choice of lanes.
        var longNotes = noteProps
            .Where(n => n.Track == NoteKind.Long)
            .Where(n => n.Kind != LANE_LEFT)
            .Where(n => n.Kind != LANE_RIGHT)
            .OrderByDescending(n => n.EndBeat - n.Position)
            .ThenBy(n => n.Position)
            .ToList();
        foreach (var note in longNotes) {
            int tmpMin, tmpMax;
            // tmpMin..tmpMax is the three-lane group around Kind. Kind 5 (5 % 3 == 2) gives 4..6,
            // Kind 9 (remainder 0) gives 7..9, and Kind 10 (remainder 1) gives 10..12.
            if (note.Kind % 3 == 1) {
                tmpMin = note.Kind;
                tmpMax = note.Kind + 2;
            } else if (note.Kind % 3 == 2) {
                tmpMin = note.Kind - 1;
                tmpMax = note.Kind + 1;
            } else {
                tmpMin = note.Kind - 2;
                tmpMax = note.Kind;
            }
            // lane is a zero-based index into OpenLanes, and lane + 1 is the matching Kind.
            for (int lane = 0; lane < NOTE_LANES; lane++) {
                // A fresh Random.value in [0, 1] is drawn for each lane, so confinement to the
                // group is decided lane by lane. NoteScale 1 or more closes every lane outside the
                // group, and NoteScale 0.25 closes each outside lane with about one chance in
                // four.
                if (options.NoteScale >= UnityEngine.Random.value) {
                    if (lane + 1 < tmpMin || tmpMax < lane + 1) {
                        note.OpenLanes[lane] = false;
                        continue;
                    }
                }
                // A lane is closed to a hold note when GetLaneIsEnd reports it at the note's start
                // or when any entry of beatmap.Lanes for it has IsGuarded set.
                if (GetLaneIsEnd(lane + 1, note.Position) || beatmap.Lanes[lane + 1].Any(f => f.IsGuarded)) {
                    note.OpenLanes[lane] = false;
                } else {
                    note.OpenLanes[lane] = true;
                };
            }
        }
        // Holds are handled in the sorted order, so each one sees only the holds already placed
        // before it in laneEvents.
        foreach (var note in longNotes) {
            for (var i = 0; i < NOTE_LANES; i++) {
                if (note.OpenLanes[i]) {
                    // A lane is closed when a marked note on it starts within this note's span;
                    // the check below covers a marked note that spans this note's start.
                    if (laneEvents.Any(n => n.IsPlaced && n.Kind == (i + 1) && note.StartPlayBeat <= n.StartPlayBeat && n.StartPlayBeat <= note.EndPlayBeat + KANGEKI.TIMING_SEPARATE)) {
                        note.OpenLanes[i] = false;
                        continue;
                    }
                    if (laneEvents.Any(l => l.Kind == (i + 1) && l.StartPlayBeat <= note.StartPlayBeat && note.StartPlayBeat <= l.EndPlayBeat + KANGEKI.TIMING_SEPARATE && l.IsPlaced)) {
                        note.OpenLanes[i] = false;
                        continue;
                    }
                }
            }
            // Example: OpenLanes of false, true, false, true gives validRvs {1, 3}. Random.Range
            // on ints excludes its upper bound, so rv is 0 or 1 and Kind becomes 2 or 4.
            if (note.OpenLanes.Any(f => f)) {
                var validRvs = note.OpenLanes.Select((f, i) => new {flag = f, value = i}).Where(f => f.flag).Select(f => f.value).ToArray();
                var rv = UnityEngine.Random.Range(0, validRvs.Length);
                note.Kind = validRvs[rv] + 1;
                note.IsPlaced = true;
                laneEvents.Add(note);
                // Both ends are recorded in beats and in seconds. Tap notes later test laneTimes
                // for an exact start match and laneKeys for a clash within TIMING_SEPARATE.
                laneTimes[note.Kind].Add(note.Position);
                laneTimes[note.Kind].Add(note.EndBeat);
                laneKeys[note.Kind].Add(note.StartSec);
                laneKeys[note.Kind].Add(note.EndSec);
            } else {
                // With no open lane, the hold keeps its original Kind but is still marked placed
                // and recorded, so later notes avoid it just the same.
                note.IsPlaced = true;
                laneEvents.Add(note);
                laneTimes[note.Kind].Add(note.Position);
                laneTimes[note.Kind].Add(note.EndBeat);
                laneKeys[note.Kind].Add(note.StartSec);
                laneKeys[note.Kind].Add(note.EndSec);
                Debug.Log("◆◆All randFlags is false");
            }
        }

        // Tap notes go in time order after all holds, so every tap is tested against every placed
        // hold, but holds never see taps.
        var singleNotes = noteProps
            .Where(n => n.Track == NoteKind.Single)
            .Where(n => n.Kind != LANE_LEFT)
            .Where(n => n.Kind != LANE_RIGHT)
            .OrderBy(n => n.Position)
            .ToList();
        foreach (var note in singleNotes) {
            int tmpMin, tmpMax;
            if (note.Kind % 3 == 1) {
                tmpMin = note.Kind;
                tmpMax = note.Kind + 2;
            } else if (note.Kind % 3 == 2) {
                tmpMin = note.Kind - 1;
                tmpMax = note.Kind + 1;
            } else {
                tmpMin = note.Kind - 2;
                tmpMax = note.Kind;
            }
            for (int lane = 0; lane < NOTE_LANES; lane++) {
                if (options.NoteScale >= UnityEngine.Random.value) {
                    if (lane + 1 < tmpMin || tmpMax < lane + 1) {
                        note.OpenLanes[lane] = false;
                        continue;
                    }
                }
                // Unlike holds, tap notes are not closed by IsGuarded entries in beatmap.Lanes.
                if (GetLaneIsEnd(lane + 1, note.Position)) {
                    note.OpenLanes[lane] = false;
                } else {
                    note.OpenLanes[lane] = true;
                };
            }
        }
        // laneTimes holds hold ends plus the starts of taps placed earlier in this loop, so two
        // tap notes at the same beat cannot be drawn into one lane. If that closes every lane, the
        // note falls back to its original Kind.
        foreach (var ni in singleNotes) {
            for (var i = 0; i < NOTE_LANES; i++) {
                if (ni.OpenLanes[i]) {
                    // Same rule as for hold notes: a lane is closed when a marked hold note on it
                    // spans this tap note's start.
                    if (laneEvents.Any(nl => nl.IsPlaced && nl.Kind == (i + 1) && nl.StartPlayBeat <= ni.StartPlayBeat && ni.StartPlayBeat <= nl.EndPlayBeat + KANGEKI.TIMING_SEPARATE)) {
                        ni.OpenLanes[i] = false;
                    }
                    // Holds a tap note off any lane that already has a recorded time within
                    // 0.00001 of its start.
                    if (laneTimes[i + 1].Any(l => Math.Abs(l - ni.Position) <= 0.00001f)) {
                        ni.OpenLanes[i] = false;
                    }
                }
            }
            // Allows up to ten draws. Each rejected pick closes that lane, so it is never drawn
            // again. If all ten picks are rejected, the loop ends with this note's Kind, IsPlaced,
            // laneTimes and laneKeys left as they were.
            for (int a = 10; 0 < a; a--) {
                if (ni.OpenLanes.Any(f => f)) {
                    var validRvs = ni.OpenLanes.Select((f, i) => new {flag = f, value = i}).Where(f => f.flag).Select(f => f.value).ToArray();
                    var rv = UnityEngine.Random.Range(0, validRvs.Length);
                    var validRvs2 = new List<int>();
                    foreach (var item in validRvs) {
                        // Only lanes with no key within TIMING_SEPARATE of this note's StartSec count
                        // as clash-free; that list decides whether a clashing pick may be
                        // rejected.
                        if (!laneKeys[item + 1].Any(l => Math.Abs(l - ni.StartSec) <= KANGEKI.TIMING_SEPARATE)) {
                            validRvs2.Add(item);
                        }
                    }
                    // An empty validRvs2 means every open lane clashes, so the clash check is
                    // skipped and the first pick stands.
                    if (validRvs2.Count() == 0) {
                        Debug.Log("★CANT AVOID REPEATED NOTES validRands is 0");
                    } else {
                        // A pick is only rejected when at least one other open lane has no key
                        // within TIMING_SEPARATE of this note's StartSec; when every open lane
                        // clashes, the pick is taken anyway.
                        if (laneKeys[validRvs[rv] + 1].Any(l => Math.Abs(l - ni.StartSec) <= KANGEKI.TIMING_SEPARATE)) {
                            ni.OpenLanes[validRvs[rv]] = false;
                            continue;
                        }
                    }
                    // An accepted tap records only its start, in beats and in seconds.
                    ni.Kind = validRvs[rv] + 1;
                    ni.IsPlaced = true;
                    laneTimes[ni.Kind].Add(ni.Position);
                    laneKeys[ni.Kind].Add(ni.StartSec);
                    break;
                } else {
                    // No lane is open: the tap keeps its original Kind, is recorded like a placed
                    // note, and the retry loop ends.
                    ni.IsPlaced = true;
                    laneTimes[ni.Kind].Add(ni.Position);
                    laneKeys[ni.Kind].Add(ni.StartSec);
                    Debug.Log("■■All randFlags is false");
                    break;
                }
            }
        }
    }
}
