/*
 * Builds and places the lane-dependent parts of a chart, and answers geometry questions about its
 * lanes. AllPushMacaron first collects extra Single notes for the two other lanes of each
 * three-lane group, then instantiates them, while the Init methods create warp, shutter and
 * count-in objects under notesEvent and reset the per-lane lists. Every lane lookup reads
 * beatmap.Lanes[lane] as a list of NoteSpec entries in Position order: the entry exactly at the
 * beat wins, otherwise the entry just before the first one at or after the beat is in force. Cross
 * and RevertCross move notes between lanes and then re-read X and Y through those lookups, and the
 * coroutines at the end run the closing animation before returning to the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using DG.Tweening;

public partial class GameCtrl : MonoBehaviour
        {

        /// <summary>
        /// Adds copies of each lane note into the other two lanes of its group, so one pressed lane
        /// is mirrored across the whole group. Copies are queued in a local list while allNotes is
        /// enumerated and only appended to allNotes in the second loop, because adding to a List
        /// during its own foreach throws InvalidOperationException.
        /// </summary>
        void AllPushMacaron()
                {
                // Holds the queued copies between the two loops, and is also searched so that the
                // same lane and beat is only queued once.
                List<NoteState> dummyNotes = new List<NoteState>();

                foreach (var note in allNotes)
                        {
                        // Only Kinds 1 to 24 take part, which forms eight groups of three
                        // consecutive lanes: 1-3, 4-6, and so on up to 22-24.
                        if (note.noteProp.Kind >= 1 && note.noteProp.Kind <= 24)
                                {
                                NoteState noteProp = note.noteProp;

                                int laneLeft = 0;
                                int laneRight = 0;
                                // Kind % 3 gives the note's place in its group, and the two other
                                // lanes follow from it. For Kind 3, the remainder 0 gives lanes 1
                                // and 2. For Kind 5, the remainder 2 gives lanes 4 and 6. For Kind
                                // 7, the remainder 1 gives lanes 8 and 9.
                                switch (noteProp.Kind % 3)
                                        {
                                        case 0:
                                                laneLeft = noteProp.Kind - 2;
                                                laneRight = noteProp.Kind - 1;
                                                break;
                                        case 2:
                                                laneLeft = noteProp.Kind - 1;
                                                laneRight = noteProp.Kind + 1;
                                                break;
                                        case 1:
                                                laneLeft = noteProp.Kind + 1;
                                                laneRight = noteProp.Kind + 2;
                                                break;
                                        }

                                // Checks whether some note in the same lane has an EndBeat equal to
                                // this note's Position. The result is passed as the last
                                // constructor argument to both the left and the right copy.
                                bool isLongLeft = allNotes.Any(n => n.noteProp.Kind == noteProp.Kind && n.noteProp.EndBeat == noteProp.Position);

                                // A copy is skipped in three cases: the target lane is ended at
                                // this beat, a real note in that lane already has a HeightScale at
                                // this position, or an earlier source note already queued a copy
                                // there. The last check keeps two source notes in one group from
                                // adding the same copy twice.
                                if (!GetLaneIsEnd(laneLeft, noteProp.Position) && !allNotes.Any(n => n.noteProp.Kind == laneLeft && n.noteProp.HeightScale == noteProp.Position) && !dummyNotes.Any(n => n.Kind == laneLeft && n.Position == noteProp.Position))
                                        {
                                        // The copy keeps the source's Position and EndBeat but is
                                        // always created as NoteKind.Single on the target lane.
                                        // Its timing fields are copied so that it is reached at
                                        // the same moment as the source.
                                        NoteState noteLeft = new NoteState(noteProp.Position, noteProp.EndBeat, laneLeft, NoteKind.Single, isLongLeft);
                                        noteLeft.StartPlayBeat = noteProp.StartPlayBeat;
                                        noteLeft.EndPlayBeat = noteProp.EndPlayBeat;
                                        noteLeft.StartSec = noteProp.StartSec;
                                        noteLeft.EndSec = noteProp.EndSec;
                                        // X and Y are read from the target lane at this
                                        // beat, not copied from the source. This places the copy
                                        // on its own lane's offset and group.
                                        noteLeft.X = GetLaneX(laneLeft, noteProp.Position);
                                        noteLeft.Y = GetLaneY(laneLeft, noteProp.Position);
                                        noteLeft.RelativeX = noteProp.RelativeX;
                                        noteLeft.WidthScale = noteProp.WidthScale;
                                        noteLeft.HeightScale = noteProp.HeightScale;
                                        noteLeft.HasLeftNeighbour = noteProp.HasLeftNeighbour;
                                        noteLeft.HasRightNeighbour = noteProp.HasRightNeighbour;
                                        noteLeft.IgnoreBpm = noteProp.IgnoreBpm;
                                        noteLeft.IgnoreScrollSpeed = noteProp.IgnoreScrollSpeed;

                                        dummyNotes.Add(noteLeft);
                                        }

                                if (!GetLaneIsEnd(laneRight, noteProp.Position) && !allNotes.Any(n => n.noteProp.Kind == laneRight && n.noteProp.HeightScale == noteProp.Position) && !dummyNotes.Any(n => n.Kind == laneRight && n.Position == noteProp.Position))
                                        {
                                        // Mirrors the left copy field for field, with laneRight as
                                        // the target. Any change to how copies are built has to be
                                        // made in both blocks.
                                        NoteState noteRight = new NoteState(noteProp.Position, noteProp.EndBeat, laneRight, NoteKind.Single, isLongLeft);
                                        noteRight.StartPlayBeat = noteProp.StartPlayBeat;
                                        noteRight.EndPlayBeat = noteProp.EndPlayBeat;
                                        noteRight.StartSec = noteProp.StartSec;
                                        noteRight.EndSec = noteProp.EndSec;
                                        noteRight.X = GetLaneX(laneRight, noteProp.Position);
                                        noteRight.Y = GetLaneY(laneRight, noteProp.Position);
                                        noteRight.RelativeX = noteProp.RelativeX;
                                        noteRight.WidthScale = noteProp.WidthScale;
                                        noteRight.HeightScale = noteProp.HeightScale;
                                        noteRight.HasLeftNeighbour = noteProp.HasLeftNeighbour;
                                        noteRight.HasRightNeighbour = noteProp.HasRightNeighbour;
                                        noteRight.IgnoreBpm = noteProp.IgnoreBpm;
                                        noteRight.IgnoreScrollSpeed = noteProp.IgnoreScrollSpeed;

                                        dummyNotes.Add(noteRight);
                                        }

                                }
                        }

                //Instantiateメソッドで生成し、Listに追加
                foreach (var note in dummyNotes)
                        {
                        // AllPush works as a keep probability for each copy. At 1 every copy is
                        // kept. At 0.25, a copy is dropped whenever Random.value exceeds 0.25, so
                        // about a quarter survive.
                        if(options.AllPush != 1)
                                {
                                if (UnityEngine.Random.value > options.AllPush) continue;
                                }

                        // The prefab is chosen by the copy's target lane, so the copy looks like a
                        // native note of that lane.
                        GameObject noteInstance = Instantiate(prefabManager.GetNoteMacaron(note.Kind));
                        var snote = noteInstance.GetComponent<Snote>();
                        note.Note = snote;

                        if(options.RealMacaron)
                                snote.SetImage(prefabManager.GetRealMacaron(), prefabManager.GetRealCream());

                        if (note.IsEx)
                                snote.SetEX(true);

                        // The fill colour is either random for each note or the fixed colour of
                        // its lane. SetDefaultColor runs only after the fill and border colours
                        // are set.
                        if (options.ColorfulMacaron)
                                snote.SetColor(GetRandomNoteColor());
                        else
                                snote.SetColor(GetNoteColor(note.Kind));

                        if (options.Background == PlayOptions.BackgroundTone.White)
                                snote.SetBorderColor(KANGEKI.COLOR_DARK);

                        snote.SetDefaultColor();

                        // Tilts the note using the scroll distance and this note's Rotation.
                        snote.SetRotateX(options.ScrollDistance, note.Rotation);
                        snote.SetLayer(note.Kind);

                        // Copies are parented under notesSingle like other single notes, so they
                        // move with that container.
                        noteInstance.transform.parent = notesSingle.transform;

                        //auto push macaron
                        if (laneCtrls[note.Kind].Any(x => x.isAll))
                                {
                                var isAllProp = laneCtrls[note.Kind].Find(x => x.isAll);
                                noteInstance.AddComponent<LaneCtrl>();
                                noteInstance.GetComponent<NoteCtrlSingle>().parentLane = isAllProp.GetComponent<LaneCtrl>();
                                }
                        else
                                {
                                noteInstance.GetComponent<NoteCtrlSingle>().parentLane = new LaneCtrl();
                                }
                        // The controller is registered in both existingNotes and allNotes.
                        // allNotes is safe to grow here because this loop enumerates dummyNotes,
                        // not allNotes.
                        existingNotes.Add(noteInstance.GetComponent<NoteControllerBase>());
                        allNotes.Add(noteInstance.GetComponent<NoteControllerBase>());
                        // noteProp is assigned last. Anything that reads it between Instantiate
                        // and this line still sees the prefab's value.
                        noteInstance.GetComponent<NoteControllerBase>().noteProp = note;
                        }
                }


        /// <summary>
        /// With HideHud on, gives each note whose IsEx is false a random timing offset and
        /// shows what share lands in each judgement window. With HideHud off, the three texts are
        /// cleared.
        /// </summary>
        void InitNoteJudgeTiming()
                {
                if (options.HideHud)
                        {
                        // The curve maps a uniform random value in 0..1 to an absolute offset. It
                        // rises from 0 through the Kangeki, Geki and Hit widths at the three
                        // SIMULATE_VALUE points and ends at 0.3, so the share of inputs below each
                        // point sets how many notes land inside each window.
                        testcurve = new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(KANGEKI.SIMULATE_VALUE1, Judger.JudgeWidth[JudgeType.Kangeki], 0f, 0.3f), new Keyframe(KANGEKI.SIMULATE_VALUE2, Judger.JudgeWidth[JudgeType.Geki], 0f, 0.3f), new Keyframe(KANGEKI.SIMULATE_VALUE3, Judger.JudgeWidth[JudgeType.Hit], 0f, 0.3f), new Keyframe(1, 0.3f, 0f, 0.3f));

                        float sum = 0;
                        int count = 0;
                        // Notes with IsEx set are skipped here and in every count below, so their
                        // SimulatedOffset keeps whatever it held before.
                        foreach (var note in allNotes.Where(n => !n.noteProp.IsEx))
                                {
                                // A random sign makes early and late offsets equally likely. The
                                // curve supplies only the magnitude.
                                float sign = (UnityEngine.Random.value > 0.5f) ? 1 : -1;
                                note.noteProp.SimulatedOffset = testcurve.Evaluate(UnityEngine.Random.value) * sign;

                                count += 1;
                                sum += note.noteProp.SimulatedOffset;
                                }

                        // The windows are nested and compared by absolute offset, so each note
                        // lands in at most one count. Offsets past the Hit width fall into none of
                        // them, so the three percentages need not add up to 100.
                        int countKangeki = allNotes.Count(n => !n.noteProp.IsEx && Mathf.Abs(n.noteProp.SimulatedOffset) <= Judger.JudgeWidth[JudgeType.Kangeki]);
                        int countGeki = allNotes.Count(n => !n.noteProp.IsEx && Mathf.Abs(n.noteProp.SimulatedOffset) > Judger.JudgeWidth[JudgeType.Kangeki] && Mathf.Abs(n.noteProp.SimulatedOffset) <= Judger.JudgeWidth[JudgeType.Geki]);
                        int countHit = allNotes.Count(n => !n.noteProp.IsEx && Mathf.Abs(n.noteProp.SimulatedOffset) > Judger.JudgeWidth[JudgeType.Geki] && Mathf.Abs(n.noteProp.SimulatedOffset) <= Judger.JudgeWidth[JudgeType.Hit]);

                        // Each percentage is count / total * 100. For example, 30 Kangeki out of
                        // 48 notes shows 62.5%. With no qualifying notes, count is 0 and the float
                        // division gives NaN in the text.
                        simulateText.text = KANGEKI.SIMULATE_VALUE1.ToString() + "f to KANGEKI " + ((float)countKangeki / count * 100).ToString() + "%";
                        simulateText1.text = KANGEKI.SIMULATE_VALUE2.ToString() + "f to GEKI " + ((float)countGeki / count * 100).ToString() + "%";
                        simulateText2.text = KANGEKI.SIMULATE_VALUE3.ToString() + "f to HIT " + ((float)countHit / count * 100).ToString() + "%";
                        }
                else
                        {
                        simulateText.text = "";
                        simulateText1.text = "";
                        simulateText2.text = "";
                        }
                }

        /// <summary>
        /// Creates one NoteCtrlWarp object under notesEvent for each warp in the beatmap, in list
        /// order, and flags the beatmap entries that the warp's X refers to.
        /// </summary>
        void InitWarpNotes()
                {
                for (int i = 0; i < beatmap.Warps.Count; i++)
                        {
                        // warpNoteProp is the beatmap's own entry, not a copy: NoteState is a
                        // reference type, since its properties are set inside foreach below.
                        // Resetting ComboCount here changes the beatmap itself.
                        NoteState warpNoteProp = beatmap.Warps[i];
                        warpNoteProp.ComboCount = 0;
                        // The object name carries the warp's Position, so two warps at the same
                        // beat get the same name.
                        GameObject warpNote = new GameObject("WarpNote" + warpNoteProp.Position.ToString());
                        NoteCtrlWarp noteCtrlWarp = warpNote.AddComponent<NoteCtrlWarp>();
                        noteCtrlWarp.noteProp = warpNoteProp;
                        warpNote.transform.parent = notesEvent.transform;
                        allWarpNotes.Add(noteCtrlWarp);

                        // Beatmap notes and flicks whose X equals this warp's X are marked
                        // finished and have ComboCount reset. Puddings with that X are only marked
                        // finished.
                        if (beatmap.Notes.Any(n => n.X == warpNoteProp.X))
                                {
                                foreach (NoteState noteProp in beatmap.Notes.Where(n => n.X == warpNoteProp.X))
                                        {
                                        noteProp.IsWarped = true;
                                        noteProp.ComboCount = 0;
                                        }
                                }

                        if (beatmap.Flicks.Any(n => n.X == warpNoteProp.X))
                                {
                                foreach (NoteState noteProp in beatmap.Flicks.Where(n => n.X == warpNoteProp.X))
                                        {
                                        noteProp.IsWarped = true;
                                        noteProp.ComboCount = 0;
                                        }
                                }

                        if (beatmap.Puddings.Any(n => n.X == warpNoteProp.X))
                                {
                                foreach (NoteState noteProp in beatmap.Puddings.Where(n => n.X == warpNoteProp.X))
                                        {
                                        noteProp.IsWarped = true;
                                        }
                                }

                        // Bullets are linked through WarpId rather than X, and compared
                        // against the warp's X.
                        if (beatmap.Bullets.Any(n => n.WarpId == warpNoteProp.X))
                                {
                                foreach (BulletNote noteProp in beatmap.Bullets.Where(n => n.WarpId == warpNoteProp.X))
                                        {
                                        noteProp.IsWarped = true;
                                        }
                                }
                        }
                }

        /// <summary>
        /// Creates one NoteCtrlShutter object under notesEvent for each shutter in the beatmap.
        /// ComboCount is zeroed on the beatmap's own entry, as for warps.
        /// </summary>
        void InitShutterNotes()
                {
                for (int i = 0; i < beatmap.Shutters.Count; i++)
                        {
                        NoteState shutterNoteProp = beatmap.Shutters[i];
                        shutterNoteProp.ComboCount = 0;
                        GameObject shutterNote = new GameObject("ShutterProp" + shutterNoteProp.Position.ToString());
                        NoteCtrlShutter noteCtrlShutter = shutterNote.AddComponent<NoteCtrlShutter>();
                        noteCtrlShutter.noteProp = shutterNoteProp;
                        allShutterNotes.Add(noteCtrlShutter);
                        shutterNote.transform.parent = notesEvent.transform;
                        }
                }

        /// <summary>
        /// Gives each lane fresh empty lists for times, keys and positions. laneKeys and
        /// lanePositions must be at least as long as laneTimes, or indexing them throws.
        /// </summary>
        void InitPutNotes()
                {
                for (int i = 0; i < laneTimes.Length; i++)
                        {
                        laneTimes[i] = new List<float>();
                        laneKeys[i] = new List<float>();
                        lanePositions[i] = new List<float[]>();
                        }
                }

        /// <summary>
        /// Instantiates BatStartCount count-in objects. Object i gets a NoteState with Position and
        /// EndBeat both set to i, so they fall on beats 0, 1, 2 and so on.
        /// </summary>
        void SetStart4Count()
                {
                for (int i = 0; i < beatmap.BatStartCount; i++)
                        {
                        GameObject fourChunk = Instantiate(prefabNoteStartCount);
                        NoteCtrlStartCount noteStartCount = fourChunk.GetComponent<NoteCtrlStartCount>();
                        // The count-in state is built in code with Kind 29 and NoteKind.StartCount
                        // rather than read from the beatmap. ComboCount 0 leaves it out of combo
                        // counting.
                        NoteState startCountNoteProp = new NoteState(i, i, 29, NoteKind.StartCount, false);
                        startCountNoteProp.ComboCount = 0;
                        noteStartCount.noteProp = startCountNoteProp;
                        fourChunk.transform.parent = notesEvent.transform;
                        // Init runs only after noteProp is assigned and the object is parented, so
                        // it already sees the state and hierarchy.
                        noteStartCount.Init(scorer);
                        }
                }

        /// <summary>
        /// Pausing the audio and switching phase are paired. PhaseUnPause reverses both, and
        /// returns to GamePhase.Play whatever phase came before the pause.
        /// </summary>
        void PhasePause()
                {
                audioSource.Pause();
                phase = GamePhase.Pause;
                }

        void PhaseUnPause()
                {
                audioSource.UnPause();
                phase = GamePhase.Play;
                }

        /// <summary>
        /// Plays the end sequence and then the win or lose sequence that ends on the result.
        /// </summary>
        IEnumerator EndEffect()
                {
                yield return new WaitForSeconds(0.5f);

                        // With isODTime set and Scorer.isZombie false, the long sequence runs: 0.5
                        // + 2 + 2 + 10 + 1 seconds, or 15.5 seconds, before CloseToMainMenu
                        // starts. Otherwise the wait is 0.5 + 0.5 + 1, or 2 seconds.
                        if (isODTime && !Scorer.isZombie)
                                {
                                yield return new WaitForSeconds(2);
                                PlayerAnimateStop();

                                // This sets the animate speed to 0.1 and the motion speed back to
                                // 1, which undoes the 0.02 motion speed just set by
                                // PlayerAnimateStop.
                                SetPlayerAnimateParams(0.1f);

                                PlayerAnimateForward();

                                yield return new WaitForSeconds(2f);

                                PlayerAnimateReverse();

                                yield return new WaitForSeconds(10);
                                PlayerAnimateForward();
                                }
                        else
                                {
                                yield return new WaitForSeconds(0.5f);
                                }
                        // Both branches reach this point, so the player always slows down before
                        // the final one-second wait.
                        PlayerAnimateStop();

                        yield return new WaitForSeconds(1f);

                StartCoroutine(CloseToMainMenu());
                }

        /// <summary>
        /// Waits 3 seconds and then starts LoseEffectIterator as a separate coroutine. The closing
        /// one-second wait only delays the end of this coroutine, not the iterator's run.
        /// </summary>
        IEnumerator LoseEffect()
                {
                yield return new WaitForSeconds(3);

                StartCoroutine(new LoseEffectIterator(0) { Owner = this });

                yield return new WaitForSeconds(1f);
                }

        /// <summary>
        /// Sets the animate speed from the argument, which is 1 by default, while the motion speed
        /// is always reset to 1.
        /// </summary>
        void SetPlayerAnimateParams(float spd = 1f)
                {
                PlayerCtrl.SetAnimateSpeed(spd);
                PlayerCtrl.SetMotionSpeed(1);
                }

        /// <summary>
        /// Motion speed is set to 0.02 rather than 0, so the player slows to a crawl instead of
        /// freezing.
        /// </summary>
        void PlayerAnimateStop()
                {
                PlayerCtrl.SetMotionSpeed(0.02f);
                }


        void PlayerAnimateForward()
                {
                player.LockAtForward();
                }

        void PlayerAnimateReverse()
                {
                player.LockAtReverse();
                }

        /// <summary>
        /// Gives the lane's horizontal offset at the beat, interpolated between the two entries
        /// around it. Before the first entry or after the last it returns 0.
        /// </summary>
        public float GetLaneX(int lane, float beat, bool withRelX = false)
                {
                float currentBeat = beat;

                List<NoteSpec> moddedLane = beatmap.Lanes[lane];
                // An entry placed exactly at the beat returns its own Offset, plus its RelativeX
                // when withRelX is set.
                if (moddedLane.Any(x => x.Position == currentBeat)) //同じ
                        {
                        NoteSpec note = moddedLane.First(x => x.Position == currentBeat);
                        if (!withRelX)
                                return note.Offset;
                        else
                                return note.Offset + note.RelativeX;
                        }

                // Takes the first entry at or after the beat. When there is none, the beat lies
                // past the lane's last entry and the result is 0.
                NoteSpec noteProp = moddedLane.FirstOrDefault(x => (float)x.Position >= currentBeat);
                int curLaneX = 0;
                if (noteProp != null)
                        {
                        curLaneX = moddedLane.IndexOf(noteProp);
                        }
                else
                        {
                        return 0;
                        }

                if (0 < curLaneX)
                        {
                        NoteSpec n1 = moddedLane[curLaneX - 1];
                        NoteSpec n2 = moddedLane[curLaneX];
                        // n1 lies before the first entry at or after the beat, so its Position is
                        // below the beat. n2 is strictly after the beat, since exact matches
                        // returned earlier. The denominator is therefore positive and t lies in
                        // 0..1. Example: n1 at beat 4 with Offset -2, n2 at beat 8 with Offset 2,
                        // and beat 5 give t = 0.25 and X = -1.
                        Vector3 pos = Vector3.Lerp(new Vector3(n1.Offset, 0, 0), new Vector3(n2.Offset, 0, 0), (currentBeat - n1.Position) / (n2.Position - n1.Position));
                        // With withRelX set, the earlier entry's RelativeX is added as is, without
                        // interpolation.
                        if (!withRelX)
                                return pos.x;
                        else
                                return pos.x + n1.RelativeX;
                        }

                // Reached when the first entry at or after the beat is the lane's first entry,
                // meaning the beat lies before the lane starts.
                return 0;
                }

        /// <summary>
        /// Returns the RelativeX of the exact entry at this beat, or of the last entry before it.
        /// Returns 0 before the first entry or after the last.
        /// </summary>
        public float GetLaneRelativeX(int lane, float beat)
                {
                float currentBeat = beat;

                List<NoteSpec> moddedLane = beatmap.Lanes[lane];
                if (moddedLane.Any(x => x.Position == currentBeat)) //同じ
                        {
                        return moddedLane.First(x => x.Position == currentBeat).RelativeX;
                        }

                NoteSpec noteProp = moddedLane.FirstOrDefault(x => (float)x.Position >= currentBeat);
                int curLaneX = 0;
                if (noteProp != null)
                        {
                        curLaneX = moddedLane.IndexOf(noteProp);
                        }
                else
                        {
                        return 0;
                        }

                // RelativeX holds its value from one entry to the next and is never interpolated,
                // unlike Offset in GetLaneX.
                if (0 < curLaneX)
                        {
                        NoteSpec n1 = moddedLane[curLaneX - 1];
                        return n1.RelativeX;
                        }

                return 0;
                }

        /// <summary>
        /// Gives the Y of the entry in force at the beat. Y holds its value between entries and is
        /// not interpolated. The result is 0 before the first entry and after the last.
        /// </summary>
        public int GetLaneY(int lane, float beat)
                {
                float currentBeat = beat;

                List<NoteSpec> moddedLane = beatmap.Lanes[lane];
                if (moddedLane.Any(x => x.Position == currentBeat)) //同じ
                        {
                        return moddedLane.First(x => x.Position == currentBeat).Y;
                        }

                // When no entry lies at or after the beat, FirstOrDefault yields null and
                // IndexOf(null) returns -1, so the else branch returns 0 without a separate null
                // check.
                int curLaneY = moddedLane.IndexOf(moddedLane.FirstOrDefault(x => (float)x.Position >= currentBeat));
                if (curLaneY > 0)
                        {
                        return moddedLane[curLaneY - 1].Y;
                        }
                else
                        {
                        return 0;
                        }
                }

        /// <summary>
        /// Returns IsGuarded of the entry in force at the beat. Returns false outside the lane's
        /// entries.
        /// </summary>
        public bool GetLaneGard(int lane, float beat)
                {
                float currentBeat = beat;

                List<NoteSpec> moddedLane = beatmap.Lanes[lane];
                if (moddedLane.Any(x => x.Position == currentBeat)) //同じ
                        {
                        return moddedLane.First(x => x.Position == currentBeat).IsGuarded;
                        }

                NoteSpec noteProp = moddedLane.FirstOrDefault(x => (float)x.Position >= currentBeat);
                // The -1 start value is always overwritten or bypassed by the early return, so
                // only index 0 or above reaches the check below.
                int curLane = -1;
                if (noteProp != null)
                        {
                        curLane = moddedLane.IndexOf(noteProp);
                        }
                else
                        {
                        return false;
                        }

                if (0 < curLane)
                        {
                        NoteSpec n1 = moddedLane[curLane - 1];
                        return n1.IsGuarded;
                        }

                return false;
                }

        /// <summary>
        /// Reports whether the lane is ended at the beat, which here means the IsHold of the entry
        /// in force. Outside the lane's entries it returns true, so AllPushMacaron and other
        /// callers treat lanes as closed beyond their defined span.
        /// </summary>
        public bool GetLaneIsEnd(int lane, float beat)
                {
                float currentBeat = beat;

                List<NoteSpec> moddedLane = beatmap.Lanes[lane];
                if (moddedLane.Any(x => x.Position == currentBeat)) //同じ
                        {
                        return moddedLane.Find(x => x.Position == currentBeat).IsHold;
                        }

                NoteSpec noteProp = moddedLane.FirstOrDefault(x => (float)x.Position >= currentBeat);
                int curLane = -1;
                if (noteProp != null)
                        {
                        curLane = moddedLane.IndexOf(noteProp);
                        }
                else
                        {
                        // No entry lies at or after the beat, so the beat is past the lane's last
                        // entry and the lane counts as ended.
                        return true;
                        }

                if (0 < curLane)
                        {
                        NoteSpec n1 = moddedLane[curLane - 1];
                        return n1.IsHold;
                        }

                // The beat lies before the lane's first entry, which is also treated as ended.
                return true;
                }

        /// <summary>
        /// Span form of GetLaneIsEnd: the lane counts as ended if any entry in force between begin
        /// and end has IsHold set. Unlike the single-beat form, a beat past the last entry uses
        /// that last entry instead of returning true.
        /// </summary>
        public bool GetLaneIsEnd(int lane, float begin, float end)
                {
                float currentFrom = begin;
                float currentTo = end;

                List<NoteSpec> moddedLane = beatmap.Lanes[lane];
                NoteSpec curFrom;
                if (moddedLane.Any(x => x.Position == currentFrom))
                        {
                        curFrom = moddedLane.First(x => x.Position == currentFrom);
                        }
                else
                        {
                        // Takes the last entry at or before the beat, which is the entry in force.
                        // Before the lane's first entry this is null.
                        curFrom = moddedLane.LastOrDefault(x => (float)x.Position <= currentFrom);
                        }

                NoteSpec curTo;
                if (moddedLane.Any(x => x.Position == currentTo))
                        {
                        curTo = moddedLane.First(x => x.Position == currentTo);
                        }
                else
                        {
                        curTo = moddedLane.LastOrDefault(x => (float)x.Position <= currentTo);
                        }

                // A null entry gives index -1 here, and that -1 takes part in the comparison and
                // range below.
                int futureCurFromIndex = moddedLane.IndexOf(curFrom);
                int futureCurToIndex = moddedLane.IndexOf(curTo);

                // If both ends fall under the same entry, only that entry decides, and null, which
                // means both ends lie before the lane starts, counts as ended. Otherwise every
                // entry from the begin index to the end index is checked. Example: entries at
                // beats 0, 4 and 8 with IsHold false, true and false. The span 1..3 stays under
                // entry 0 and gives false. The span 2..6 covers entries 0 and 1 and gives true.
                // When begin comes after end, the range is empty and the result is false.
                if (futureCurFromIndex == futureCurToIndex)
                        return curFrom == null || curFrom.IsHold;
                else
                        return moddedLane.Where(n => futureCurFromIndex <= moddedLane.IndexOf(n) && moddedLane.IndexOf(n) <= futureCurToIndex).Any(n => n.IsHold);
                }

        /// <summary>
        /// Gives the beat span covering this note and every note whose X equals the lane: the
        /// earliest Position and the latest EndBeat.
        /// </summary>
        float[] CrossMMBeat(NoteState note, int lane)
                {
                // At least one beatmap note must have X equal to lane. Enumerable.Min and Max
                // throw InvalidOperationException on an empty sequence.
                float[] range = new float[2];
                var warpNotes = beatmap.Notes.Where(x => x.X == lane);

                range[0] = Mathf.Min(note.Position, warpNotes.Min(x => x.Position));
                range[1] = Mathf.Max(note.EndBeat, warpNotes.Max(x => x.EndBeat));

                return range;
                }

        /// <summary>
        /// Moves the note to the given lane only when its current lane stays open across the
        /// combined span. When no note has that X, it moves without checking. X and Y
        /// are recomputed for the new lane.
        /// </summary>
        void Cross(NoteState note, int lane)
                {
                // This guard keeps the Min and Max below off an empty sequence. The span is tested
                // on the note's current lane, note.Kind, not on the target lane.
                if (beatmap.Notes.Any(x => x.X == lane))
                        {
                        var warpNotes = beatmap.Notes.Where(x => x.X == lane);

                        float maxElement = Mathf.Max(note.EndBeat, warpNotes.Max(x => x.EndBeat));
                        float minElement = Mathf.Min(note.Position, warpNotes.Min(x => x.Position));

                        if (!GetLaneIsEnd(note.Kind, minElement, maxElement))
                                {
                                note.Kind = lane;
                                // X and Y are re-read from the new lane at the note's own
                                // Position, so the note takes that lane's offset and Y at its
                                // start beat.
                                note.X = GetLaneX(lane, note.Position);
                                note.Y = GetLaneY(lane, note.Position);
                                }
                        }
                else
                        {
                        note.Kind = lane;
                        note.X = GetLaneX(lane, note.Position);
                        note.Y = GetLaneY(lane, note.Position);
                        }
                }


        /// <summary>
        /// For each note whose Kind matches some note's X, picks a lane inside its three-lane
        /// group that is still open over the note's span, then refreshes X and Y.
        /// </summary>
        void RevertCross()
                {
                // Notes are handled in list order, and each one rewrites its own X. The X == Kind
                // test for later notes therefore sees the X values already written earlier in this
                // loop.
                foreach (var note in beatmap.Notes)
                        {
                        if (beatmap.Notes.Any(x => x.X == note.Kind))
                                {
                                // laneTo starts as the current lane, so a note whose candidate
                                // lanes are all ended over its span stays where it is.
                                int laneTo = note.Kind;

                                // First lane of a group: the lane two to the right is preferred
                                // when open over the whole span, then the lane next to it. For
                                // Kind 4, lane 6 is tried first, then lane 5.
                                if (note.Kind == 1 || note.Kind == 4 || note.Kind == 7 || note.Kind == 10)
                                        {
                                        bool isLongRight = !GetLaneIsEnd(note.Kind + 1, note.Position, note.EndBeat);
                                        if (!GetLaneIsEnd(note.Kind + 2, note.Position, note.EndBeat))
                                                {
                                                laneTo = note.Kind + 2;
                                                }
                                        else if (isLongRight)
                                                {
                                                laneTo = note.Kind + 1;
                                                }
                                        }

                                // Last lane of a group: the lane two to the left is preferred,
                                // then the adjacent one. For Kind 9, lane 7 is tried first, then
                                // lane 8.
                                if (note.Kind == 3 || note.Kind == 6 || note.Kind == 9 || note.Kind == 12)
                                        {
                                        bool isLongLeftLeft = !GetLaneIsEnd(note.Kind - 2, note.Position, note.EndBeat);
                                        bool isLongLeft = !GetLaneIsEnd(note.Kind - 1, note.Position, note.EndBeat);
                                        if (isLongLeftLeft)
                                                {
                                                laneTo = note.Kind - 2;
                                                }
                                        else if (isLongLeft)
                                                {
                                                laneTo = note.Kind - 1;
                                                }
                                        }

                                // Middle lane: the note moves only when exactly one neighbour is
                                // open. If both are open or both are ended, it stays. For Kind 5
                                // with lane 4 open and lane 6 ended, it moves to 4.
                                if (note.Kind == 2 || note.Kind == 5 || note.Kind == 8 || note.Kind == 11)
                                        {
                                        bool isLongLeft = !GetLaneIsEnd(note.Kind - 1, note.Position, note.EndBeat);
                                        bool isLongRight = !GetLaneIsEnd(note.Kind + 1, note.Position, note.EndBeat);
                                        if (isLongLeft && !isLongRight)
                                                {
                                                laneTo = note.Kind - 1;
                                                }
                                        else if (!isLongLeft && isLongRight)
                                                {
                                                laneTo = note.Kind + 1;
                                                }
                                        }

                                // Kinds outside 1 to 12 keep their lane, but their X and Y are
                                // still refreshed from it.
                                note.Kind = laneTo;
                                note.X = GetLaneX(note.Kind, note.Position);
                                note.Y = GetLaneY(note.Kind, note.Position);
                                }
                        }
                }

        /// <summary>
        /// Static form of the offset lookup that uses currentJusticeBeat. Unlike GetLaneX, withRelX
        /// interpolates Offset plus RelativeX at both ends. It also has no exact-match branch, and
        /// returns 0 before the second entry or past the last.
        /// </summary>
        public static float GetLaneCurrentX(int lane, bool withRelX = false)
                {
                // Reads the static beatmap and currentJusticeBeat, so the result follows whatever
                // beat was last stored there.
                List<NoteSpec> moddedLane = beatmap.Lanes[lane];
                NoteSpec noteProp = moddedLane.FirstOrDefault(n => (float)n.Position >= currentJusticeBeat);

                // When no entry lies at or after the beat, noteProp is null and IndexOf returns
                // -1, which the check below turns into 0.
                int curLaneX = moddedLane.IndexOf(noteProp);

                if (curLaneX < 1)
                        {
                        return 0;
                        }

                NoteSpec n1 = moddedLane[curLaneX - 1];
                NoteSpec n2 = moddedLane[curLaneX];

                // An entry exactly at currentJusticeBeat at index k of 1 or more gives t = 1, so
                // the result is that entry's own value. At index 0 the guard above has already
                // returned 0.
                Vector3 pos = Vector3.Lerp(new Vector3(withRelX ? n1.Offset + n1.RelativeX : n1.Offset, 0, 0), new Vector3(withRelX ? n2.Offset + n2.RelativeX : n2.Offset, 0, 0), (currentJusticeBeat - n1.Position) / (n2.Position - n1.Position));

                return pos.x;
                }

        public float GetFieldLeftWithGard(float beat)
                {
                // While the left guard is on, the lane edge is used as is. Otherwise it is
                // widened to at least 96 units left, scaled by NoteWidthUnit.
                return GetFieldLeftGard(beat) ? GetFieldLeft(beat) : Mathf.Min(GetFieldLeft(beat), -96f / Chart.NoteWidthUnit);
                }

        public float GetFieldRightWithGard(float beat)
                {
                // Mirrors the left side: without the right guard, the edge is pushed out to at
                // least 96 / Chart.NoteWidthUnit to the right.
                return GetFieldRightGard(beat) ? GetFieldRight(beat) : Mathf.Max(GetFieldRight(beat), 96f / Chart.NoteWidthUnit);
                }

        public float GetFieldLeft(float beat)
                {
                // The left field edge is lane 0's interpolated Offset, without RelativeX.
                return GetLaneX(0, beat);
                }

        public float GetFieldRight(float beat)
                {
                // The right field edge is the interpolated Offset of lane LANE_RIGHT, without
                // RelativeX.
                return GetLaneX(LANE_RIGHT, beat);
                }

        public bool GetFieldLeftGard(float beat)
                {
                // The guard flag comes from LANE_LEFT, while the left edge itself is read from
                // lane 0.
                return GetLaneGard(LANE_LEFT, beat);
                }
        }
