/*
 * Reads a chart JSON file and turns it into the runtime lists a play session reads: notes, item
 * props (puddings, flicks, bullets and their generated children), lasers, tempo and scroll-speed
 * changes, warps, shutters, bar positions, timing offsets, and lane geometry with colors.
 * LoadOnlyItems and DefaultLoader both read the version field through EditData1023 and route a
 * version-400 file to InputLoadData0400 and any other version to InputLoadData. Those two loaders
 * fill the same fields in the same order; they differ in random speed, extra parameters, random X
 * offsets, laser sprite levels and audio offset units. DefaultLoader is the entry to use when lane
 * geometry is wanted, because only it creates the lists in lanes and laneArts, and the onlyItems
 * path returns before any lane is built. Apart from lanes and laneArts, the list fields are
 * appended to and not cleared, so two loads on one instance accumulate both charts.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using DG.Tweening;
using TMPro;

#pragma warning disable 0414
/// <summary>
/// Callers read the public fields directly after one of the two load methods returns.
/// </summary>
public class KNGKLoader : MonoBehaviour
{
    EditData load = new EditData();
    /// <summary>
    /// Indexed by lane id: 0 is LANE_LEFT and 25 is LANE_RIGHT, filled from the field edges; 1 to
    /// 24, 26 and 27 are filled from the 26 rails. No list exists in this array until DefaultLoader
    /// creates them.
    /// </summary>
    public List<NoteSpec>[] lanes = new List<NoteSpec>[28];
    /// <summary>
    /// One list per art rail; the NoteSpecs inside carry lane ids 100 to 108 rather than these
    /// indexes.
    /// </summary>
    public List<NoteSpec>[] laneArts = new List<NoteSpec>[9];
    /// <summary>
    /// Entries 1 to 24 come from the first 24 rail colors; the two edge colors are written at
    /// GameCtrl.LANE_LEFT and GameCtrl.LANE_RIGHT.
    /// </summary>
    public Color[] laneColors = new Color[26];
    public Color[] artColors = new Color[9];

    public List<NoteState> puddingProps = new List<NoteState>();
    public List<NoteState> flickProps = new List<NoteState>();
    public List<BulletNote> bulletProps = new List<BulletNote>();
    public List<BulletNote> laserProps = new List<BulletNote>();

    /// <summary>
    /// Seeded with a 100 entry at position 0 before events add theirs, so it is not empty after a
    /// load.
    /// </summary>
    public List<BpmChange> scrollSpeeds = new List<BpmChange>();

    public const int LANE_LEFT = 0;
    public const int LANE_RIGHT = 25;

    /// <summary>
    /// Lane ids stamped on item NoteStates; they lie beyond the lanes array and are not used to
    /// index it here.
    /// </summary>
    public const int LANE_PUDDING = 30;
    public const int LANE_FLICK_LEFT = 31;
    public const int LANE_FLICK_RIGHT = 32;

    /// <summary>
    /// Lane ids stamped on the warp and shutter NoteStates built from events.
    /// </summary>
    private const int LANE_WARP = 37;
    private const int LANE_FADE_CLOSE = 38;
    private const int LANE_FADE_OPEN = 39;
    private const int ART_LANE_COUNT = 9;

    public string bossName = "";
    public int bossLv = 1;
    public int bossAttr;
    public int difficulty;
    /// <summary>
    /// Stays 192 unless a BelongsCode510 event sets it to that event's z divided by 48.
    /// </summary>
    public float bossTimingBeat = 192f;
    /// <summary>
    /// Both stay -1 until a load sets them; audioOffset becomes the first bar's length in seconds
    /// minus audioOffsetOrigin.
    /// </summary>
    public float audioOffset = -1f;
    public float audioOffsetOrigin = -1f;
    /// <summary>
    /// Replaced on load by the first bar duration divided by 48.
    /// </summary>
    public float batStartCounts = 999f;
    /// <summary>
    /// Taken from a BelongsCode520 event, then reduced by the length of warps before it; previewSec
    /// is derived from the reduced value.
    /// </summary>
    public float previewBeat;
    public float previewSec;
    /// <summary>
    /// Largest end position over notes, items and lasers, all brought to the note units (z divided
    /// by 48).
    /// </summary>
    public float maxBeat;

    /// <summary>
    /// Counts only BelongsCode500 to BelongsCode503 events; boss timing, preview and shutter events
    /// are not counted.
    /// </summary>
    public int eventCount;
    /// <summary>
    /// Holds TITLE, ARTIST, GENRE, DESIGNER, SUBTITLE, PLAYLEVEL and BPM; the BPM text is later
    /// parsed as the starting tempo.
    /// </summary>
    public Dictionary<string, string> headerData = new Dictionary<string, string>();
    public List<NoteState> noteProps = new List<NoteState>();
    public List<NoteSpec> laneProps = new List<NoteSpec>();

    public List<BpmChange> bpmChanges = new List<BpmChange>();
    /// <summary>
    /// Both loaders fill this with the same entries as bpmChanges; every second conversion in this
    /// class (first bar, preview) passes this list to Chart.ToSec.
    /// </summary>
    public List<BpmChange> bpmJusticeChanges = new List<BpmChange>();
    public List<NoteState> warpProps = new List<NoteState>();
    public List<NoteState> shutterProps = new List<NoteState>();
    /// <summary>
    /// Pending start positions for close (slot 0) and open (slot 1) shutter pairs; -1 means no
    /// start is waiting. A start with no matching end stays here after the load returns.
    /// </summary>
    float[] shutterStarts = new float[]{ -1f, -1f };

    /// <summary>
    /// Running totals of bar durations divided by 48, one entry per bar.
    /// </summary>
    public List<float> barStartBeats = new List<float>();
    /// <summary>
    /// Positions of BelongsCode503 events, divided by 48.
    /// </summary>
    public List<float> extraBarLines = new List<float>();

    /// <summary>
    /// Loads header, notes, items, lasers, events and timing but no geometry: the onlyItems flag
    /// makes the loader return before the field and rail sections, so lanes, laneArts and the
    /// colors are left untouched.
    /// </summary>
    public void LoadOnlyItems(string path, PlayOptions options)
    {
        // Parsed as EditData1023 only to read the version; a version-400 file is then read and
        // parsed a second time as EditData0400.
        var sr = new StreamReader(path);
        var data = sr.ReadToEnd();
        var json = JsonUtility.FromJson<EditData1023>(data);
        sr.Close();

        if (json.version == 400)
        {
            InputLoadData0400(LoadFromJson0400(path), options, true);
        }
        else
        {
            InputLoadData(json, options, true);
        }
    }

    /// <summary>
    /// Full load: resets the lane lists, then runs the version-specific loader through the lane and
    /// color sections.
    /// </summary>
    public void DefaultLoader(string path, PlayOptions options)
    {
        #region レーン設定の初期化
        // Fresh lists drop lane points from any earlier load; the other result lists are not reset
        // here.
        for (int i = 0; i < lanes.Length; i++)
        {
            lanes[i] = new List<NoteSpec>();
        }
        for (int i = 0; i < laneArts.Length; i++)
        {
            laneArts[i] = new List<NoteSpec>();
        }
        #endregion

        // Any version other than 400 is treated as the EditData1023 layout.
        var json = LoadFromJson(path);
        if (json.version == 400)
        {
            Debug.Log("Load 0400");
            InputLoadData0400(LoadFromJson0400(path), options, false);
        }
        else
        {
            InputLoadData(json, options, false);
        }
    }
    
    /// <summary>
    /// Maps rail indexes 0 to 11 to the twelve listed types; every other index, including rails 12
    /// to 25, gets NoteType.LRed.
    /// </summary>
    private NoteType GetLaneType(int i)
    {
        switch (i)
        {
            case 0: return NoteType.LRed;
            case 1: return NoteType.LGreen;
            case 2: return NoteType.LBlue;
            case 3: return NoteType.RRed;
            case 4: return NoteType.RGreen;
            case 5: return NoteType.RBlue;
            case 6: return NoteType.LRed2;
            case 7: return NoteType.LGreen2;
            case 8: return NoteType.LBlue2;
            case 9: return NoteType.RRed2;
            case 10: return NoteType.RGreen2;
            case 11: return NoteType.RBlue2;
            default: return NoteType.LRed;
        }
    }

    /// <summary>
    /// Fills the result fields from a non-400 chart in a fixed order: header, notes, items, lasers,
    /// tempo and other events, bar totals, timing offsets and preview time, then, unless onlyItems
    /// is set, field edges, rails, colors and art rails. The timing step reads bpmJusticeChanges,
    /// so events must be read before it.
    /// </summary>
    private void InputLoadData(EditData1023 load, PlayOptions options, bool onlyItems)
    {
        bossName = load.bossName;
        bossLv = load.bossLv;
        bossAttr = load.bossAttr;
        difficulty = load.difficulty;
        // An empty barDurations makes this index throw; the same first entry is reused for
        // firstBeatSec below.
        batStartCounts = load.barDurations[0] / 48;

        #region ヘッダ情報を読み込む
        headerData["TITLE"] = load.title;
        headerData["ARTIST"] = load.artist;
        headerData["GENRE"] = load.genre;
        headerData["DESIGNER"] = load.designer;
        headerData["SUBTITLE"] = load.scoreTitle;
        headerData["PLAYLEVEL"] = load.lv;
        headerData["BPM"] = load.bpm;
        #endregion

        #region ノート情報を読み込む
        foreach (var n in load.notes)
        {
            // Notes on lanes outside LANE_LEFT to LANE_RIGHT (0 to 25) are skipped without error.
            if (n.lane < 0 || LANE_RIGHT < n.lane)
                continue;

            // Positions are divided by 48; the kind is value 0 when begin and end match and value
            // 1 otherwise, so zBegin 96 and zEnd 192 give a kind-1 note from 2 to 4.
            NoteState cgn = new NoteState(n.zBegin / 48f, n.zEnd / 48f, n.lane, (NoteKind)(n.zBegin == n.zEnd ? 0 : 1), n.ex);
            // Width and height are stored as percentages: 150 becomes a scale of 1.5.
            cgn.WidthScale = n.width / 100f;
            cgn.HeightScale = n.height / 100f;
            cgn.Rotation = n.rotation;
            cgn.IgnoreBpm = n.ignoreBpm;
            cgn.IgnoreScrollSpeed = n.ignoreSSpeed;
            noteProps.Add(cgn);
        }

        // Assigned rather than maxed because notes are the first contributors; an empty note list
        // leaves the previous maxBeat in place.
        if (noteProps.Any())
        {
            maxBeat = noteProps.Max(n => n.EndBeat);
        }
        #endregion

        #region アイテム情報を読み込む
        foreach (var item in load.items)
        {
            // Any type from BelongsPudding through BelongsClover, inclusive, becomes a pudding;
            // its z is stored undivided, which is why the maxBeat step below divides by 48.
            if (item.type >= Edit.BelongsCodes.BelongsPudding && item.type <= Edit.BelongsCodes.BelongsClover)
            {
                NoteState pudding = new NoteState(item.z, item.z, LANE_PUDDING, NoteKind.Pudding, false);
                // With RandomSpeed the stored speed is scaled by a float drawn between the two
                // KANGEKI pudding limits, a separate draw per item.
                if (options.RandomSpeed)
                {
                    pudding.Speed = item.speed * Random.Range(KANGEKI.RANDOM_MIN_SPEED_PUDDING, KANGEKI.RANDOM_MAX_SPEED_PUDDING);
                }
                else
                {
                    pudding.Speed = item.speed;
                }

                pudding.X = item.x;
                pudding.UpperX = item.upperX;
                pudding.Size = item.size;
                pudding.Rotation = item.rotation;
                pudding.PuddingType = item.type;
                pudding.Level = item.level;

                puddingProps.Add(pudding);
            }
            else if (item.type == Edit.BelongsCodes.BelongsCode410 || item.type == Edit.BelongsCodes.BelongsCode411)
            {
                // The left flick lane is the default; Mirror swaps sides, so type 410 lands right
                // only when mirrored and 411 only when not.
                int lane = LANE_FLICK_LEFT;
                if (options.Mirror && item.type == Edit.BelongsCodes.BelongsCode410)
                {
                    lane = LANE_FLICK_RIGHT;
                }
                else if (!options.Mirror && item.type == Edit.BelongsCodes.BelongsCode411)
                {
                    lane = LANE_FLICK_RIGHT;
                }

                NoteState flick = new NoteState(item.z, item.z, lane, NoteKind.Flick, false);
                // Mirroring negates x, so x = 30 becomes -30.
                flick.X = options.Mirror ? -item.x : item.x;
                flick.IsEx = item.ex;
                flick.IgnoreBpm = item.ignoreBpm;
                flick.Rotation = item.rotation;

                flickProps.Add(flick);
            }
            else if (item.type == Edit.BelongsCodes.BelongsDonut || item.type == Edit.BelongsCodes.BelongsCrepe || item.type == Edit.BelongsCodes.BelongsCastella || item.type == Edit.BelongsCodes.BelongsBlossom)
            {
                // eType starts as the item's own type and changes only through the random or judge
                // options below.
                int eLevel, eType = item.type;

                // Random.Range with ints excludes the maximum, so the level is 1, 2 or 3 and the
                // type 420, 421 or 422.
                if (options.RandomTapiocaType)
                {
                    eLevel = Random.Range(1, 4);
                    eType = Random.Range(420, 423);
                }
                else
                {
                    eLevel = item.level;
                }

                // Checked after the random type, so ShowJudge wins and every bullet becomes
                // BelongsBlossom.
                if (options.ShowJudge)
                {
                    eType = Edit.BelongsCodes.BelongsBlossom;
                }

                float speed = item.speed;
                // The factor is drawn once per item; the parent and all its generated children
                // build on this same speed.
                if (options.RandomSpeed)
                {
                    speed = item.speed * Random.Range(KANGEKI.RANDOM_MIN_SPEED_TAPIOCA, KANGEKI.RANDOM_MAX_SPEED_TAPIOCA);
                }

                // Built now but appended only after its generated children, so in bulletProps
                // children precede their parent.
                var cgn = new BulletNote(item.z, speed, item.upperX, item.x, eType, item.horming, item.size, eLevel, item.ex);
                
                #region ChildNotes
                // children[0] describes a row of copies: children is the count, z and x are
                // per-step offsets, and upperX, speed and size grow by one step per position.
                if (item.children.Length != 0)
                {
                    // The row ends count steps away: z 960 with count 4 and step z 48 gives endZ
                    // 1152.
                    int startZ = item.z, endZ = item.z + item.children[0].children * item.children[0].z;
                    int startX = item.x, endX = item.x + item.children[0].children * item.children[0].x;

                    // Runs count + 1 positions, k = 0 to count, so both ends of the row are
                    // visited.
                    for (int k = 0; k < item.children[0].children + 1; k++)
                    {
                        // Offsets grow linearly with k: base speed 10 and step speed 2 give 16 at
                        // k = 3.
                        int childUpperX = item.children[0].upperX * k;
                        float childSpeed = item.children[0].speed * k;
                        float childSize = item.children[0].size * k;

                        // t = k / count places the row between start and end along the named ease;
                        // count 4 gives t 0, 0.25, 0.5, 0.75 and 1.
                        var nextZ = CurveEasing.GetEasingPosition(CurveEasing.String2Ease(item.children[0].easeZ), startZ, endZ, (float)k / (float)item.children[0].children);
                        var nextX = CurveEasing.GetEasingPosition(CurveEasing.String2Ease(item.children[0].easeX), startX, endX, (float)k / (float)item.children[0].children);

                        // children[1], when present, spawns a second row from every outer
                        // position, including k = 0.
                        if (item.children.Length > 1)
                        {
                            for (int l = 0; l < item.children[1].children + 1; l++)
                            {
                                int innerChildUpperX = item.children[1].upperX * l;
                                float innerChildSpeed = item.children[1].speed * l;
                                float innerChildSize = item.children[1].size * l;

                                var startInnerZ = nextZ;
                                var endInnerZ = nextZ + item.children[1].z * item.children[1].children;
                                var startInnerX = nextX;
                                var endInnerX = nextX + item.children[1].x * item.children[1].children;

                                // t starts at (l + 1) / count2, so the first inner bullet sits one
                                // step past the outer position rather than on it; count2 of 2
                                // gives t 0.5, 1 and 1.5.
                                float nextInnerZ = CurveEasing.GetEasingPosition(CurveEasing.String2Ease(item.children[1].easeZ), startInnerZ, endInnerZ, (float)(l + 1) / (float)item.children[1].children);
                                float nextInnerX = CurveEasing.GetEasingPosition(CurveEasing.String2Ease(item.children[1].easeX), startInnerX, endInnerX, (float)(l + 1) / (float)item.children[1].children);

                                // Inner offsets add to the outer ones, so speed is the item speed
                                // plus k steps of children[0] plus l steps of children[1].
                                var innerChild = new BulletNote(nextInnerZ, speed + childSpeed + innerChildSpeed, item.upperX + childUpperX + innerChildUpperX, nextInnerX, eType, item.horming, item.size + childSize + innerChildSize, eLevel, item.ex);
                                bulletProps.Add(innerChild);
                            }
                        }


                        // k = 0 is the parent's own position, already covered by cgn, so no outer
                        // copy is made there.
                        if (k != 0)
                        {
                            var child = new BulletNote(nextZ, speed + childSpeed, item.upperX + childUpperX, nextX, eType, item.horming, item.size + childSize, eLevel, item.ex);
                            bulletProps.Add(child);
                        }
                    }
                }
                #endregion

                bulletProps.Add(cgn);
            }
        }

        // Item positions are raw z, so each maximum is divided by 48 to match note units; a
        // pudding at z 960 counts as 20.
        if (puddingProps.Any())
        {
            maxBeat = Mathf.Max(maxBeat, puddingProps.Max(p => p.EndBeat) / 48f);
        }
        if (flickProps.Any())
        {
            maxBeat = Mathf.Max(maxBeat, flickProps.Max(fl => fl.EndBeat) / 48f);
        }
        if (bulletProps.Any())
        {
            maxBeat = Mathf.Max(maxBeat, bulletProps.Max(b => b.Beat) / 48f);
        }
        #endregion

        #region レーザー情報を読み込む
        // Each laser entry becomes a zero-speed BulletNote with level 1, in file order.
        foreach (var laser in load.lasers)
        {
            // Mirror negates both laser x values. Type 99 marks a laser, and NextIndex -1 marks
            // the last segment.
            if (options.Mirror)
            {
                var cgn = new BulletNote(laser.z, 0, laser.upperX * -1f, laser.x * -1f, 99, 0, laser.size, 1, false);
                cgn.NextIndex = laser.isLast ? -1 : 0;
                laserProps.Add(cgn);
            }
            else
            {
                var cgn = new BulletNote(laser.z, 0, laser.upperX, laser.x, 99, 0, laser.size, 1, false);
                cgn.NextIndex = laser.isLast ? -1 : 0;
                laserProps.Add(cgn);
            }
        }

        // Laser positions are divided by 48 like item positions before joining maxBeat.
        if (laserProps.Any())
        {
            maxBeat = Mathf.Max(maxBeat, laserProps.Max(b => b.Beat) / 48f);
        }
        #endregion

        #region スクロール速度情報を読み込む

        // The header BPM string is parsed with Convert.ToSingle under the current culture and
        // becomes the tempo at position 0 in both tempo lists; a non-numeric value throws
        // FormatException.
        bpmChanges.Add(new BpmChange(0, System.Convert.ToSingle(headerData["BPM"]), 1f));
        bpmJusticeChanges.Add(new BpmChange(0, System.Convert.ToSingle(headerData["BPM"]), 1f));
        scrollSpeeds.Add(new BpmChange(0, 100f, 1f));

        foreach (var ev in load.events)
        {
            // Event z is divided by 48 once and shared by every branch.
            float barPos = ev.z / 48f;

            // Events are matched by type; a type with no branch below is ignored.
            if (ev.type == Edit.BelongsCodes.BelongsCode501)
            {
                scrollSpeeds.Add(new BpmChange(barPos, ev.value, 1f));
                ++eventCount;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode500)
            {
                // Tempo changes go to both tempo lists with the same position and value.
                bpmJusticeChanges.Add(new BpmChange(barPos, ev.value, 1f));
                bpmChanges.Add(new BpmChange(barPos, ev.value, 1f));
                ++eventCount;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode502)
            {
                // A warp spans from its z to z + value, both divided by 48: z 480 and value 96
                // give 10 to 12.
                warpProps.Add(new NoteState(barPos, (ev.z + ev.value) / 48f, KNGKLoader.LANE_WARP, NoteKind.Warp, false));
                ++eventCount;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode503)
            {
                extraBarLines.Add(barPos);
                ++eventCount;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode510)
            {
                // A later BelongsCode510 event overwrites an earlier one, and the same holds for
                // BelongsCode520 below.
                bossTimingBeat = barPos;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode520)
            {
                previewBeat = barPos;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode504)
            {
                // Close events pair in file order: the first sets a start, the next closes the
                // span and clears the start, so events at 8 and 12 give one span from 8 to 12.
                if (shutterStarts[0] < 0)
                {
                    shutterStarts[0] = barPos;
                }
                else
                {
                    shutterProps.Add(new NoteState(shutterStarts[0], barPos, KNGKLoader.LANE_FADE_CLOSE, NoteKind.Close, false));
                    shutterStarts[0] = -1;
                }
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode505)
            {
                // Open events pair the same way through slot 1 and LANE_FADE_OPEN.
                if (shutterStarts[1] < 0)
                {
                    shutterStarts[1] = barPos;
                }
                else
                {
                    shutterProps.Add(new NoteState(shutterStarts[1], barPos, KNGKLoader.LANE_FADE_OPEN, NoteKind.Open, false));
                    shutterStarts[1] = -1;
                }
            }
        }
        #endregion

        // Each entry is the running total after that bar: durations 192, 192 and 96 give 4, 8 and
        // 10.
        float barCounter = 0f;
        foreach (var duration in load.barDurations)
        {
            barCounter += duration / 48f;
            barStartBeats.Add(barCounter);
        }

        // The first bar's length is converted to seconds with the tempo list just built, so tempo
        // events inside that bar count.
        float firstBeatSec = Chart.ToSec(load.barDurations[0] / 48f, bpmJusticeChanges);
        audioOffsetOrigin = load.audioOffset;
        // The file offset is used as stored here: a 2-second first bar and offset 0.5 give
        // audioOffset 1.5.
        audioOffset = firstBeatSec - audioOffsetOrigin;

        // Where is evaluated lazily while previewBeat shrinks, so each warp is tested against the
        // value already reduced by earlier warps; a warp from 10 to 14 moves a preview at 40 back
        // to 36.
        foreach (var wp in warpProps.Where(p => p.Position <= previewBeat))
        {
            previewBeat -= (wp.EndBeat - wp.Position);
        }

        float previewBeatSec = Chart.ToSec(previewBeat, bpmJusticeChanges);
        // Preview time measured past the first bar and shifted by the file offset, raised to
        // firstBeatSec if lower: 30 s, 2 s and 0.25 give 28.25.
        previewSec = Mathf.Max(firstBeatSec, previewBeatSec - firstBeatSec + audioOffsetOrigin);

        // Item-only loads stop here, before any write to lanes or colors.
        if (onlyItems)
        {
            return;
        }

        // Becomes true only on the last field point, so only the final NoteSpec pair is marked as
        // the end.
        bool isAddedEnd = false;
        // Combines the left and right edge data into one list of points; each point supplies both
        // edges.
        var tpltrpts = Field.MakeNewField(load.left.ToList(), load.right.ToList());
        for (int i = 0; i < tpltrpts.Count; i++)
        {
            // The last point skips the checks below and is added even when its Start2 is 0 or
            // less.
            if (i == tpltrpts.Count - 1)
            {
                isAddedEnd = true;
            }
            else if (tpltrpts[i].Start2 <= 0)
            {
                // Points at or before 0 are dropped, except each one whose next point is positive;
                // that one is added twice, 286 before its Start2 and at Start2, so the edges start
                // before 0.
                if (tpltrpts[i + 1].Start2 > 0)
                {
                    if (options.Mirror)
                    {
                        // Mirrored edges swap data sources: the left edge takes Width, IsLocked
                        // and Offset and the right takes End, IsFlagged and Scale2, the reverse of
                        // the unmirrored branch.
                        lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2 - 286f, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Offset));
                        lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2 - 286f, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Scale2));
                        lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Offset));
                        lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Scale2));
                    }
                    else
                    {
                        lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2 - 286f, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Scale2));
                        lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2 - 286f, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Offset));
                        lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Scale2));
                        lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Offset));
                    }
                    
                    continue;
                }

                continue;
            }

            // Ordinary points add one NoteSpec per edge with the same mirror swap.
            if (options.Mirror)
            {
                lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Offset));
                lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Scale2));
            }
            else
            {
                lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Scale2));
                lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Offset));
            }
        }


        #region レーンを読み込む
        // 26 rails feed lane ids 1 to 24, 26 and 27; id 25 is LANE_RIGHT and is skipped.
        for (int i = 0; i < 26; i++)
        {
            for (int j = 0; j < load.rails[i].points.Length; j++)
            {
                int laneId = i + 1;

                if (i == 24)
                {
                    laneId = 26;
                }
                else if (i == 25)
                {
                    laneId = 27;
                }


                // A stored curve of 2 or more samples the point as a curve with stored + 1
                // samples; 0 or 1 takes the straight branch.
                int curve = load.rails[i].points[j].curve + 1;
                if (curve > 2)
                {
                    // When CURVE_FINENESS is below 1, the sample count is scaled down and clamped
                    // to 2..15; t still runs from 0 to 1 over the samples taken.
                    if (KANGEKI.CURVE_FINENESS < 1)
                        curve = Mathf.Clamp(Mathf.CeilToInt(curve * KANGEKI.CURVE_FINENESS), 2, 15);

                    // Samples t = k / (curve - 1): stored curve 4 gives curve 5 and t 0, 0.25,
                    // 0.5, 0.75 and 1.
                    for (int k = 0; k < curve; k++)
                    {
                        // A curve point needs a neighbour on each side; a curve value on a rail's
                        // first or last point puts j - 1 or j + 1 out of range.
                        var vec = Field.CurvePoints(load.rails[i].points[j - 1], load.rails[i].points[j], load.rails[i].points[j + 1], (float)k / (float)(curve - 1));
                        // The t = 1 sample is dropped, leaving that end to the next point.
                        if (k != curve - 1)
                        {
                            lanes[laneId].Add(new NoteSpec(vec.z, vec.x, load.rails[i].points[j].line, false, laneId, GetLaneType(i), load.rails[i].points[j].y, load.rails[i].points[j].relativeX));
                        }
                    }
                }
                else
                {
                    // A non-last straight point is skipped when its line flag is set and the next
                    // point's stored curve is not 1; the last point is never skipped here.
                    if (j != load.rails[i].points.Length - 1 && load.rails[i].points[j].line && load.rails[i].points[j + 1].curve != 1)
                        continue;

                    // Straight points go through Field.GetPosition; the curve branch uses
                    // Field.CurvePoints output directly.
                    var vec = Field.GetPosition(load.rails[i].points[j].z, load.rails[i].points[j].x, 1);
                    lanes[laneId].Add(new NoteSpec(vec.z, vec.x, load.rails[i].points[j].line, false, laneId, GetLaneType(i), load.rails[i].points[j].y, load.rails[i].points[j].relativeX));
                }
            }
        }

        // Only 24 rail colors are read, into indexes 1 to 24; rails at ids 26 and 27 get no color,
        // and laneColors has no slot for them.
        for (int i = 0; i < 24; i++)
        {
            laneColors[i + 1] = new Color(load.railColors[i].r, load.railColors[i].g, load.railColors[i].b);
        }
        // Edge colors are written after the rail loop, at the indexes GameCtrl defines.
        laneColors[GameCtrl.LANE_LEFT] = new Color(load.leftColor.r, load.leftColor.g, load.leftColor.b);
        laneColors[GameCtrl.LANE_RIGHT] = new Color(load.rightColor.r, load.rightColor.g, load.rightColor.b);

        // Art rails follow the rail logic without CURVE_FINENESS and without the straight-point
        // skip, using lane id i + 100 and NoteType.Art.
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < load.artRails[i].points.Length; j++)
            {
                int curve = load.artRails[i].points[j].curve + 1;
                if (curve > 2)
                {
                    for (int k = 0; k < curve; k++)
                    {
                        // Divides by the stored curve value, which equals curve - 1 because art
                        // curves are never rescaled, so t again runs 0 to 1 with t = 1 dropped.
                        var vec = Field.CurvePoints(load.artRails[i].points[j - 1], load.artRails[i].points[j], load.artRails[i].points[j + 1], (float)k / (float)load.artRails[i].points[j].curve);
                        if (k != curve - 1)
                        {
                            laneArts[i].Add(new NoteSpec(vec.z, vec.x, load.artRails[i].points[j].line, false, i + 100, NoteType.Art, load.artRails[i].points[j].y, load.artRails[i].points[j].relativeX));
                        }
                    }
                }
                else
                {
                    var vec = Field.GetPosition(load.artRails[i].points[j].z, load.artRails[i].points[j].x, 1);
                    laneArts[i].Add(new NoteSpec(vec.z, vec.x, load.artRails[i].points[j].line, false, i + 100, NoteType.Art, load.artRails[i].points[j].y, load.artRails[i].points[j].relativeX));
                }
            }
        }

        // Nine art colors, one per art rail.
        for (int i = 0; i < 9; i++)
        {
            artColors[i] = new Color(load.artColors[i].r, load.artColors[i].g, load.artColors[i].b);
        }
        #endregion
    }

    /// <summary>
    /// Version-400 counterpart of InputLoadData with the same order and outputs. Here RandomSpeed
    /// is not applied, bullets take extra params and a shared random X offset, lasers get
    /// SpriteLevel, the audio offset is scaled by 1/10000, rails come from lanes and artLanes, and
    /// points at or past a fixed z are logged.
    /// </summary>
    private void InputLoadData0400(EditData0400 load, PlayOptions options, bool onlyItems)
    {
        bossName = load.bossName;
        bossLv = load.bossLv;
        bossAttr = load.bossAttr;
        difficulty = load.difficulty;
        // Same empty-barDurations rule as the other loader.
        batStartCounts = load.barDurations[0] / 48;

        #region ヘッダ情報を読み込む
        headerData["TITLE"] = load.title;
        headerData["ARTIST"] = load.artist;
        headerData["GENRE"] = load.genre;
        headerData["DESIGNER"] = load.designer;
        headerData["SUBTITLE"] = load.scoreTitle;
        headerData["PLAYLEVEL"] = load.lv;
        headerData["BPM"] = load.bpm;
        #endregion

        #region ノート情報を読み込む
        // Note conversion matches the other loader: lanes outside 0 to 25 skipped, z divided by
        // 48, width and height from percent.
        foreach (var n in load.notes)
        {
            if (n.lane < 0 || LANE_RIGHT < n.lane)
                continue;

            NoteState cgn = new NoteState(n.zBegin / 48f, n.zEnd / 48f, n.lane, (NoteKind)(n.zBegin == n.zEnd ? 0 : 1), n.ex);
            cgn.WidthScale = n.width / 100f;
            cgn.HeightScale = n.height / 100f;
            cgn.Rotation = n.rotation;
            cgn.IgnoreBpm = n.ignoreBpm;
            cgn.IgnoreScrollSpeed = n.ignoreSSpeed;
            noteProps.Add(cgn);
        }

        if (noteProps.Any())
        {
            maxBeat = noteProps.Max(n => n.EndBeat);
        }
        #endregion

        #region アイテム情報を読み込む
        foreach (var item in load.items)
        {
            // Puddings keep their stored speed even when RandomSpeed is set.
            if (item.type >= Edit.BelongsCodes.BelongsPudding && item.type <= Edit.BelongsCodes.BelongsClover)
            {
                NoteState pudding = new NoteState(item.z, item.z, LANE_PUDDING, NoteKind.Pudding, false);
                pudding.X = item.x;
                pudding.UpperX = item.upperX;
                pudding.Speed = item.speed;
                pudding.Size = item.size;
                pudding.Rotation = item.rotation;
                pudding.PuddingType = item.type;
                pudding.Level = item.level;

                puddingProps.Add(pudding);
            }
            else if (item.type == Edit.BelongsCodes.BelongsCode410 || item.type == Edit.BelongsCodes.BelongsCode411)
            {
                // Same flick lane and mirror rules as the other loader.
                int lane = LANE_FLICK_LEFT;
                if (options.Mirror && item.type == Edit.BelongsCodes.BelongsCode410)
                {
                    lane = LANE_FLICK_RIGHT;
                }
                else if (!options.Mirror && item.type == Edit.BelongsCodes.BelongsCode411)
                {
                    lane = LANE_FLICK_RIGHT;
                }

                NoteState flick = new NoteState(item.z, item.z, lane, NoteKind.Flick, false);
                flick.X = options.Mirror ? -item.x : item.x;
                flick.IsEx = item.ex;
                flick.IgnoreBpm = item.ignoreBpm;
                flick.Rotation = item.rotation;

                flickProps.Add(flick);
            }
            else if (item.type == Edit.BelongsCodes.BelongsDonut || item.type == Edit.BelongsCodes.BelongsCrepe || item.type == Edit.BelongsCodes.BelongsCastella || item.type == Edit.BelongsCodes.BelongsBlossom)
            {
                // Random type, level and the ShowJudge override behave as in the other loader.
                int eLevel, eType = item.type;

                if (options.RandomTapiocaType)
                {
                    eLevel = Random.Range(1, 4);
                    eType = Random.Range(420, 423);
                }
                else
                {
                    eLevel = item.level;
                }

                if (options.ShowJudge)
                {
                    eType = Edit.BelongsCodes.BelongsBlossom;
                }


                // Speed comes straight from the item; every child below also builds on item.speed.
                var cgn = new BulletNote(item.z, item.speed, item.upperX, item.x, eType, item.horming, item.size, eLevel, item.ex);
                // One X offset is drawn per item and applied to the parent and every child, so a
                // whole group shifts together; it stays 0 when neither source applies.
                int childRandomX = 0;
                // An ExtraRandomX extra takes priority over the RandomTapioca option; only the
                // first such extra supplies begin and duration as the range.
                if (item.extra.Any(e => e.type == Edit.ExtraParamType.ExtraRandomX))
                {
                    var extra = item.extra.First(e => e.type == Edit.ExtraParamType.ExtraRandomX);
                    childRandomX = Random.Range(extra.begin, extra.duration);
                    cgn.RandomX(childRandomX);
                }
                else if (options.RandomTapioca)
                {
                    // The range is the KANGEKI tapioca range times 192, floored; Random.Range on
                    // ints excludes the top, so 0.5 gives -96 to 95.
                    childRandomX = Random.Range(Mathf.FloorToInt(-KANGEKI.RANDOM_X_RANGE_TAPIOCA * 192), Mathf.FloorToInt(KANGEKI.RANDOM_X_RANGE_TAPIOCA * 192));
                    cgn.RandomX(childRandomX);
                }
                
                // The parent gets its random X first and its extras after; children below take
                // their extras first, then the random X.
                if (item.extra.Count() > 0)
                {
                    foreach (var extra in item.extra)
                    {
                        cgn.FixExtraParam(extra);
                    }
                }
                
                // Child rows use the same children[0] and children[1] layout and easing as the
                // other loader.
                if (item.children.Length != 0)
                {
                    int startZ = item.z, endZ = item.z + item.children[0].children * item.children[0].z;
                    int startX = item.x, endX = item.x + item.children[0].children * item.children[0].x;

                    for (int k = 0; k < item.children[0].children + 1; k++)
                    {
                        int childUpperX = item.children[0].upperX * k;
                        float childSpeed = item.children[0].speed * k;
                        float childSize = item.children[0].size * k;

                        var nextZ = CurveEasing.GetEasingPosition(CurveEasing.String2Ease(item.children[0].easeZ), startZ, endZ, (float)k / (float)item.children[0].children);
                        var nextX = CurveEasing.GetEasingPosition(CurveEasing.String2Ease(item.children[0].easeX), startX, endX, (float)k / (float)item.children[0].children);

                        if (item.children.Length > 1)
                        {
                            for (int l = 0; l < item.children[1].children + 1; l++)
                            {
                                int innerChildUpperX = item.children[1].upperX * l;
                                float innerChildSpeed = item.children[1].speed * l;
                                float innerChildSize = item.children[1].size * l;

                                var startInnerZ = nextZ;
                                var endInnerZ = nextZ + item.children[1].z * item.children[1].children;
                                var startInnerX = nextX;
                                var endInnerX = nextX + item.children[1].x * item.children[1].children;

                                float nextInnerZ = CurveEasing.GetEasingPosition(CurveEasing.String2Ease(item.children[1].easeZ), startInnerZ, endInnerZ, (float)(l + 1) / (float)item.children[1].children);
                                float nextInnerX = CurveEasing.GetEasingPosition(CurveEasing.String2Ease(item.children[1].easeX), startInnerX, endInnerX, (float)(l + 1) / (float)item.children[1].children);

                                // Inner bullets use the unscaled item speed plus both step
                                // offsets.
                                var innerChild = new BulletNote(nextInnerZ, item.speed + childSpeed + innerChildSpeed, item.upperX + childUpperX + innerChildUpperX, nextInnerX, eType, item.horming, item.size + childSize + innerChildSize, eLevel, item.ex);
                                if (item.extra.Count() > 0)
                                {
                                    foreach (var extra in item.extra)
                                    {
                                        innerChild.FixExtraParam(extra);
                                    }
                                }
                                // Same offset as the parent, under the same two conditions.
                                if (item.extra.Any(e => e.type == Edit.ExtraParamType.ExtraRandomX))
                                {
                                    innerChild.RandomX(childRandomX);
                                }
                                else
                                {
                                    if (options.RandomTapioca)
                                    {
                                        innerChild.RandomX(childRandomX);
                                    }
                                }
                                bulletProps.Add(innerChild);
                            }
                        }


                        // k = 0 is again left to the parent.
                        if (k != 0)
                        {
                            var child = new BulletNote(nextZ, item.speed + childSpeed, item.upperX + childUpperX, nextX, eType, item.horming, item.size + childSize, eLevel, item.ex);
                            if (item.extra.Count() > 0)
                            {
                                foreach (var extra in item.extra)
                                {
                                    child.FixExtraParam(extra);
                                }
                            }
                            if (item.extra.Any(e => e.type == Edit.ExtraParamType.ExtraRandomX))
                            {
                                child.RandomX(childRandomX);
                            }
                            else
                            {
                                if (options.RandomTapioca)
                                {
                                    child.RandomX(childRandomX);
                                }
                            }
                            bulletProps.Add(child);
                        }
                    }
                }
                

                // Parent appended after its children, as in the other loader.
                bulletProps.Add(cgn);
            }
        }

        // Item and laser maxima are divided by 48 as before.
        if (puddingProps.Any())
        {
            maxBeat = Mathf.Max(maxBeat, puddingProps.Max(p => p.EndBeat) / 48f);
        }
        if (flickProps.Any())
        {
            maxBeat = Mathf.Max(maxBeat, flickProps.Max(fl => fl.EndBeat) / 48f);
        }
        if (bulletProps.Any())
        {
            maxBeat = Mathf.Max(maxBeat, bulletProps.Max(b => b.Beat) / 48f);
        }
        #endregion

        #region レーザー情報を読み込む
        foreach (var laser in load.lasers)
        {
            if (options.Mirror)
            {
                var cgn = new BulletNote(laser.z, 0, laser.upperX * -1f, laser.x * -1f, 99, 0, laser.size, 1, false);
                cgn.NextIndex = laser.isLast ? -1 : 0;
                // SpriteLevel takes the laser's level; the level argument given to the constructor
                // stays 1.
                cgn.SpriteLevel = laser.level;
                laserProps.Add(cgn);
            }
            else
            {
                var cgn = new BulletNote(laser.z, 0, laser.upperX, laser.x, 99, 0, laser.size, 1, false);
                cgn.NextIndex = laser.isLast ? -1 : 0;
                cgn.SpriteLevel = laser.level;
                laserProps.Add(cgn);
            }
        }

        if (laserProps.Any())
        {
            maxBeat = Mathf.Max(maxBeat, laserProps.Max(b => b.Beat) / 48f);
        }
        #endregion

        #region スクロール速度情報を読み込む

        // Tempo, scroll speed and event handling match the other loader, including shutter pairing
        // through the shared shutterStarts.
        bpmChanges.Add(new BpmChange(0, System.Convert.ToSingle(headerData["BPM"]), 1f));
        bpmJusticeChanges.Add(new BpmChange(0, System.Convert.ToSingle(headerData["BPM"]), 1f));
        scrollSpeeds.Add(new BpmChange(0, 100f, 1f));

        foreach (var ev in load.events)
        {
            float barPos = ev.z / 48f;

            if (ev.type == Edit.BelongsCodes.BelongsCode501)
            {
                scrollSpeeds.Add(new BpmChange(barPos, ev.value, 1f));
                ++eventCount;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode500)
            {
                bpmJusticeChanges.Add(new BpmChange(barPos, ev.value, 1f));
                bpmChanges.Add(new BpmChange(barPos, ev.value, 1f));
                ++eventCount;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode502)
            {
                warpProps.Add(new NoteState(barPos, (ev.z + ev.value) / 48f, KNGKLoader.LANE_WARP, NoteKind.Warp, false));
                ++eventCount;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode503)
            {
                extraBarLines.Add(barPos);
                ++eventCount;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode510)
            {
                bossTimingBeat = barPos;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode520)
            {
                previewBeat = barPos;
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode504)
            {
                if (shutterStarts[0] < 0)
                {
                    shutterStarts[0] = barPos;
                }
                else
                {
                    shutterProps.Add(new NoteState(shutterStarts[0], barPos, KNGKLoader.LANE_FADE_CLOSE, NoteKind.Close, false));
                    shutterStarts[0] = -1;
                }
            }
            else if (ev.type == Edit.BelongsCodes.BelongsCode505)
            {
                if (shutterStarts[1] < 0)
                {
                    shutterStarts[1] = barPos;
                }
                else
                {
                    shutterProps.Add(new NoteState(shutterStarts[1], barPos, KNGKLoader.LANE_FADE_OPEN, NoteKind.Open, false));
                    shutterStarts[1] = -1;
                }
            }
        }
        #endregion

        float barCounter = 0f;
        foreach (var duration in load.barDurations)
        {
            barCounter += duration / 48f;
            barStartBeats.Add(barCounter);
        }

        float firstBeatSec = Chart.ToSec(load.barDurations[0] / 48f, bpmJusticeChanges);
        // Version-400 offsets are stored in ten-thousandths: 2500 becomes 0.25 seconds.
        audioOffsetOrigin = load.audioOffset / 10000f;
        audioOffset = firstBeatSec - audioOffsetOrigin;

        // Same lazy warp adjustment of previewBeat as the other loader.
        foreach (var wp in warpProps.Where(p => p.Position <= previewBeat))
        {
            previewBeat -= (wp.EndBeat - wp.Position);
        }

        float previewBeatSec = Chart.ToSec(previewBeat, bpmJusticeChanges);
        // Same preview formula, now with the rescaled offset.
        previewSec = Mathf.Max(firstBeatSec, previewBeatSec - firstBeatSec + audioOffsetOrigin);

        // Item-only loads stop here as in the other loader.
        if (onlyItems)
        {
            return;
        }

        bool isAddedEnd = false;
        var tpltrpts = Field.MakeNewField(load.left.ToList(), load.right.ToList());
        for (int i = 0; i < tpltrpts.Count; i++)
        {
            // Logs field points at or past a fixed z; the log does not change what is added.
            if (tpltrpts[i].Start2 >= 57792)
            {
                Debug.Log($"NewField i[{i}] z[{tpltrpts[i].Start2}] bar[{tpltrpts[i].Start2 / 192f}] left[{tpltrpts[i].End}] right[{tpltrpts[i].Width}]");
            }
            
            if (i == tpltrpts.Count - 1)
            {
                isAddedEnd = true;
            }
            else if (tpltrpts[i].Start2 <= 0)
            {
                if (tpltrpts[i + 1].Start2 > 0)
                {
                    if (options.Mirror)
                    {
                        lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2 - 286f, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Offset));
                        lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2 - 286f, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Scale2));
                        lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Offset));
                        lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Scale2));
                    }
                    else
                    {
                        lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2 - 286f, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Scale2));
                        lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2 - 286f, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Offset));
                        lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Scale2));
                        lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Offset));
                    }

                    continue;
                }

                continue;
            }

            if (options.Mirror)
            {
                lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Offset));
                lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Scale2));
            }
            else
            {
                lanes[LANE_LEFT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].End, isAddedEnd, tpltrpts[i].IsFlagged, LANE_LEFT, NoteType.Left, 0, tpltrpts[i].Scale2));
                lanes[LANE_RIGHT].Add(new NoteSpec(tpltrpts[i].Start2, tpltrpts[i].Width, isAddedEnd, tpltrpts[i].IsLocked, LANE_RIGHT, NoteType.Right, 0, tpltrpts[i].Offset));
            }
        }


        #region レーンを読み込む
        // Rail layout and lane ids match the other loader; the data comes from load.lanes in this
        // format.
        for (int i = 0; i < 26; i++)
        {
            for (int j = 0; j < load.lanes[i].points.Length; j++)
            {
                int laneId = i + 1;

                if (i == 24)
                {
                    laneId = 26;
                }
                else if (i == 25)
                {
                    laneId = 27;
                }
                
                // Logs late rail points with the same threshold as the field log.
                if (load.lanes[i].points[j].z >= 57792)
                {
                    Debug.Log($"Lane i[{i}] j[{j}] z[{load.lanes[i].points[j].z}] bar[{load.lanes[i].points[j].z / 192f}] x[{load.lanes[i].points[j].x}]");
                }

                // Curve sampling, CURVE_FINENESS scaling and the straight-point skip follow the
                // other loader.
                int curve = load.lanes[i].points[j].curve + 1;
                if (curve > 2)
                {
                    // When CURVE_FINENESS is below 1, the sample count is scaled down and clamped
                    // to 2..15; t still runs from 0 to 1 over the samples taken.
                    if (KANGEKI.CURVE_FINENESS < 1)
                        curve = Mathf.Clamp(Mathf.CeilToInt(curve * KANGEKI.CURVE_FINENESS), 2, 15);

                    for (int k = 0; k < curve; k++)
                    {
                        var vec = Field.CurvePoints(load.lanes[i].points[j - 1], load.lanes[i].points[j], load.lanes[i].points[j + 1], (float)k / (float)(curve - 1));
                        if (k != curve - 1)
                        {
                            lanes[laneId].Add(new NoteSpec(vec.z, vec.x, load.lanes[i].points[j].line, false, laneId, GetLaneType(i), load.lanes[i].points[j].y, load.lanes[i].points[j].relativeX));
                        }
                    }
                }
                else
                {
                    if (j != load.lanes[i].points.Length - 1 && load.lanes[i].points[j].line && load.lanes[i].points[j + 1].curve != 1)
                        continue;

                    var vec = Field.GetPosition(load.lanes[i].points[j].z, load.lanes[i].points[j].x, 1);
                    lanes[laneId].Add(new NoteSpec(vec.z, vec.x, load.lanes[i].points[j].line, false, laneId, GetLaneType(i), load.lanes[i].points[j].y, load.lanes[i].points[j].relativeX));
                }
            }
        }

        // Rail colors come from load.laneColors in this format.
        for (int i = 0; i < 24; i++)
        {
            laneColors[i + 1] = new Color(load.laneColors[i].r, load.laneColors[i].g, load.laneColors[i].b);
        }
        laneColors[GameCtrl.LANE_LEFT] = new Color(load.leftColor.r, load.leftColor.g, load.leftColor.b);
        laneColors[GameCtrl.LANE_RIGHT] = new Color(load.rightColor.r, load.rightColor.g, load.rightColor.b);

        // Art lanes as in the other loader, read from load.artLanes.
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < load.artLanes[i].points.Length; j++)
            {
                int curve = load.artLanes[i].points[j].curve + 1;
                if (curve > 2)
                {
                    for (int k = 0; k < curve; k++)
                    {
                        var vec = Field.CurvePoints(load.artLanes[i].points[j - 1], load.artLanes[i].points[j], load.artLanes[i].points[j + 1], (float)k / (float)load.artLanes[i].points[j].curve);
                        if (k != curve - 1)
                        {
                            laneArts[i].Add(new NoteSpec(vec.z, vec.x, load.artLanes[i].points[j].line, false, i + 100, NoteType.Art, load.artLanes[i].points[j].y, load.artLanes[i].points[j].relativeX));
                        }
                    }
                }
                else
                {
                    var vec = Field.GetPosition(load.artLanes[i].points[j].z, load.artLanes[i].points[j].x, 1);
                    laneArts[i].Add(new NoteSpec(vec.z, vec.x, load.artLanes[i].points[j].line, false, i + 100, NoteType.Art, load.artLanes[i].points[j].y, load.artLanes[i].points[j].relativeX));
                }
            }
        }

        for (int i = 0; i < 9; i++)
        {
            artColors[i] = new Color(load.artColors[i].r, load.artColors[i].g, load.artColors[i].b);
        }
        #endregion
    }

    /// <summary>
    /// Quadratic Bezier by repeated lerp: start to center and center to end at t, then between
    /// those two; start (0,0), center (10,0), end (10,10) at t 0.5 give x 7.5, z 2.5. X comes
    /// before Z in the arguments, and y is always 0.
    /// </summary>
    private Vector3 CurvePoints(int startX, int startZ, int centerX, int centerZ, int endX, int endZ, float t)
    {
        Vector3 cPoint = new Vector3(centerX, 0.0f, centerZ);
        Vector3 sPoint = new Vector3(startX, 0.0f, startZ);
        Vector3 ePoint = new Vector3(endX, 0.0f, endZ);

        var AB = Vector3.Lerp(sPoint, cPoint, t);
        var BC = Vector3.Lerp(cPoint, ePoint, t);
        var ABC = Vector3.Lerp(AB, BC, t);

        return ABC;
    }

    /// <summary>
    /// Reads the whole file and parses it as EditData1023; the reader is closed once parsing
    /// returns.
    /// </summary>
    private EditData1023 LoadFromJson(string path)
    {
        var sr = new StreamReader(path);
        var data = sr.ReadToEnd();
        var json = JsonUtility.FromJson<EditData1023>(data);
        sr.Close();
        return json;
    }
    
    /// <summary>
    /// Same as LoadFromJson for the EditData0400 layout.
    /// </summary>
    private EditData0400 LoadFromJson0400(string path)
    {
        var sr = new StreamReader(path);
        var data = sr.ReadToEnd();
        var json = JsonUtility.FromJson<EditData0400>(data);
        sr.Close();
        return json;
    }
}
