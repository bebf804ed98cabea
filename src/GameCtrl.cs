/*
 * Declares the state of the gameplay controller and nothing else. Inspector-wired references tie
 * it to its sub-controllers, scene objects, prefabs, materials and UI text. Static fields hold the
 * chart, phase, options, note lists and textures, so other classes can read them without a
 * GameCtrl reference. Private timers and flags track a single run.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.Localization;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;


public partial class GameCtrl : MonoBehaviour
{
    /// <summary>
    /// Each serialized reference is null until it is assigned in the Inspector, so any use of an
    /// unwired slot throws a NullReferenceException at runtime.
    /// </summary>
    [SerializeField] private UserdataCtrl playerData;
    [SerializeField] private Scorer scorer;
    [SerializeField] private UICtrl uiCtrl;
    [SerializeField] private ReadyCtrl readyCtrl;
    [SerializeField] private ResultCtrl resultCtrl;
    [SerializeField] private InputCtrl inputCtrl;
    [SerializeField] private BossCtrl bossCtrl;
    [SerializeField] private BackgroundCtrl backgroundCtrl;
    [SerializeField] private NoteSoundCtrl noteSoundCtrl;

    [SerializeField] private PrefabManager prefabManager;
    [SerializeField] private PlayerCard playerCard;
    [SerializeField] private Transform skyCamera;
    [SerializeField] private TextMeshProUGUI logger;
    [SerializeField] private TextMeshProUGUI errorLog;
    [SerializeField] private GameObject orangeLine;
    [SerializeField] private GameObject coverBlue;
    [SerializeField] private GameObject coverOutMask;
    [SerializeField] private GameObject prefabPudding;
    [SerializeField] private GameObject prefabDonut;
    [SerializeField] private GameObject prefabLaser;
    [SerializeField] private GameObject prefabNoteStartCount;
    [SerializeField] private GameObject prefabFieldWall;
    [SerializeField] private Material materialFieldLane;
    [SerializeField] private Material materialLane;
    [SerializeField] private GameObject fields;
    [SerializeField] private GameObject ground;
    [SerializeField] private GameObject initPanel;
    [SerializeField] private GameObject f1Panel;
    [SerializeField] private GameObject f2Panel;
    [SerializeField] private GameObject notesSingle;
    [SerializeField] private GameObject notesLong;
    [SerializeField] private GameObject notesEvent;
    [SerializeField] private GameObject notesFlick;
    [SerializeField] private GameObject notesPudding;
    [SerializeField] private GameObject notesTapioca;
    [SerializeField] private GameObject notesLaser;
    [SerializeField] private GameObject notesBarLine;
    [SerializeField] private GameObject artLanes;
    [SerializeField] private GameObject centerLine;
    [SerializeField] private GameObject centerSubLine;
    [SerializeField] private PlayerCtrl player;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private Camera mainCamera;
    [SerializeField] private GameObject bossCard;
    [SerializeField] private GameObject bossCover;
    [SerializeField] private GameObject bossMask;
    [SerializeField] private GameObject fieldOutMask;
    [SerializeField] private RawImage jacket;
    [SerializeField] private RawImage jacketLeft;
    [SerializeField] private RawImage jacketCenter;
    [SerializeField] private RawImage jacketRight;
    [SerializeField] private RawImage jacketExtra;
    [SerializeField] private TextMeshProUGUI simulateText;
    [SerializeField] private TextMeshProUGUI simulateText1;
    [SerializeField] private TextMeshProUGUI simulateText2;
    [SerializeField] private AnimationCurve simulationTimingCurve;
    /// <summary>
    /// Public fields are serialized by Unity, so this curve is editable in the Inspector just like
    /// the private fields marked with SerializeField.
    /// </summary>
    public AnimationCurve testcurve;
    /// <summary>
    /// Unity does not serialize static fields, so this curve never appears in the Inspector and
    /// stays null until code assigns it.
    /// </summary>
    public static AnimationCurve puddingAnimatecurve;

    private Transform hiddenTransform;
    [SerializeField] private Transform notesTransform;
    [SerializeField] private TextMeshProUGUI textJudgeOffset;
    /// <summary>
    /// Static fields belong to the type rather than to a component, so they outlive any single
    /// GameCtrl object and keep their values across scene loads until the domain reloads.
    /// </summary>
    public static string textLevel;
    public static string textLevelPlus;
    /// <summary>
    /// These static lists start out null, so each one must be created before anything is added to
    /// it. A single list is shared by every GameCtrl instance.
    /// </summary>
    public static List<NoteControllerBase> existingNotes;
    public static List<NoteCtrlBullet> existingBullets;
    public static List<NoteCtrlLaser> existingLasers;
    public static List<NoteControllerBase> allNotes;
    public static List<NoteControllerBase> redNotes;
    public static List<NoteControllerBase> greenNotes;
    public static List<NoteControllerBase> blueNotes;
    public static List<NoteControllerBase> sideNotes;
    public static List<NoteCtrlBullet> allBullets;
    public static List<NoteCtrlLaser> allLasers;
    public static List<BarLineCtrl> allBarLines;
    public static List<NoteCtrlWarp> allWarpNotes;
    public static List<NoteCtrlShutter> allShutterNotes;
    public static Chart beatmap;
    public static GamePhase phase;
    /// <summary>
    /// Being public, this flag is serialized, so a value saved in the Inspector takes the place of
    /// the false initializer.
    /// </summary>
    public bool sceneChange = false;
    /// <summary>
    /// Fields without an initializer still default to 0f, which matches the explicitly zeroed
    /// timers below.
    /// </summary>
    float judgeTimer;
    float comboTimer = 0;
    float fadeTimer = 0;
    float scrollSpeed = 0;
    float stopTimer = 0;

    bool isPaused = false;
    bool isSkipping = false;
    bool isFinished = false;
    bool isAutoPlay = false;


    public static BestRecord bestRecord;
    public static PlayOptions options;
    float startTime = 0f;
    float endTime = 0f;
    /// <summary>
    /// This is public and serialized, so other classes can read it and the Inspector can override
    /// its 0 starting value.
    /// </summary>
    public float musicLastTime = 0f;
    float offsetTime = 0;
    /// <summary>
    /// None of these textures are serialized, so they hold whatever code last stored and keep it
    /// after this component is destroyed.
    /// </summary>
    public static Texture jacketTexture;
    public static Texture texturePlayer;
    public static Texture textureLeft;
    public static Texture textureCenter;
    public static Texture textureRight;
    public static Texture textureExtra;
    public static Texture textureBoss;
    public static Texture textureBackground;
    public static Texture texturePlate;
    /// <summary>
    /// This is null until a DOTween tween is stored here, so any call on it needs a null check
    /// first.
    /// </summary>
    Tweener panelTween;
}
