/*
 * Declares the state of a MonoBehaviour that ties many scene objects together. Most of it is
 * serialized references: sibling components, TextMeshPro labels, input fields, legacy uGUI
 * dropdowns, sliders and toggles, plus particle systems, materials, sprites, audio sources and
 * clips, all wired in the Unity Inspector instead of looked up at runtime. Beside these sit plain
 * private fields for runtime state: indexes, timers, a loader reference, sort label arrays and
 * boolean flags. None of them has an initializer, so each starts at its C# default of 0, false or
 * null. A few public static fields hold player identity values, shared through the type by every
 * instance and any other script. The Debug alias is needed because System.Diagnostics and
 * UnityEngine both define a Debug type, and an unqualified Debug would otherwise be ambiguous and
 * fail to compile.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;


public partial class SelectorCtrl : MonoBehaviour
{
    #region Script Object Define
    /// <summary>
    /// SerializeField lets Unity fill these private references from the Inspector; a slot left
    /// empty compares equal to null, so any use of it throws until the scene assigns it.
    /// </summary>
    [SerializeField] private KANGEKI kangeki;
    [SerializeField] private UserdataCtrl playerData;
    [SerializeField] private Setting setting;
    [SerializeField] private SelectLogger logger;
    [SerializeField] private KeyConfig keyConfig;
    [SerializeField] private InputCtrl inputCtrl;
    [SerializeField] private LeverLimitSetting leverLimitSetting;
    [SerializeField] private NotesSoundManager notesSounds;
    [SerializeField] private HoverMessageCtrl hmc;
    /// <summary>
    /// Unlike its neighbours this reference is public, so other scripts can read or replace it; the
    /// attribute is redundant for Unity, which serializes public fields anyway.
    /// </summary>
    [SerializeField] public SampleManager samples;
    [SerializeField] private PlayerCard playerCard;
    [SerializeField] private TrophyCtrl trophyCtrl;
    [SerializeField] private BestRecordUI bestRecordUI;
    [SerializeField] private SceneCtrl sceneCtrl;
    #endregion

    #region ScreenTestItems
    /// <summary>
    /// A serialized List is created by Unity when the object loads, so it is empty rather than null
    /// if nothing is assigned in the Inspector.
    /// </summary>
    [SerializeField] private List<ScrollRect> scrollRects;
    /// <summary>
    /// Five scroller components, one for each text that may overflow; they are kept separate from
    /// the plain TextMeshProUGUI labels declared after them.
    /// </summary>
    [SerializeField] private TextMeshProInfiniteScroller scrollTMPGenre;
    [SerializeField] private TextMeshProInfiniteScroller scrollTMPTitle;
    [SerializeField] private TextMeshProInfiniteScroller scrollTMPArtist;
    [SerializeField] private TextMeshProInfiniteScroller scrollTMPDesigner;
    [SerializeField] private TextMeshProInfiniteScroller scrollTMPScoreTitle;
    /// <summary>
    /// Display labels; each holds only the text it is given, so every value shown must be written
    /// here explicitly after a data change.
    /// </summary>
    [SerializeField] private TextMeshProUGUI textTitle;
    [SerializeField] private TextMeshProUGUI textArtist;
    [SerializeField] private TextMeshProUGUI textGenre;
    [SerializeField] private TextMeshProUGUI textMinBpm;
    [SerializeField] private TextMeshProUGUI textLevel;
    [SerializeField] private TextMeshProUGUI textLevelPlus;
    [SerializeField] private TextMeshProUGUI textScoreTitle;
    [SerializeField] private TextMeshProUGUI textDesigner;
    [SerializeField] private TextMeshProUGUI textMaxcombo;
    [SerializeField] private TextMeshProUGUI textMacaron;
    [SerializeField] private TextMeshProUGUI textMacalong;
    [SerializeField] private TextMeshProUGUI textPudding;
    [SerializeField] private TextMeshProUGUI textFlick;
    [SerializeField] private TextMeshProUGUI textTapioca;
    [SerializeField] private TextMeshProUGUI textLaser;
    [SerializeField] private TextMeshProUGUI textEvents;
    [SerializeField] private TextMeshProUGUI textAudioLength;
    [SerializeField] private TextMeshProUGUI textHiSpeed;
    [SerializeField] private TextMeshProUGUI textWhiteSpeed;
    [SerializeField] private TextMeshProUGUI textGreenSpeed;
    [SerializeField] private TextMeshProUGUI textBossName;
    [SerializeField] private TextMeshProUGUI textBossLv;
    [SerializeField] private TextMeshProUGUI textGP;
    [SerializeField] private TextMeshProUGUI textBoost;
    [SerializeField] private TextMeshProUGUI textPlayerTitle;
    /// <summary>
    /// Running-total labels; like the others they start with whatever text the scene saved until
    /// code overwrites them.
    /// </summary>
    [SerializeField] private TextMeshProUGUI textTotalMoney;
    [SerializeField] private TextMeshProUGUI textTotalJewel;
    [SerializeField] private TextMeshProUGUI textTotalIntimacy;
    [SerializeField] private TextMeshProUGUI textTotalBMS;
    [SerializeField] private TextMeshProUGUI textTotalCard;
    [SerializeField] private TextMeshProUGUI textTotalTrack;
    [SerializeField] private TextMeshProUGUI textTotalGP;
    [SerializeField] private TextMeshProUGUI textTotalYen;
    [SerializeField] private TextMeshProUGUI textTotalTimeEdit;
    [SerializeField] private TextMeshProUGUI textTotalTimeSelect;
    [SerializeField] private TextMeshProUGUI textTotalTimePlay;
    [SerializeField] private TextMeshProUGUI textTotalTimeAll;
    [SerializeField] private TextMeshProUGUI textTotalRed1;
    [SerializeField] private TextMeshProUGUI textTotalRed2;
    [SerializeField] private TextMeshProUGUI textTotalGreen1;
    [SerializeField] private TextMeshProUGUI textTotalGreen2;
    [SerializeField] private TextMeshProUGUI textTotalBlue1;
    [SerializeField] private TextMeshProUGUI textTotalBlue2;
    [SerializeField] private TextMeshProUGUI textTotalSide1;
    [SerializeField] private TextMeshProUGUI textTotalSide2;
    [SerializeField] private TextMeshProUGUI textTotalLever;
    [SerializeField] private TextMeshProUGUI textTotalPKangeki;
    [SerializeField] private TextMeshProUGUI textTotalKangeki;
    [SerializeField] private TextMeshProUGUI textTotalGeki;
    [SerializeField] private TextMeshProUGUI textTotalHit;
    [SerializeField] private TextMeshProUGUI textTotalMiss;
    [SerializeField] private TextMeshProUGUI textTotalPudding;
    [SerializeField] private TextMeshProUGUI textTotalDodge;
    [SerializeField] private TextMeshProUGUI textTotalGraze;
    [SerializeField] private TextMeshProUGUI textTotalDamage;
    [SerializeField] private TextMeshProUGUI textTotalMacaron;
    [SerializeField] private TextMeshProUGUI textTotalDefeat;
    [SerializeField] private TextMeshProUGUI textTotalPScore;
    [SerializeField] private TextMeshProUGUI textVersion;
    /// <summary>
    /// TMP_InputField.text is never null, so an untouched field yields an empty string rather than
    /// null.
    /// </summary>
    [SerializeField] private TMP_InputField ifPlayerName;
    [SerializeField] private TMP_InputField ifPlayerTitle;
    [SerializeField] private TMP_InputField ifPlayerBP;
    [SerializeField] private TMP_InputField ifPlayerRating;
    /// <summary>
    /// These are the legacy UnityEngine.UI.Dropdown, not TMP_Dropdown; value is the zero-based
    /// index of the chosen option, so option order in the Inspector decides what each number means.
    /// </summary>
    [SerializeField] private Dropdown ddTitleGrade;
    [SerializeField] private Dropdown ddTitleColor;
    [SerializeField] private Dropdown ddTitleFontMaterial;
    /// <summary>
    /// A Slider clamps value to the minValue..maxValue range set on the component; with
    /// wholeNumbers on, 0.6 becomes 1.
    /// </summary>
    [SerializeField] private Slider titleFontLightnessSlider;
    /// <summary>
    /// Text label paired with the slider above it; the slider does not update it by itself.
    /// </summary>
    [SerializeField] private TextMeshProUGUI titleFontLightnessValue;
    [SerializeField] private RawImage faceRival;
    [SerializeField] private Image rivalAttrIcon;
    [SerializeField] private Image rivalAttrBase;
    [SerializeField] private Image stickDuration;
    [SerializeField] private Image stickBPM;
    [SerializeField] private Image stickMaxcombo;
    [SerializeField] private Image stickMacaron;
    [SerializeField] private Image stickMacalong;
    [SerializeField] private Image stickPudding;
    [SerializeField] private Image stickFlick;
    [SerializeField] private Image stickTapioca;
    [SerializeField] private Image stickLaser;
    [SerializeField] private Image stickEvent;
    [SerializeField] private Image bossAttrBack;
    [SerializeField] private Image propMacaronBody;
    [SerializeField] private Image propMacalongOnBody;
    [SerializeField] private Image propMacalongTrail;
    [SerializeField] private Image propMacalongOffBody;
    [SerializeField] private GameObject previewNote;
    [SerializeField] private ScrollRect srMusicList;
    [SerializeField] private GameObject musicList;
    [SerializeField] private GameObject musicListContent;
    [SerializeField] private Dropdown ddMainSort;
    [SerializeField] private Dropdown ddSubSort;
    [SerializeField] private GameObject mainSortArrow;
    [SerializeField] private GameObject subSortArrow;
    [SerializeField] private GameObject cardList;
    [SerializeField] private GameObject cardListContent;
    /// <summary>
    /// A serialized array has its length fixed by the Inspector, so loops over it cover exactly the
    /// slots wired in the scene.
    /// </summary>
    [SerializeField] private DeckingCard[] deckingCards;
    /// <summary>
    /// Volume and option sliders; each reports a float within its own Inspector range, so one value
    /// can map differently on two sliders.
    /// </summary>
    [SerializeField] private Slider speedSlider;
    [SerializeField] private Slider allPushSlider;
    [SerializeField] private Slider random3laneSlider;
    [SerializeField] private Slider masterVolumeSlider;
    [SerializeField] private Slider masterVolumeSliderFront;
    [SerializeField] private Slider bgmVolumeSlider;
    [SerializeField] private Slider seVolumeSlider;
    [SerializeField] private Slider noteVolumeSlider;
    [SerializeField] private Slider sideVolumeSlider;
    [SerializeField] private Slider holdVolumeSlider;
    [SerializeField] private Slider holdEndVolumeSlider;
    [SerializeField] private Slider flickVolumeSlider;
    [SerializeField] private Slider puddingVolumeSlider;
    [SerializeField] private Slider tapiocaVolumeSlider;
    [SerializeField] private Slider laserVolumeSlider;
    [SerializeField] private Slider allHormingSlider;
    [SerializeField] private Slider playerMouseSensitivitySlider;
    [SerializeField] private Slider noteSoundPanSlider;

    /// <summary>
    /// Legacy dropdowns again; names are used as they stand, and a value past the last option index
    /// is clamped by the component.
    /// </summary>
    [SerializeField] private Dropdown clipTempleteDD;
    [SerializeField] private Dropdown pitchDD;
    [SerializeField] private Dropdown fieldLightnessDD;
    [SerializeField] private Dropdown laneLightnessDD;
    [SerializeField] private Dropdown judgeScaleDD;
    [SerializeField] private Dropdown judgePositionDD;
    [SerializeField] private Dropdown playerControlDD;
    [SerializeField] private Dropdown rivalControlDD;
    [SerializeField] private Dropdown noteSoundDD;
    [SerializeField] private Dropdown gaugeDD;
    [SerializeField] private Dropdown bombExRingDD;

    /// <summary>
    /// Materials assigned in the scene; swapping one onto a TextMeshPro label changes its look,
    /// while editing the shared asset would change every label that uses it.
    /// </summary>
    [SerializeField] private Material materialClass0;
    [SerializeField] private Material materialClass1;
    [SerializeField] private Material materialClass2;
    [SerializeField] private Material materialRating0;
    [SerializeField] private Material materialRating1;
    [SerializeField] private Material materialRating2;
    [SerializeField] private Material materialMOGASSS;
    /// <summary>
    /// Array of materials whose length, like deckingCards, comes from the Inspector; reading an
    /// index past it throws IndexOutOfRangeException.
    /// </summary>
    [SerializeField] private Material[] titleGradeMaterials;

    /// <summary>
    /// Written with the full namespace because the file has no using directive for the Modern UI
    /// Pack.
    /// </summary>
    [SerializeField] private Michsky.UI.ModernUIPack.HorizontalSelector selConfig;
    [SerializeField] private Michsky.UI.ModernUIPack.WindowManager winConfig;
    [SerializeField] private RectTransform backPanel;
    [SerializeField] private Image scoreNamePanel;
    [SerializeField] private Image musicBackFrame;
    [SerializeField] private Image musicBackPanel;
    [SerializeField] private Image jacketBackPanel;
    /// <summary>
    /// Flash effect objects; a ParticleSystem emits only while playing, and its particles stay in
    /// the scene until their lifetime ends.
    /// </summary>
    [SerializeField] private Image flashPanel;
    [SerializeField] private ParticleSystem flashParticleUp;
    [SerializeField] private ParticleSystem flashParticleDown;
    [SerializeField] private ParticleSystem flashParticleLeft;
    [SerializeField] private ParticleSystem flashParticleRight;
    [SerializeField] private ParticleSystem flashParticleStar;
    /// <summary>
    /// Two RectTransform and RawImage pairs, alpha and beta, kept as separate fields so each pair
    /// can be moved or textured on its own.
    /// </summary>
    [SerializeField] private RectTransform rtJacketBodyAlpha;
    [SerializeField] private RectTransform rtJacketBodyBeta;
    [SerializeField] private RawImage jacketBodyAlpha;
    [SerializeField] private RawImage jacketBodyBeta;

    /// <summary>
    /// ontrollerWindow is used exactly as named; renaming a serialized field drops its Inspector
    /// wiring unless FormerlySerializedAs is added.
    /// </summary>
    [SerializeField] private GameObject configPanel;
    [SerializeField] private GameObject ontrollerWindow;
    /// <summary>
    /// Toggles expose isOn; setting it from code raises onValueChanged, so listeners fire both for
    /// user clicks and for programmatic restores.
    /// </summary>
    [SerializeField] private Toggle toggleAdjustHispeed;
    [SerializeField] private Toggle toggleHelp;
    [SerializeField] private Toggle toggleUseOntroller;
    [SerializeField] private Toggle toggleMirror;
    [SerializeField] private Toggle toggleCross;
    [SerializeField] private Toggle toggleMacaron;
    [SerializeField] private Toggle toggleSide;
    [SerializeField] private Toggle toggleFlick;
    [SerializeField] private Toggle togglePudding;
    [SerializeField] private Toggle togglePuddingLevel;
    [SerializeField] private Toggle toggleTapioca;
    [SerializeField] private Toggle toggleTapiLevel;
    [SerializeField] private Toggle toggleColor;
    [SerializeField] private Toggle toggleRotation;
    [SerializeField] private Toggle toggleScale;
    [SerializeField] private Toggle toggleSpeed;
    [SerializeField] private Toggle toggleColorful;
    [SerializeField] private Toggle toggleAllEX;
    [SerializeField] private Toggle toggleAllNotEX;
    [SerializeField] private Toggle toggleAllFlower;
    [SerializeField] private Toggle toggleSimulate;
    [SerializeField] private Toggle togglePScore;
    [SerializeField] private Toggle toggleFieldoutEffect;
    [SerializeField] private Toggle toggleSideNoticeLine;
    [SerializeField] private Toggle togglePlayerCard;
    [SerializeField] private Toggle toggleSaveBestRecord;
    [SerializeField] private Toggle toggleZombie;
    [SerializeField] private Toggle toggleDistinguishSide;
    [SerializeField] private Toggle toggleRealMacaron;
    [SerializeField] private Toggle toggleAutoMacaron;
    [SerializeField] private Toggle toggleAutoSide;
    [SerializeField] private Toggle toggleAutoFlick;
    [SerializeField] private Toggle toggleAutoPudding;
    [SerializeField] private Toggle toggleInvincible;
    [SerializeField] private Toggle toggleAllHorming;
    /// <summary>
    /// These later toggles follow the same rule: each is a distinct scene object with no grouping
    /// shown here, so any mutual exclusion must come from a ToggleGroup or from code.
    /// </summary>
    [SerializeField] private Toggle toggleCenterLine;
    [SerializeField] private Toggle toggleOverCombo;
    [SerializeField] private Toggle toggleJCombo;
    [SerializeField] private Toggle toggleJComboColor;
    [SerializeField] private Toggle toggleJComboFull;
    [SerializeField] private Toggle toggleJPudding;
    [SerializeField] private Toggle toggleJPuddingCount;
    [SerializeField] private Toggle toggleJPuddingFull;
    [SerializeField] private Toggle toggleJKok;
    [SerializeField] private Toggle toggleJKangeki;
    [SerializeField] private Toggle toggleJGeki;
    [SerializeField] private Toggle toggleJFastLate;
    [SerializeField] private Toggle toggleJPRate;

    [SerializeField] private GameObject clipsPanel;
    [SerializeField] private GameObject clipToggleParent;
    /// <summary>
    /// Not serialized, so Unity does not create this list; it stays null until code assigns it, and
    /// calling Add or Count first throws.
    /// </summary>
    private List<ChooseClipToggle> clipToggles;
    [SerializeField] private Toggle testToggle;
    /// <summary>
    /// Labels for the sound clip assigned to each note or event type; each shows only the text it
    /// was last given.
    /// </summary>
    [SerializeField] private TextMeshProUGUI currentClipTarget;
    [SerializeField] private TextMeshProUGUI currentClip;
    [SerializeField] private TextMeshProUGUI tmpClipMacaron;
    [SerializeField] private TextMeshProUGUI tmpClipMacaronGeki;
    [SerializeField] private TextMeshProUGUI tmpClipMacaronEX;
    [SerializeField] private TextMeshProUGUI tmpClipHold;
    [SerializeField] private TextMeshProUGUI tmpClipHoldEnd;
    [SerializeField] private TextMeshProUGUI tmpClipLeft;
    [SerializeField] private TextMeshProUGUI tmpClipLeftEX;
    [SerializeField] private TextMeshProUGUI tmpClipRight;
    [SerializeField] private TextMeshProUGUI tmpClipRightEX;
    [SerializeField] private TextMeshProUGUI tmpClipLFlick;
    [SerializeField] private TextMeshProUGUI tmpClipRFlick;
    [SerializeField] private TextMeshProUGUI tmpClipPudding;
    [SerializeField] private TextMeshProUGUI tmpClipDodge;
    [SerializeField] private TextMeshProUGUI tmpClipGraze;
    [SerializeField] private TextMeshProUGUI tmpClipDamage;
    [SerializeField] private TextMeshProUGUI tmpClipLaser;
    [SerializeField] private TextMeshProUGUI tmpClipTick;
    [SerializeField] private GameObject recordPanel;
    [SerializeField] private RawImage recordJacket;
    [SerializeField] private GameObject frontBestRecordCover;
    /// <summary>
    /// Record display widgets; RecordContent, TRank and ODRank are scene components that must all
    /// be wired in the Inspector.
    /// </summary>
    [SerializeField] private RecordContent rcTScore;
    [SerializeField] private RecordContent rcBScore;
    [SerializeField] private RecordContent rcPRate;
    [SerializeField] private RecordContent rcOD;
    [SerializeField] private TextMeshProUGUI brPlay;
    [SerializeField] private TextMeshProUGUI brDate;
    [SerializeField] private TRank brTRank;
    [SerializeField] private ODRank brODRank;

    /// <summary>
    /// Effect objects for a click; the camera reference is a separate Camera that the scene must
    /// supply.
    /// </summary>
    [SerializeField] private ParticleSystem psClick;
    [SerializeField] private BombCtrl bombClick;
    [SerializeField] private Camera cameraEffect;
    [SerializeField] private GameObject flyingMacaronParent;
    [SerializeField] private GameObject flyingMacaron;
    /// <summary>
    /// Private counter with no initializer, so it starts at 0 when the component is created.
    /// </summary>
    private int flyingMacaronCount;

    /// <summary>
    /// Icon sprites; assigning one to an Image.sprite swaps the picture without changing the
    /// Image's size or colour.
    /// </summary>
    [SerializeField] private Sprite iconFire;
    [SerializeField] private Sprite iconAqua;
    [SerializeField] private Sprite iconLeaf;
    [SerializeField] private Sprite iconStar;
    [SerializeField] private Sprite iconAttack;
    [SerializeField] private Sprite iconBoost;
    [SerializeField] private Sprite iconGuard;

    /// <summary>
    /// Single fade component reference; if it is left unassigned, any use throws.
    /// </summary>
    [SerializeField] private Fade fade;

    [SerializeField] private GameObject errorPanel;
    [SerializeField] private TextMeshProUGUI errorLog;
    [SerializeField] private TextMeshProUGUI errorLog2;
    /// <summary>
    /// Defaults to a zero Color, which is fully transparent black, until code assigns a real
    /// colour.
    /// </summary>
    private Color errorColor;

    /// <summary>
    /// Three AudioSources with separate roles; PlayOneShot on one does not stop a clip already
    /// playing on another.
    /// </summary>
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioSource holdSource;
    [SerializeField] private AudioSource previewSource;
    /// <summary>
    /// Null until code sets it; comparing it with another path while it is null gives false for any
    /// non-null path.
    /// </summary>
    private string previewPath;
    /// <summary>
    /// Sound-effect clips assigned in the Inspector; a missing clip leaves that slot null.
    /// </summary>
    [SerializeField] private AudioClip seKey;
    [SerializeField] private AudioClip seSuccess;
    [SerializeField] private AudioClip seDefeat;
    [SerializeField] private AudioClip seOptionOpen;
    [SerializeField] private AudioClip seOptionClose;
    [SerializeField] private AudioClip seDecide;
    [SerializeField] private AudioClip seSelect;
    [SerializeField] private AudioClip seStar;
    [SerializeField] private AudioClip seApply1;
    #endregion

    /// <summary>
    /// Static fields belong to the type, not to the component; Unity does not serialize them, they
    /// survive scene loads for the life of the process, and they start as null or 0.
    /// </summary>
    public static string playerName;
    public static string playerTitle;
    public static int playerTitleGrade;
    public static string playerRating;
    public static int playerBattlePoint;

    /// <summary>
    /// Runtime-only state below: none of these private fields is serialized, so it resets to its
    /// default each time the component is created.
    /// </summary>
    private PlayOptions playOptions;
    /// <summary>
    /// readonly allows assignment only in an initializer or a constructor; with neither, it keeps
    /// the default 0.
    /// </summary>
    private readonly int fixedCount;

    /// <summary>
    /// Holds a loader reference, null until assigned, alongside a flag that starts false.
    /// </summary>
    private KNGKLoader loader;
    private bool isLoaded;

    /// <summary>
    /// Float timer starting at 0f; Unity does not advance it, so it changes only when code adds to
    /// it.
    /// </summary>
    private float previewTimer;

    /// <summary>
    /// Index fields start at 0; indexing an empty collection with 0 would still throw, so they are
    /// only usable as indexes while the collection has items.
    /// </summary>
    private int currentIndex;
    private int currentDifficulty;
    private float scrollTimer;
    private bool isScrolling;
    /// <summary>
    /// Plain int with no range enforced by the type; its default 0 is a third state alongside any
    /// positive or negative value.
    /// </summary>
    private int scrollDirection;
    /// <summary>
    /// Public fields on a MonoBehaviour are serialized, so this flag appears in the Inspector and a
    /// saved value there replaces the false default when the scene loads.
    /// </summary>
    public bool inputing;
    /// <summary>
    /// Private bool flags, all false at creation; nothing in these declarations keeps two of them
    /// from being true at once.
    /// </summary>
    private bool isConfigOpen;
    private bool isCardListOpen;
    private bool isRecordOpen;
    private bool isClipsOpen;
    private bool isDecided;
    private bool isTransitioning;
    private bool isInitialized;
    /// <summary>
    /// Label arrays are null until assigned, so reading Length or an element before then throws.
    /// </summary>
    private string[] mainSortLabels;
    private string[] subSortLabels;
}
