/*
 * Holds editor state shared by every Field instance: selection flags, visibility toggles, view
 * options and the edit-object list. It also has small predicates that test notes, events and
 * points against the current Target and rail mode, plus three plain data holders for segments,
 * lane trails and art rails. The predicates read Target.z, CurrentNoteBelongs(),
 * CurrentEventBelongs() and modeRail each time they run, so their answers follow whatever those
 * hold at that moment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public partial class Field : MonoBehaviour
{
    public static int MAX_FIELD_Z = 57792;
    #region BRIDGE
    private static Color highlightColor = new Color(0.45f, 1f, 0.45f, 1f);
    public static Dictionary<SoundEffect, bool> shotSE = new Dictionary<SoundEffect, bool>();
    private static bool isLoading = false;
    /// <summary>
    /// Each selection mode is its own static boolean, and no code here keeps them exclusive, so
    /// more than one can be true at once.
    /// </summary>
    public static bool pointSelecting = false, noteSelecting = false, artPointSelecting = false, itemSelecting = false, laserSelecting = false, eventSelecting = false, barSelecting = false;
    public static float currentPointScale = 1;
    public static bool viewingNotes = true, viewingPuddings = true, viewingFlicks = true, viewingTapiocas = true, viewingLasers = true;
    public static List<EditObject> editObjects = new List<EditObject>();
    #endregion
    #region 重要
    /// <summary>
    /// These are static members of a nested static class, so their values live for the whole
    /// process and are shared across all Field instances.
    /// </summary>
    public static class ViewOptions
    {
        public static Vector3 CursorPosition;
        public static bool IsCursorLocked = false;
        public static int ActiveIndex = 0, PreviousIndex = 0, SelectedIndex = 0;
        public static bool ShowGrid = true, ShowLabels = true, ShowHandles = true, ShowRulers = true, ShowGuides = true;
    }
    /// <summary>
    /// An event matches only when both its z and its belongs code equal the current target and the
    /// event belongs code. Differing in either one is enough to reject it.
    /// </summary>
    private bool MatchesEventTarget(Edit.Event e) => e.z == Target.z && e.belongs == CurrentEventBelongs();
    private bool MatchesNoteTarget(Edit.Note n) => n.belongs == CurrentNoteBelongs() && Target.z == n.z;
    /// <summary>
    /// Does the same test as MatchesNoteTarget with the operands swapped, so the two give the same
    /// result for any note.
    /// </summary>
    private bool IsNoteOnTarget(Edit.Note n) => n.belongs == CurrentNoteBelongs() && Target.z == n.z;
    /// <summary>
    /// Checks the note's end position through EndZis instead of its start z, so a note matches when
    /// its end lies on Target.z.
    /// </summary>
    private bool EndsAtTarget(Edit.Note n) => n.belongs == CurrentNoteBelongs() && n.EndZis(Target.z);
    /// <summary>
    /// Same test as EndsAtTarget.
    /// </summary>
    private bool EndsOnTarget(Edit.Note n) => n.belongs == CurrentNoteBelongs() && n.EndZis(Target.z);
    private bool MatchesNoteStart(Edit.Note n) => n.belongs == CurrentNoteBelongs() && n.z == Target.z;
    /// <summary>
    /// The expected point belongs code is modeRail offset by BelongsCode200. For example, modeRail
    /// 2 expects BelongsCode200 + 2.
    /// </summary>
    private bool MatchesPointMode(Edit.Point p) => p.belongs == modeRail + Edit.BelongsCodes.BelongsCode200;
    /// <summary>
    /// The expected note belongs code is BelongsLane1 shifted by modeRail, so each rail index
    /// selects a different lane code.
    /// </summary>
    private bool MatchesNoteMode(Edit.Note n) => n.belongs == Edit.BelongsCodes.BelongsLane1 + modeRail;
    /// <summary>
    /// A mutable data holder. The constructor assigns through the properties, and scale and offset
    /// default to 0.
    /// </summary>
    public class FieldSegment
    {
        private float start;
        private float end;
        private float width;
        private bool isFlagged;
        private bool isLocked;
        private float scale;
        private float offset;
        private GameObject visual;

        public FieldSegment(float start, float end, float width, bool isFlagged = false, bool isLocked = false, float scale = 0, float offset = 0, GameObject visual = null)
        {
            Start2 = start;
            End = end;
            Width = width;
            IsFlagged = isFlagged;
            IsLocked = isLocked;
            Scale2 = scale;
            Offset = offset;
            Visual = visual;// 传入的GameObject
        }
        public float Start2
        {
            get => start;
            set => start = value;
        }
        public float End
        {
            get => end;
            set => end = value;
        }
        public float Width
        {
            get => width;
            set => width = value;
        }
        public bool IsFlagged
        {
            get => isFlagged;
            set => isFlagged = value;
        }
        public bool IsLocked
        {
            get => isLocked;
            set => isLocked = value;
        }
        public float Scale2
        {
            get => scale;
            set => scale = value;
        }
        public float Offset
        {
            get => offset;
            set => offset = value;
        }
        public GameObject Visual
        {
            get => visual;
            set => visual = value;
        }
    }
    /// <summary>
    /// A mutable data holder. Every constructor argument is required and none is validated.
    /// </summary>
    public class LaneTrail
    {
        private float position;
        private float height;
        private int count;
        private bool isActive;
        private float speed;
        public LaneTrail(float position, float height, int count, bool isActive, float speed)
        {
            Position = position;
            Height = height;
            Count = count;
            IsActive = isActive;
            Speed = speed;
        }
        public float Position
        {
            get => position;
            set => position = value;
        }
        public float Height
        {
            get => height;
            set => height = value;
        }
        public int Count
        {
            get => count;
            set => count = value;
        }
        public bool IsActive
        {
            get => isActive;
            set => isActive = value;
        }
        public float Speed
        {
            get => speed;
            set => speed = value;
        }
    }
    public class ArtRail
    {
        public Guid Id;
        private Color tint;
        private GameObject container;
        private List<Edit.Point> points;
        private Lane trackLane;

        public ArtRail(Color tint, GameObject container = null)
        {
            // Each construction creates a new Guid. Id is a public field, so callers can overwrite
            // it later.
            Id = Guid.NewGuid();
            Tint = tint;
            Container = container;
            // Points starts as an empty list rather than null, so callers can add to it right
            // away. The setter can replace it.
            Points = new List<Edit.Point>();
        }
        public Color Tint
        {
            get => tint;
            set => tint = value;
        }
        public GameObject Container
        {
            get => container;
            set => container = value;
        }
        public List<Edit.Point> Points
        {
            get => points;
            set => points = value;
        }
        public Lane TrackLane
        {
            get => trackLane;
            set => trackLane = value;
        }
        /// <summary>
        /// Sets the start and end colours of the LineRenderer on Container to one colour, so the
        /// line is drawn uniformly. Tint is left unchanged. Container must be set and must carry a
        /// LineRenderer, or the access fails.
        /// </summary>
        public void UpdateColor(Color color)
        {
            var lineRenderer = Container.GetComponent<LineRenderer>();
            lineRenderer.startColor = color;
            lineRenderer.endColor = color;
        }
    }
    #endregion


}
