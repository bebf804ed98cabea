/*
 * Reassigns note lanes for the RandomSide and RandomMacaron options, then finds and resolves notes
 * that end up sharing a lane at the same Position. RandomSide and RandomMacaronLegacy walk
 * beatmap.Notes in list order and place holds before single notes. That way laneTimes, laneKeys
 * and lanePositions already hold the holds' entries when single notes look for a free lane. Each
 * placement rewrites Kind, usually also X and Y through GetLaneX and GetLaneY, and appends to
 * those shared tables, so every later decision depends on earlier ones. CountDuplicationNotes or
 * CountDuplicateSingleNotes set the IsDuplicate flags that FixDuplicationSingleNotes consumes, so
 * a count has to run before the fix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameCtrl : MonoBehaviour 
{
    /// <summary>
    /// Does nothing unless options.RandomSide is set. It reads and edits beatmap.Notes directly.
    /// </summary>
    private void RandomSide(List<NoteState> noteProps)
    {
        if (options.RandomSide)
        {
            // First pass handles holds on a side lane. Running it before the single-note pass puts
            // the holds' Positions into laneTimes, which the second pass checks.
            for (int idx = 0; idx < beatmap.Notes.Count; idx++)
            {
                NoteState noteProp = beatmap.Notes[idx];
                
                if (noteProp.Track == NoteKind.Long)
                {
                    if (noteProp.Kind == LANE_LEFT)
                    {
                        // A hold moves only when the opposite side has no note of any track at the
                        // same Position. If a left and a right hold share a Position, both keep
                        // their lanes and neither is recorded. The check sees lanes already
                        // changed earlier in this loop: if one of two left holds at a Position is
                        // moved right, the other then finds it and stays where it is, unrecorded.
                        if (!beatmap.Notes.Any(n => n.Position == noteProp.Position && n.Kind == LANE_RIGHT))
                        {
                            // Coin flip: 0 moves the hold to the right lane. Otherwise it stays
                            // left but is still repositioned with the side-lane flag and recorded.
                            if (Mathf.RoundToInt(UnityEngine.Random.value) == 0)
                            {
                                noteProp.Kind = LANE_RIGHT;
                                noteProp.X = GetLaneX(LANE_RIGHT, noteProp.Position, true);
                                noteProp.Y = GetLaneY(LANE_RIGHT, noteProp.Position);
                                
                                // Position goes into laneTimes and StartSec into laneKeys. The
                                // second pass matches against laneTimes by Position.
                                laneTimes[LANE_RIGHT].Add(noteProp.Position);
                                laneKeys[LANE_RIGHT].Add(noteProp.StartSec);
                            }
                            else
                            {
                                noteProp.Kind = LANE_LEFT;
                                noteProp.X = GetLaneX(LANE_LEFT, noteProp.Position, true);
                                noteProp.Y = GetLaneY(LANE_LEFT, noteProp.Position);
                                
                                laneTimes[LANE_LEFT].Add(noteProp.Position);
                                laneKeys[LANE_LEFT].Add(noteProp.StartSec);
                            }
                        }
                    }
                    else if (noteProp.Kind == LANE_RIGHT)
                    {
                        if (!beatmap.Notes.Any(n => n.Position == noteProp.Position && n.Kind == LANE_LEFT))
                        {
                            // Mirror of the left case: 0 moves the hold to the left lane,
                            // otherwise it stays right and is recorded.
                            if (Mathf.RoundToInt(UnityEngine.Random.value) == 0)
                            {
                                noteProp.Kind = LANE_LEFT;
                                noteProp.X = GetLaneX(LANE_LEFT, noteProp.Position, true);
                                noteProp.Y = GetLaneY(LANE_LEFT, noteProp.Position);

                                laneTimes[LANE_LEFT].Add(noteProp.Position);
                                laneKeys[LANE_LEFT].Add(noteProp.StartSec);
                            }
                            else
                            {
                                noteProp.Kind = LANE_RIGHT;
                                noteProp.X = GetLaneX(LANE_RIGHT, noteProp.Position, true);
                                noteProp.Y = GetLaneY(LANE_RIGHT, noteProp.Position);
                                
                                laneTimes[LANE_RIGHT].Add(noteProp.Position);
                                laneKeys[LANE_RIGHT].Add(noteProp.StartSec);
                            }
                        }
                    }
                }
            }

            // Second pass deals single notes on either side lane out again, whichever side they
            // started on.
            for (int idx = 0; idx < beatmap.Notes.Count; idx++)
            {
                NoteState noteProp = beatmap.Notes[idx];
                
                if (noteProp.Kind == LANE_LEFT || noteProp.Kind == LANE_RIGHT)
                {
                    if (noteProp.Track == NoteKind.Single)
                    {
                        // The flip picks a preferred side, and if laneTimes for that side already
                        // holds this Position the note goes to the other side. Example: two
                        // singles at Position 8 both flip 0. The first finds left free, takes it
                        // and records 8; the second finds 8 on the left and goes right. If both
                        // sides already hold the Position, the note still lands on the fallback
                        // side.
                        if (Mathf.RoundToInt(UnityEngine.Random.value) == 0)
                        {
                            if(laneTimes[LANE_LEFT].Any(d => d == noteProp.Position))
                            {
                                noteProp.Kind = LANE_RIGHT;
                                noteProp.X = GetLaneX(LANE_RIGHT, noteProp.Position, true);
                                noteProp.Y = GetLaneY(LANE_RIGHT, noteProp.Position);

                                laneTimes[LANE_RIGHT].Add(noteProp.Position);
                                laneKeys[LANE_RIGHT].Add(noteProp.StartSec);
                            }
                            else
                            {
                                noteProp.Kind = LANE_LEFT;
                                noteProp.X = GetLaneX(LANE_LEFT, noteProp.Position, true);
                                noteProp.Y = GetLaneY(LANE_LEFT, noteProp.Position);

                                laneTimes[LANE_LEFT].Add(noteProp.Position);
                                laneKeys[LANE_LEFT].Add(noteProp.StartSec);
                            }
                        }
                        else
                        {
                            // Same rule with right as the preferred side.
                            if(laneTimes[LANE_RIGHT].Any(d => d == noteProp.Position))
                            {
                                noteProp.Kind = LANE_LEFT;
                                noteProp.X = GetLaneX(LANE_LEFT, noteProp.Position, true);
                                noteProp.Y = GetLaneY(LANE_LEFT, noteProp.Position);

                                laneTimes[LANE_LEFT].Add(noteProp.Position);
                                laneKeys[LANE_LEFT].Add(noteProp.StartSec);
                            }
                            else
                            {
                                noteProp.Kind = LANE_RIGHT;
                                noteProp.X = GetLaneX(LANE_RIGHT, noteProp.Position, true);
                                noteProp.Y = GetLaneY(LANE_RIGHT, noteProp.Position);

                                laneTimes[LANE_RIGHT].Add(noteProp.Position);
                                laneKeys[LANE_RIGHT].Add(noteProp.StartSec);
                            }
                        }
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Makes three passes over beatmap.Notes: compute OpenLanes for holds, place holds, then place
    /// single notes. All three share laneTimes, lanePositions and the local replaceNotes list. The
    /// RandomMacaron and RandomSide options pick the branches taken in the second and third passes,
    /// while the first pass runs in any case.
    /// </summary>
    private void RandomMacaronLegacy()
    {
        // onFlyingNotes collects holds left with no open lane. replaceNotes collects every note
        // this method moves, and the single-note pass uses it to keep singles off lanes already
        // taken at the same Position.
        List<NoteState> onFlyingNotes = new List<NoteState>();
        List<NoteState> replaceNotes = new List<NoteState>();
        for (int idx = 0; idx < beatmap.Notes.Count; idx++)
        {
            NoteState noteProp = beatmap.Notes[idx];

            if (noteProp.Track == NoteKind.Long) 
            {
                for (int i = 0; i < NOTE_LANES; i++)
                {
                    // Lane i is open only if beatmap.Lanes[i + 1] has no entry at this Position
                    // whose 100 * RelativeX minus this note's EndBeat is below 50, and
                    // GetLaneIsEnd is false for that lane here. OpenLanes is 0-based while
                    // beatmap.Lanes is indexed from 1.
                    noteProp.OpenLanes[i] = !beatmap.Lanes[i + 1].Any(d =>
                                            d.Position == noteProp.Position &&
                                            (100 * d.RelativeX - noteProp.EndBeat) < 50)
                                            &&
                                            !GetLaneIsEnd(i + 1, noteProp.Position);
                }

                // Lanes are grouped in threes by Kind % 3, giving the inclusive range [left,
                // right] of the note's group. Example: Kind 5 gives 5 % 3 == 2, so left 4 and
                // right 6; Kind 6 gives 0, so again left 4 and right 6.
                int left = 0;
                int right = 0;
                if (noteProp.Kind % 3 == 1)
                {
                    left = noteProp.Kind;
                    right = noteProp.Kind + 2;                    
                }
                else if (noteProp.Kind % 3 == 2)
                {
                    left = noteProp.Kind - 1;
                    right = noteProp.Kind + 1;
                }
                else
                {
                    left = noteProp.Kind - 2;
                    right = noteProp.Kind;
                }

                // The note's own lane is never closed by this loop; any other open lane may be.
                for (int i = 0; (i < NOTE_LANES); i++)
                {
                    if (noteProp.OpenLanes[i])
                    {
                        if (noteProp.Kind != i + 1)
                        {
                            // Lanes outside [left, right] are closed whenever options.NoteScale is
                            // at least a fresh Random.value drawn for that lane, which confines
                            // the note to its group. Since Random.value never exceeds 1, a
                            // NoteScale of 1 or more always confines.
                            if (options.NoteScale >= UnityEngine.Random.value)
                            {
                                if ((left > i + 1) || (i + 1 > right))
                                {
                                    noteProp.OpenLanes[i] = false;
                                    continue;
                                }
                            }

                            // l and r hold earlier and later notes by Position in the note's own
                            // lane. Both come back empty unless noteProp.Kind is strictly between
                            // LANE_LEFT + 1 and LANE_RIGHT, because that condition tests noteProp
                            // rather than d.
                            List<NoteState> l = beatmap.Notes.Where(d => d.Position < noteProp.Position && d.Kind == noteProp.Kind && (LANE_LEFT + 1 < noteProp.Kind && noteProp.Kind < LANE_RIGHT)).ToList();
                            List<NoteState> r = beatmap.Notes.Where(d => d.Position > noteProp.Position && d.Kind == noteProp.Kind && (LANE_LEFT + 1 < noteProp.Kind && noteProp.Kind < LANE_RIGHT)).ToList();
                            bool isLeftNotesNotContinue = noteProp.OpenLanes[i];
                            bool isRightNotesNotContinue = noteProp.OpenLanes[i];

                            // The last match in list order stands for the preceding note. The lane
                            // stays open only if beatmap.Lanes for the note's own lane has no
                            // entry at that note's Position with RelativeX * 100 above its EndBeat
                            // + 300 by more than 50, and GetLaneIsEnd is false there.
                            if (l.Count() > 0)
                            {
                                var col = l[l.Count - 1].Position;
                                var end = l[l.Count - 1].EndBeat;
                                isLeftNotesNotContinue =
                                    !beatmap.Lanes[noteProp.Kind].Any(d =>
                                        d.Position == col &&
                                        (d.RelativeX * 100 - (end + 300)) > 50
                                    ) 
                                    && 
                                    !GetLaneIsEnd(noteProp.Kind, col);
                            }

                            // Same test, run against the first following match in list order.
                            if (r.Count() > 0)
                            {
                                var col = r[0].Position;
                                var end = r[0].EndBeat;
                                isRightNotesNotContinue =
                                    !beatmap.Lanes[noteProp.Kind].Any(d =>
                                        d.Position == col &&
                                        (d.RelativeX * 100 - (end + 300)) > 50
                                    ) 
                                    && 
                                    !GetLaneIsEnd(noteProp.Kind, col);
                            }

                            // The lane stays open only when both neighbour checks pass, and a side
                            // with no neighbour keeps the lane open. Both checks look only at the
                            // note's own lane, so every candidate lane of one note gets the same
                            // result here.
                            noteProp.OpenLanes[i] = isLeftNotesNotContinue & isRightNotesNotContinue;
                        }                       
                    }
                }
            }
        }

        // Second pass places holds, using the OpenLanes computed above.
        for (int idx = 0; idx < beatmap.Notes.Count; idx++)
        {
            NoteState noteProp = beatmap.Notes[idx];

            if (noteProp.Track == NoteKind.Long)
            {
                // RandomMacaron placement applies only to holds strictly between the two side
                // lanes. Side-lane holds fall through to the RandomSide branch instead.
                if (options.RandomMacaron && LANE_LEFT < noteProp.Kind && noteProp.Kind < LANE_RIGHT)
                {
                    for (int i = 0; i < NOTE_LANES; i++)
                    {
                        if (noteProp.OpenLanes[i])
                        {
                            // Closes a lane holding a hold placed earlier in this pass at the same
                            // Position whose stored EndBeat is below this note's StartPlayBeat.
                            // lanePositions entries are {Position, EndBeat}, added further down in
                            // this block.
                            if (lanePositions[i + 1].Any(d => 
                                    d[0] == noteProp.Position &&
                                    (d[1] + 0 * 100) < noteProp.StartPlayBeat))
                            {
                                noteProp.OpenLanes[i] = false;
                            }
                        }
                    }

                    // With no open lane the hold keeps its Kind, X and Y and is recorded in
                    // neither laneTimes nor lanePositions.
                    if (noteProp.OpenLanes.All(d => !d))
                    {
                        onFlyingNotes.Add(noteProp);
                        UnityEngine.Debug.Log("All flag flase");
                    }
                    
                    if (noteProp.OpenLanes.Any(d => d))
                    {
                        int[] array = noteProp.OpenLanes.Select((value, index) => new { Value = value, Index = index })
                            .Where(x => x.Value)
                            .Select(x => x.Index).ToArray();                                    

                    
                        // The lane is drawn uniformly from the allowed lanes. The hold's Position
                        // and EndBeat go into lanePositions, which the Normal-note pass uses to
                        // avoid lanes covered by holds.
                        int val = array[UnityEngine.Random.Range(0, array.Length)] + 1;
                        noteProp.Kind = val;
                        noteProp.X = GetLaneX(val, noteProp.Position);
                        noteProp.Y = GetLaneY(val, noteProp.Position);

                        // Both StartSec and EndSec go into laneTimes here, while the side-lane
                        // branches below add a single value.
                        laneTimes[val].Add(noteProp.StartSec);
                        laneTimes[val].Add(noteProp.EndSec);
                        lanePositions[val].Add(new float[]{ noteProp.Position, noteProp.EndBeat });

                        replaceNotes.Add(noteProp);
                    }
                }
                else if (options.RandomSide)
                {
                    if (noteProp.Kind == LANE_LEFT || noteProp.Kind == LANE_RIGHT)
                    {
                        if (noteProp.Kind == LANE_LEFT)
                        {
                            if (!beatmap.Notes.Any(d => d.Position == noteProp.Position && d.Kind == LANE_RIGHT))
                            {
                                if (Mathf.RoundToInt(UnityEngine.Random.value) == 0)
                                {
                                    noteProp.Kind = LANE_RIGHT;
                                    noteProp.X = GetLaneX(LANE_RIGHT, noteProp.Position, true);
                                    noteProp.Y = GetLaneY(LANE_RIGHT, noteProp.Position);

                                    laneTimes[LANE_RIGHT].Add(noteProp.StartSec);
                                }
                                else
                                {
                                    noteProp.Kind = LANE_LEFT;
                                    noteProp.X = GetLaneX(LANE_LEFT, noteProp.Position, true);
                                    noteProp.Y = GetLaneY(LANE_LEFT, noteProp.Position);

                                    laneTimes[LANE_LEFT].Add(noteProp.StartSec);
                                }
                            }
                        }
                        else if (noteProp.Kind == LANE_RIGHT)
                        {
                            if (!beatmap.Notes.Any(d => d.Position == noteProp.Position && d.Kind == LANE_LEFT))
                            {
                                if (Mathf.RoundToInt(UnityEngine.Random.value) == 0)
                                {
                                    noteProp.Kind = LANE_LEFT;
                                    noteProp.X = GetLaneX(LANE_LEFT, noteProp.Position, true);
                                    noteProp.Y = GetLaneY(LANE_LEFT, noteProp.Position);

                                    laneTimes[LANE_LEFT].Add(noteProp.StartSec);
                                }
                                else
                                {
                                    noteProp.Kind = LANE_RIGHT;
                                    noteProp.X = GetLaneX(LANE_RIGHT, noteProp.Position, true);
                                    noteProp.Y = GetLaneY(LANE_RIGHT, noteProp.Position);

                                    laneTimes[LANE_RIGHT].Add(noteProp.StartSec);
                                }
                            }
                        }
                    }
                }
            }            
        }

        // Third pass handles single notes. checkLane is taken from Kind before anything in this
        // iteration changes it.
        for (int idx = 0; idx < beatmap.Notes.Count; idx++)
        {
            NoteState noteProp = beatmap.Notes[idx];

            bool checkLane = noteProp.Kind == LANE_LEFT || noteProp.Kind == LANE_RIGHT;

            if (noteProp.Track == NoteKind.Single)
            {
                if (options.RandomMacaron)
                {
                    // Only singles off the side lanes are re-laned. randFlags marks every lane the
                    // note may use, and regionFlags the ones tried first.
                    if (!checkLane)
                    {
                        bool[] randFlags = new bool[NOTE_LANES];
                        bool[] regionFlags = new bool[NOTE_LANES];
                        int left = 0;
                        int right = 0;
                        if (noteProp.Kind % 3 == 1)
                        {
                            left = noteProp.Kind;
                            right = noteProp.Kind + 2;
                        }
                        else if (noteProp.Kind % 3 == 2)
                        {
                            left = noteProp.Kind - 1;
                            right = noteProp.Kind + 1;
                        }
                        else
                        {
                            left = noteProp.Kind - 2;
                            right = noteProp.Kind;
                        }

                        foreach (int i in Enumerable.Range(0, NOTE_LANES))
                        {
                            // A lane is a candidate when it is not at an end at this Position, no
                            // note this method already moved sits there at this Position, and no
                            // hold of the beatmap sits there at this Position.
                            randFlags[i] = !GetLaneIsEnd(i + 1, noteProp.Position);

                            if (replaceNotes.Any(d => d.Position == noteProp.Position && d.Kind == (i + 1)))
                            {
                                randFlags[i] = false;
                            }

                            if (beatmap.Notes.Any(d => d.Position == noteProp.Position && d.Kind == (i + 1) && d.Track == NoteKind.Long))
                            {
                                randFlags[i] = false;
                            }

                            // A lane with a lanePositions entry at this Position, which is a hold
                            // placed in the second pass, is ruled out of both sets.
                            if (lanePositions[i + 1].Any(d => d[0] == noteProp.Position))
                            {
                                randFlags[i] = false;
                            }
                            else
                            {
                                // Same per-lane NoteScale draw as for holds; when it confines,
                                // lanes outside the group are dropped from both sets.
                                if (options.NoteScale >= UnityEngine.Random.value)
                                {
                                    if ((left > i + 1) || (i + 1 > right))
                                    {
                                        randFlags[i] = false;
                                        continue;
                                    }
                                }

                                // After this loop regionFlags matches randFlags lane for lane.
                                // They differ only once the while loop below clears entries of
                                // regionFlags alone.
                                regionFlags[i] = randFlags[i];
                            }
                        }


                        // Draws random candidates. A lane whose laneTimes already holds a value
                        // equal to this Position is dropped from regionFlags and another is drawn.
                        // The first lane without such a value takes the note and clears randFlags,
                        // so the fallback below is skipped.
                        while (true)
                        {
                            if (!regionFlags.Any(d => d)) break;

                            int[] noteIdxs = regionFlags.Select((value, index) => new { Value = value, Index = index })
                                .Where(x => x.Value)
                                .Select(x => x.Index).ToArray();
                            int val = noteIdxs[UnityEngine.Random.Range(0, noteIdxs.Length)] + 1;
                            if (laneTimes[val].Any(d => d == noteProp.Position))
                            {
                                regionFlags[val - 1] = false;
                            }
                            else
                            {
                                noteProp.Kind = val;
                                noteProp.X = GetLaneX(val, noteProp.Position);
                                noteProp.Y = GetLaneY(val, noteProp.Position);

                                laneTimes[val].Add(noteProp.StartSec);
                                replaceNotes.Add(noteProp);

                                randFlags = Enumerable.Repeat(false, randFlags.Length).ToArray();
                                break;
                            }                                    
                        }

                        // randFlags is still set here only when every candidate was rejected by
                        // the laneTimes check, and the note is then placed on one of them anyway.
                        // Example: candidates 2 and 5 both hold the Position in laneTimes, the
                        // loop drops both, and this picks 2 or 5 uniformly. With no candidates at
                        // all the note keeps its Kind, X and Y.
                        if (randFlags.Any(d => d))
                        {
                            int[] noteIdxs = randFlags.Select((value, index) => new { Value = value, Index = index })
                                .Where(x => x.Value)
                                .Select(x => x.Index).ToArray();


                            int val = noteIdxs[UnityEngine.Random.Range(0, noteIdxs.Length)] + 1;
                            noteProp.Kind = val;
                            noteProp.X = GetLaneX(val, noteProp.Position);
                            noteProp.Y = GetLaneY(val, noteProp.Position);

                            laneTimes[val].Add(noteProp.StartSec);
                            replaceNotes.Add(noteProp);
                        }
                    }
                    else
                    {
                        // Notes that stay on a side lane still get their X and Y
                        // recomputed, with the side-lane flag passed to GetLaneX.
                        noteProp.X = GetLaneX(noteProp.Kind, noteProp.Position, checkLane);
                        noteProp.Y = GetLaneY(noteProp.Kind, noteProp.Position);
                    }
                }

                
                // Side-lane singles get the preferred-side coin flip of RandomSide's second pass,
                // but only StartSec is recorded. Because checkLane was taken before the
                // RandomMacaron branch, a note that branch placed on a side lane skips this block.
                if (options.RandomSide && checkLane)
                {
                    if (Mathf.RoundToInt(UnityEngine.Random.value) == 0)
                    {
                        if(laneTimes[LANE_LEFT].Any(d => d == noteProp.Position))
                        {
                            noteProp.Kind = LANE_RIGHT;
                            noteProp.X = GetLaneX(LANE_RIGHT, noteProp.Position, true);
                            noteProp.Y = GetLaneY(LANE_RIGHT, noteProp.Position);

                            laneTimes[LANE_RIGHT].Add(noteProp.StartSec);
                        }
                        else
                        {
                            noteProp.Kind = LANE_LEFT;
                            noteProp.X = GetLaneX(LANE_LEFT, noteProp.Position, true);
                            noteProp.Y = GetLaneY(LANE_LEFT, noteProp.Position);

                            laneTimes[LANE_LEFT].Add(noteProp.StartSec);
                        }
                    }
                    else
                    {
                        if(laneTimes[LANE_RIGHT].Any(d => d == noteProp.Position))
                        {
                            noteProp.Kind = LANE_LEFT;
                            noteProp.X = GetLaneX(LANE_LEFT, noteProp.Position, true);
                            noteProp.Y = GetLaneY(LANE_LEFT, noteProp.Position);

                            laneTimes[LANE_LEFT].Add(noteProp.StartSec);
                        }
                        else
                        {
                            noteProp.Kind = LANE_RIGHT;
                            noteProp.X = GetLaneX(LANE_RIGHT, noteProp.Position, true);
                            noteProp.Y = GetLaneY(LANE_RIGHT, noteProp.Position);

                            laneTimes[LANE_RIGHT].Add(noteProp.StartSec);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears every IsDuplicate flag, flags notes that share Kind and Position, and returns how
    /// many are flagged, comparing each note against the whole list. A hold is compared with notes
    /// of every track, a single only with singles. A single sharing a spot with a hold is still
    /// flagged through the hold's check. Example: a hold and a single both at Kind 3, Position 16:
    /// the hold's query finds 2, both are flagged, and the result is 2.
    /// </summary>
    private int CountDuplicationNotes(List<NoteState> noteProps)
    {
        // The reset makes the result depend on this call alone, not on flags left by an earlier
        // count.
        foreach (NoteState n in noteProps)
            n.IsDuplicate = false;

        foreach (NoteState noteProp in noteProps)
        {
            if (noteProp.Track == NoteKind.Long)
            {
                var sameLongTiming = noteProps.Where(n => n.Kind == noteProp.Kind && n.Position == noteProp.Position);
                if (sameLongTiming.Count() > 1)
                {
                    foreach (NoteState sameNote in sameLongTiming) sameNote.IsDuplicate = true;
                    noteProp.IsDuplicate = true;
                }
            }
            else if (noteProp.Track == NoteKind.Single)
            {
                var sameTiming = noteProps.Where(n => n.Kind == noteProp.Kind && n.Position == noteProp.Position && n.Track == NoteKind.Single);
                if (sameTiming.Count() > 1)
                {
                    foreach (NoteState sameNote in sameTiming) sameNote.IsDuplicate = true;
                    noteProp.IsDuplicate = true;
                }
                
            }

            
        }
        return noteProps.Count(n => n.IsDuplicate);
    }

    /// <summary>
    /// Same reset-then-flag scheme, driven only by single notes. Each single is compared with notes
    /// of every track, so a hold sharing its Kind and Position is flagged and counted too. Example:
    /// two singles at Kind 2, Position 8 with nothing else there are both flagged, giving 2.
    /// </summary>
    private int CountDuplicateSingleNotes(List<NoteState> noteProps)
    {
        foreach (NoteState n in noteProps)
            n.IsDuplicate = false;

        foreach (NoteState noteProp in noteProps)
        {
            if (noteProp.Track == NoteKind.Single)
            {
                var sameLongTiming = noteProps.Where(n => n.Kind == noteProp.Kind && n.Position == noteProp.Position);
                if (sameLongTiming.Count() > 1)
                {
                    foreach (NoteState sameNote in sameLongTiming) sameNote.IsDuplicate = true;
                    noteProp.IsDuplicate = true;
                }
            }
        }
        return noteProps.Count(n => n.IsDuplicate);
    }

    /// <summary>
    /// Moves each Normal note that CountDuplicateSingleNotes or CountDuplicationNotes left with
    /// IsDuplicate to a free lane. Duplicates are handled in Position order, so an earlier note
    /// claims its lane first and later ones at the same Position avoid it.
    /// </summary>
    private void FixDuplicationSingleNotes(List<NoteState> noteProps)
    {
        // Only flagged singles are handled. OrderBy is stable, so notes at an equal Position keep
        // their list order.
        List<NoteState> dupes = noteProps.Where(n => n.Track == NoteKind.Single && n.IsDuplicate).OrderBy(n => n.Position).ToList();

        foreach (NoteState dupe in dupes)
        {
            int left = 0;
            int right = 0;
            // Same three-lane group range as in RandomMacaronLegacy.
            if (dupe.Kind % 3 == 1)
            {
                left = dupe.Kind;
                right = dupe.Kind + 2;                    
            }
            else if (dupe.Kind % 3 == 2)
            {
                left = dupe.Kind - 1;
                right = dupe.Kind + 1;
            }
            else
            {
                left = dupe.Kind - 2;
                right = dupe.Kind;
            }

            // Removes one entry equal to the note's Position from its current lane in laneTimes,
            // since List.Remove drops the first match. This keeps the note from blocking its own
            // lane. The counts before and after are only logged.
            var currentLaneDupesCount = laneTimes[dupe.Kind].Count(d => d == dupe.Position);
            if (laneTimes[dupe.Kind].Count(d => d == dupe.Position) > 0 ) laneTimes[dupe.Kind].Remove(dupe.Position);
            var dubesCountAfterRemove = laneTimes[dupe.Kind].Count(d => d == dupe.Position);
            UnityEngine.Debug.Log("put count["+currentLaneDupesCount+"] to [" + dubesCountAfterRemove + "]");

            // OpenLanes is 0-based, while lanes are 1-based, hence i + 1 throughout.
            for (int i = 0; i < NOTE_LANES; i++)
            {
                // Each dupe's OpenLanes is rebuilt from scratch. A lane is closed outside the
                // group when the NoteScale draw confines, otherwise it is open unless GetLaneIsEnd
                // reports an end at this Position.
                if (options.NoteScale >= UnityEngine.Random.value)
                {
                    if ((left > i + 1) || (i + 1 > right))
                    {
                        dupe.OpenLanes[i] = false;
                        continue;
                    }
                }

                if (GetLaneIsEnd(i+1, dupe.Position))
                    dupe.OpenLanes[i] = false;
                else
                    dupe.OpenLanes[i] = true;
            }
        }

        
        // This loop starts only after every dupe's own entry has been removed, then places dupes
        // one at a time so each placement is seen by the next. Example: two singles in lane 2 at
        // Position 8. If the first gets lane 3 it adds 8 to laneTimes[3], and the second then
        // finds lane 3 closed.
        foreach (NoteState noteProp in dupes)
        {
            for (int i = 0; i < NOTE_LANES; i++)
            {
                if (noteProp.OpenLanes[i])
                {
                    // Closes lanes whose laneTimes already holds this Position.
                    if (laneTimes[i+1].Any(d => d == noteProp.Position))
                    {
                        noteProp.OpenLanes[i] = false;
                    }
                }
            }

            if (noteProp.OpenLanes.Any(f => f))
            {
                int[] array = noteProp.OpenLanes.Select((value, index) => new { Value = value, Index = index })
                                .Where(x => x.Value)
                                .Select(x => x.Index).ToArray();
                                

                // Picks uniformly among the open lanes and records Position in laneTimes and
                // StartSec in laneKeys for the chosen lane.
                int val = array[UnityEngine.Random.Range(0, array.Length)] + 1;
                noteProp.Kind = val;
                noteProp.IsPlaced = true;

                laneTimes[noteProp.Kind].Add(noteProp.Position);
                laneKeys[noteProp.Kind].Add(noteProp.StartSec);

                noteProp.IsDuplicate = false;
                UnityEngine.Debug.Log("■D■Fix Duplication");
            }
            else
            {
                // With no open lane the note stays on its Kind, is recorded there again and keeps
                // IsDuplicate set.
                noteProp.IsPlaced = true;
                laneTimes[noteProp.Kind].Add(noteProp.Position);
                laneKeys[noteProp.Kind].Add(noteProp.StartSec);

                UnityEngine.Debug.Log("■D■All randFlags is false");
            }

            

        }


        return;
    }




}
