/*
 * Part of the chart editor's Field component. It holds the serialized scene objects, prefabs,
 * materials, sounds and editor state, along with modifier-key and pointer helpers, log formatting,
 * sound flags, a time counter and visibility toggles. Range mode drives the bar code:
 * InitBarSelectArea starts a box on one bar, and SetBarSelectAreaTransform stretches it. When
 * fixed, that method stores a bar-aligned start in hoveredRow and an exclusive end in hoveredLane,
 * which ApplyBarLength and the Bar* operations read before BarSelectDestroy ends the range. The
 * delete, duplicate and mirror operations and the event edits each gather TeamEntry records into
 * one list and pass it to AddHistories in one call. Event selection keeps eventSelecting in step
 * with the IsSelected state of events, and a list of copied events serves as the paste source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public partial class Field : MonoBehaviour
{
    #region Scene references
    [SerializeField] private EditUI editUI;
    [SerializeField] private EditLogger editLogger;
    [SerializeField] private ParamText paramText;
    [SerializeField] private UserdataCtrl playerData;
    [SerializeField] private SimplePreview spreview;
    [SerializeField] private EditorCamera editorCamera;
    [SerializeField] private TraceCtrl traceCtrl;
    [SerializeField] private ScreenLock screenLock;
    [SerializeField] private SpriteManager sprites;
    [SerializeField] private FieldModeCtrl fieldModeCtrl;
    [SerializeField] private FieldModeCtrl itemModeCtrl;
    [SerializeField] private ConsoleCtrl console;
    [SerializeField] private Setting setting;
    [SerializeField] private Camera EditorEye;
    [SerializeField] private Target editTarget;
    // What the cursor is on: the shown marker of an object in the cursor's cell, else the cursor itself.
    private GameObject targetObj => editObjects.LastOrDefault(o => o.pointCube != null && o.pointCube.activeInHierarchy && o.z == Target.z && o.x == Target.x)?.pointCube ?? editTarget.gameObject;
    [SerializeField] private GameObject barParent;
    [SerializeField] private TextMeshProUGUI textCreationTime;
    [SerializeField] private TextMeshProUGUI textBulletTMP;
    [SerializeField] private TMP_InputField inputFileName;
    #endregion

    #region Prefabs, materials and sounds
    [SerializeField] private GameObject editEventPrefab;
    [SerializeField] private GameObject pointPrefab;
    [SerializeField] private GameObject curvePrefab;
    [SerializeField] private GameObject notePrefab;
    [SerializeField] private GameObject noteOffPrefab;
    [SerializeField] private GameObject sidePrefab;
    [SerializeField] private GameObject sideOffPrefab;
    [SerializeField] private GameObject itemPrefab;
    [SerializeField] private GameObject prehormingPrefab;
    [SerializeField] private GameObject laserPointPrefab;
    [SerializeField] private GameObject barMainPrefab;
    [SerializeField] private GameObject barSubPrefab;
    [SerializeField] private GameObject multiSelectLinePrefab;
    [SerializeField] private Material borderTrailMaterial;
    [SerializeField] private Material fieldMaterial;
    [SerializeField] private Material laneMaterial;
    [SerializeField] private Material laneLeftMaterial;
    [SerializeField] private Material laneRightMaterial;
    [SerializeField] private Material longTrailMaterial;
    [SerializeField] private AudioClip seApply1;
    [SerializeField] private AudioClip seApply2;
    [SerializeField] private AudioClip seClick;
    [SerializeField] private AudioClip seClose;
    [SerializeField] private AudioClip seFailed;
    [SerializeField] private AudioClip seKey;
    [SerializeField] private AudioClip seLoad;
    [SerializeField] private AudioClip seOpen;
    [SerializeField] private AudioClip seSelect;
    [SerializeField] private AudioClip seStar;
    [SerializeField] private AudioClip seSwitch;
    #endregion

    #region State
    public static Guid NULLID;
    /// <summary>
    /// Count of rails: SetActiveAllRails, BarMirrorRails and FixGround loop over indices 0 to 25,
    /// and ModePBRail picks out the last two.
    /// </summary>
    public const int RAILS = 26;
    /// <summary>
    /// Horizontal limits of the field. The bar-range box is drawn at twice these values, x -192 and
    /// 192.
    /// </summary>
    public const int MIN_FIELD_X = -96;
    public const int MAX_FIELD_X = 96;
    /// <summary>Play options of the editor session; kept across a test play.</summary>
    public static PlayOptions editSession;

    private AudioSource audioSource;
    private BmsChart bmsChart;
    /// <summary>The laser whose points are being dragged.</summary>
    private EditLaser laser;
    /// <summary>The trace being dragged.</summary>
    private Trace del;
    /// <summary>The range-select box and its line.</summary>
    private GameObject selectionMarker;
    private LineRenderer selectorLine;
    /// <summary>The bar-select area of range mode.</summary>
    private GameObject cursorMarker;
    private bool autoLoad;
    private bool onceUpdated;

    // Drag states: one flag per kind of object being dragged, set on mouse down and cleared on
    // release.
    private bool isBarVisible;          // field, side and rail points
    private bool isLaserVisible;        // items
    private bool isItemVisible;         // notes
    private bool isPointVisible;        // dragged notes may change lane
    private bool isPreviewVisible;      // laser points
    private bool isTrailVisible;        // laser resized from its left edge
    private bool isShortcutVisible;     // laser resized from its right edge
    private bool isErrorVisible;        // art rail points
    private bool isNoteVisible;         // art rail point pressed in create mode
    private bool isLocked;              // events
    private bool isPlaying;             // trace
    private bool isLaneVisible;         // range select box
    private bool isCurveVisible;        // a long note being created
    private bool isSideVisible;         // a single note being created
    /// <summary>How long the current drag has lasted, in seconds.</summary>
    private float laserWidth;
    /// <summary>Target z and x where the drag began.</summary>
    private int laneCount;
    private int selectedLane;

    // Deferred redraws, run at the end of Update.
    private bool isEditing;             // whole field reload
    private bool isDirty;               // field mesh
    private bool isSelecting;           // left side
    private bool endPointPlaced;        // right side

    /// <summary>Start and end z of the bar range chosen in range mode.</summary>
    private int hoveredRow;
    private int hoveredLane;
    /// <summary>Undo steps taken back from the front of barLines2.</summary>
    private int pendingIndex;
    /// <summary>Edits made since the profile was last saved.</summary>
    private int heightCount;
    /// <summary>Time spent on the chart, in whole seconds and exact.</summary>
    private int creationTime;
    /// <summary>
    /// creationTime2 adds up Time.deltaTime, and creationTime is its floor, recomputed on each
    /// UpdateCreationTime call.
    /// </summary>
    private float creationTime2;
    #endregion

    #region Keys
    /// <summary>
    /// The left and right keys count alike; the Control and Shift checks below work the same way.
    /// </summary>
    public static bool GetKeyAlt()
    {
        return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
    }
    public static bool GetKeyControl()
    {
        return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
    }
    public static bool GetKeyShift()
    {
        return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
    }
    /// <summary>
    /// True only when Alt is held with neither Control nor Shift, so a plain Alt shortcut can be
    /// told apart from a combined one.
    /// </summary>
    public static bool GetKeyOnlyAlt()
    {
        return GetKeyAlt() && !GetKeyControl() && !GetKeyShift();
    }
    public static bool GetKeyOnlyControl()
    {
        return GetKeyControl() && !GetKeyAlt() && !GetKeyShift();
    }
    public static bool GetKeyOnlyShift()
    {
        return GetKeyShift() && !GetKeyAlt() && !GetKeyControl();
    }
    /// <summary>
    /// GetKeyDown is true only in the frame the key goes down, and GetKeyUp only in the frame it is
    /// released, unlike GetKey, which stays true while the key is held.
    /// </summary>
    public static bool GetKeyDownAlt()
    {
        return Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt);
    }
    public static bool GetKeyUpAlt()
    {
        return Input.GetKeyUp(KeyCode.LeftAlt) || Input.GetKeyUp(KeyCode.RightAlt);
    }
    /// <summary>Steps of a value button: Shift adds ten at a time, Control a hundred.</summary>
    public static int GetAddValue()
    {
        // Control is checked first, so Control with Shift gives 100, Shift alone gives 10, and
        // neither gives 1.
        if (GetKeyControl())
        {
            return 100;
        }
        return GetKeyShift() ? 10 : 1;
    }
    /// <summary>A click counts for the field only when the pointer is not over a UI element.</summary>
    public static bool PointerNotOnGUI()
    {
        // With no EventSystem in the scene, nothing can block the pointer, so the click goes to
        // the field.
        return EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject();
    }
    #endregion

    #region Log and sound
    /// <summary>
    /// The message text and its level both come from key: the text from editLogger and the level
    /// from EditLog.messagesLevel.
    /// </summary>
    public void PrintLog(EditLog.MessageKey key, params object[] args)
    {
        // Action kinds are written in the log's language; a message without arguments is not formatted.
        object[] texts = args.Select(a => a is EditLog.ActionKind kind ? editLogger.GetAction(kind) : a).ToArray();
        string message = editLogger.GetMessage(key);
        // For example, ACTION_SUCCESS with "Event", 3 and ActionKind.COPY formats the message with
        // "Event", 3 and the logger's word for copy.
        editLogger.Log(texts.Length == 0 ? message : string.Format(message, texts), EditLog.messagesLevel[key]);
    }
    /// <summary>Sounds are collected during the frame and played as one clip in LateUpdate.</summary>
    public void PlaySE(SoundEffect se)
    {
        // shotSE is indexed by effect, so asking for the same sound several times in one frame
        // sets the same entry again and changes nothing more.
        shotSE[se] = true;
    }
    /// <summary>
    /// Static, so it can be called without a Field instance; it writes the same shared shotSE that
    /// PlaySE writes.
    /// </summary>
    public static void PlaySEvalue()
    {
        shotSE[SoundEffect.Value] = true;
    }
    public void PlaySEButton()
    {
        PlaySE(SoundEffect.Button);
    }
    public void PlaySESuccess()
    {
        PlaySE(SoundEffect.Success);
    }
    public void PlaySEFailed()
    {
        PlaySE(SoundEffect.Failed);
    }
    /// <summary>The editor's sounds play at this volume; 0 silences them.</summary>
    public void SetSEVolume(float volume)
    {
        scrollSpeed = volume;
    }
    #endregion

    private void UpdateCreationTime()
    {
        // Example: creationTime2 3725.6 floors to 3725, shown as 3725/3600 = 1, then 62 % 60 = 2,
        // then 3725 % 60 = 5, giving "1:02:05". Hours are not padded.
        creationTime2 += Time.deltaTime;
        creationTime = Mathf.FloorToInt(creationTime2);
        textCreationTime.text = $"{creationTime / 3600}:{creationTime / 60 % 60:00}:{creationTime % 60:00}";
    }

    /// <summary>
    /// Checks only seven of the drag flags: isBarVisible, isLaserVisible, isItemVisible,
    /// isPreviewVisible, isErrorVisible, isLocked and isPlaying. The other per-drag flags declared
    /// above do not count here.
    /// </summary>
    public bool AnyDraging()
    {
        return isBarVisible || isLaserVisible || isItemVisible || isPreviewVisible || isErrorVisible || isLocked || isPlaying;
    }

    /// <summary>Rails 24 and 25 (the prehoming and bullet rails) are not part of a group of three.</summary>
    private bool ModePBRail()
    {
        // Any other modeRail value gives false, including indices 0 to 23.
        return modeRail == 24 || modeRail == 25;
    }

    /// <summary>Insert mode was switched in field mode: the selection is dropped.</summary>
    public void ModeToggleInsert()
    {
        UnSelectObjects();
        PlaySE(SoundEffect.Switch);
    }

    #region Visibility
    public void SetActiveNotes(bool b)
    {
        // Each visibility toggle calls Activate on every object of one list and leaves the lists
        // and the undo history as they are.
        foreach (Edit.Note note in notes)
        {
            note.Activate(b);
        }
    }
    public void SetActivePuddings(bool b)
    {
        foreach (Edit.Item item in NormalItems)
        {
            item.Activate(b);
        }
    }
    public void SetActiveFlicks(bool b)
    {
        foreach (Edit.Item item in BonusItems)
        {
            item.Activate(b);
        }
    }
    public void SetActiveTapiocas(bool b)
    {
        foreach (Edit.Item item in SpeedItems)
        {
            item.Activate(b);
        }
    }
    public void SetActiveLasers(bool b)
    {
        foreach (EditLaser editLaser in lasers)
        {
            editLaser.Activate(b);
        }
    }
    private void SetActiveAllRails(bool b)
    {
        for (int i = 0; i < RAILS; i++)
        {
            SetActiveRail(i, b);
        }
    }
    /// <summary>
    /// Works only on the rails CurrentArtRails returns. Each rail's container, its points and each
    /// point's lane object are switched together.
    /// </summary>
    public void SetActiveCurrentArtRail(bool b)
    {
        foreach (ArtRail rail in CurrentArtRails())
        {
            rail.Container.SetActive(b);
            foreach (Edit.Point point in rail.Points)
            {
                point.Activate(b);
                // A point may have no lane object, and Unity's overloaded bool test skips it then.
                if (point.LaneObject)
                {
                    point.LaneObject.SetActive(b);
                }
            }
        }
    }
    #endregion

    #region Bars
    /// <summary>Sets the length of one bar; the bars after it move by the difference.</summary>
    private void UpdateBarLine(int index, int length)
    {
        EditBar bar = barLines[index];
        // Example: bars of 192 at z 0, 192 and 384; setting index 1 to 96 gives add -96. Bar 1
        // gets its new length, and bar 2 gets ReSetPosition(-96).
        int add = length - bar.length;
        bar.length = length;
        // InitLines runs again with the sub-line prefab so the bar's lines match its new length.
        bar.InitLines(barSubPrefab);
        // Only bars after index move; earlier ones keep their z. MAX_FIELD_Z is not updated here,
        // so callers recompute it.
        for (int i = index + 1; i < barLines.Count; i++)
        {
            barLines[i].ReSetPosition(add);
        }
    }

    /// <summary>
    /// Gives the bars of the range the length chosen in the bar-length menu (EditDropDown); the
    /// later bars and the field's end follow, as a loaded chart's bar lengths do.
    /// </summary>
    public void ApplyBarLength(int length)
    {
        // Needs a fixed range (barSelecting) and a positive length. Otherwise only the failure
        // sound plays and nothing changes.
        if (!barSelecting || length <= 0)
        {
            PlaySE(SoundEffect.Failed);
            return;
        }
        // hoveredLane is exclusive, so hoveredLane - 1 finds the last bar inside the range.
        // Example: range 0..384 over two 192-tick bars gives first 0 and last 1.
        int first = barLines.IndexOf(BarAt(hoveredRow));
        int last = barLines.IndexOf(BarAt(hoveredLane - 1));
        // Each UpdateBarLine call shifts the later bars, so a bar inside the range is first moved
        // by the change to the bar before it, then gets its own length.
        for (int i = first; i <= last; i++)
        {
            UpdateBarLine(i, length);
        }
        // The field now ends where the last bar ends, and FixGround pulls each side and rail end
        // to that z.
        MAX_FIELD_Z = barLines.Last().z + barLines.Last().length;
        FixGround();
        // Ends the range, so another bar operation needs a new range to be fixed.
        BarSelectDestroy();
        PlaySE(SoundEffect.Success);
    }

    /// <summary>
    /// The ends of both sides and of every rail follow MAX_FIELD_Z: the last point sits on it and
    /// the goal point one tick before it.
    /// </summary>
    private void FixGround()
    {
        // Covers each rail's point list plus the left and right sides.
        foreach (List<Edit.Point> points in railPoints.Append(leftPoints).Append(rightPoints))
        {
            // A list with fewer than two points has no goal and last pair to move, so it is
            // skipped.
            if (points == null || points.Count < 2)
            {
                continue;
            }
            Edit.Point last = points[points.Count - 1];
            Edit.Point goal = points[points.Count - 2];
            // The goal point follows only when it sat exactly one tick before the last point.
            // Example: last 1920 and goal 1919 with a new MAX_FIELD_Z of 2112 become 2112 and
            // 2111. A goal at 1800 would stay.
            if (goal.z == last.z - 1)
            {
                goal.SetZ(MAX_FIELD_Z - 1);
            }
            last.SetZ(MAX_FIELD_Z);
        }
        isSelecting = true;
        endPointPlaced = true;
        isDirty = true;
        for (int i = 0; i < RAILS; i++)
        {
            railEnabled[i] = true;
        }
    }

    /// <summary>An extra bar line (503) that lies on a bar of its own draws no line.</summary>
    private bool IsNoBar(Edit.Event evt)
    {
        // Compares exact ticks: an event at z 192 over a bar starting at 192 gives true, one at
        // 193 gives false.
        return barLines.Any(bar => bar.z == evt.z);
    }

    /// <summary>z of the first bar after the lead-in bar; the music starts there.</summary>
    public float Get1stBarZ()
    {
        // Equal to the first bar's length as long as that bar starts at z 0. For example, a
        // 192-tick lead-in bar gives 192.
        return barLines[0].length;
    }

    /// <summary>Number and beat of the first bar that starts after tick z.</summary>
    public (int, float) GetNextBarBeat(int z)
    {
        // Strictly after z, so a bar starting exactly at z is skipped. Ticks are divided by 48;
        // for example, z 384 gives 8.
        EditBar bar = barLines.FirstOrDefault(b => b.z > z);
        if (bar == null)
        {
            // Past the last bar, the pair is the bar count and the field end. For example, 10 bars
            // with MAX_FIELD_Z 1920 give (10, 40).
            return (barLines.Count, MAX_FIELD_Z / 48f);
        }
        return (bar.index, bar.z / 48f);
    }

    public List<int> GetOrderedNotes()
    {
        // Child notes are left out, so a note with a Child counts once, by the parent's z.
        return notes.Where(note => !note.IsChild).Select(note => note.z).OrderBy(z => z).ToList();
    }

    public List<int> GetOrderedPuddings()
    {
        // Only NormalItems are listed, as bare z values with duplicates kept.
        return NormalItems.Select(item => item.z).OrderBy(z => z).ToList();
    }

    public List<Edit.Event> GetOrderedWarps()
    {
        return events.Where(evt => evt.belongs == Edit.BelongsCodes.BelongsCode502).OrderBy(evt => evt.z).ToList();
    }

    /// <summary>Starts a bar range on the bar under the cursor.</summary>
    private void InitBarSelectArea()
    {
        // Both ends start at the z of the bar under the cursor, so the first box covers just that
        // bar.
        cursorMarker = Instantiate(multiSelectLinePrefab);
        hoveredRow = BarAt(Target.z).z;
        hoveredLane = hoveredRow;
        // With fix false, the box is drawn but hoveredRow still holds the first bar's z.
        SetBarSelectAreaTransform(false);
    }

    /// <summary>
    /// Stretches the range from its first bar to the bar under the cursor; fix keeps it as the
    /// range the bar operations work on.
    /// </summary>
    private void SetBarSelectAreaTransform(bool fix)
    {
        EditBar first = BarAt(hoveredRow);
        // Target.z is clamped into the field so a cursor past the end still resolves to the last
        // bar; BarAt already falls back to bar 0 before the start.
        EditBar current = BarAt(Mathf.Clamp(Target.z, 0, MAX_FIELD_Z - 1));
        // The box spans from whichever bar starts earlier to whichever ends later, so it grows in
        // either direction. Example: first bar 384..576 and cursor bar 0..192 give start 0 and end
        // 576.
        int start = Mathf.Min(first.z, current.z);
        int end = Mathf.Max(first.z + first.length, current.z + current.length);
        LineRenderer line = cursorMarker.GetComponent<LineRenderer>();
        // The four corners sit at height 1.25, across twice the field width, in drawing order
        // around the box.
        line.SetPosition(0, GetPosition((float)start, MIN_FIELD_X * 2f, 1.25f));
        line.SetPosition(1, GetPosition((float)start, MAX_FIELD_X * 2f, 1.25f));
        line.SetPosition(2, GetPosition((float)end, MAX_FIELD_X * 2f, 1.25f));
        line.SetPosition(3, GetPosition((float)end, MIN_FIELD_X * 2f, 1.25f));
        // Once fixed, hoveredRow and hoveredLane hold a bar-aligned start and exclusive end, which
        // ApplyBarLength, BarInsertSpace and BarClearSpace read.
        if (fix)
        {
            hoveredRow = start;
            hoveredLane = end;
            PlaySE(SoundEffect.Select);
        }
    }

    private void BarSelectDestroy()
    {
        // Clearing barSelecting makes ApplyBarLength refuse to run until a new range is fixed.
        Destroy(cursorMarker);
        cursorMarker = null;
        barSelecting = false;
        PlaySE(SoundEffect.UnSelect);
    }

    private EditBar BarAt(int z)
    {
        // Returns the last bar starting at or before z, which relies on barLines being in
        // ascending z. A z before the first bar falls back to bar 0. Example: bars at 0, 192 and
        // 384 with z 300 give the bar at 192.
        return barLines.LastOrDefault(bar => bar.z <= z) ?? barLines[0];
    }

    /// <summary>The inner points of a side or rail in start..end; its first and last stay.</summary>
    private static List<Edit.Point> PointsInRange(List<Edit.Point> points, int start, int end)
    {
        // Index 0 and the last index are never returned, whatever their z. The range is half-open:
        // start 192 and end 384 take z 192 but not 384.
        return points.Where((p, i) => 0 < i && i < points.Count - 1 && start <= p.z && p.z < end).ToList();
    }

    private List<List<Edit.Point>> RangeSides()
    {
        List<List<Edit.Point>> sides = new List<List<Edit.Point>>();
        // Holds leftPoints, rightPoints, both or neither, as chosen in editUI's range mode; with
        // neither, the field operations do nothing.
        if (editUI.ModeRangeLeft())
        {
            sides.Add(leftPoints);
        }
        if (editUI.ModeRangeRight())
        {
            sides.Add(rightPoints);
        }
        return sides;
    }

    private List<Edit.Item> ItemsInRange(int start, int end, int type)
    {
        // type picks the list through GetItems. ToList takes a copy, so callers can delete from
        // the source list while looping over the result.
        return GetItems(type).Where(item => start <= item.z && item.z < end).ToList();
    }

    private void BarDeleteField(int start, int end)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (List<Edit.Point> side in RangeSides())
        {
            // PointsInRange returns a separate list, so deleting points from side does not disturb
            // this loop.
            foreach (Edit.Point point in PointsInRange(side, start, end))
            {
                histories.AddRange(DeleteFieldPoint(point));
            }
        }
        isDirty = true;
        AddHistories(histories);
    }

    private void BarDeleteRails(int start, int end)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        // The matching rail points are gathered into a list first, so the loop does not enumerate
        // the rail lists while points are deleted from them.
        foreach (Edit.Point point in railPoints.SelectMany(points => PointsInRange(points, start, end)).ToList())
        {
            histories.AddRange(DeleteRailPoint(point));
        }
        AddHistories(histories);
    }

    private void BarDeleteArts(int start, int end)
    {
        // With modeArt at -1, the art operations return at once without touching any rail or
        // history.
        if (modeArt == -1)
        {
            return;
        }
        List<TeamEntry> histories = new List<TeamEntry>();
        UnSelectArtRailAll();
        // Unlike sides and rails, every art point in the range counts, a rail's first and last
        // points included.
        foreach (Edit.Point point in CurrentArtRails().SelectMany(rail => rail.Points).Where(p => start <= p.z && p.z < end).ToList())
        {
            // A rail left with one point is removed with it, so that point may be gone already.
            if (editObjects.Contains(point))
            {
                histories.AddRange(DeleteArtRailPoint(point));
            }
        }
        AddHistories(histories);
    }

    private void BarDeleteItems(int start, int end, int type)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (Edit.Item item in ItemsInRange(start, end, type))
        {
            // The history entry is made first, from the item as it is before removal.
            histories.Add(item.CreateHistory(EditCommand.Delete));
            item.Delete(GetItems(type));
            editObjects.Remove(item);
        }
        AddHistories(histories);
    }

    /// <summary>The duplicates fill the same length right after the range.</summary>
    private void BarDuplicateField(int start, int end)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (List<Edit.Point> side in RangeSides())
        {
            foreach (Edit.Point point in PointsInRange(side, start, end))
            {
                // Copies land end - start ticks later, keeping x, relative x and code. Example:
                // range 192..384 puts a copy of a point at 200 on 392.
                histories.Add(InsertPointFree(CopyPoint(point, end - start, point.x, point.relativeX, point.belongs)));
            }
        }
        AddHistories(histories);
    }

    private void BarDuplicateRails(int start, int end)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (List<Edit.Point> points in railPoints)
        {
            foreach (Edit.Point point in PointsInRange(points, start, end))
            {
                histories.Add(InsertPointFree(CopyPoint(point, end - start, point.x, point.relativeX, point.belongs)));
            }
        }
        AddHistories(histories);
    }

    /// <summary>
    /// Only z shifts, by addZ. x, relativeX and belongs come from the caller so mirroring can pass
    /// flipped values; guard, line, curve and y come from the source.
    /// </summary>
    private static Edit.Point CopyPoint(Edit.Point point, int addZ, int x, int relativeX, int belongs)
    {
        return new Edit.Point(point.z + addZ, x, point.guard, point.line, point.curve, point.y, relativeX, belongs);
    }

    private void BarDuplicateArts(int start, int end)
    {
        if (modeArt == -1)
        {
            return;
        }
        List<TeamEntry> histories = new List<TeamEntry>();
        List<ArtRail> copies = new List<ArtRail>();
        foreach (ArtRail rail in CurrentArtRails())
        {
            List<Edit.Point> points = rail.Points.Where(p => start <= p.z && p.z < end).ToList();
            // A rail with fewer than two points in the range gives no copy; BarClearSpace likewise
            // removes rails left with under two points.
            if (points.Count < 2)
            {
                continue;
            }
            // Each copy is a new rail in the current group's color, with a new GameObject as its
            // container.
            ArtRail copy = new ArtRail(artColors[modeArt], new GameObject());
            foreach (Edit.Point point in points)
            {
                Edit.Point artPoint = CopyPoint(point, end - start, point.x, point.relativeX, point.belongs);
                // The Id ties the point to its new rail.
                artPoint.belongsId = copy.Id;
                artPoint.SetArt();
                artPoint.CreatePointCube(pointPrefab);
                artPoint.SetPointColor(artColors[modeArt]);
                artPoint.Scale(currentPointScale);
                copy.Points.Add(artPoint);
                editObjects.Add(artPoint);
                // The last argument is the point's index in its new rail, counted as points are
                // added.
                histories.Add(artPoint.CreateHistory(EditCommand.Create, 0, 0f, false, copy.Points.Count - 1));
            }
            copies.Add(copy);
        }
        // Copies are added after the loop, because adding to the list CurrentArtRails returns
        // while iterating it would break the foreach.
        foreach (ArtRail copy in copies)
        {
            CurrentArtRails().Add(copy);
            ReDrawArtRail(copy);
        }
        AddHistories(histories);
    }

    private void BarDuplicateItems(int start, int end, int type)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (Edit.Item item in ItemsInRange(start, end, type))
        {
            // The copy sits end - start ticks later, and the remaining fields are set one by one
            // before LoadCreateItem adds it.
            Edit.Item copy = new Edit.Item(item.z + end - start, item.x, item.speed, item.upperX, null, item.type, item.horming, item.size, item.level, item.belongs);
            copy.y = item.y;
            copy.rotation = item.rotation;
            copy.ignoreBpm = item.ignoreBpm;
            copy.ignoreSSpeed = item.ignoreSSpeed;
            copy.ex = item.ex;
            copy.children = item.children;
            copy.childZ = item.childZ;
            copy.childX = item.childX;
            copy.childSpeed = item.childSpeed;
            copy.childUpperX = item.childUpperX;
            copy.childSize = item.childSize;
            copy.childEaseZ = item.childEaseZ;
            copy.childEaseX = item.childEaseX;
            copy.children2 = item.children2;
            copy.child2Z = item.child2Z;
            copy.child2X = item.child2X;
            copy.child2Speed = item.child2Speed;
            copy.child2UpperX = item.child2UpperX;
            copy.child2Size = item.child2Size;
            copy.grandEaseZ = item.grandEaseZ;
            copy.grandEaseX = item.grandEaseX;
            // The extra params are rebuilt as new objects, each with its ease, so the copy gets a
            // list of its own.
            copy.extra = item.extra.Select(e => new Edit.Item.ExtraParam(e.ParamType, e.Value, e.Begin, e.Duration) { Ease = e.Ease }).ToList();
            LoadCreateItem(copy);
            histories.Add(copy.CreateHistory(EditCommand.Create));
        }
        AddHistories(histories);
    }

    /// <summary>The left and right sides change places in the range, each mirrored about x 0.</summary>
    private void BarMirrorField(int start, int end)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        // Both sides are taken regardless of RangeSides, unlike the field delete and duplicate.
        List<Edit.Point> targets = PointsInRange(leftPoints, start, end).Concat(PointsInRange(rightPoints, start, end)).ToList();
        // Mirrored copies are built before any deletion, with x and relativeX negated and the code
        // from MirrorBelongs. For example, a point at x 40 becomes x -40.
        List<Edit.Point> mirrored = targets.Select(p => CopyPoint(p, 0, -p.x, -p.relativeX, p.MirrorBelongs())).ToList();
        // Originals are deleted first, then the copies inserted, and both kinds of step go into
        // one history list.
        foreach (Edit.Point point in targets)
        {
            histories.AddRange(DeleteFieldPoint(point));
        }
        foreach (Edit.Point point in mirrored)
        {
            histories.Add(InsertPointFree(point));
        }
        AddHistories(histories);
    }

    private void BarMirrorRails(int start, int end)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        // Rail points are mirrored in place rather than deleted and recreated, and each rail is
        // then flagged in railEnabled.
        for (int rail = 0; rail < RAILS; rail++)
        {
            histories.AddRange(MirrorPoints(PointsInRange(railPoints[rail], start, end)));
            railEnabled[rail] = true;
        }
        AddHistories(histories);
    }

    private void BarMirrorArts(int start, int end)
    {
        if (modeArt == -1)
        {
            return;
        }
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (ArtRail rail in CurrentArtRails())
        {
            histories.AddRange(MirrorPoints(rail.Points.Where(p => start <= p.z && p.z < end).ToList()));
            // Each current rail is redrawn, even one with no points in the range.
            ReDrawArtRail(rail);
        }
        AddHistories(histories);
    }

    private List<TeamEntry> MirrorPoints(List<Edit.Point> points)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (Edit.Point point in points)
        {
            // The old values are saved before Mirror(0) so the entries hold differences. For
            // example, x going from 30 to -30 records AddX -60.
            int x = point.x;
            int relativeX = point.relativeX;
            point.Mirror(0);
            histories.Add(point.CreateHistory(EditCommand.AddX, point.x - x));
            histories.Add(point.CreateHistory(EditCommand.AddRelativeX, point.relativeX - relativeX));
        }
        return histories;
    }

    private void BarMirrorItems(int start, int end, int type)
    {
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (Edit.Item item in ItemsInRange(start, end, type))
        {
            // Read before the type change and the mirror, so the AddX entry holds the full
            // difference.
            int x = item.x;
            // As in MirrorItems, a flick turns to the other side.
            if (item.type == Edit.BelongsCodes.BelongsCode410 || item.type == Edit.BelongsCodes.BelongsCode411)
            {
                int oldType = item.type;
                // The item's object is deleted and built again for the new type, and the AddType
                // entry stores the type difference.
                item.Delete();
                item.type = GetChangeType(item.type);
                InstantiateItem(item);
                histories.Add(item.CreateHistory(EditCommand.AddType, item.type - oldType));
            }
            item.Mirror(0);
            histories.Add(item.CreateHistory(EditCommand.AddX, item.x - x));
            // Children and easing are brought in line with the mirrored x afterwards.
            item.PositionChildren(0);
            ItemEasingUpdate(item);
        }
        AddHistories(histories);
    }

    /// <summary>
    /// Inserts the length of the range before it: its bars are repeated and everything from the
    /// range start on moves back by that length. Bars are not part of the undo history, so the
    /// history is cleared.
    /// </summary>
    private void BarInsertSpace()
    {
        // Length in ticks of the fixed range; for example, range 192..576 inserts 384.
        int length = hoveredLane - hoveredRow;
        List<int> bars = barLines.Select(bar => bar.length).ToList();
        int first = barLines.IndexOf(BarAt(hoveredRow));
        // The range's bar lengths are copied in front of themselves. Example: [192, 96, 96, 192]
        // with the range on bars 1 and 2 becomes [192, 96, 96, 96, 96, 192].
        bars.InsertRange(first, bars.GetRange(first, barLines.IndexOf(BarAt(hoveredLane - 1)) - first + 1));
        // Objects move before the bars are rebuilt; RebuildBars then sets MAX_FIELD_Z from the new
        // list. No history entries are recorded for this operation.
        MoveObjects(hoveredRow, length);
        RebuildBars(bars);
        BarSelectDestroy();
    }

    /// <summary>
    /// Deletes everything in the range; with remove the range's bars go too and what follows
    /// moves up by its length.
    /// </summary>
    private void BarClearSpace(bool remove)
    {
        // Unlike the Bar* deletes, this ignores editUI's side choice, covers every kind of object,
        // and passes nothing to AddHistories.
        int start = hoveredRow;
        int end = hoveredLane;
        foreach (List<Edit.Point> side in new List<List<Edit.Point>> { leftPoints, rightPoints })
        {
            foreach (Edit.Point point in PointsInRange(side, start, end))
            {
                DeleteFieldPoint(point);
            }
        }
        foreach (Edit.Point point in railPoints.SelectMany(points => PointsInRange(points, start, end)).ToList())
        {
            DeleteRailPoint(point);
        }
        // movedPoints and droppedPoints are emptied and art point selection turned off, as points
        // they held may have just been deleted.
        movedPoints.Clear();
        droppedPoints.Clear();
        artPointSelecting = false;
        // Every art rail group is scanned, not just the current one. group.ToList lets rails be
        // removed from group inside the loop.
        foreach (List<ArtRail> group in RailGroups)
        {
            foreach (ArtRail rail in group.ToList())
            {
                List<Edit.Point> points = rail.Points.Where(p => start <= p.z && p.z < end).ToList();
                foreach (Edit.Point point in points)
                {
                    point.Delete();
                    rail.Points.Remove(point);
                    editObjects.Remove(point);
                }
                // A rail left with fewer than two points is removed entirely, together with its
                // remaining point and its container.
                if (rail.Points.Count < 2)
                {
                    foreach (Edit.Point point in rail.Points)
                    {
                        point.Delete();
                        editObjects.Remove(point);
                    }
                    Destroy(rail.Container);
                    group.Remove(rail);
                }
                else if (points.Count > 0)
                {
                    // Rails that lost points but still have two or more get their points updated
                    // and are redrawn.
                    rail.Points.ForEach(p => p.Update());
                    ReDrawArtRail(rail);
                }
            }
        }
        foreach (Edit.Item item in AllItems().Where(item => start <= item.z && item.z < end))
        {
            item.Delete(GetItems(item.type));
            editObjects.Remove(item);
        }
        foreach (EditLaser editLaser in lasers.ToList())
        {
            // Deleting laser points may drop a whole EditLaser from lasers, so each deletion first
            // checks that the laser is still listed.
            foreach (Edit.Laser point in editLaser.Lasers.Where(p => start <= p.z && p.z < end).ToList())
            {
                if (lasers.Contains(editLaser))
                {
                    DeleteNewLaserPoint(point);
                }
            }
        }
        // The single events, 510 and 520, survive the clear.
        foreach (Edit.Event evt in events.Where(e => start <= e.z && e.z < end && !IsSingleEvent(e)).ToList())
        {
            evt.Delete();
            events.Remove(evt);
            editObjects.Remove(evt);
        }
        // A note goes when either its start or its Child lies in the range. The Child is removed
        // here, and DeleteNote removes the parent.
        foreach (Edit.Note note in notes.Where(n => !n.IsChild && (start <= n.z && n.z < end || n.Child != null && start <= n.Child.z && n.Child.z < end)).ToList())
        {
            if (note.Child != null)
            {
                note.Child.Delete();
                notes.Remove(note.Child);
                editObjects.Remove(note.Child);
            }
            DeleteNote(note);
        }
        if (remove)
        {
            // With remove, the range's bars are dropped, and everything from end on moves back by
            // the range length. Example: range 192..384 moves an object at 500 to 308.
            List<int> bars = barLines.Select(bar => bar.length).ToList();
            int first = barLines.IndexOf(BarAt(start));
            bars.RemoveRange(first, barLines.IndexOf(BarAt(end - 1)) - first + 1);
            MoveObjects(end, start - end);
            RebuildBars(bars);
        }
        RedrawLongTrails();
        BarSelectDestroy();
    }

    /// <summary>Moves everything at or after z by add ticks, the field and rail ends included.</summary>
    private void MoveObjects(int z, int add)
    {
        // Laser points are left out here and moved through their lasers below, so none moves
        // twice.
        foreach (EditObject obj in editObjects.Where(o => o.z >= z && !(o is Edit.Laser)).ToList())
        {
            obj.AddZ(add);
        }
        // Side and rail points already moved through editObjects are skipped here, so no point is
        // shifted twice.
        foreach (Edit.Point point in leftPoints.Concat(rightPoints).Concat(railPoints.SelectMany(p => p)).Where(p => p.z >= z && !editObjects.Contains(p)))
        {
            point.AddZ(add);
        }
        foreach (EditLaser editLaser in lasers)
        {
            foreach (Edit.Laser point in editLaser.Lasers.Where(p => p.z >= z))
            {
                point.AddZ(add);
            }
            // Each laser is re-sorted and redrawn after its points shift.
            editLaser.OrderBy();
            editLaser.Draw();
        }
        // Events, notes, art rails and long trails are all refreshed, not only the moved ones.
        foreach (Edit.Event evt in events)
        {
            evt.SetPosition();
            evt.SetValue(IsNoBar(evt));
        }
        foreach (Edit.Note note in notes)
        {
            UpdateNoteX(note);
        }
        foreach (ArtRail rail in RailGroups.SelectMany(group => group))
        {
            ReDrawArtRail(rail);
        }
        RedrawLongTrails();
    }

    private void RebuildBars(List<int> lengths)
    {
        // The old bars are removed and lengths.Count new ones created at 0. Each then gets its
        // length through UpdateBarLine, which pushes the later bars along so they end up back to
        // back.
        DeleteBarLines();
        InitBarLines(lengths.Count, 0);
        for (int i = 0; i < lengths.Count; i++)
        {
            UpdateBarLine(i, lengths[i]);
        }
        MAX_FIELD_Z = barLines.Last().z + barLines.Last().length;
        FixGround();
        // barLines2 is emptied and pendingIndex reset together, keeping the two in step.
        barLines2.Clear();
        pendingIndex = 0;
    }
    #endregion

    #region Events
    private void SelectEvent(Edit.Event evt)
    {
        // eventSelecting goes up whenever one event is selected; UnSelectEvent lowers it only when
        // no event is left selected.
        eventSelecting = true;
        evt.Select();
        PlaySE(SoundEffect.Select);
    }

    private void SelectEvents(List<Edit.Event> targets)
    {
        eventSelecting = true;
        foreach (Edit.Event evt in targets)
        {
            evt.Select();
        }
        PlaySE(SoundEffect.Select);
    }

    private void UnSelectEvent(Edit.Event evt)
    {
        evt.UnSelect();
        if (!events.Any(e => e.IsSelected))
        {
            eventSelecting = false;
        }
        PlaySE(SoundEffect.UnSelect);
    }

    private void UnSelectEvents()
    {
        foreach (Edit.Event evt in events.Where(e => e.IsSelected))
        {
            evt.UnSelect();
        }
        eventSelecting = false;
        PlaySE(SoundEffect.UnSelect);
    }

    /// <summary>The hi-speed (510) and preview (520) events exist once each and are never copied or deleted.</summary>
    private static bool IsSingleEvent(Edit.Event evt)
    {
        return evt.belongs == Edit.BelongsCodes.BelongsCode510 || evt.belongs == Edit.BelongsCodes.BelongsCode520;
    }

    private void CopyEvents()
    {
        if (!eventSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Event", EditLog.ActionKind.COPY);
            PlaySE(SoundEffect.Failed);
            return;
        }
        // The copied list holds new events built from z, speed and code only, so later edits to
        // the originals do not change it. Events 510 and 520 are left out.
        selectedEvents = events.Where(e => e.IsSelected && !IsSingleEvent(e)).Select(e => new Edit.Event(e.z, e.speed, e.belongs)).ToList();
        // The logged count is of copied events, so it can be lower than the number selected.
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Event", selectedEvents.Count, EditLog.ActionKind.COPY);
        PlaySE(SoundEffect.Copy);
    }

    /// <summary>The earliest copied event lands on z; the others keep their distance to it.</summary>
    private void PasteEvents(int z)
    {
        if (selectedEvents.Count == 0)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONCOPY, "Event");
            PlaySE(SoundEffect.Failed);
            return;
        }
        UnSelectEvents();
        // Example: copies at 192 and 288 pasted at z 960 land on 960 and 1056.
        int minZ = selectedEvents.Min(e => e.z);
        List<TeamEntry> histories = new List<TeamEntry>();
        foreach (Edit.Event copy in selectedEvents)
        {
            Edit.Event evt = new Edit.Event(z + copy.z - minZ, copy.speed, copy.belongs);
            AddNewEventNote(evt);
            histories.Add(evt.CreateHistory(EditCommand.Create));
        }
        AddHistories(histories);
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Event", selectedEvents.Count, EditLog.ActionKind.PASTE);
        PlaySE(SoundEffect.Paste);
    }

    private void MoveEvents(string arrow)
    {
        if (!eventSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Event", EditLog.ActionKind.MOVE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        // UP adds one grid step and DOWN subtracts one. Any other string gives 0.
        int addZ = arrow == "UP" ? Target.gridZ : arrow == "DOWN" ? -Target.gridZ : 0;
        List<TeamEntry> histories = new List<TeamEntry>();
        // An event that would go below z 0 stays put and gets no entry. For example, with a grid
        // of 48, an event at 24 does not move down.
        foreach (Edit.Event evt in events.Where(e => e.IsSelected && e.z + addZ >= 0))
        {
            evt.AddZ(addZ);
            histories.Add(evt.CreateHistory(EditCommand.AddZ, addZ));
            evt.SetPosition();
            evt.SetValue(IsNoBar(evt));
        }
        AddHistories(histories);
        PlaySE(SoundEffect.Move);
    }

    private void DeleteSelectingEvents()
    {
        if (!eventSelecting)
        {
            PrintLog(EditLog.MessageKey.ACTION_FAILED_NONSELECT, "Event", EditLog.ActionKind.DELETE);
            PlaySE(SoundEffect.Failed);
            return;
        }
        List<TeamEntry> histories = new List<TeamEntry>();
        // Events 510 and 520 stay even when selected; UnSelectEvents then clears their selection.
        foreach (Edit.Event evt in events.Where(e => e.IsSelected && !IsSingleEvent(e)).ToList())
        {
            histories.Add(evt.CreateHistory(EditCommand.Delete));
            evt.Delete();
            events.Remove(evt);
            editObjects.Remove(evt);
        }
        UnSelectEvents();
        AddHistories(histories);
        // histories has one entry per deleted event, so its count is the number deleted.
        PrintLog(EditLog.MessageKey.ACTION_SUCCESS, "Event", histories.Count, EditLog.ActionKind.DELETE);
        PlaySE(SoundEffect.Delete);
    }

    /// <summary>
    /// Applies an event's value after the event console: a new event joins the chart with a
    /// history step, an existing one gets a step from the value it had before and is redrawn.
    /// </summary>
    public void SetEventParams(Edit.Event evt, bool isNew, int before = 0)
    {
        if (isNew)
        {
            events.Add(evt);
            editObjects.Add(evt);
            AddHistory(evt.CreateHistory(EditCommand.Create));
        }
        else
        {
            // before is used only for an existing event, and the entry holds the change. For
            // example, a value going from 120 to 150 stores 30.
            AddHistory(evt.CreateHistory(EditCommand.AddSpeed, evt.speed - before));
        }
        evt.SetPosition();
        evt.SetValue(IsNoBar(evt));
        PrintLog(EditLog.MessageKey.SET_PARAM_SUCCESS, "Event", "value", evt.speed);
        PlaySE(SoundEffect.Value);
    }
    #endregion
}
