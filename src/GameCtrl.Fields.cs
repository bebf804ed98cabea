using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public partial class GameCtrl : MonoBehaviour
{
    /// <summary>
    /// Lane numbers of the chart: the two field walls, the rails 1 to 24 between them, and the
    /// player and boss rails after them.
    /// </summary>
    public const int LANE_LEFT = 0;
    public const int LANE_RIGHT = 25;
    public const int LANE_PLAYER = 26;
    public const int LANE_BOSS = 27;
    public const int NOTE_LANES = 24;
    /// <summary>
    /// A real macaron image is round, so the note is drawn narrower and taller than the flat one.
    /// </summary>
    public const float REALMACARON_WIDTH = 0.6f;
    public const float REALMACARON_HEIGHT = 1.5f;

    /// <summary>
    /// Set by the scene that starts the play (song select or the editor) before GameScene loads.
    /// </summary>
    public static bool fromEditMode;
    public static bool useOntroller;
    public static CardData[] cardProps;

    /// <summary>
    /// Song position of the running play, written by Update each frame and read by the notes, the
    /// field and the UI.
    /// </summary>
    public static float currentSec;
    public static float currentBeat;
    public static float currentJusticeSec;
    public static float currentJusticeBeat;
    public static float currentOneBeat;
    public static float currentBpm;
    public static float currentSpd;
    public static float currentFieldLeft;
    public static float currentFieldRight;
    public static bool currentFieldLeftGard;
    public static bool currentFieldRightGard;
    public static float currentFieldScaleX = 1f;
    public static float playingBGMTime;
    public static float playingBGMLength;
    public static float hiSpeed = 5f;
    public static float fieldOffset;
    public static float judgeOffset;
    public static float globalWidth;
    public static float realMacaronWidthRate = 1f;
    public static float realMacaronHeightRate = 1f;
    public static float enterBossBeat;
    public static bool isGoal;
    public static bool isBossTime;
    public static bool isODTime;
    public static bool fieldOut;
    public static bool fieldIn;
    public static bool fieldOuting;
    public static bool autoButton;

    float currentAudioTime = 0f;
    float allowableField = 0f;
    float enterBossSec = 0f;
    bool playedBGM = false;
    bool isStopping = false;
    bool isF2PanelOpen = false;
    /// <summary>
    /// The lane controllers built for each rail, indexed by lane number.
    /// </summary>
    private List<LaneCtrl>[] laneCtrls = new List<LaneCtrl>[26];

    /// <summary>
    /// The judge windows are in place before any Start reads them (InputCtrl takes the Hit width).
    /// </summary>
    private void Awake()
    {
        Judger.JudgeWidth = JudgeWidths(options.Judge);
    }

    /// <summary>
    /// Seconds on either side of the note time, tightest first, as Judger.GetJudgeType checks
    /// them. Flick is how long before and after its time a flick note reads the lever.
    /// </summary>
    public static Dictionary<JudgeType, float> JudgeWidths(PlayOptions.JudgeScale judge)
    {
        switch (judge)
        {
            case PlayOptions.JudgeScale.Kaede:
                return new Dictionary<JudgeType, float> { { JudgeType.Knockout, 0.025f }, { JudgeType.Kangeki, 0.05f }, { JudgeType.Geki, 0.083f }, { JudgeType.Hit, 0.1f }, { JudgeType.Flick, 0.2f } };
            case PlayOptions.JudgeScale.Tsumugi:
                return new Dictionary<JudgeType, float> { { JudgeType.Knockout, 0.016f }, { JudgeType.Kangeki, 0.033f }, { JudgeType.Geki, 0.05f }, { JudgeType.Hit, 0.083f }, { JudgeType.Flick, 0.15f } };
            default:
                return new Dictionary<JudgeType, float> { { JudgeType.Knockout, 0.016f }, { JudgeType.Kangeki, 0.033f }, { JudgeType.Geki, 0.066f }, { JudgeType.Hit, 0.1f }, { JudgeType.Flick, 0.2f } };
        }
    }

    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// A single note already standing on the lane, where that lane is still open at its beat.
    /// </summary>
    bool IsValidCrossed(NoteState note, int lane)
    {
        return note.Track == NoteKind.Single && note.Kind == lane && !GetLaneIsEnd(lane, note.Position);
    }

    /// <summary>
    /// Whether the note built on noteTransform falls inside the beats of the lane segment that
    /// laneTransform carries. The note is found through its Snote, which is linked before this runs.
    /// </summary>
    bool GetTimingIsOverlap(Transform laneTransform, Transform noteTransform)
    {
        var laneProps = laneTransform.GetComponent<LaneCtrl>().laneProps;
        var snote = noteTransform.GetComponent<Snote>();
        var note = beatmap.Notes.First(n => n.Note == snote);
        return laneProps[0].Position <= note.Position && note.Position <= laneProps[laneProps.Count - 1].Position;
    }

    private sealed partial class AudioClipLoader
    {
        public GameCtrl Owner;
        public string FilePath;
        private int StateIndex;
        private UnityWebRequest Request;
        private object CurrentValue;

        public AudioClipLoader(int state)
        {
            StateIndex = state;
        }

        /// <summary>
        /// Releases the request when the coroutine is stopped while it waits on it (-3 or 1).
        /// </summary>
        void IDisposable.Dispose()
        {
            if (StateIndex == -3 || StateIndex == 1)
            {
                ReleaseRequest();
            }
        }
    }
}
