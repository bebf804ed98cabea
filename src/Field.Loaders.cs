/*
 * Loads a chart into the editor field from one of two sources and builds the scene objects for it.
 * LoadKNGK0400 parses a JSON save and fills, in order, side points, rail points, items, lasers,
 * art rails, bar lines, events and notes, then the metadata inputs; each created object is also
 * registered in editObjects. LoadFromBMS reads a .bms file through BmsChart, replaces the notes
 * and most events with ones derived from it, and copies header values and bar lengths into the UI
 * and the bar lines. ConvertJItem and ConvertJItem1023 map serialized items to Item instances.
 * modeRail and modeArt act as cursors that redraw calls read, so they are set per lane or group
 * during loading and reset to -1 afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using static Edit;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Event = Edit.Event;
using TMPro;

public partial class Field : MonoBehaviour
{
    /// <summary>
    /// Holds both head notes and the end notes of long notes; an end note is added right after its
    /// head.
    /// </summary>
    public List<Note> notes = new List<Note>();
    public string currentKngkPath = "";
    private float scrollSpeed = 1f;
    public Color[] sideColors = new Color[2];
    public Color[] artColors = new Color[9];

    /// <summary>
    /// Sized by RAILS, the same count the loader walks when reading edit.lanes and railPoints.
    /// </summary>
    private bool[] railEnabled = new bool[RAILS];
    private List<Item> selectedItems = new List<Item>();
    public int modeRail = -1;
    private List<Item> clipboardItems = new List<Item>();
    private List<Point> selectedPoints = new List<Point>();
    private List<Note> selectedNotes = new List<Note>();
    private List<Event> selectedEvents = new List<Event>();
    private List<Point> copiedPoints = new List<Point>();
    private List<Point> movedPoints = new List<Point>();
    private List<Point> droppedPoints = new List<Point>();

    public List<Laser> selectLasers = new List<Laser>();
    private List<EditLaser> lasersBuffer = new List<EditLaser>();
    private List<ArtRail> artRails = new List<ArtRail>();
    private int hoverRail = -1;
    private int defaultNoteType = BelongsCodes.BelongsLane0;
    private int bulletTextMode = 1;

    public int modeArt = -1;

    private int barCursor = -1;
    private List<EditBar> barLines = new List<EditBar>();
    private List<GameObject> barLineObjects = new List<GameObject>();
    private float autosaveInterval = 300f;
    private List<BarLine> barLines2 = new List<BarLine>();
    private int defaultZ = 99;

    private List<FieldSegment> lineObjects = new List<FieldSegment>();
    private List<Point> leftPoints = new List<Point>();
    private List<Point> rightPoints = new List<Point>();
    private List<Vector3> leftMeshVertices = new List<Vector3>();
    private List<Vector3> rightMeshVertices = new List<Vector3>();

    /// <summary>
    /// Fixed at 26 entries, the same size as laneTrails and laneColors, while railPoints and
    /// railEnabled use RAILS.
    /// </summary>
    private List<Vector3>[] railMeshVertices = new List<Vector3>[26];
    public List<Event> events = new List<Event>();

    private List<LaneTrail>[] laneTrails = new List<LaneTrail>[26];
    /// <summary>
    /// Array elements start null; LoadKNGK0400 calls Add on each one, so every slot must hold a
    /// list before a load runs.
    /// </summary>
    private List<Point>[] railPoints = new List<Point>[RAILS];
    private Color[] laneColors = new Color[26];

    /// <summary>
    /// One list of art rails per art colour group; the nine slots match artColors and the nine art
    /// lanes the loader reads, and each slot must be non-null because the loader calls Clear on it.
    /// </summary>
    private List<ArtRail>[] RailGroups = new List<ArtRail>[9];
    private List<ArtRail> artRailsCache = new List<ArtRail>();

    private List<Item> NormalItems = new List<Item>();
    private List<Item> BonusItems = new List<Item>();
    private List<Item> SpeedItems = new List<Item>();
    private List<Item> removedItems = new List<Item>();
    private List<EditLaser> lasers = new List<EditLaser>();

    /// <summary>
    /// Returns true when every section loaded; any exception, including a JSON array shorter than
    /// the counts read here, is logged, reported as LOAD_FAILED and turned into false. isLoading is
    /// cleared on both paths.
    /// </summary>
    public bool LoadKNGK0400(string jsonstr, string filePath)
    {
        try
        {
            EditData0400 edit = JsonUtility.FromJson<EditData0400>(jsonstr);


            for (int i = 0; i < edit.left.Length; i++)
            {
                // Left side points are tagged BelongsCode100 and right ones BelongsCode101; each
                // point goes both into its side list and into editObjects.
                Point point = new Point(edit.left[i].z, edit.left[i].x, edit.left[i].guard, edit.left[i].line,
                    edit.left[i].curve, edit.left[i].y, edit.left[i].relativeX, BelongsCodes.BelongsCode100);
                leftPoints.Add(point);
                editObjects.Add(point);
            }

            for (int i = 0; i < edit.right.Length; i++)
            {
                Point point = new Point(edit.right[i].z, edit.right[i].x, edit.right[i].guard, edit.right[i].line,
                    edit.right[i].curve, edit.right[i].y, edit.right[i].relativeX, BelongsCodes.BelongsCode101);
                rightPoints.Add(point);
                editObjects.Add(point);
            }

            sideColors[0] = new Color(edit.leftColor.r, edit.leftColor.g, edit.leftColor.b);
            sideColors[1] = new Color(edit.rightColor.r, edit.rightColor.g, edit.rightColor.b);
            // Side colours are stored before the side buttons are built and the sides redrawn, so
            // both see the loaded colours.
            editUI.InitSideButtons();
            ReDrawCurrentField("LEFT");
            ReDrawCurrentField("RIGHT");

            ReMeshField();
            // Once meshed, the side fields are hidden, and so are the loaded objects below, so the
            // loaded chart starts with nothing selected or active.
            SetActiveFieldLeft(false);
            SetActiveFieldRight(false);

            // Reads exactly RAILS lanes, so edit.lanes and edit.laneColors need at least that many
            // entries.
            for (int lane = 0; lane < RAILS; lane++)
            {
                for (int i = 0; i < edit.lanes[lane].points.Length; i++)
                {
                    // Rail points get belongs code 200 plus the lane index, for example 203 for
                    // lane 3.
                    Point point = new Point(edit.lanes[lane].points[i].z, edit.lanes[lane].points[i].x,
                        edit.lanes[lane].points[i].guard, edit.lanes[lane].points[i].line,
                        edit.lanes[lane].points[i].curve, edit.lanes[lane].points[i].y,
                        edit.lanes[lane].points[i].relativeX, 200 + lane);
                    railPoints[lane].Add(point);
                    editObjects.Add(point);
                }

                // A lane with no saved points gets three defaults: a start at z 0, a point at
                // MAX_FIELD_Z - 1 with line set, and a goal at MAX_FIELD_Z. MAX_FIELD_Z here is
                // still the value from before the bar lines are read further down.
                if (!railPoints[lane].Any())
                {
                    Point startPoint = new Point(0, 0, false, false,
                        1, 1, 0, 200 + lane);
                    Point goalDoor = new Point(MAX_FIELD_Z - 1, 0, false, true,
                        1, 1, 0, 200 + lane);
                    Point goalPoint = new Point(MAX_FIELD_Z, 0, false, false,
                        1, 1, 0, 200 + lane);

                    railPoints[lane].Add(startPoint);
                    railPoints[lane].Add(goalDoor);
                    railPoints[lane].Add(goalPoint);

                    editObjects.Add(startPoint);
                    editObjects.Add(goalDoor);
                    editObjects.Add(goalPoint);
                }


                laneColors[lane] = new Color(edit.laneColors[lane].r, edit.laneColors[lane].g, edit.laneColors[lane].b);
            }

            editUI.InitRailButtons();
            // ReDrawCurrentRail draws the lane held in modeRail, so the cursor is moved through
            // every lane and set back to -1 after the loop.
            for (int lane = 0; lane < RAILS; lane++)
            {
                modeRail = lane;
                ReDrawCurrentRail();
            }

            modeRail = -1;
            foreach (List<Point> list in railPoints)
                foreach (Point point in list)
                    point.Activate(false);

            // Each saved item is converted to an Item first and then created in the scene.
            foreach (JItem0400 jItem in edit.items)
            {
                LoadCreateItem(ConvertJItem(jItem));
            }

            SetActivePuddings(false);
            SetActiveFlicks(false);
            SetActiveTapiocas(false);

            // Saved laser nodes are grouped in file order: nodes pile up until one has isLast set,
            // and then the whole group becomes one laser. For example, flags false, false, true
            // make one laser with three nodes. The list is cleared so the next group starts empty.
            List<Laser> lastLasers = new List<Laser>();
            foreach (JLaser0400 jLaser in edit.lasers)
            {
                Laser laser = new Laser(jLaser.z, jLaser.x, jLaser.upperX, jLaser.size, BelongsCodes.BelongsCode450);
                laser.y = jLaser.y;
                laser.level = jLaser.level;
                lastLasers.Add(laser);
                if (jLaser.isLast)
                {
                    CreateLoadNewLaser(lastLasers);
                    lastLasers.Clear();
                }
            }

            SetActiveLasers(false);

            // Art points pile up until one with line unset ends a segment. A segment of two or
            // more points becomes one ArtRail, while a single closing point is dropped. For
            // example, line flags true, true, false give a three-point rail.
            List<Point> list_artDefPoints = new List<Point>();
            for (int i = 0; i < 9; i++)
            {
                Color artColor = new Color(edit.artColors[i].r, edit.artColors[i].g, edit.artColors[i].b);
                artColors[i] = artColor;

                // modeArt points at the group being built while this loop runs, which is why the
                // ArtRail below can read artColors[modeArt], and it returns to -1 when all groups
                // are done.
                modeArt = i;
                RailGroups[i].Clear();
                for (int x = 0; x < edit.artLanes[i].points.Length; x++)
                {
                    var jpoint = edit.artLanes[i].points[x];
                    Point point = new Point(jpoint.z, jpoint.x, jpoint.guard, jpoint.line,
                        jpoint.curve, jpoint.y, jpoint.relativeX, 300 + i);
                    list_artDefPoints.Add(point);

                    if (!point.line)
                    {
                        if (list_artDefPoints.Count > 1)
                        {
                            ArtRail trail = new ArtRail(artColors[modeArt], new GameObject());

                            // The rail gets fresh Point instances rather than the collected ones;
                            // only these copies get cubes, colours and the rail id and are
                            // registered in editObjects.
                            foreach (Point def_point in list_artDefPoints)
                            {
                                Point artPoint = new Point(def_point.z, def_point.x, def_point.guard,
                                    def_point.line, def_point.curve, def_point.y,
                                    def_point.relativeX, 300 + i);
                                // belongsId ties the point to its owning ArtRail through the
                                // rail's Id.
                                artPoint.belongsId = trail.Id;
                                artPoint.SetArt(true);
                                artPoint.CreatePointCube(pointPrefab);
                                artPoint.SetPointColor(artColor);
                                trail.Points.Add(artPoint);

                                editObjects.Add(artPoint);
                            }

                            RailGroups[i].Add(trail);
                            ReDrawArtRail(trail);
                        }

                        list_artDefPoints.Clear();
                    }
                }
            }

            modeArt = -1;

            editUI.InitArtButtons();
            foreach (List<ArtRail> artPolyLines in RailGroups)
            foreach (ArtRail trail in artPolyLines)
            foreach (Point point in trail.Points)
                point.Activate(false);

            // Bar lines are rebuilt from scratch: one is created per saved duration, then each
            // index gets its duration through UpdateBarLine.
            DeleteBarLines();
            InitBarLines(edit.barDurations.Length, 0);
            int length = 0;
            foreach (int duration in edit.barDurations)
            {
                UpdateBarLine(length, duration);
                length++;
            }

            // The field length becomes the end of the last bar, for example z 7488 plus length 192
            // gives 7680. Last throws on an empty duration list, which ends up in the catch below.
            EditBar lastBar = barLines.Last();
            MAX_FIELD_Z = lastBar.z + lastBar.length;

            FixGround();

            // Events
            foreach (JEvent jEvent in edit.events)
            {
                // The 510 and 520 events are not created here. The one existing event of each type
                // is moved and given the saved value, so repeated entries overwrite it and the
                // last one wins. First throws if no such event exists.
                if (jEvent.type == BelongsCodes.BelongsCode510)
                {
                    var eventObject = events.First(x => x.belongs == BelongsCodes.BelongsCode510);
                    eventObject.z = jEvent.z;
                    eventObject.speed = jEvent.value;
                    eventObject.SetPosition();
                }
                else if (jEvent.type == BelongsCodes.BelongsCode520)
                {
                    var eventObject = events.First(x => x.belongs == BelongsCodes.BelongsCode520);
                    eventObject.z = jEvent.z;
                    eventObject.speed = jEvent.value;
                    eventObject.SetPosition();
                }
                else if (jEvent.type == BelongsCodes.BelongsCode500 || jEvent.type == BelongsCodes.BelongsCode501 ||
                         jEvent.type == BelongsCodes.BelongsCode502 || jEvent.type == BelongsCodes.BelongsCode503)
                {
                    Event eventObject = new Event(jEvent.z, jEvent.value, jEvent.type);
                    AddNewEventNote(eventObject);
                }
                else if (jEvent.type == BelongsCodes.BelongsCode505 || jEvent.type == BelongsCodes.BelongsCode504)
                {
                    Event eventObject = new Event(jEvent.z, jEvent.value, jEvent.type);
                    AddNewEventNote(eventObject);
                }
            }

            // Notes
            foreach (JNote jNote in edit.notes)
            {
                // The saved lane index is turned into a belongs code, and the note's x is taken
                // from GetLaneX at its start z.
                int belongs = Note.LaneToBelongs(jNote.lane);

                Note note = new Note(jNote.zBegin, GetLaneX(jNote.zBegin, belongs), jNote.ex, jNote.width, jNote.height,
                    jNote.rotation, belongs);
                note.ignoreBpm = jNote.ignoreBpm;
                note.ignoreSSpeed = jNote.ignoreSSpeed;

                // A note is long when its end z differs from its start z. The end note copies
                // width, height and rotation but never the ex flag.
                bool isLong = jNote.zEnd != jNote.zBegin;

                InitNotePrefab(note, false);
                notes.Add(note);
                editObjects.Add(note);

                if (isLong)
                {
                    Note endNote = new Note(jNote.zEnd, GetLaneX(jNote.zEnd, belongs), false, jNote.width, jNote.height,
                        jNote.rotation, belongs);
                    // The head and the end note are linked both ways before note.Update runs, so
                    // the update sees its child.
                    endNote.IsChild = true;
                    endNote.belongsId = note.id;
                    endNote.Parent = note;
                    note.Child = endNote;
                    note.Update();

                    InitEndNotePrefab(endNote);
                    notes.Add(endNote);
                    editObjects.Add(endNote);
                }
            }

            // Long-note trails are drawn once, after every head and end note exists.
            RedrawLongTrails();

            editUI.inputTitle.text = edit.title;
            editUI.inputArtist.text = edit.artist;
            editUI.inputGenre.text = edit.genre;
            editUI.inputDesigner.text = edit.designer;
            editUI.inputScoreTitle.text = edit.scoreTitle;
            editUI.inputLv.text = edit.lv;
            editUI.inputBPM.text = edit.bpm;

            editUI.SetDifficulty(edit.difficulty);
            editUI.SetBossName(edit.bossName);
            editUI.SetBossLv(edit.bossLv);
            editUI.SetBossAttr(edit.bossAttr);

            // The saved offset is stored as an integer scaled by 10000, for example 2500 becomes
            // 0.25.
            editUI.conAudioOffset.Init(edit.audioOffset / 10000f);

            // Traces are optional in the save and are loaded only when present.
            if (edit.traces != null)
                traceCtrl.LoadTraces(edit.traces);

            // creationTime2 keeps the saved float, and creationTime keeps its floor.
            creationTime2 = edit.creationTime;
            creationTime = Mathf.FloorToInt(creationTime2);

            // Runs after the events are loaded, so the hi-speed is set from the loaded state.
            ValidHispeed();

            barLines2.Clear();
            pendingIndex = 0;

            PrintLog(EditLog.MessageKey.LOAD_SUCCESS, Path.GetFileName(filePath));

            currentKngkPath = filePath;
            isLoading = false;

            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            PrintLog(EditLog.MessageKey.LOAD_FAILED);
            isLoading = false;
            return false;
        }
    }

    /// <summary>
    /// With notes shown, the hi-speed is adjusted from the session tempo; otherwise the UI's own
    /// hi-speed change handler runs.
    /// </summary>
    public void ValidHispeed()
    {
        if (editSession.ShowNotes)
            editUI.AdjustHispeed(editSession.Tempo);
        else
            editUI.OnChangeHiSpeed();
    }

    /// <summary>
    /// Same mapping as ConvertJItem but for the JItem1023 shape, which has no extra parameters.
    /// Only the first two child entries are read: index 0 fills the child fields and index 1 the
    /// child2 and grand fields, and any more are ignored. With no children, the child fields keep
    /// their defaults.
    /// </summary>
    public Item ConvertJItem1023(JItem1023 item)
    {
        Item edit = new Item(item.z, item.x, item.speed, item.upperX, null, item.type,
            item.horming, item.size, 1, ItemType2Belongs(item.type));

        edit.y = item.y;
        edit.ignoreBpm = item.ignoreBpm;
        edit.ignoreSSpeed = item.ignoreSSpeed;
        edit.level = item.level;
        edit.ex = item.ex;
        edit.rotation = item.rotation;

        if (item.children.Length >= 1)
        {
            edit.children = item.children[0].children;
            edit.childZ = item.children[0].z;
            edit.childX = item.children[0].x;
            edit.childUpperX = item.children[0].upperX;
            edit.childSpeed = item.children[0].speed;
            edit.childSize = item.children[0].size;
            // Ease settings are stored as strings and turned into ease values by
            // CurveEasing.String2Ease.
            edit.childEaseZ = CurveEasing.String2Ease(item.children[0].easeZ);
            edit.childEaseX = CurveEasing.String2Ease(item.children[0].easeX);

            if (item.children.Length >= 2)
            {
                edit.children2 = item.children[1].children;
                edit.child2Z = item.children[1].z;
                edit.child2X = item.children[1].x;
                edit.child2UpperX = item.children[1].upperX;
                edit.child2Speed = item.children[1].speed;
                edit.child2Size = item.children[1].size;
                edit.grandEaseZ = CurveEasing.String2Ease(item.children[1].easeZ);
                edit.grandEaseX = CurveEasing.String2Ease(item.children[1].easeX);
            }
        }

        return edit;
    }

    /// <summary>
    /// Converts a saved item into an Item whose belongs code comes from its type. Children are read
    /// the same way as in ConvertJItem1023, and after that each extra entry is added as one
    /// Item.ExtraParam, in file order.
    /// </summary>
    public Item ConvertJItem(JItem0400 item)
    {
        Item edit = new Item(item.z, item.x, item.speed, item.upperX, null, item.type,
            item.horming, item.size, 1, ItemType2Belongs(item.type));

        edit.y = item.y;
        edit.ignoreBpm = item.ignoreBpm;
        edit.ignoreSSpeed = item.ignoreSSpeed;
        edit.level = item.level;
        edit.ex = item.ex;
        edit.rotation = item.rotation;

        if (item.children.Length >= 1)
        {
            edit.children = item.children[0].children;
            edit.childZ = item.children[0].z;
            edit.childX = item.children[0].x;
            edit.childUpperX = item.children[0].upperX;
            edit.childSpeed = item.children[0].speed;
            edit.childSize = item.children[0].size;
            edit.childEaseZ = CurveEasing.String2Ease(item.children[0].easeZ);
            edit.childEaseX = CurveEasing.String2Ease(item.children[0].easeX);

            if (item.children.Length >= 2)
            {
                edit.children2 = item.children[1].children;
                edit.child2Z = item.children[1].z;
                edit.child2X = item.children[1].x;
                edit.child2UpperX = item.children[1].upperX;
                edit.child2Speed = item.children[1].speed;
                edit.child2Size = item.children[1].size;
                edit.grandEaseZ = CurveEasing.String2Ease(item.children[1].easeZ);
                edit.grandEaseX = CurveEasing.String2Ease(item.children[1].easeX);
            }
        }

        if (item.extra.Length >= 1)
        {
            foreach (JExtraParam extra in item.extra)
            {
                edit.extra.Add(new Item.ExtraParam(extra.type, extra.value, extra.begin, extra.duration));
            }
        }

        return edit;
    }

    /// <summary>
    /// Reads &lt;Application.dataPath&gt;/Edit/&lt;name&gt;.bms, using "default" when the file name
    /// input is empty; for example "song" gives .../Edit/song.bms. When the file is missing, only
    /// the Failed sound plays.
    /// </summary>
    public void LoadFromBMS(bool mode7key = false)
    {
        string name = inputFileName.text == "" ? "default" : inputFileName.text;
        string kngkPath = Application.dataPath + "/Edit/" + name + ".bms";
        if (File.Exists(kngkPath))
        {
            float temp = scrollSpeed;
            // Sound effects are muted and the screen is locked while notes and events are rebuilt,
            // and both are restored before the Load sound plays.
            SetSEVolume(0f);
            screenLock.Lock(true);
            bmsChart = new BmsChart(kngkPath);

            PutNotesFromBMS(mode7key);

            if (bmsChart.header.ContainsKey("TITLE"))
                editUI.inputTitle.text = bmsChart.header["TITLE"];
            if (bmsChart.header.ContainsKey("ARTIST"))
                editUI.inputArtist.text = bmsChart.header["ARTIST"];
            if (bmsChart.header.ContainsKey("GENRE"))
                editUI.inputGenre.text = bmsChart.header["GENRE"];
            if (bmsChart.header.ContainsKey("DESIGNER"))
                editUI.inputDesigner.text = bmsChart.header["DESIGNER"];
            // SUBARTIST is checked after DESIGNER, so when both headers exist the designer input
            // ends up with SUBARTIST.
            if (bmsChart.header.ContainsKey("SUBARTIST"))
                editUI.inputDesigner.text = bmsChart.header["SUBARTIST"];
            if (bmsChart.header.ContainsKey("SUBTITLE"))
                editUI.inputScoreTitle.text = bmsChart.header["SUBTITLE"];
            if (bmsChart.header.ContainsKey("PLAYLEVEL"))
                editUI.inputLv.text = bmsChart.header["PLAYLEVEL"];
            if (bmsChart.header.ContainsKey("BPM"))
                editUI.inputBPM.text = bmsChart.header["BPM"];
            if (bmsChart.header.ContainsKey("RANK"))
                editUI.SetDDDifficultyByRank(bmsChart.header["RANK"]);
            // The audio offset slider is set to the negated difference between the first BPM
            // change time and the first measure's bar length.
            editUI.conAudioOffset.slider.value = -(bmsChart.firstbpmchangetime - bmsChart.firstmeasurebarlength);

            // BMS lengths in beats are scaled by 48 into field z units, so a 4-beat measure gives
            // a bar of 192. The loop runs over the existing bar lines, so measureBarLength needs
            // at least that many entries.
            for (int i = 0; i < barLines.Count; i++)
            {
                int duration = Mathf.FloorToInt(bmsChart.measureBarLength[i] * 48f);
                UpdateBarLine(i, duration);
            }

            foreach (float measure in bmsChart.measureLine)
            {
                // A measure line whose z is not a multiple of 192 gets a 503 event with value 100.
                // For example, a line at 3.5 beats gives z 168, which becomes an event.
                int z = Mathf.FloorToInt(measure * 48f);
                if (z % 192 != 0)
                {
                    Event eventObject = new Event(z, 100, BelongsCodes.BelongsCode503);
                    AddNewEventNote(eventObject);
                }
            }

            foreach (BpmChange bpm in bmsChart.bpms)
            {
                // A BPM change at beat 0 is skipped. Any other change becomes a 500 event at its
                // beat times 48, holding the BPM floored to an integer.
                if (bpm.Beat != 0)
                {
                    Event eventObject = new Event(Mathf.FloorToInt(bpm.Beat * 48f), Mathf.FloorToInt(bpm.Bpm),
                        BelongsCodes.BelongsCode500);
                    AddNewEventNote(eventObject);
                }
            }

            screenLock.Lock(false);
            SetSEVolume(temp);
            PlaySE(SoundEffect.Load);
        }
        else
        {
            PlaySE(SoundEffect.Failed);
        }
    }

    /// <summary>
    /// Deletes every note and removes every object except Ground from editObjects, then keeps only
    /// the 510 and 520 events, re-registered, before creating notes from bmsChart.
    /// </summary>
    void PutNotesFromBMS(bool mode7key)
    {
        foreach (Note note in notes)
            note.Delete();
        foreach (EditObject obj in editObjects.Where(obj => !(obj is Ground)).ToList())
            editObjects.Remove(obj);

        notes.Clear();

        // If no event of a type is found, its default value is what gets added back.
        var eventHispeed = default(Event);
        var eventNudge = default(Event);

        foreach (Event ev in events)
        {
            if (ev.belongs == BelongsCodes.BelongsCode510)
                eventHispeed = ev;
            else if (ev.belongs == BelongsCodes.BelongsCode520)
                eventNudge = ev;
            else
            {
                ev.Delete();
            }
        }

        events.Clear();
        events.Add(eventHispeed);
        events.Add(eventNudge);
        editObjects.Add(eventHispeed);
        editObjects.Add(eventNudge);

        // Whether any note uses kind 13 decides how kind 0 is mapped in 7-key mode.
        bool anyBMSLane = bmsChart.bmsNoteDatas.Any(x => x.Kind == 13);
        foreach (NoteState data in bmsChart.bmsNoteDatas)
        {
            int beginZ = Mathf.FloorToInt(data.Position * 48f);
            int endZ = Mathf.FloorToInt(data.EndBeat * 48f);

            int lane = BelongsCodes.BelongsLane0;
            // In 7-key mode with kind 13 present, kind 0 goes to Lane0 and kind 25 to Side.
            // Without kind 13, kind 0 goes to Side. Any other kind k goes to Lane1 + k - 1, for
            // example kind 3 goes to Lane1 + 2.
            if (mode7key)
            {
                if (anyBMSLane)
                {
                    if (data.Kind == 0)
                        lane = BelongsCodes.BelongsLane0;
                    else if (data.Kind == 25)
                        lane = BelongsCodes.BelongsSide;
                    else
                        lane = BelongsCodes.BelongsLane1 + data.Kind - 1;
                }
                else
                {
                    if (data.Kind == 0)
                        lane = BelongsCodes.BelongsSide;
                    else
                        lane = BelongsCodes.BelongsLane1 + data.Kind - 1;
                }
            }
            else
            {
                // Outside 7-key mode, kind 0 goes to Lane0, kind 13 to Side, and other kinds are
                // offset from Lane1 in the same way.
                if (data.Kind == 0)
                    lane = BelongsCodes.BelongsLane0;
                else if (data.Kind == 13)
                    lane = BelongsCodes.BelongsSide;
                else
                    lane = BelongsCodes.BelongsLane1 + data.Kind - 1;
            }

            bool aerial = data.IsEx;
            // HasLeftNeighbour without HasRightNeighbour tilts the note to -10 and
            // HasRightNeighbour without HasLeftNeighbour tilts it to 10; both or neither leave
            // rotation at 0.
            bool isFrick = data.HasLeftNeighbour && !data.HasRightNeighbour;
            bool isTrack = !data.HasLeftNeighbour && data.HasRightNeighbour;

            if (data.Track == NoteKind.Single)
            {
                // In 7-key mode, single notes take their size from the kind tables; otherwise the
                // BMS scales are multiplied by 100 and floored, for example a WidthScale of 1.5
                // gives 150.
                Note noteObj = new Note(beginZ, GetLaneX(beginZ, lane), aerial, 100, 100, 0, lane);
                if (mode7key)
                {
                    noteObj.width = BMSLane2NoteWidth(data.Kind);
                    noteObj.height = BMSLane2NoteHeight(data.Kind);
                }
                else
                {
                    noteObj.width = Mathf.FloorToInt(data.WidthScale * 100f);
                    noteObj.height = Mathf.FloorToInt(data.HeightScale * 100f);
                }

                if (isFrick && !isTrack)
                    noteObj.rotation = -10;
                if (!isFrick && isTrack)
                    noteObj.rotation = 10;
                InitNotePrefab(noteObj, false);
                notes.Add(noteObj);
                editObjects.Add(noteObj);
            }
            else if (data.Track == NoteKind.Long)
            {
                // Long notes take the kind tables only in 7-key mode; otherwise both ends stay at
                // 100 by 100. Unlike single notes, they get no scale and no rotation.
                Note noteObj = new Note(beginZ, GetLaneX(beginZ, lane), aerial, 100, 100, 0, lane);
                Note endNoteObj = new Note(endZ, GetLaneX(endZ, lane), false, 100, 100, 0, lane);
                if (mode7key)
                {
                    noteObj.width = BMSLane2NoteWidth(data.Kind);
                    endNoteObj.width = BMSLane2NoteWidth(data.Kind);
                    noteObj.height = BMSLane2NoteHeight(data.Kind);
                    endNoteObj.height = BMSLane2NoteHeight(data.Kind);
                }
                // The end note is linked to its head, by id and by reference, before the head's
                // Update runs.
                endNoteObj.IsChild = true;
                endNoteObj.belongsId = noteObj.id;
                noteObj.Child = endNoteObj ;
                endNoteObj.Parent = noteObj ;
                noteObj.Update();

                InitNotePrefab(noteObj, false);
                InitEndNotePrefab(endNoteObj);

                notes.Add(noteObj);
                notes.Add(endNoteObj);
                editObjects.Add(noteObj);
                editObjects.Add(endNoteObj);
            }
        }

        // All long-note trails are redrawn once, after every note has been created.
        RedrawLongTrails();
    }

    /// <summary>
    /// Kinds 2, 4, 6, 14, 16 and 18 get width 92, kinds 0 and 25 get 150, and every other kind gets
    /// 110.
    /// </summary>
    int BMSLane2NoteWidth(int lane)
    {
        switch (lane)
        {
            case 2:
            case 4:
            case 6:
            case 14:
            case 16:
            case 18:
                return 92;
            case 0:
            case 25:
                return 150;
        }

        return 110;
    }

    /// <summary>
    /// Kinds 0 and 25 are flattened to height 10, and every other kind keeps the full 100.
    /// </summary>
    int BMSLane2NoteHeight(int lane)
    {
        if (lane == 0 || lane == 25)
            return 10;
        return 100;
    }
}
