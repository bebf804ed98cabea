/*
 * Tracks one play's score, combo, gauge HP and deck-driven damage against a cat and a boss,
 * keeping most of that state in public static fields. Init resets the state and precomputes
 * per-note score shares, weighted note totals and card attack, guard and heal coefficients from
 * cardProps, GameCtrl.options and the chart, so it must run before any handler. While
 * GameCtrl.phase is Play, OnHit, GetPudding, LossPudding, OnDamage, OnDodge, OnGraze and OnMiss
 * update the totals and raise the updated and shakeApple flags. LateUpdate consumes those flags,
 * fires combo milestones and records up to 100 life and judgment samples. MusicEnd and AddZScore
 * settle awards, rounding remainders, end-of-song slash damage and item rewards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スコア計測を行うクラス
/// </summary>
public class Scorer : MonoBehaviour {

  /// <summary>
  /// Declaration order matters: OnHit compares ranks with &lt; and &gt;, so KoK ranks best and Miss
  /// worst, and Miss also serves as the "nothing judged yet" value.
  /// </summary>
  public enum JudgeRank {
    KoK,
    Kangeki,
    Geki,
    Hit,
    Miss
  }

  /// <summary>
  /// Scene keys for GetAtk, GetGardValues, AttackEnable and the boost helpers: CAT is used before
  /// the boss phase, FIRST for the boss phase and LAST once OD time starts, as UpdateSPAtk and the
  /// deck-text calls show.
  /// </summary>
  private const string CAT = "CAT";
  private const string FIRST = "FIRST";
  private const string LAST = "LAST";

  [SerializeField] private UICtrl uiCtrl;
  [SerializeField] private GameCtrl gameCtrl;
  [SerializeField] private PlayerCtrl playerCtrl;
  /// <summary>
  /// A pool of judgment popups that CallJudgeText walks round-robin, skipping a slot that is still
  /// tweening.
  /// </summary>
  [SerializeField] private JudgeText[] judgeTexts;
  [SerializeField] private JudgeText overComboAlpha;
  [SerializeField] private JudgeText overComboBeta;
  [SerializeField] private BossCtrl bossCtrl;
  [SerializeField] private NoteSoundCtrl noteSoundCtrl;
  [SerializeField] private GameObject laneBomb;
  [SerializeField] private ParticleSystem lightLBomb;
  [SerializeField] private ParticleSystem lightRBomb;
  /// <summary>
  /// OnHit advances the flick index before using it and wraps after 4, so each of these arrays
  /// needs at least five entries.
  /// </summary>
  [SerializeField] private BombFlickCtrl[] flickRightBomb;
  [SerializeField] private BombFlickCtrl[] flickLeftBomb;
  [SerializeField] private BombPuddingCtrl puddingBomb;
  [SerializeField] private Slider judgeSlider;
  [SerializeField] private TextMeshProUGUI judgeValue;
  [SerializeField] private TextMeshProUGUI judgeMs;

  /// <summary>
  /// One bomb per lane index, created from laneBomb in Init; OnHit plays bombs[lane] for lanes in
  /// the LANE_LEFT..LANE_RIGHT range.
  /// </summary>
  private BombCtrl[] bombs = new BombCtrl[26];

  /// <summary>
  /// UI更新フラグ
  /// </summary>
  public static bool updated = false;

  /// <summary>
  /// Set at the end of each scoring OnHit; LateUpdate calls UpdateApples once and clears it, so
  /// several hits in one frame shake the apples only once.
  /// </summary>
  public static bool shakeApple = false;

  /// <summary>
  /// 最高獲得スコア
  /// </summary>
  public static readonly float maxScore = (float)KANGEKI.TOTAL_BASE_SCORE;

  /// <summary>
  /// 最高獲得プリンスコア：計算で使う
  /// </summary>
  public static readonly float maxScorePudding = (float)KANGEKI.TOTAL_PUDDING_SCORE;

  /// <summary>
  /// Raw points per judgment summed into iScore; iMaxScore is totalCombo times the Knockout entry.
  /// Only these five keys exist, so any other JudgeType passed to OnHit would throw on lookup.
  /// </summary>
  private static readonly Dictionary<JudgeType, int> SCORE_VALUE = new Dictionary<JudgeType, int>() {
    {JudgeType.Knockout, 100},
    {JudgeType.Kangeki, 100},
    {JudgeType.Geki, 90},
    {JudgeType.Hit, 60},
    {JudgeType.Miss, 0}
  };

  /// <summary>
  /// Fraction of totalEach that a judgment adds to toScore; for example, a Geki with totalEach 3
  /// adds 2.7.
  /// </summary>
  private static readonly Dictionary<JudgeType, float> SCORE_PERSENT = new Dictionary<JudgeType, float>() {
    {JudgeType.Knockout, 1.0f},
    {JudgeType.Kangeki, 1.0f},
    {JudgeType.Geki, 0.9f},
    {JudgeType.Hit, 0.6f},
    {JudgeType.Miss, 0.0f}
  };

  /// <summary>
  /// Multiplies the per-note attack coefficient in OnHit; unlike SCORE_PERSENT, a Hit keeps only
  /// 0.2 of the damage.
  /// </summary>
  private static readonly Dictionary<JudgeType, float> SCORE_PERSENT_TAPIOCA = new Dictionary<JudgeType, float>() {
    {JudgeType.Knockout, 1.0f},
    {JudgeType.Kangeki, 1.0f},
    {JudgeType.Geki, 0.9f},
    {JudgeType.Hit, 0.2f},
    {JudgeType.Miss, 0.0f}
  };

  /// <summary>
  /// Performance points: pScore gains the judged entry and pMaxScore gains the Knockout entry (3)
  /// per note. Puddings use the Kangeki entry (2) for both.
  /// </summary>
  private static readonly Dictionary<JudgeType, int> SCORE_VALUE_PUDDING = new Dictionary<JudgeType, int>() {
    {JudgeType.Knockout, 3},
    {JudgeType.Kangeki, 2},
    {JudgeType.Geki, 1},
    {JudgeType.Hit, 0},
    {JudgeType.Miss, 0}
  };

  /// <summary>
  /// 現在の得点を表現するスコア
  /// </summary>
  public static float tScore;

  /// <summary>
  /// 現在の得点を演算するスコア
  /// </summary>
  public static float toScore;

  /// <summary>
  /// Sum of SCORE_VALUE for non-zombie hits; CallTScore divides it by iMaxScore to scale the base
  /// part of tScore.
  /// </summary>
  public static int iScore;

  public static int iMaxScore;

  /// <summary>
  /// Gains 100 per collected pudding, so dividing by iMaxPudding (100 per pudding) gives the
  /// collected fraction.
  /// </summary>
  public static int iPudding;

  public static int iMaxPudding;

  /// <summary>
  /// Accumulates level times KANGEKI.DAMAGE_SCORE per damage and is added unscaled to tScore in
  /// CallTScore.
  /// </summary>
  public static int iDamage;

  /// <summary>
  /// Sum of the ceiling of each hit's three card contributions; the three fields below keep the
  /// unrounded per-card parts.
  /// </summary>
  public static float bScore;

  public static float bScoreLeft;

  public static float bScoreCenter;

  public static float bScoreRight;

  /// <summary>
  /// 現在のパフォーマンススコア
  /// </summary>
  public static int pScore;

  /// <summary>
  /// 現在の最大パフォーマンススコア
  /// </summary>
  public static int pMaxScore;

  /// <summary>
  /// 現在のコンボ数
  /// </summary>
  public static int combo;

  /// <summary>
  /// 最大コンボ数
  /// </summary>
  public static int maxCombo;

  /// <summary>
  /// トータル譜面コンボ数
  /// </summary>
  public static int totalCombo;

  /// <summary>
  /// True only when the matching assist option is on and the chart has nothing that assist would
  /// affect; MusicEnd and the permitted flag treat that assist as harmless.
  /// </summary>
  public static bool noMacaron;

  public static bool noSide;

  public static bool noPudding;

  public static bool noFlick;

  public static bool noTapioca;

  /// <summary>
  /// Recomputed at the end of Init: false if any enabled assist has something to affect in this
  /// chart.
  /// </summary>
  public static bool permitted;

  public static int totalSide;

  /// <summary>
  /// 次にコンボ演出を出すコンボ数
  /// </summary>
  public static int overCombo;

  /// <summary>
  /// 全体のプリン数
  /// </summary>
  public static int totalPudding;

  /// <summary>
  /// 全体のタピオカ数
  /// </summary>
  public static int totalTapioca;

  /// <summary>
  /// 全体のレーザー数
  /// </summary>
  public static int totalLaser;

  /// <summary>
  /// 記録で使う全体のパフォーマンススコア
  /// </summary>
  public static int totalPScore;

  /// <summary>
  /// Per-note and per-pudding shares of maxScore and maxScorePudding, with the integer remainders
  /// AddZScore adds at the end, so toScore reaches the floored maximum after a perfect run.
  /// </summary>
  private static int totalEach;
  private static int totalRound;
  private static int totalEachPudding;
  private static int totalRoundPudding;

  /// <summary>
  /// Set by PlayerLose when the player's Zombie option is on; afterwards handlers still count
  /// judgments but skip scoring and pin HP at 0.
  /// </summary>
  public static bool isZombie;

  /// <summary>
  /// These three gauge flags come from GameCtrl.options.Gauge.Id ranges in Init and change how
  /// OnHit, OnDamage and LossPudding move HP.
  /// </summary>
  public bool isHardGauge;

  public bool isFlareGauge;

  public bool isCountGauge;

  /// <summary>
  /// Reset in Init; MusicEnd sets only the entry of the gauge that was played, and only when the
  /// run qualified.
  /// </summary>
  public static Dictionary<int, bool> gaugeResult = new Dictionary<int, bool>() {
    { StageSettings.IdConstants.Id100, false},
    { StageSettings.IdConstants.Id101, false},
    { StageSettings.IdConstants.Id102, false},
    { StageSettings.IdConstants.Id103, false},
    { StageSettings.IdConstants.Id201, false},
    { StageSettings.IdConstants.Id205, false},
    { StageSettings.IdConstants.Id209, false},
    { StageSettings.IdConstants.Id220, false},
    { StageSettings.IdConstants.Id300, false},
    { StageSettings.IdConstants.Id301, false},
    { StageSettings.IdConstants.Id302, false},
    { StageSettings.IdConstants.Id400, false},
  };

  public BossInfo bossProp;

  /// <summary>
  /// Static copies of the three deck cards, filled at the end of Init.
  /// </summary>
  public static CardData[] stCardProps = new CardData[3];

  /// <summary>
  /// Exactly three cards are expected; indexes 0, 1 and 2 feed the left, center and right damage
  /// columns and the leftAtkSP, centerAtkSP and rightAtkSP multipliers.
  /// </summary>
  public CardData[] cardProps = new CardData[3];

  /// <summary>
  /// プレイヤーの現HP
  /// </summary>
  public static float playerHp = 10000f;

  /// <summary>
  /// プレイヤーの最大HP
  /// </summary>
  public static float playerMaxHp = 10000f;

  /// <summary>
  /// Raised by 10000 per Hp100 call; GetPudding adds it when growing playerMaxHp and raises the
  /// 20000 cap by the same amount.
  /// </summary>
  public static float extraMaxHp = 0f;

  /// <summary>
  /// HP of the current cat; OnHit carries damage beyond it into the next cat.
  /// </summary>
  public static float catHp = 100000f;

  public static float bossHp = 100000f;

  /// <summary>
  /// Accumulates the HP of each defeated cat.
  /// </summary>
  public static float catHpBuff = 0f;

  public static float bossHpBuff = 0f;

  /// <summary>
  /// Running damage against the current cat and the boss; bossDamage keeps growing past bossHp and
  /// drives the OD percentage.
  /// </summary>
  public static float catDamage = 0f;

  public static float bossDamage = 0f;

  /// <summary>
  /// HP the next cat will have, fetched from bossProp.CatHP as each cat falls.
  /// </summary>
  public static float catNextHp = 100000f;

  public static int catDefeat = 0;

  /// <summary>
  /// BOSSを何回倒したか
  /// </summary>
  public static int bossDefeat = 0;

  /// <summary>
  /// moneyCount and jewelCount count drops, while gotMoney and gotJewel hold the amounts awarded.
  /// </summary>
  public static int moneyCount = 0;

  public static int jewelCount = 0;

  public static int gotMoney = 0;

  public static int gotJewel = 0;

  /// <summary>
  /// Sum of the deck's jewelBonus values, added to gotJewel by AddZScore.
  /// </summary>
  public static int totalBonus = 0;

  /// <summary>
  /// Per-category accuracy: each non-zombie hit adds 100, 90, 60 or 0 to a Count and 100 to the
  /// matching Max.
  /// </summary>
  public static int jtMacaronCount = 0;
  public static int jtMacaronMax = 0;
  public static int jtMacaronHoldCount = 0;
  public static int jtMacaronHoldMax = 0;
  public static int jtSideCount = 0;
  public static int jtSideMax = 0;
  public static int jtSideHoldCount = 0;
  public static int jtSideHoldMax = 0;
  public static int jtFlickCount = 0;
  public static int jtFlickMax = 0;
  /// <summary>
  /// Counts non-trail, non-side hits on lanes below 31 whose JudgeType is at or before Kangeki in
  /// enum order.
  /// </summary>
  public static int kangekiMacaron = 0;

  /// <summary>
  /// 回復する速さ
  /// </summary>
  public static float healRatio = 1.0f;

  /// <summary>
  /// Per-card attack multipliers from CalcSPAtk, written as 1 plus a percentage; 1 means no special
  /// bonus.
  /// </summary>
  public static float leftAtkSP = 1.0f;

  public static float centerAtkSP = 1.0f;

  public static float rightAtkSP = 1.0f;

  /// <summary>
  /// These flags decide which events trigger UpdateSPAtk: trust once in Init, graze in OnGraze, and
  /// the HP-based skill whenever HP changes.
  /// </summary>
  private bool hasGrazeSkill;
  private bool hasAttackSkill;
  private bool hasHpSkill;

  /// <summary>
  /// Slash sub-skill values per card; a nonzero sum enables the slash damage in AddZScore.
  /// </summary>
  public static int[] slashValues = new int[3];

  /// <summary>
  /// Difficulty- and level-based scale for bScore contributions, from GetBScoreCoe.
  /// </summary>
  private float scoreCoe;

  /// <summary>
  /// ボスが出現するタイミング
  /// </summary>
  public float bossTiming;
  /// <summary>
  /// Weighted note count before bossTiming, which also sizes the cats through bossProp.CatHP.
  /// </summary>
  private int notesComboAmount = 0;

  /// <summary>
  /// Weighted note count at or after bossTiming, used to size the boss HP, the OD percentage and
  /// the slash damage.
  /// </summary>
  public static int totalBoss;

  /// <summary>
  /// Divisor that spreads each card's attack, times scoreCoe, across every weighted note of the
  /// chart.
  /// </summary>
  private int totalRoundBossCount = 0;

  /// <summary>
  /// 攻略度％
  /// </summary>
  public static float totalOD = 0.0f;

  /// <summary>
  /// 全P撃
  /// </summary>
  public static bool allPKangeki = false;

  /// <summary>
  /// 全撃
  /// </summary>
  public static bool allKangeki = false;

  /// <summary>
  /// 全激
  /// </summary>
  public static bool allGeki = false;

  /// <summary>
  /// FULLCOMBO
  /// </summary>
  public static bool fullCombo = false;

  /// <summary>
  /// フルプリン
  /// </summary>
  public static bool fullPudding = false;

  /// <summary>
  /// ノーダメ
  /// </summary>
  public static bool noDamage = false;

  /// <summary>
  /// FULLCOMBOかどうか
  /// </summary>
  public static bool isFullCombo;

  /// <summary>
  /// フルプリンかどうか
  /// </summary>
  public static bool isFullPudding;

  /// <summary>
  /// 無敵時間の残り
  /// </summary>
  private static float invincibleCount = -1f;

  /// <summary>
  /// 判定ごとの回数
  /// </summary>
  public static Dictionary<JudgeType, int> judgeCounts = new Dictionary<JudgeType, int>();

  /// <summary>
  /// Worst rank judged so far, updated in OnHit; Miss means either "no hit yet" or a real miss.
  /// </summary>
  public static JudgeRank currentJudging;

  /// <summary>
  /// ロングノーツ 押してるやつ
  /// </summary>
  public static bool[] holding = new bool[26];

  public static bool holdEnd = false;

  /// <summary>
  /// Cycle 1, 2, 3, 4, 0, … over the flick bomb arrays so consecutive flicks use different effects.
  /// </summary>
  public static int flickBombLeftIndex = 0;

  public static int flickBombRightIndex = 0;
  /// <summary>
  /// Slot of the last popup used; CallJudgeText steps it back when the next slot is busy.
  /// </summary>
  private static int currentJudgeTextIndex = 0;

  /// <summary>
  /// Judgment counts for the current sampling interval; LateUpdate turns them into a ScoreBreakdown
  /// and zeroes them.
  /// </summary>
  private static Dictionary<JudgeType, int> judgeTimeCountCollector = new Dictionary<JudgeType, int>() {
    { JudgeType.Knockout, 0 },
    { JudgeType.Kangeki, 0 },
    { JudgeType.Geki, 0 },
    { JudgeType.Hit, 0 },
    { JudgeType.Miss, 0 },
    { JudgeType.Damage, 0 },
  };

  /// <summary>
  /// ライフチャートのデータを引き取る用
  /// </summary>
  public static List<float> lifeChartPoints;

  /// <summary>
  /// テクニカルのデータを引き取る用
  /// </summary>
  public static List<ScoreBreakdown> musicbarElements;

  /// <summary>
  /// 判定タイミングのずれの分布
  /// </summary>
  public static Dictionary<JudgeKind, int> judgeTimeCount = new Dictionary<JudgeKind, int>() {
    { JudgeKind.Nega6, 0 },
    { JudgeKind.Nega5, 0 },
    { JudgeKind.Nega4, 0 },
    { JudgeKind.Nega3, 0 },
    { JudgeKind.Nega2, 0 },
    { JudgeKind.Nega1, 0 },
    { JudgeKind.Just, 0 },
    { JudgeKind.Posi1, 0 },
    { JudgeKind.Posi2, 0 },
    { JudgeKind.Posi3, 0 },
    { JudgeKind.Posi4, 0 },
    { JudgeKind.Posi5, 0 },
    { JudgeKind.Posi6, 0 },
  };

  /// <summary>
  /// 判定タイミングのずれの区切り
  /// </summary>
  public static Dictionary<JudgeKind, float> judgeTimeValue = new Dictionary<JudgeKind, float>() {
    { JudgeKind.Nega6, -0.100f },
    { JudgeKind.Nega5, -0.083f },
    { JudgeKind.Nega4, -0.066f },
    { JudgeKind.Nega3, -0.050f },
    { JudgeKind.Nega2, -0.033f },
    { JudgeKind.Nega1, -0.016f },
    { JudgeKind.Posi1, 0.016f },
    { JudgeKind.Posi2, 0.033f },
    { JudgeKind.Posi3, 0.050f },
    { JudgeKind.Posi4, 0.066f },
    { JudgeKind.Posi5, 0.083f },
    { JudgeKind.Posi6, 0.100f },
  };

  /// <summary>
  /// ライフチャートとかテクチャのやつ
  /// 毎回(playEnd / 100)f秒のタイミングで最後のlifeChartPoints, musicbarElementsを更新する
  /// </summary>
  private float[] aggregateTimeLine = new float[100];

  /// <summary>
  /// 0から100まで短く取りたいので
  /// 今のやつのがどこまで行ったか
  /// </summary>
  public int aggregateStep = 0;

  /// <summary>
  /// 判定のずれ時間，モニタリング用
  /// </summary>
  public static float judgeTimeAverage = 0.0f;

  /// <summary>
  /// Row 0 holds the deck sums and rows 1 to 3 hold cards 0 to 2; columns 0, 1 and 2 hold catAtk,
  /// bossAtk and odAtk, matching the cat, boss and OD branches of OnHit.
  /// </summary>
  private float[,] atkBefEachNotes = new float[4, 3];
  /// <summary>
  /// Damage multipliers per damage level 1 to 3, stored at index level minus 1: guardValues for the
  /// CAT scene and guardBossValues for the LAST scene.
  /// </summary>
  private float[] guardValues = new float[3];
  private float[] guardBossValues = new float[3];

  public float flareRate = 1f;

  /// <summary>
  /// Static fields keep their values between plays, so each one is reset here before the per-run
  /// constants are derived; bombColors needs at least 26 entries.
  /// </summary>
  public void Init(Color[] bombColors) {
    toScore = 0;
    tScore = 0;
    iScore = 0;
    iMaxScore = 0;
    iPudding = 0;
    iDamage = 0;
    iMaxPudding = 0;
    bScore = 0;
    pScore = 0;
    pMaxScore = 0;
    bScoreLeft = 0;
    bScoreCenter = 0;
    bScoreRight = 0;
    jtMacaronCount = 0;
    jtMacaronMax = 0;
    jtMacaronHoldCount = 0;
    jtMacaronHoldMax = 0;
    jtSideCount = 0;
    jtSideMax = 0;
    jtSideHoldCount = 0;
    jtSideHoldMax = 0;
    jtFlickCount = 0;
    jtFlickMax = 0;
    kangekiMacaron = 0;
    gaugeResult[StageSettings.IdConstants.Id100] = false;
    gaugeResult[StageSettings.IdConstants.Id101] = false;
    gaugeResult[StageSettings.IdConstants.Id102] = false;
    gaugeResult[StageSettings.IdConstants.Id103] = false;
    gaugeResult[StageSettings.IdConstants.Id201] = false;
    gaugeResult[StageSettings.IdConstants.Id205] = false;
    gaugeResult[StageSettings.IdConstants.Id209] = false;
    gaugeResult[StageSettings.IdConstants.Id220] = false;
    gaugeResult[StageSettings.IdConstants.Id300] = false;
    gaugeResult[StageSettings.IdConstants.Id301] = false;
    gaugeResult[StageSettings.IdConstants.Id302] = false;
    gaugeResult[StageSettings.IdConstants.Id400] = false;
    judgeTimeCount[JudgeKind.Nega6] = 0;
    judgeTimeCount[JudgeKind.Nega5] = 0;
    judgeTimeCount[JudgeKind.Nega4] = 0;
    judgeTimeCount[JudgeKind.Nega3] = 0;
    judgeTimeCount[JudgeKind.Nega2] = 0;
    judgeTimeCount[JudgeKind.Nega1] = 0;
    judgeTimeCount[JudgeKind.Just] = 0;
    judgeTimeCount[JudgeKind.Posi1] = 0;
    judgeTimeCount[JudgeKind.Posi2] = 0;
    judgeTimeCount[JudgeKind.Posi3] = 0;
    judgeTimeCount[JudgeKind.Posi4] = 0;
    judgeTimeCount[JudgeKind.Posi5] = 0;
    judgeTimeCount[JudgeKind.Posi6] = 0;
    // Provisional value; it is recomputed below once the no-assist flags are known.
    permitted = true;
    combo = 0;
    maxCombo = 0;
    overCombo = 100;
    // With a gauge option, HP starts and caps at the gauge's StartHp and MaxHp instead of the
    // field defaults.
    playerHp = (float)GameCtrl.options.Gauge.StartHp;
    playerMaxHp = (float)GameCtrl.options.Gauge.MaxHp;
    extraMaxHp = 0f;
    moneyCount = 0;
    jewelCount = 0;
    gotMoney = 0;
    gotJewel = 0;
    slashValues[0] = 0;
    slashValues[1] = 0;
    slashValues[2] = 0;
    leftAtkSP = 1f;
    centerAtkSP = 1f;
    rightAtkSP = 1f;
    healRatio = 1f;
    allPKangeki = false;
    allKangeki = false;
    allGeki = false;
    fullCombo = false;
    fullPudding = false;
    noDamage = false;
    isFullCombo = true;
    isFullPudding = true;
    // These checks rely on numeric ordering of the ids: the flare gauge covers Id201..Id220 and
    // the count gauge Id300..Id302, both ends inclusive.
    isHardGauge = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id100 || GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id101;
    isFlareGauge = StageSettings.IdConstants.Id201 <= GameCtrl.options.Gauge.Id && GameCtrl.options.Gauge.Id <= StageSettings.IdConstants.Id220;
    isCountGauge = StageSettings.IdConstants.Id300 <= GameCtrl.options.Gauge.Id && GameCtrl.options.Gauge.Id <= StageSettings.IdConstants.Id302;
    totalTapioca = GameCtrl.beatmap.Bullets.Count();
    totalLaser = GameCtrl.beatmap.Lasers.Count();
    // obtain whether has macaron
    noMacaron = GameCtrl.options.AutoMacaron 
      && !GameCtrl.allNotes.Any(n => n.noteProp.Kind != GameCtrl.LANE_LEFT && n.noteProp.Kind != GameCtrl.LANE_RIGHT);
    // Same test as noMacaron, but for the side lanes.
    noSide = GameCtrl.options.AutoSide
      && !GameCtrl.allNotes.Any(n => n.noteProp.Kind == GameCtrl.LANE_LEFT || n.noteProp.Kind == GameCtrl.LANE_RIGHT);
    // Warped puddings are ignored here and in totalPudding, so they never count toward the pudding
    // totals.
    noPudding = GameCtrl.options.AutoPudding && !GameCtrl.beatmap.Puddings.Any(p => !p.IsWarped);
    noFlick = GameCtrl.options.AutoFlick && !GameCtrl.allNotes.Any(n => n.noteProp.Track == NoteKind.Flick);
    // Invincibility counts as harmless only when the chart has no bullets and no lasers.
    noTapioca = GameCtrl.options.Invincible && totalTapioca + totalLaser == 0;
    // For example, if AutoSide is on and the chart has a side note, noSide is false and permitted
    // becomes false; options that are off never block it.
    permitted = (noMacaron || !GameCtrl.options.AutoMacaron) && (noSide || !GameCtrl.options.AutoSide) && (noPudding || !GameCtrl.options.AutoPudding)
      && (noFlick || !GameCtrl.options.AutoFlick) && (noTapioca || !GameCtrl.options.Invincible);
    invincibleCount = -1f;
    isZombie = false;

    // Every judgment type used by the handlers must have a key here, because they increment with
    // ++ on the indexer.
    judgeCounts[JudgeType.Knockout] = 0;
    judgeCounts[JudgeType.Kangeki] = 0;
    judgeCounts[JudgeType.Geki] = 0;
    judgeCounts[JudgeType.Hit] = 0;
    judgeCounts[JudgeType.Miss] = 0;
    judgeCounts[JudgeType.Pudding] = 0;
    judgeCounts[JudgeType.Damage] = 0;
    judgeCounts[JudgeType.Dodge] = 0;
    judgeCounts[JudgeType.Graze] = 0;
    
    currentJudging = JudgeRank.Miss;
    // Each note may carry several combo steps, so the total is the sum of ComboCount values rather
    // than the note count.
    totalCombo = GameCtrl.allNotes.Sum(n => n.noteProp.ComboCount);
    iMaxScore = totalCombo * SCORE_VALUE[JudgeType.Knockout];
    // A chart without combo notes gets zero shares here, which avoids dividing by zero.
    if (totalCombo == 0) {
      totalEach = 0;
      totalRound = 0;
    } else {
      // For example, if maxScore were 1000 and totalCombo 300, totalEach is 3 and totalRound is
      // 100, so 300 × 3 + 100 gives 1000 back.
      totalEach = Mathf.FloorToInt(maxScore / totalCombo);
      totalRound = Mathf.FloorToInt(maxScore) - totalEach * totalCombo;
    }
    // Same split as above for puddings; iMaxPudding uses 100 per pudding to match the +100 that
    // GetPudding adds.
    totalPudding = GameCtrl.beatmap.Puddings.Count(p => !p.IsWarped);
    iMaxPudding = totalPudding * 100;
    if (totalPudding == 0) {
      totalEachPudding = 0;
      totalRoundPudding = 0;
    } else {
      totalEachPudding = Mathf.FloorToInt(maxScorePudding / totalPudding);
      totalRoundPudding = Mathf.FloorToInt(maxScorePudding) - totalEachPudding * totalPudding;
    }

    // Maximum performance score: 3 points per combo step and per pudding; for example, 300 steps
    // and 20 puddings give 960.
    totalPScore = (totalCombo + totalPudding) * SCORE_VALUE_PUDDING[JudgeType.Knockout];
    // Options not matched in this chain fall through to 0.5.
    float centerAlpha = GameCtrl.options.Shade == PlayOptions.NoteTone.None ? 0f
        : GameCtrl.options.Shade == PlayOptions.NoteTone.Pale ? .1f
        : GameCtrl.options.Shade == PlayOptions.NoteTone.Bright ? .175f
        : GameCtrl.options.Shade == PlayOptions.NoteTone.Default ? .3f
        : .5f;
    BombCtrl.exRingAlpha = centerAlpha;
    BombFlickCtrl.exRingAlpha = centerAlpha;
    // One bomb is instantiated per lane and the hold flags are cleared at the same time.
    for (int i = 0; i < 26; i++) {
      GameObject bomb = Instantiate(laneBomb);
      bombs[i] = bomb.GetComponent<BombCtrl>();
      bombs[i].SetColor(bombColors[i]);
      holding[i] = false;
    }
    foreach (var fl in flickLeftBomb)
      fl.SetColor();
    foreach (var fr in flickRightBomb)
      fr.SetColor();

    // bossTiming splits the notes into cat and boss parts in the two weighted totals below.
    bossTiming = bossProp.AppearSec;
    // Weights before halving: center singles 2, side singles 4, center holds 1 per non-boss combo
    // step, side holds 2, flicks 10. For example, 100 center singles, 20 side singles and 10
    // flicks give (200 + 80 + 100) / 2 = 190 with integer division.
    notesComboAmount = (GameCtrl.allNotes.Count(n => n.noteProp.StartSec < bossTiming && n.noteProp.Track == NoteKind.Single && n.noteProp.Kind != GameCtrl.LANE_LEFT && n.noteProp.Track == NoteKind.Single && n.noteProp.Kind != GameCtrl.LANE_RIGHT) * 2
            + GameCtrl.allNotes.Count(n => n.noteProp.StartSec < bossTiming && n.noteProp.Track == NoteKind.Single &&
              (n.noteProp.Kind == GameCtrl.LANE_LEFT || n.noteProp.Kind == GameCtrl.LANE_RIGHT)) * 4
            + GameCtrl.allNotes.Where(n => n.noteProp.StartSec < bossTiming && n.noteProp.Track == NoteKind.Long
              && n.noteProp.Kind != GameCtrl.LANE_LEFT && n.noteProp.Track == NoteKind.Long && n.noteProp.Kind != GameCtrl.LANE_RIGHT)
              .Sum(n => n.noteProp.ComboCount - n.noteProp.BossComboCount)
            + GameCtrl.allNotes.Where(n => n.noteProp.StartSec < bossTiming && n.noteProp.Track == NoteKind.Long &&
              (n.noteProp.Kind == GameCtrl.LANE_LEFT || n.noteProp.Kind == GameCtrl.LANE_RIGHT))
              .Sum(n => n.noteProp.ComboCount - n.noteProp.BossComboCount) * 2
            + GameCtrl.allNotes.Count(n => n.noteProp.StartSec < bossTiming && n.noteProp.Track == NoteKind.Flick) * 10) / 2;
    // The same weighting for notes at or after the boss timing; the hold terms here sum BossComboCount
    // across all long notes, while the part above summed ComboCount minus BossComboCount for early ones,
    // splitting each hold between the two phases.
    totalBoss = (GameCtrl.allNotes.Count(n => n.noteProp.StartSec >= bossTiming && n.noteProp.Track == NoteKind.Single && n.noteProp.Kind != GameCtrl.LANE_LEFT && n.noteProp.Track == NoteKind.Single && n.noteProp.Kind != GameCtrl.LANE_RIGHT) * 2
            + GameCtrl.allNotes.Count(n => n.noteProp.StartSec >= bossTiming && n.noteProp.Track == NoteKind.Single &&
              (n.noteProp.Kind == GameCtrl.LANE_LEFT || n.noteProp.Kind == GameCtrl.LANE_RIGHT)) * 4
            + GameCtrl.allNotes.Where(n => n.noteProp.Track == NoteKind.Long && n.noteProp.Kind != GameCtrl.LANE_LEFT && n.noteProp.Track == NoteKind.Long && n.noteProp.Kind != GameCtrl.LANE_RIGHT)
              .Sum(n => n.noteProp.BossComboCount) + GameCtrl.allNotes.Where(n => n.noteProp.Track == NoteKind.Long &&
              (n.noteProp.Kind == GameCtrl.LANE_LEFT || n.noteProp.Kind == GameCtrl.LANE_RIGHT))
              .Sum(n => n.noteProp.BossComboCount) * 2
            + GameCtrl.allNotes.Count(n => n.noteProp.StartSec >= bossTiming && n.noteProp.Track == NoteKind.Flick) * 10) / 2;
    
    // The cat and boss totals together form the divisor for every bScore contribution in OnHit.
    totalRoundBossCount = notesComboAmount + totalBoss;
    uiCtrl.SetBossProp(bossProp);
    
    catDamage = 0f;
    bossDamage = 0f;
    catDefeat = 0;
    bossDefeat = 0;

    // scoreCoe, the cat HP values and the boss HP all depend on bossProp and the weighted totals
    // computed above.
    scoreCoe = GetBScoreCoe();
    catHp = (float)bossProp.CatHP(notesComboAmount, 0);
    catNextHp = (float)bossProp.CatHP(notesComboAmount, 1);
    // SetBossHP must run before bossHp is read back from bossProp.
    bossProp.SetBossHP(totalBoss);
    bossHp = (float)bossProp.bossHp;

    totalOD = 0f;
    // Cards are validated before any skill field is read.
    foreach (var bProp in cardProps)
      bProp.Validate();
    // All three scene bonus arrays are computed before the loop because each card's boost depends
    // on the other two cards.
    var catAtks = GetAtk(CAT);
    var odAtks = GetAtk(FIRST);
    var reachedAtks = GetAtk(LAST);
    for (var i = 0; i < cardProps.Length; i++) {
      // Only a slash sub-skill fills slashValues; other slots keep the 0 written earlier in Init.
      if (cardProps[i].skillSub == CardData.SKILL_ATTACK_SLASH)
        slashValues[i] = cardProps[i].skillSubValue;
      cardProps[i].attrCoe = GetAttrCoe(cardProps[i].attribute, bossProp.attr);
      cardProps[i].SetPlusAtk(catAtks[i], odAtks[i], reachedAtks[i]);
    }
    // This table must follow SetPlusAtk, because it reads the catAtk, bossAtk and odAtk values
    // that call produces.
    atkBefEachNotes[0, 0] = cardProps.Sum(c => c.catAtk);
    atkBefEachNotes[0, 1] = cardProps.Sum(c => c.bossAtk);
    atkBefEachNotes[0, 2] = cardProps.Sum(c => c.odAtk);
    atkBefEachNotes[1, 0] = cardProps[0].catAtk;
    atkBefEachNotes[1, 1] = cardProps[0].bossAtk;
    atkBefEachNotes[1, 2] = cardProps[0].odAtk;
    atkBefEachNotes[2, 0] = cardProps[1].catAtk;
    atkBefEachNotes[2, 1] = cardProps[1].bossAtk;
    atkBefEachNotes[2, 2] = cardProps[1].odAtk;
    atkBefEachNotes[3, 0] = cardProps[2].catAtk;
    atkBefEachNotes[3, 1] = cardProps[2].bossAtk;
    atkBefEachNotes[3, 2] = cardProps[2].odAtk;

    // Levels 1 to 3 match the clamp in GetPlayerDamage, so level 1 reads index 0.
    guardValues[0] = GetGardValues(CAT, 1);
    guardValues[1] = GetGardValues(CAT, 2);
    guardValues[2] = GetGardValues(CAT, 3);
    guardBossValues[0] = GetGardValues(LAST, 1);
    guardBossValues[1] = GetGardValues(LAST, 2);
    guardBossValues[2] = GetGardValues(LAST, 3);
    // Heal skills add percentage points; for example, heal values of 10 and 5 give healRatio 1.15.
    healRatio = 1f + (HealValue(cardProps[0]) + HealValue(cardProps[1]) + HealValue(cardProps[2])) / 100f;
    hasAttackSkill = cardProps.Any(c => c.skillMain == CardData.SKILL_ATTACK_TRUST || c.skillSub == CardData.SKILL_ATTACK_TRUST);
    hasGrazeSkill = cardProps.Any(c => c.skillMain == CardData.SKILL_ATTACK_GRAZE || c.skillSub == CardData.SKILL_ATTACK_GRAZE);
    hasHpSkill = cardProps.Any(c => c.skillMain == CardData.SKILL_ATTACK_SURROUND || c.skillSub == CardData.SKILL_ATTACK_SURROUND);
    // Trust depends on a player value that does not change during play, so it is applied once
    // here; graze and HP skills are refreshed by their events.
    if (hasAttackSkill)
      UpdateSPAtk();

    uiCtrl.InitDeckText(cardProps, GetAtkOnlyAttack(CAT), GetAtkOnlyBoost(CAT));
    uiCtrl.CatDamageCutText(guardValues);
    // The count gauge shows HP as a plain number, other gauges as a percentage.
    uiCtrl.hpunit = isCountGauge ? "" : "%";
    uiCtrl.MelonUpdate();

    totalBonus = cardProps.Sum(c => c.jewelBonus);
    // The boss takes its color from its attribute, and each card's attrCoe is handed over for its
    // damage display.
    bossCtrl.Init(KANGEKI.CARD_ATTRIBUTE_COLORS[bossProp.attr], cardProps[0].attrCoe,
      cardProps[1].attrCoe, cardProps[2].attrCoe);
    bossCtrl.InitSlash(slashValues.Sum());
    foreach (var text in judgeTexts) {
      text.Init();
      text.InitFontSize();
    }
    overComboAlpha.Init();
    overComboBeta.Init();

    // The static copies point to the same card objects that were set up above.
    stCardProps[0] = cardProps[0];
    stCardProps[1] = cardProps[1];
    stCardProps[2] = cardProps[2];

    // Flow values not listed, including None, keep the default height of 2.
    float judgeHeight = 2f;
    switch (GameCtrl.options.Flow) {
      case PlayOptions.Direction.MoreUp:
        judgeHeight = 4f;
        break;
      case PlayOptions.Direction.Up: 
        judgeHeight = 2.6f;
        break;
      case PlayOptions.Direction.Center: 
        judgeHeight = 1.3f;
        break;
      case PlayOptions.Direction.Down: 
        judgeHeight = 0.6f;
        break;
      case PlayOptions.Direction.MoreDown: 
        judgeHeight = -0.9f;
        break;
    }
    JudgeText.textHeight = judgeHeight;
    UpdateJudgeSlider(0);
    lifeChartPoints = new List<float>();
    musicbarElements = new List<ScoreBreakdown>();
    JudgeCountGraphZero();
    judgeTimeAverage = 0f;

    // Sample times are evenly spaced across the song; for example, musicLastTime 120 gives 1.2,
    // 2.4, …, 120 seconds.
    for (int i = 0; i < 100; i++) {
      aggregateTimeLine[i] = (i + 1) / 100f * gameCtrl.musicLastTime;
    }
    aggregateStep = 0;
  }

  /// <summary>
  /// 0.5秒後に左・真ん中・右のダメージをボスに表示する
  /// </summary>
  private IEnumerator BossDamaging(int alpha, int beta, int gamma, bool ex) {
    // The coroutine runs on this component, so deactivating its GameObject within the half second
    // stops the display.
    yield return new WaitForSeconds(0.5f);
    bossCtrl.Damage(alpha.ToString(), beta.ToString(), gamma.ToString(), ex);
  }

  /// <summary>
  /// 0.5秒後に左・真ん中・右のスラッシュをボスに表示する
  /// </summary>
  private IEnumerator BossSlash(int alpha, int beta, int gamma) {
    yield return new WaitForSeconds(0.5f);
    bossCtrl.Slash(alpha.ToString(), beta.ToString(), gamma.ToString());
  }

  /// <summary>
  /// 無敵時間を減らす
  /// </summary>
  private void Update() {
    // A value of -1 means not invincible; crossing below zero resets the face and restores that
    // marker, which IsInvincible checks.
    if (GameCtrl.phase != GameCtrl.GamePhase.Play)
      return;
    if (invincibleCount > 0f) {
      invincibleCount -= Time.deltaTime;
      if (invincibleCount < 0f) {
        playerCtrl.DefaultFace();
        invincibleCount = -1f;
      }
    }
  }

  private void LateUpdate() {
    // This runs in LateUpdate, so maxCombo sees every combo change made by the frame's hit
    // handlers.
    maxCombo = Mathf.Max(combo, maxCombo);
    // At most one milestone fires per frame, every 100 combo; a miss resets the next milestone to
    // 100, and with ShowScore off the milestone does not advance.
    if (combo >= overCombo && GameCtrl.options.ShowScore) {
      overComboAlpha.OverComboAlpha(overCombo);
      overComboBeta.OverComboBeta(overCombo);
      overCombo += 100;
    }
    // Several handler calls in one frame refresh the UI only once here.
    if (updated) {
      uiCtrl.UpdateUIs();
      SetUpdated(false);
    }
    if (shakeApple) {
      uiCtrl.UpdateApples();
      shakeApple = false;
    }
    // puddingBomb.Played runs every frame.
    puddingBomb.Played();
    // At most one sample is taken per frame: the HP ratio and the interval's judgment counts are
    // stored, then the counters are cleared. CompleteAggregate fills any samples still missing.
    if (aggregateStep < 100 && aggregateTimeLine[aggregateStep] < GameCtrl.currentJusticeSec) {
      lifeChartPoints.Add(playerHp / playerMaxHp);
      musicbarElements.Add(new ScoreBreakdown(
        judgeTimeCountCollector[JudgeType.Knockout],
        judgeTimeCountCollector[JudgeType.Kangeki],
        judgeTimeCountCollector[JudgeType.Geki],
        judgeTimeCountCollector[JudgeType.Hit],
        judgeTimeCountCollector[JudgeType.Miss],
        judgeTimeCountCollector[JudgeType.Damage]
      ));
      JudgeCountGraphZero();
      aggregateStep++;
    }
  }

  /// <summary>
  /// Called from Init and after each sample, so each ScoreBreakdown covers one interval only.
  /// </summary>
  private void JudgeCountGraphZero() {
    judgeTimeCountCollector[JudgeType.Knockout] = 0;
    judgeTimeCountCollector[JudgeType.Kangeki] = 0;
    judgeTimeCountCollector[JudgeType.Geki] = 0;
    judgeTimeCountCollector[JudgeType.Hit] = 0;
    judgeTimeCountCollector[JudgeType.Miss] = 0;
    judgeTimeCountCollector[JudgeType.Damage] = 0;
  }

  /// <summary>
  /// 表示・非表示をする関数です
  /// </summary>
  /// <param name="b">true 表示 false 非表示</param>
  public void Activate(bool b) {
    gameObject.SetActive(b);
  }

  /// <summary>
  /// ホールドをすべて[false]にするだけです
  /// </summary>
  public void HoldStop() {
    // Clears all 26 lanes at once.
    for (int i = 0; i < 26; i++)
      holding[i] = false;
  }

  public void PlayTick() {
    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Tick, 0f);
  }

  public static void SetUpdated(bool b) {
    updated = b;
  }

  /// <summary>
  /// Applies one judged note in this order: combo and rank, accuracy and score, gauge, then effects
  /// and sound, then card damage. Lanes 31 and 32 are used for flicks, and judgetype must be
  /// Knockout, Kangeki, Geki, Hit or Miss to match the score tables.
  /// </summary>
  public void OnHit(JudgeType judgetype, Vector3 pos, int lane, bool ex, NoteKind type, float rotation = 0f, float judgeTime = 0f) {
    if (GameCtrl.phase != GameCtrl.GamePhase.Play)
      return;
    // Without the Hidden option a Knockout is scored and shown as a Kangeki, so Knockout is only
    // reachable with Hidden.
    if (!GameCtrl.options.Hidden && judgetype == JudgeType.Knockout) {
      judgetype = JudgeType.Kangeki;
    }
    // A miss also ends any hold on its lane; flick lanes 31 and 32 are skipped because holding has
    // 26 entries.
    if (judgetype == JudgeType.Miss) {
      combo = 0;
      overCombo = 100;
      SetUpdated(true);
      // Clearing isFullCombo here is permanent until the next Init.
      if (lane != 31 && lane != 32)
        holding[lane] = false;
      isFullCombo = false;
    } else {
      combo++;
    }

    // Keeps the worst rank: for example, KoK, then Geki, then Kangeki leaves Geki. Because Miss
    // also means "unset", a hit after a real miss sets the rank from scratch.
    if (judgetype == JudgeType.Knockout && currentJudging == JudgeRank.Miss)
      currentJudging = JudgeRank.KoK;
    else if (judgetype == JudgeType.Kangeki && (currentJudging == JudgeRank.Miss || currentJudging < JudgeRank.Kangeki))
      currentJudging = JudgeRank.Kangeki;
    else if (judgetype == JudgeType.Geki && (currentJudging == JudgeRank.Miss || currentJudging < JudgeRank.Geki))
      currentJudging = JudgeRank.Geki;
    else if (judgetype == JudgeType.Hit && (currentJudging == JudgeRank.Miss || currentJudging < JudgeRank.Hit))
      currentJudging = JudgeRank.Hit;
    else if (judgetype == JudgeType.Miss && currentJudging < JudgeRank.Miss)
      currentJudging = JudgeRank.Miss;

    // Side lanes feed the side accuracy counters instead of the center ones.
    var sideFlag = lane == GameCtrl.LANE_LEFT || lane == GameCtrl.LANE_RIGHT;
    // Same values as SCORE_VALUE, used as per-category accuracy points.
    var plusMills = judgetype == JudgeType.Knockout || judgetype == JudgeType.Kangeki ? 100
      : judgetype == JudgeType.Geki ? 90
      : judgetype == JudgeType.Hit ? 60
      : 0;

    // Types outside these branches, such as Pudding or Bullet, add to no accuracy counter.
    if (!isZombie) {
      if (type == NoteKind.Single) {
        if (sideFlag) {
          jtSideCount += plusMills;
          jtSideMax += 100;
        } else {
          jtMacaronCount += plusMills;
          jtMacaronMax += 100;
        }
      } else if (type == NoteKind.Long || type == NoteKind.Trail || type == NoteKind.HoldEnd) {
        if (sideFlag) {
          jtSideHoldCount += plusMills;
          jtSideHoldMax += 100;
        } else {
          jtMacaronHoldCount += plusMills;
          jtMacaronHoldMax += 100;
        }
      } else if (type == NoteKind.Flick) {
        jtFlickCount += plusMills;
        jtFlickMax += 100;
      } 
    }

    // ズル判定じゃないときに点数更新してる
    if (!isZombie) {
      // Score totals freeze once zombie mode starts, while judgment counts below keep rising.
      iScore += SCORE_VALUE[judgetype];
      toScore += totalEach * SCORE_PERSENT[judgetype];
      pScore += SCORE_VALUE_PUDDING[judgetype];
      pMaxScore += SCORE_VALUE_PUDDING[JudgeType.Knockout];
    }

    // トータルスコアを更新する
    CallTScore();

    // judgeCounts holds run totals; the collector holds only the current sampling interval.
    judgeCounts[judgetype]++;
    judgeTimeCountCollector[judgetype]++;
    // With both Hidden and HalfTime on, the popup shows the performance ratio instead of the
    // combo; for example, pScore 28 of pMaxScore 30 shows 93.33%.
    string counter = (GameCtrl.options.Hidden && GameCtrl.options.HalfTime) && pMaxScore > 0 ? ((float)pScore / (float)pMaxScore * 100f).ToString("0.00") + "%" : combo.ToString("0");
    CallJudgeText(judgetype, counter, pos.x, judgeTime);
    bool trail = type == NoteKind.Trail;

    // In zombie mode HP is forced to 0 on every hit and no gauge change applies.
    if (GameCtrl.options.Gauge.IsEnabled) {
      if (isZombie) {
        playerHp = 0f;
      } else {
        int change = 0;
        if (judgetype == JudgeType.Knockout)
          change = GameCtrl.options.Gauge.KnockoutChange;
        else if (judgetype == JudgeType.Kangeki)
          change = GameCtrl.options.Gauge.KangekiChange;
        else if (judgetype == JudgeType.Geki)
          change = GameCtrl.options.Gauge.GekiChange;
        else if (judgetype == JudgeType.Hit)
          change = GameCtrl.options.Gauge.HitChange;
        else if (judgetype == JudgeType.Miss)
          change = GameCtrl.options.Gauge.MissChange;

        // Hard gauge: a trail's change is divided by four with integer truncation, so -10 becomes
        // -2. Other losses that would leave HP below 3000 are reduced.
        if (isHardGauge) {
          if (trail) {
            change /= 4;
          } else if (change < 0 && playerHp + change < 3000f) {
            // For example, playerHp 2500 and change -1000 give lessCamma = max(0, 2500 - 30000) =
            // 0, and change becomes -1000 + 500 = -500.
            int lessCamma = Mathf.Max(0, Mathf.FloorToInt(playerHp) - 30000);
            change += -(change - lessCamma) / 2;
          }
        } else if (GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id400) {
          // Id400 gauge: a Hit takes 25% and a Miss 75% of current HP, floored; for example, HP
          // 8000 and a Miss lose 6000.
          if (judgetype == JudgeType.Hit) {
            change = Mathf.FloorToInt(playerHp * -.25f);
          } else if (judgetype == JudgeType.Miss) {
            change = Mathf.FloorToInt(playerHp * -.75f);
          }
          // A result under 100 drains the rest; for example, HP 120 and a Hit give 120 - 30 = 90 <
          // 100, so change becomes -120 and HP reaches 0.
          if (playerHp + change < 100f) {
            change = Mathf.CeilToInt(playerHp) * -1;
          }
        }
        // The clamp keeps HP inside 0 to playerMaxHp whatever the change was.
        playerHp = Mathf.Clamp(playerHp + change, 0f, playerMaxHp);


        uiCtrl.MelonUpdate();
      }
      // PlayerLose handles both the zombie switch and the real loss; once zombie mode is on it
      // does nothing further.
      if (playerHp <= 0f) {
        PlayerLose();
      }
    }
    // A miss gets no bomb, sound or damage, so it ends here.
    if (judgetype == JudgeType.Miss) {
      return;
    }
    // A hold that reached this point is not a miss, so its bomb is shown with the trail look.
    if (GameCtrl.LANE_LEFT <= lane && lane <= GameCtrl.LANE_RIGHT) 
      bombs[lane].Play(pos, trail, ex);
    
    else if (lane == 31) {
      // The index advances before use, so the first flick uses slot 1 and slot 0 comes fifth.
      flickBombLeftIndex = flickBombLeftIndex >= 4 ? 0 : flickBombLeftIndex + 1;
      flickLeftBomb[flickBombLeftIndex].PlayFlick(pos, ex, rotation);
    }
    
    else if (lane == 32) {
      flickBombRightIndex = flickBombRightIndex >= 4 ? 0 : flickBombRightIndex + 1;
      flickRightBomb[flickBombRightIndex].PlayFlick(pos, ex, rotation);
    }
    
    // Hits near the center (within ±0.1 of x) alternate between the two lights by combo parity.
    if (pos.x < -0.1f) {
      LightBombLeft();
    } else if (pos.x < 0.1f && combo % 2 == 1) {
      LightBombLeft();
    } else {
      LightBombRight();
    }

    // Long and HoldEnd notes must come with a lane below 26 because they index holding.
    if (type == NoteKind.Long) {
      holding[lane] = true;
    }
    else if (type == NoteKind.HoldEnd) {
      holding[lane] = false;
    }

    // Types for which GetSEType returns None play no sound.
    NoteSoundCtrl.SoundCue seType = GetSEType(lane, type, ex, judgetype);
    if (seType != NoteSoundCtrl.SoundCue.None) {
      noteSoundCtrl.Shot(seType, pos.x);
    }

    SetUpdated(true);

    // This counter is kept even in zombie mode, unlike the accuracy counters above.
    if (!trail && !sideFlag && lane < 31 && judgetype <= JudgeType.Kangeki)
      kangekiMacaron++;

    // Zombie hits still show effects but deal no damage.
    if (isZombie)
      return;

    var left = 0;
    var center = 0;
    var right = 0;
    var leftBefAtk = 0f;
    var centerBefAtk = 0f;
    var rightBefAtk = 0f;
    // For example, a flick judged Geki gives 5 × 0.9 = 4.5; a Single on lane 0 or 13 judged Hit
    // gives 2 × 0.2 = 0.4.
    var totalCoe = NoteCoe(lane, type) * SCORE_PERSENT_TAPIOCA[judgetype];

    // The phase picks the attack column: OD uses column 2, the boss phase column 1 and the cat
    // phase column 0. Each card's bScore share is attack × multiplier × scoreCoe × totalCoe /
    // totalRoundBossCount, while the shown damage is floor(totalCoe × attack × multiplier).
    if (GameCtrl.isODTime) {
      leftBefAtk = atkBefEachNotes[1, 2] * leftAtkSP * scoreCoe * totalCoe / totalRoundBossCount;
      centerBefAtk = atkBefEachNotes[2, 2] * centerAtkSP * scoreCoe * totalCoe / totalRoundBossCount;
      rightBefAtk = atkBefEachNotes[3, 2] * rightAtkSP * scoreCoe * totalCoe / totalRoundBossCount;
      // In OD time the damage keeps adding to bossDamage, and UpdateOD turns the excess into OD
      // percentage and extra defeats.
      var odDamage = totalCoe * atkBefEachNotes[0, 2];
      bossDamage += odDamage;
      left = Mathf.FloorToInt(totalCoe * atkBefEachNotes[1, 2] * leftAtkSP);
      center = Mathf.FloorToInt(totalCoe * atkBefEachNotes[2, 2] * centerAtkSP);
      right = Mathf.FloorToInt(totalCoe * atkBefEachNotes[3, 2] * rightAtkSP);
      UpdateOD();
    } else if (GameCtrl.isBossTime) {
      // Boss phase: the same formulas, using the bossAtk column.
      leftBefAtk = atkBefEachNotes[1, 1] * leftAtkSP * scoreCoe * totalCoe / totalRoundBossCount;
      centerBefAtk = atkBefEachNotes[2, 1] * centerAtkSP * scoreCoe * totalCoe / totalRoundBossCount;
      rightBefAtk = atkBefEachNotes[3, 1] * rightAtkSP * scoreCoe * totalCoe / totalRoundBossCount;
      var odDamage = totalCoe * atkBefEachNotes[0, 1];
      bossDamage += odDamage;
      left = Mathf.FloorToInt(totalCoe * atkBefEachNotes[1, 1] * leftAtkSP);
      center = Mathf.FloorToInt(totalCoe * atkBefEachNotes[2, 1] * centerAtkSP);
      right = Mathf.FloorToInt(totalCoe * atkBefEachNotes[3, 1] * rightAtkSP);
      // UpdateOD is the only call here that raises bossDefeat; once bossDamage reaches bossHp its
      // loop records the first defeat.
      if (bossDamage / bossHp >= 1f) {
        UpdateOD();
        uiCtrl.BossAppleUpdate();
        uiCtrl.AppleBomb();
      }
      // The first boss defeat outside OD time switches the UI to OD, shows the LAST-scene deck
      // numbers and grants the extra startOD drop.
      if (!GameCtrl.isODTime && bossDefeat > 0) {
        uiCtrl.StartODTime();
        uiCtrl.ODDeckText(cardProps, GetAtkOnlyAttack(LAST), GetAtkOnlyBoost(LAST));
        UpdateOD();
        bossCtrl.Defeat();
        noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Defeat, 0f);
        GetItemOnDefeat(true);
      }
    } else {
      // Cat phase: the same formulas, using the catAtk column.
      leftBefAtk = atkBefEachNotes[1, 0] * leftAtkSP * scoreCoe * totalCoe / totalRoundBossCount;
      centerBefAtk = atkBefEachNotes[2, 0] * centerAtkSP * scoreCoe * totalCoe / totalRoundBossCount;
      rightBefAtk = atkBefEachNotes[3, 0] * rightAtkSP * scoreCoe * totalCoe / totalRoundBossCount;
      // Damage is added before the loop, so a single heavy hit can defeat several cats.
      catDamage += totalCoe * atkBefEachNotes[0, 0];
      left = Mathf.FloorToInt(totalCoe * atkBefEachNotes[1, 0] * leftAtkSP);
      center = Mathf.FloorToInt(totalCoe * atkBefEachNotes[2, 0] * centerAtkSP);
      right = Mathf.FloorToInt(totalCoe * atkBefEachNotes[3, 0] * rightAtkSP);
      var countBreak = 0;
      // Overflow carries over: with catHp 1000, catNextHp 1200 and catDamage 2500, the first pass
      // leaves 1500 against 1200 and the second pass leaves 300 against the next fetched HP,
      // giving two defeats and two drops.
      while (catDamage >= catHp) {
        catHpBuff += catHp;
        catDamage -= catHp;
        catHp = catNextHp;
        catDefeat++;
        catNextHp = bossProp.CatHP(notesComboAmount, catDefeat);
        noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Defeat, 0f);
        uiCtrl.AppleBomb();
        GetItemOnDefeat(false);
        // The loop stops after 11 defeats in one hit even if damage remains.
        if (++countBreak > 10) {
          Debug.Log("limit count break");
          break;
        }
      }
    }

    // The total is rounded up per hit, so bScore can exceed the sum of the three unrounded
    // per-card totals.
    bScore += Mathf.CeilToInt(leftBefAtk + centerBefAtk + rightBefAtk);
    bScoreLeft += leftBefAtk;
    bScoreCenter += centerBefAtk;
    bScoreRight += rightBefAtk;
    // ボスに与えるダメージ描画を遅らせる
    StartCoroutine(BossDamaging(left, center, right, ex));
    // LateUpdate picks this up and shakes the apples once for the frame.
    shakeApple = true;
  }

  public void SetBombColor(int lane, Color color) {
    bombs[lane].SetColor(color);
  }

  public void FireLaser(float position) {
    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.FireLaser, position);
  }

  public void MusicEnd() {
    // judgeCounts[Pudding] rises once per GetPudding, so collecting every non-warped pudding earns
    // the award; a chart with no puddings never does.
    if (totalPudding != 0 && judgeCounts[JudgeType.Pudding] >= totalPudding) {
      fullPudding = true;
      noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.FullPudding, 0f);
      uiCtrl.FullPudding();
    }
    // The no-damage award needs the chart to have bullets; a chart with only lasers does not
    // qualify.
    if (totalTapioca != 0 && judgeCounts[JudgeType.Damage] == 0) {
      noDamage = true;
      noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.NoDamage, 0f);
      uiCtrl.NoDamage();
    }
    // maxCombo reaching totalCombo means one unbroken chain covering the chart; only the highest
    // tier reached is announced.
    if (totalCombo != 0 && maxCombo >= totalCombo) {
      // No Geki, Hit or Miss gives all-Kangeki; with no Kangeki either, every judgment was a
      // Knockout, which also sets allPKangeki.
      if (judgeCounts[JudgeType.Geki] == 0 && judgeCounts[JudgeType.Hit] == 0 && judgeCounts[JudgeType.Miss] == 0) {
        if (judgeCounts[JudgeType.Kangeki] == 0)
          allPKangeki = true;
        allKangeki = true;
        noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.AllKangeki, 0f);
        uiCtrl.AllKangeki("KANGEKI");
      } else if (judgeCounts[JudgeType.Hit] == 0 && judgeCounts[JudgeType.Miss] == 0) {
        allGeki = true;
        noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.AllGeki, 0f);
        uiCtrl.AllKangeki("GEKI");
      } else if (judgeCounts[JudgeType.Miss] == 0) {
        fullCombo = true;
        noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.FullCombo, 0f);
        uiCtrl.AllKangeki("FULLCOMBO");
      }
    }

    // The cleared gauge is recorded only when the goal was reached without zombie mode and every
    // enabled assist had nothing to do.
    if (GameCtrl.isGoal && !isZombie
      && (!GameCtrl.options.Invincible || noTapioca)
      && (!GameCtrl.options.AutoMacaron || noMacaron)
      && (!GameCtrl.options.AutoSide || noSide)
      && (!GameCtrl.options.AutoPudding || noPudding)
      && (!GameCtrl.options.AutoFlick || noFlick)
    ) {
      gaugeResult[StageSettings.IdConstants.Id100] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id100;
      gaugeResult[StageSettings.IdConstants.Id101] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id101;
      gaugeResult[StageSettings.IdConstants.Id102] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id102;
      gaugeResult[StageSettings.IdConstants.Id103] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id103;
      gaugeResult[StageSettings.IdConstants.Id201] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id201;
      gaugeResult[StageSettings.IdConstants.Id205] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id205;
      gaugeResult[StageSettings.IdConstants.Id209] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id209;
      gaugeResult[StageSettings.IdConstants.Id220] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id220;
      gaugeResult[StageSettings.IdConstants.Id300] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id300;
      gaugeResult[StageSettings.IdConstants.Id301] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id301;
      gaugeResult[StageSettings.IdConstants.Id302] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id302;
      gaugeResult[StageSettings.IdConstants.Id400] = GameCtrl.options.Gauge.Id == StageSettings.IdConstants.Id400;
    } else {
      // Any failed condition clears every gauge entry, including results carried from earlier
      // calls.
      gaugeResult[StageSettings.IdConstants.Id100] = false;
      gaugeResult[StageSettings.IdConstants.Id101] = false;
      gaugeResult[StageSettings.IdConstants.Id102] = false;
      gaugeResult[StageSettings.IdConstants.Id103] = false;
      gaugeResult[StageSettings.IdConstants.Id201] = false;
      gaugeResult[StageSettings.IdConstants.Id205] = false;
      gaugeResult[StageSettings.IdConstants.Id209] = false;
      gaugeResult[StageSettings.IdConstants.Id220] = false;
      gaugeResult[StageSettings.IdConstants.Id300] = false;
      gaugeResult[StageSettings.IdConstants.Id301] = false;
      gaugeResult[StageSettings.IdConstants.Id302] = false;
      gaugeResult[StageSettings.IdConstants.Id400] = false;
    }
  }

  private void CallTScore() {
    // The base part scales the raw ratio to TOTAL_BASE_SCORE; for example, iScore 27000 of
    // iMaxScore 30000 gives 0.9 of it. An empty chart counts as 0 instead of dividing by zero.
    float iMaxScoreRate = iMaxScore <= 0 ? 0f : (float)iScore / (float)iMaxScore * (float)KANGEKI.TOTAL_BASE_SCORE;
    float iPuddingRate = iMaxPudding <= 0 ? 0f : (float)iPudding / (float)iMaxPudding * (float)KANGEKI.TOTAL_PUDDING_SCORE;
    // The sum is floored and cannot go below 0, however large the damage term.
    tScore = Mathf.Max(0f, Mathf.Floor(iMaxScoreRate + iPuddingRate + iDamage));
  }

  /// <summary>
  /// level must be at least 1 because it indexes PUDDING_COLORS at level - 1.
  /// </summary>
  public void GetPudding(Vector3 pos, float originX, int level, int type) {
    if (GameCtrl.phase != GameCtrl.GamePhase.Play)
      return;
    if (!isZombie) {
      // A pudding adds the same 2 points to pScore and pMaxScore, so the performance ratio never
      // drops from collecting one.
      iPudding += 100;
      toScore += totalEachPudding;
      pScore += SCORE_VALUE_PUDDING[JudgeType.Kangeki];
      pMaxScore += SCORE_VALUE_PUDDING[JudgeType.Kangeki];
    }
    CallTScore();
    judgeCounts[JudgeType.Pudding]++;
    CallJudgeText(JudgeType.Pudding, judgeCounts[JudgeType.Pudding].ToString("0"), originX);

    // Heal per pudding; for example, 30 puddings give ceil(333.3) = 334.
    var hpPlus = Mathf.Ceil(10000f / totalPudding);
    // Without a gauge, each pudding raises max HP by hpPlus + extraMaxHp, capped at 20000 +
    // extraMaxHp, and heals by hpPlus × healRatio with a floor of 100 HP.
    if (!GameCtrl.options.Gauge.IsEnabled) {
      playerMaxHp = Mathf.Min(playerMaxHp + hpPlus + extraMaxHp, 20000f + extraMaxHp);
      playerHp = Mathf.Clamp(playerHp + hpPlus * healRatio, 100f, playerMaxHp);
    } else {
      // With a gauge, max HP stays fixed and the heal is scaled by the gauge's HealRate instead.
      playerHp = Mathf.Clamp(playerHp + hpPlus * GameCtrl.options.Gauge.HealRate, 0f, playerMaxHp);
    }
    // Zombie mode undoes the heal, but the pudding is still counted.
    if (isZombie) {
      playerHp = 0f;
    }

    if (hasHpSkill)
      UpdateSPAtk();

    uiCtrl.MelonUpdate();
    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Pudding, 0f);
    // The pudding bomb color comes from the pudding level.
    puddingBomb.Play(pos, KANGEKI.PUDDING_COLORS[level - 1], type);
    SetUpdated(true);
  }

  // プリン消えたときトータルパフォーマンススコアから減らす処理
  public void LossPudding() {
    // A lost pudding raises pMaxScore without pScore, which lowers the performance ratio by the 2
    // points a pudding would have given.
    if (GameCtrl.phase != GameCtrl.GamePhase.Play)
      return;
    if (!isZombie) {
      pMaxScore += SCORE_VALUE_PUDDING[JudgeType.Kangeki];
    }
    if (GameCtrl.options.Gauge.IsEnabled) {
      // Only the count gauge charges HP for a lost pudding: 100 per pudding, with a loss at 0.
      if (isCountGauge) {
        playerHp = Mathf.Max(0f, playerHp - 100f);
        if (playerHp <= 0f)
          PlayerLose();
      }
      if (hasHpSkill)
        UpdateSPAtk();
    }
    // isFullPudding stays false until the next Init.
    isFullPudding = false;
  }


  // ダメージ受けたとき、無敵時間判定系、ズルじゃない時の処理
  public void OnDamage(int level = 1, bool isLaser = false) {
    // Damage applies only while not invincible, so every hit inside the window after a damage is
    // ignored.
    if (invincibleCount == -1f && GameCtrl.phase == GameCtrl.GamePhase.Play) {
      // Lasers grant a third of the usual invincibility window.
      if (isLaser) {
        invincibleCount = Mathf.Max(0f, KANGEKI.HIT_INTERVAL / 3f);
      } else {
        invincibleCount = Mathf.Max(0f, KANGEKI.HIT_INTERVAL);
      }
      if (!isZombie) {
        // For example, a level-2 hit costs 3 performance points and adds 2 × DAMAGE_SCORE to
        // iDamage.
        pScore -= level + 1;
        iDamage += level * KANGEKI.DAMAGE_SCORE;
      }
      CallTScore();
      // The count gauge loses a flat 100 per hit; every other case uses the guard-scaled damage.
      if (GameCtrl.options.Gauge.IsEnabled && isCountGauge) {
        playerHp = Mathf.Max(0f, playerHp - 100f);
      } else {
        playerHp = Mathf.Max(0f, playerHp - GetPlayerDamage(level, isLaser));
      }
      // Zombie mode pins HP at 0 even after the subtraction above.
      if (isZombie) {
        playerHp = 0f;
      }
      judgeCounts[JudgeType.Damage]++;
      judgeTimeCountCollector[JudgeType.Damage]++;
      noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Damage, 0f);
      if (hasHpSkill)
        UpdateSPAtk();
      if (playerHp <= 0f) {
        PlayerLose();
      } else {
        playerCtrl.HitEffectStart();
      }
      uiCtrl.MelonUpdate();
      uiCtrl.MelonDamage();
      playerCtrl.SadFace();
      SetUpdated(true);
    }
  }

  /// <summary>
  /// The first loss with the Zombie option on switches to zombie mode instead of ending the play;
  /// without it the loss sequence runs. Both paths set pMaxScore to the whole-chart maximum.
  /// </summary>
  private void PlayerLose() {
    playerHp = 0f;
    if (UserdataCtrl.playerProp.Zombie && !isZombie) {
      isZombie = true;
      gameCtrl.Zombie();
      pMaxScore = totalPScore;
    }
    if (!isZombie) {
      pMaxScore = totalPScore;
      noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Lose, 0f);
      gameCtrl.Lose();
      uiCtrl.Lose();
    }
  }

  public static bool IsInvincible() {
    // Relies on Update and Init restoring exactly -1 when no invincibility is active.
    return invincibleCount != -1f;
  }

  public float GetPlayerDamage(int level, bool isLaser) {
    // Levels outside 1 to 3 reuse the nearest guard slot, but the raw level still multiplies the
    // damage.
    int lv = Mathf.Clamp(level - 1, 0, 2);
    float beamCoe = isLaser ? 3f : 1f;
    // For example, level 2, guard 0.8 and a laser give BASE_DAMAGE × 2 × 100 × 0.8 / 3; the boss
    // phase uses the LAST-scene guards.
    if (GameCtrl.isBossTime) {
      return KANGEKI.BASE_DAMAGE * level * 100 * guardBossValues[lv] / beamCoe;
    }
    return KANGEKI.BASE_DAMAGE * level * 100 * guardValues[lv] / beamCoe;
  }

  /// <summary>
  /// A dodge only counts and plays a sound; it does not touch score or HP.
  /// </summary>
  public void OnDodge(float position) {
    if (GameCtrl.phase != GameCtrl.GamePhase.Play)
      return;
    judgeCounts[JudgeType.Dodge]++;
    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Dodge, position);
    SetUpdated(true);
  }

  public void OnGraze(float position) {
    if (GameCtrl.phase != GameCtrl.GamePhase.Play)
      return;
    judgeCounts[JudgeType.Graze]++;
    // The graze skill grows with each graze, so the multipliers are refreshed after the count
    // rises.
    if (hasGrazeSkill)
      UpdateSPAtk();
    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Graze, position);
    SetUpdated(true);
  }

  /// <summary>
  /// Unlike a miss passed to OnHit, this static path only resets the combo and counts the miss;
  /// score, accuracy, HP, holds and isFullCombo are left unchanged.
  /// </summary>
  public static void OnMiss() {
    if (GameCtrl.phase != GameCtrl.GamePhase.Play)
      return;
    combo = 0;
    overCombo = 100;

    judgeCounts[JudgeType.Miss]++;
    judgeTimeCountCollector[JudgeType.Miss]++;
    SetUpdated(true);
  }

  public void HoldEnd(int lane) {
    holding[lane] = false;
  }

  private void CallJudgeText(JudgeType judgetype, string combo, float x, float judgeTime = 0) {
    // With Flow set to None no popup is shown.
    if (GameCtrl.options.Flow == PlayOptions.Direction.None)
      return;
    currentJudgeTextIndex++;
    if (currentJudgeTextIndex >= judgeTexts.Length)
      currentJudgeTextIndex = 0;
    // If the next slot is still animating, the index is stepped back and this judgment gets no
    // popup, so the same slot is tried again next time.
    if (!judgeTexts[currentJudgeTextIndex].tweening)
      judgeTexts[currentJudgeTextIndex].Judge(judgetype, combo, x, judgeTime);
    else {
      currentJudgeTextIndex--;
      if (currentJudgeTextIndex < 0)
        currentJudgeTextIndex = judgeTexts.Length - 1;
    }
  }

  public void UpdateJudgeSlider(float value) {
    // The slider takes the offset in seconds and is clamped to ±0.14.
    judgeSlider.value = Mathf.Clamp(value, -.14f, .14f);
    // For example, 0.0215 s floors to 21 and shows "+21" in the heart color because it is above
    // 16; -0.005 floors to -5 and shows "-5" in the base color.
    var judgeValueInt = Mathf.FloorToInt(value * 1000);
    judgeValue.text = judgeValueInt.ToString("+0;-0");
    if (judgeValueInt > 16f) {
      judgeValue.color = KANGEKI.COLOR_HEART;
      judgeMs.color = KANGEKI.COLOR_HEART;
    } else if (judgeValueInt < -16f) {
      judgeValue.color = KANGEKI.COLOR_NOTE_CYAN;
      judgeMs.color = KANGEKI.COLOR_NOTE_CYAN;
    } else {
      judgeValue.color = KANGEKI.COLOR_BASE;
      judgeMs.color = KANGEKI.COLOR_BASE;
    }
  }

  public void AggregateJudgeTime(float value) {
    // Each bucket includes its lower bound: 0.02 falls into Posi1 (0.016 to 0.033), and anything
    // from -0.016 up to but not including 0.016 falls into Just.
    if (value < judgeTimeValue[JudgeKind.Nega6]) {
      judgeTimeCount[JudgeKind.Nega6]++;
    } else if (value < judgeTimeValue[JudgeKind.Nega5]) {
      judgeTimeCount[JudgeKind.Nega5]++;
    } else if (value < judgeTimeValue[JudgeKind.Nega4]) {
      judgeTimeCount[JudgeKind.Nega4]++;
    } else if (value < judgeTimeValue[JudgeKind.Nega3]) {
      judgeTimeCount[JudgeKind.Nega3]++;
    } else if (value < judgeTimeValue[JudgeKind.Nega2]) {
      judgeTimeCount[JudgeKind.Nega2]++;
    } else if (value < judgeTimeValue[JudgeKind.Nega1]) {
      judgeTimeCount[JudgeKind.Nega1]++;
    } else if (value < judgeTimeValue[JudgeKind.Posi1]) {
      judgeTimeCount[JudgeKind.Just]++;
    } else if (value < judgeTimeValue[JudgeKind.Posi2]) {
      judgeTimeCount[JudgeKind.Posi1]++;
    } else if (value < judgeTimeValue[JudgeKind.Posi3]) {
      judgeTimeCount[JudgeKind.Posi2]++;
    } else if (value < judgeTimeValue[JudgeKind.Posi4]) {
      judgeTimeCount[JudgeKind.Posi3]++;
    } else if (value < judgeTimeValue[JudgeKind.Posi5]) {
      judgeTimeCount[JudgeKind.Posi4]++;
    } else if (value < judgeTimeValue[JudgeKind.Posi6]) {
      judgeTimeCount[JudgeKind.Posi5]++;
    } else {
      judgeTimeCount[JudgeKind.Posi6]++;
    }
    // Each new value gets half the weight; for example, an average of 0.01 and a value of 0.03
    // give 0.02.
    judgeTimeAverage = (value + judgeTimeAverage) / 2f;
  }

  // 曲の終了時の処理
  public void AddZScore() {
    // The rounding remainders from Init are added here, so toScore reaches the floored maximums
    // after a perfect run.
    toScore += totalRound;
    toScore += totalRoundPudding;
    CallTScore();

    // Slash damage applies only when the song ends in the boss phase and at least one card has a
    // slash value.
    if (slashValues.Sum() > 0 && GameCtrl.isBossTime) {
      var a = 0;
      var b = 0;
      var d = 0;
      // Each slash card deals floor(2 × totalBoss × value / 100); for example, totalBoss 400 and a
      // value of 15 give 120.
      if (cardProps[0].skillSub == CardData.SKILL_ATTACK_SLASH)
        a = Mathf.FloorToInt(2 * totalBoss * (cardProps[0].skillSubValue / 100f));
      if (cardProps[1].skillSub == CardData.SKILL_ATTACK_SLASH)
        b = Mathf.FloorToInt(2 * totalBoss * (cardProps[1].skillSubValue / 100f));
      if (cardProps[2].skillSub == CardData.SKILL_ATTACK_SLASH)
        d = Mathf.FloorToInt(2 * totalBoss * (cardProps[2].skillSubValue / 100f));
      bossDamage += a + b + d;
      // Outside OD time, the slash can defeat the boss directly and start OD.
      if (!GameCtrl.isODTime) {
        if (bossDamage / bossHp >= 1f) {
          bossDefeat++;
          uiCtrl.BossAppleUpdate();
          uiCtrl.AppleBomb();
        }
        // This also runs when bossDefeat was already above 0 before the slash.
        if (bossDefeat > 0) {
          GameCtrl.SetODTime();
          uiCtrl.StartODTime();
          uiCtrl.ODDeckText(cardProps, GetAtkOnlyAttack(LAST), GetAtkOnlyBoost(LAST));
          noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Defeat, 0f);
          GetItemOnDefeat();
        }
      }
      // Once OD time is set, the new bossDamage is converted into OD percentage.
      if (GameCtrl.isODTime) {
        UpdateOD();
      }
      StartCoroutine(BossSlash(a, b, d));
    }
    // Every call grants 4 jewels plus the deck bonus.
    gotJewel += 4;
    gotJewel += totalBonus;
    SetUpdated(true);
  }

  // 攻略度％計算
  private void UpdateOD() {
    // OD percentage counts the damage beyond bossHp in units of 2 × totalBoss; for example,
    // totalBoss 500 and 1000 excess damage give 1.
    totalOD = (bossDamage - bossHp) / (2 * totalBoss);
    // Defeats follow the percentage: reaching bossHp gives the first, each full 100 adds one, and
    // the bossDefeat ≤ 10 test stops the loop at 11.
    while (Mathf.FloorToInt(totalOD / 100f) >= bossDefeat && bossDefeat <= 10) {
      bossDefeat++;
      // The apple UI is updated only for the first six defeats.
      if (bossDefeat < 7)
        uiCtrl.ODAppleUpdate();
      noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Defeat, 0f);
      uiCtrl.AppleBomb();
      GetItemOnDefeat();
      if (bossDefeat >= 100)
          break;
    }
    uiCtrl.ODUpdate();
  }

  public void CompleteAggregate() {
    // Pads the unsampled slots with zero entries so both lists always reach 100 items.
    while (aggregateStep < 100) {
      lifeChartPoints.Add(0);
      musicbarElements.Add(new ScoreBreakdown(0, 0, 0, 0, 0, 0));
      aggregateStep++;
    }
  }

  private void LightBombLeft() {
    lightLBomb.Emit(1);
  }

  private void LightBombRight() {
    lightRBomb.Emit(1);
  }

  public void AppearBoss() {
    // From boss appearance the deck text and damage cut use the boss-phase attack and guard
    // values.
    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.BossApear, 0f);
    uiCtrl.BossDeckText(cardProps, GetAtkOnlyAttack(FIRST), GetAtkOnlyBoost(FIRST));
    uiCtrl.BossDamageCutText(guardBossValues);
  }

  public void ResultButton() {
    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.ResultButton, 0f);
  }

  // Debugボタン CheatCure
  public void Hp100() {
    if (GameCtrl.phase != GameCtrl.GamePhase.Play)
      return;
    if (isZombie) {
      return;
    }
    // Debug heal: it raises both HP and the pudding cap with no clamp to playerMaxHp; it does
    // nothing in zombie mode.
    playerHp += 10000f;
    extraMaxHp += 10000f;
    uiCtrl.MelonUpdate();

    if (hasHpSkill)
      UpdateSPAtk();

    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Pudding, 0f);
    SetUpdated(true);
  }

  // Debugボタン CheatDeath
  public void Hp0() {
    if (GameCtrl.phase != GameCtrl.GamePhase.Play)
      return;
    // Debug death goes straight to the loss sequence, bypassing PlayerLose and the zombie option.
    playerHp = 0f;
    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Damage, 0f);
    noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Lose, 0f);
    gameCtrl.Lose();
    uiCtrl.Lose();
    uiCtrl.MelonUpdate();
    uiCtrl.MelonDamage();
    playerCtrl.SadFace();
    SetUpdated(true);
  }

  public void GetItemOnDefeat(bool startOD = false) {
    // Jewel chance is (level + 25)% clamped to 25–100%; for example, level 30 gives 0.55.
    float percentMADO = Mathf.Clamp((bossProp.level + 25) / 100f, .25f, 1f);
    // Random.Range with floats includes both ends; for example, level 20 gives 28 to 33 money.
    int moneyBase = Mathf.FloorToInt((bossProp.level + 10) * UnityEngine.Random.Range(.95f, 1.1f));
    // The boss phase doubles the money; in the cat phase, from the third cat on it doubles per
    // extra defeat, so catDefeat 3 gives ×2 and 4 gives ×4.
    if (GameCtrl.isBossTime) {
      moneyBase *= 2;
    } else if (!GameCtrl.isBossTime && !GameCtrl.isODTime
        && catDefeat > 2) {
      moneyBase *= 1 << (catDefeat - 2);
    }

    // The first drop of a run always gives both a jewel and money.
    if (jewelCount == 0 && moneyCount == 0) {
      jewelCount++;
      gotJewel++;
      moneyCount++;
      gotMoney += moneyBase;
    } else if (UnityEngine.Random.value <= percentMADO) {
      jewelCount++;
      gotJewel++;
    } else {
      moneyCount++;
      gotMoney += moneyBase;
    }

    // Starting OD grants one extra jewel and one extra money drop on top of the roll.
    if (startOD) {
      jewelCount++;
      gotJewel++;
      moneyCount++;
      gotMoney += moneyBase;
    }
    uiCtrl.UpdateGotItem();
  }

  public bool AnyHolding() {
    return holding.Any(h => h);
  }

  /// <summary>
  /// Weighted attack value of one hit: Single 1, Flick 5, other types 0.5, doubled on lanes 0 and
  /// 13; for example, a Single on lane 13 gives 2.
  /// </summary>
  private float NoteCoe(int lane, NoteKind type) {
    float coe = 0f;
    switch (type) {
      case NoteKind.Single:
        coe = 1f;
        break;
      case NoteKind.Flick:
        coe = 5f;
        break;
      case NoteKind.Long:
      case NoteKind.HoldEnd:
      case NoteKind.Pudding:
      default:
        coe = 0.5f;
        break;
    }
    if (lane == 0 || lane == 13) {
      coe *= 2f;
    }
    return coe;
  }

  /// <summary>
  /// Multiplies the three cards' guard factors; non-guard cards give 1, so two guard cards at 0.8
  /// and 0.9 give 0.72.
  /// </summary>
  public float GetGardValues(string scene, int level) {
    var card1 = cardProps[0];
    var card2 = cardProps[1];
    var card3 = cardProps[2];
    var value1 = 0f;
    var value2 = 0f;
    var value3 = 0f;
    value2 += value1 + GetGuardValue(card1, scene, level);
    value3 += GetGuardValue(card2, scene, level);
    value1 += GetGuardValue(card3, scene, level);
    return value2 * value3 * value1;
  }

  private float GetGuardValue(CardData card, string scene, int level) {
    // Only GUARD cards reduce damage; other types give a neutral factor of 1.
    if (card.type != CardData.GUARD) {
      return 1f;
    }
    // Each matching skill multiplies in 1 - value / 100; for example, a main guard skill of 20 and
    // a sub guard skill of 10 give 0.8 × 0.9 = 0.72.
    var coe = 1.0f;
    switch (scene) {
      case CAT:
        if (card.skillMain == CardData.SKILL_GUARD) {
          coe *= 1.0f - (card.skillMainValue / 100f);
        }
        // Skill id 2 applies only at level 2 and skill id 3 at levels 2 and above; these checks
        // are independent, so a skill matching several of them applies several times.
        if (card.skillMain == 2 && level == 2) {
          coe *= 1.0f - (card.skillMainValue / 100f);
        }
        if (card.skillMain == 3 && level >= 2) {
          coe *= 1.0f - (card.skillMainValue / 100f);
        }
        break;
      case FIRST:
      case LAST: 
        // The boss scenes also accept SKILL_GUARD_BOSS; an unknown scene adds no reduction.
        if (card.skillMain == CardData.SKILL_GUARD) {
          coe *= 1.0f - (card.skillMainValue / 100f);
        }
        if (card.skillMain == CardData.SKILL_GUARD_BOSS) {
          coe *= 1.0f - (card.skillMainValue / 100f);
        }
        if (card.skillMain == 2 && level == 2) {
          coe *= 1.0f - (card.skillMainValue / 100f);
        }
        if (card.skillMain == 3 && level >= 2) {
          coe *= 1.0f - (card.skillMainValue / 100f);
        }
        break;
    }

    // The sub-skill follows the same rules with its own value, and its factor multiplies the main
    // one.
    switch (scene) {
      case CAT:
        if (card.skillSub == CardData.SKILL_GUARD) {
          coe *= 1.0f - (card.skillSubValue / 100f);
        }
        if (card.skillSub == 2 && level == 2) {
          coe *= 1.0f - (card.skillSubValue / 100f);
        }
        if (card.skillSub == 3 && level >= 2) {
          coe *= 1.0f - (card.skillSubValue / 100f);
        }
        break;
      case FIRST:
      case LAST: 
        if (card.skillSub == CardData.SKILL_GUARD) {
          coe *= 1.0f - (card.skillSubValue / 100f);
        }
        if (card.skillSub == CardData.SKILL_GUARD_BOSS) {
          coe *= 1.0f - (card.skillSubValue / 100f);
        }
        if (card.skillSub == 2 && level == 2) {
          coe *= 1.0f - (card.skillSubValue / 100f);
        }
        if (card.skillSub == 3 && level >= 2) {
          coe *= 1.0f - (card.skillSubValue / 100f);
        }
        break;
    }
    return coe;
  }

  /// <summary>
  /// Each card's bonus is its own attack skills, plus boosts from each of the other two cards, plus
  /// any all-targets boost of its own.
  /// </summary>
  public int[] GetAtk(string scene) {
    var card1 = cardProps[0];
    var card2 = cardProps[1];
    var card3 = cardProps[2];
    var atk1 = 0;
    var atk2 = 0;
    var atk3 = 0;

    // Attack skills count first, independent of the other cards.
    atk1 += AttackToPAtk(card1, scene);
    atk2 += AttackToPAtk(card2, scene);
    atk3 += AttackToPAtk(card3, scene);

    // Boost terms depend on which partner is a BOOST card, so each card is checked against both
    // others.
    atk1 += BoostToPAtk(card1, card2, scene);
    atk1 += BoostToPAtk(card1, card3, scene);
    atk1 += SelfBoostToPAtk(card1, scene);

    atk2 += BoostToPAtk(card2, card1, scene);
    atk2 += BoostToPAtk(card2, card3, scene);
    atk2 += SelfBoostToPAtk(card2, scene);

    atk3 += BoostToPAtk(card3, card1, scene);
    atk3 += BoostToPAtk(card3, card2, scene);
    atk3 += SelfBoostToPAtk(card3, scene);

    return new int[] { atk1, atk2, atk3 };
  }

  /// <summary>
  /// Same attack part as GetAtk, kept separate for the deck text.
  /// </summary>
  public int[] GetAtkOnlyAttack(string scene) {
    var card1 = cardProps[0];
    var card2 = cardProps[1];
    var card3 = cardProps[2];
    var atk1 = 0;
    var atk2 = 0;
    var atk3 = 0;

    atk1 += AttackToPAtk(card1, scene);
    atk2 += AttackToPAtk(card2, scene);
    atk3 += AttackToPAtk(card3, scene);

    return new int[] { atk1, atk2, atk3 };
  }

  /// <summary>
  /// Same boost part as GetAtk, so this result plus GetAtkOnlyAttack equals GetAtk for the same
  /// scene.
  /// </summary>
  public int[] GetAtkOnlyBoost(string scene) {
    var card1 = cardProps[0];
    var card2 = cardProps[1];
    var card3 = cardProps[2];
    var atk1 = 0;
    var atk2 = 0;
    var atk3 = 0;

    atk1 += BoostToPAtk(card1, card2, scene);
    atk1 += BoostToPAtk(card1, card3, scene);
    atk1 += SelfBoostToPAtk(card1, scene);
    
    atk2 += BoostToPAtk(card2, card1, scene);
    atk2 += BoostToPAtk(card2, card3, scene);
    atk2 += SelfBoostToPAtk(card2, scene);

    atk3 += BoostToPAtk(card3, card1, scene);
    atk3 += BoostToPAtk(card3, card2, scene);
    atk3 += SelfBoostToPAtk(card3, scene);

    return new int[] { atk1, atk2, atk3 };
  }

  /// <summary>
  /// ORANGE always gets +10; otherwise RED beats BLUE and loses to YELLOW, YELLOW beats RED and
  /// loses to BLUE, and BLUE beats YELLOW and loses to RED. Any other pairing gives 0.
  /// </summary>
  private int GetAttrCoe(int card, int boss) {
    if (card == CardData.ORANGE) {
      return 10;
    } else if (card == CardData.RED) {
      if (boss == CardData.YELLOW) {
        return -10;
      } else if (boss == CardData.BLUE) {
        return 10;
      } else {
        return 0;
      }
    } else if (card == CardData.YELLOW) {
      if (boss == CardData.BLUE) {
        return -10;
      } else if (boss == CardData.RED) {
        return 10;
      } else {
        return 0;
      }
    } else if (card == CardData.BLUE) {
      if (boss == CardData.RED) {
        return -10;
      } else if (boss == CardData.YELLOW) {
        return 10;
      } else {
        return 0;
      }
    }
    return 0;
  }

  /// <summary>
  /// Returns the same table as GetAttrCoe.
  /// </summary>
  private int AttrToPAtk(int card, int boss) {
    if (card == CardData.ORANGE) {
      return 10;
    } else if (card == CardData.RED) {
      if (boss == CardData.YELLOW) {
        return -10;
      } else if (boss == CardData.BLUE) {
        return 10;
      } else {
        return 0;
      }
    } else if (card == CardData.YELLOW) {
      if (boss == CardData.BLUE) {
        return -10;
      } else if (boss == CardData.RED) {
        return 10;
      } else {
        return 0;
      }
    } else if (card == CardData.BLUE) {
      if (boss == CardData.RED) {
        return -10;
      } else if (boss == CardData.YELLOW) {
        return 10;
      } else {
        return 0;
      }
    }
    return 0;
  }

  private int AttackToPAtk(CardData card, string scene) {
    var value = 0;

    // The main skill counts only on ATTACK cards, but the sub-skill below counts on any card type.
    if (card.type == CardData.ATTACK) {
      if (AttackEnable(scene, card.skillMain)) {
        value += card.skillMainValue;
      }
    }

    // A sub value below 1 ends the sum with only the main part.
    if (card.skillSubValue < 1) {
      return value;
    }

    if (AttackEnable(scene, card.skillSub)) {
      value += card.skillSubValue;
    }
    return value;
  }

  /// <summary>
  /// CAT accepts SKILL_ATTACK and SKILL_ATTACK_FIRST; FIRST adds SKILL_ATTACK_BOSS; LAST accepts
  /// SKILL_ATTACK, SKILL_ATTACK_AFTER and SKILL_ATTACK_BOSS.
  /// </summary>
  private bool AttackEnable(string scene, int skill) {
    switch (scene) {
      case CAT:
        return skill == CardData.SKILL_ATTACK || skill == CardData.SKILL_ATTACK_FIRST;
      case FIRST:{
        if (skill == CardData.SKILL_ATTACK || skill == CardData.SKILL_ATTACK_FIRST) {
          return true;
        } else if (skill == CardData.SKILL_ATTACK_BOSS) {
          return true;
        }
        return false;
      }
      case LAST: {
        if (skill == CardData.SKILL_ATTACK || skill == CardData.SKILL_ATTACK_AFTER) {
          return true;
        } else if (skill == CardData.SKILL_ATTACK_BOSS) {
          return true;
        }
        return false;
      }
      default:
        return false;
    }
  }

  private int BoostToPAtk(CardData card, CardData pair, string scene) {
    // Only a BOOST partner with a main value of at least 1 gives anything.
    if (pair.type != CardData.BOOST) {
      return 0;
    } else if (pair.skillMainValue < 1) {
      return 0;
    }

    var value = 0;
    // An ATTACK card takes SKILL_BOOST or SKILL_BOOST_ALL in the CAT scene, and any main skill of
    // the boost card in the boss scenes.
    if (card.type == CardData.ATTACK) {
      switch (scene) {
        case CAT: {
          if (pair.skillMain == CardData.SKILL_BOOST) {
            value += pair.skillMainValue;
          }
          if (pair.skillMain == CardData.SKILL_BOOST_ALL) {
            value += pair.skillMainValue;
          }
          break;
        }
        case FIRST:
        case LAST: {
          value += pair.skillMainValue;
          break;
        }
        default:
          break;
      }
      return value;
    }
     
    // BOOST and GUARD cards take only all-targets boosts: SKILL_BOOST_ALL everywhere, plus
    // SKILL_BOOST_BOSS_ALL in the boss scenes.
    if (card.type == CardData.BOOST || card.type == CardData.GUARD) {
      switch (scene) {
        case CAT: {
          if (pair.skillMain == CardData.SKILL_BOOST_ALL) {
            value += pair.skillMainValue;
          }
          break;
        }
        case FIRST:
        case LAST: {
          if (pair.skillMain == CardData.SKILL_BOOST_ALL) {
            value += pair.skillMainValue;
          }
          if (pair.skillMain == CardData.SKILL_BOOST_BOSS_ALL) {
            value += pair.skillMainValue;
          }
          break;
        }
        default:
          return 0;
      }
      return value;
    }

    return value;
  }

  /// <summary>
  /// A BOOST card applies its own all-targets boost to itself, under the same scene rules as for
  /// partners.
  /// </summary>
  private int SelfBoostToPAtk(CardData card, string scene) {
    if (card.type != CardData.BOOST) {
      return 0;
    } else if (card.skillMainValue < 1) {
      return 0;
    }

    var value = 0;
    switch (scene) {
      case CAT: {
        if (card.skillMain == CardData.SKILL_BOOST_ALL) {
          value += card.skillMainValue;
        }
        break;
      }
      case FIRST:
      case LAST: {
        if (card.skillMain == CardData.SKILL_BOOST_ALL) {
          value += card.skillMainValue;
        }
        if (card.skillMain == CardData.SKILL_BOOST_BOSS_ALL) {
          value += card.skillMainValue;
        }
        break;
      }
      default:
        return 0;
    }
    return value;
  }

  /// <summary>
  /// Returns percentage points for one skill slot; skills other than these three give 0.
  /// </summary>
  private int CalcSPAtk(int skill, int value) {
    var total = 0;
    // For example, IntimacyLevel 50 and value 20 give floor(10) = 10.
    if (skill == CardData.SKILL_ATTACK_TRUST) {
      total += Mathf.FloorToInt(UserdataCtrl.playerProp.IntimacyLevel * value / 100f);
    } else if (skill == CardData.SKILL_ATTACK_GRAZE) {
      total += judgeCounts[JudgeType.Graze] + value;
    } else if (skill == CardData.SKILL_ATTACK_SURROUND) {
      // The value is scaled by the square of the missing HP fraction.
      total += Mathf.FloorToInt(Mathf.Pow(Mathf.Clamp01(1f - playerHp / playerMaxHp), 2f) * value);
    }
    return total;
  }

  /// <summary>
  /// Both slots' points are added and turned into a multiplier; for example, 12 + 10 gives 1.22.
  /// </summary>
  private float CalcSPAtk(CardData card) {
    var value1 = CalcSPAtk(card.skillMain, card.skillMainValue);
    var value2 = CalcSPAtk(card.skillSub , card.skillSubValue);
    return 1.0f + ((value1 + value2) / 100f);
  }

  /// <summary>
  /// Recomputes all three multipliers, then refreshes the deck text for the current phase so the
  /// shown attack stays in step.
  /// </summary>
  private void UpdateSPAtk() {
      leftAtkSP = CalcSPAtk(cardProps[0]);
      centerAtkSP = CalcSPAtk(cardProps[1]);
      rightAtkSP = CalcSPAtk(cardProps[2]);
      if (GameCtrl.isODTime)
        uiCtrl.ODDeckText(cardProps, GetAtkOnlyAttack(LAST), GetAtkOnlyBoost(LAST));
      else if (GameCtrl.isBossTime)
        uiCtrl.BossDeckText(cardProps, GetAtkOnlyAttack(FIRST), GetAtkOnlyBoost(FIRST));
      else
        uiCtrl.InitDeckText(cardProps, GetAtkOnlyAttack(CAT), GetAtkOnlyBoost(CAT));
  }

  /// <summary>
  /// Main and sub heal values add up, so a card with both counts twice.
  /// </summary>
  private int HealValue(CardData card) {
    var value = 0;
    if (card.skillMain == CardData.SKILL_HEAL) {
      value += card.skillMainValue;
    }
    if (card.skillSub == CardData.SKILL_HEAL) {
      value += card.skillSubValue;
    }
    return value;
  }

  /// <summary>
  /// An ex hit uses half alpha.
  /// </summary>
  public Color GetBombColor(int lane, bool ex = false) {
    var alpha = 1f;
    if (ex) {
      alpha = .5f;
    }

    // Mirror swaps red and blue between lanes 1, 4, 7, 10 and 3, 6, 9, 12; other lanes fall
    // through to the normal table.
    if (GameCtrl.options.Mirror) {
      switch (lane) {
        case 3:
        case 6:
        case 9:
        case 12:
          return new Color(1.0f, 0f, 0f, alpha);
        case 1:
        case 4:
        case 7:
        case 10:
          return new Color(0f, 0f, 1.0f, alpha);
      }
    }
    switch (lane) {
      case 0:
      case 13:
        return new Color(1.0f, 0f, 1.0f, alpha);
      case 1:
      case 4:
      case 7:
      case 10:
        return new Color(1.0f, 0f, 0f, alpha);
      case 2:
      case 5:
      case 8:
      case 11:
        return new Color(0f, 1.0f, 0f, alpha);
      case 3:
      case 6:
      case 9:
      case 12:
        return new Color(0f, 0f, 1.0f, alpha);
      case 31:
      case 32:
        return new Color(1.0f, 1.0f, 0f, alpha);
      default:
        return new Color(1.0f, 1.0f, 1.0f, alpha);
    }
  }

  /// <summary>
  /// Difficulties 0 to 6 map to 1 to 1.3; unknown values use 1.
  /// </summary>
  private float GetBScoreCoe() {
    var coe = 1f;
    switch (GameCtrl.beatmap.Difficulty) {
      case 0:
        coe = 1f;
        break;
      case 1:
        coe = 1.05f;
        break;
      case 2:
        coe = 1.15f;
        break;
      case 3:
        coe = 1.2f;
        break;
      case 4:
        coe = 1.25f;
        break;
      case 5:
        coe = 1.25f;
        break;
      case 6:
        coe = 1.3f;
        break;
      default:
        coe = 1f;
        break;
    }
    // For example, boss level 1 on difficulty 2 gives 200 × 1.15 × 100 / 3 ≈ 7666.7.
    return (199 + bossProp.level) * coe * 100 / 3;
  }

  /// <summary>
  /// Chooses the hit sound from the note type, lane, ex flag and judgment.
  /// </summary>
  private NoteSoundCtrl.SoundCue GetSEType(int lane, NoteKind type, bool ex, JudgeType judge) {
    switch (type) {
      case NoteKind.Single:
      case NoteKind.Long:
        if (lane == GameCtrl.LANE_LEFT) {
          // On each lane the ex sound takes precedence; otherwise a judgment at or after Geki in
          // JudgeType order plays MacaronGeki.
          if (ex) {
            return NoteSoundCtrl.SoundCue.ExLeftSide;
          } else if (judge >= JudgeType.Geki) {
            return NoteSoundCtrl.SoundCue.MacaronGeki;
          } else {
            return NoteSoundCtrl.SoundCue.LeftSide;
          }
        } else if (lane == GameCtrl.LANE_RIGHT) {
          if (ex) {
            return NoteSoundCtrl.SoundCue.ExRightSide;
          } else if (judge >= JudgeType.Geki) {
            return NoteSoundCtrl.SoundCue.MacaronGeki;
          } else {
            return NoteSoundCtrl.SoundCue.RightSide;
          }
        } else {
          if (ex) {
            return NoteSoundCtrl.SoundCue.ExMacaron;
          } else if (judge >= JudgeType.Geki) {
            return NoteSoundCtrl.SoundCue.MacaronGeki;
          } else {
            return NoteSoundCtrl.SoundCue.Macaron;
          }
        }
      case NoteKind.HoldEnd:
        return NoteSoundCtrl.SoundCue.HoldEnd;
      case NoteKind.Pudding:
        return NoteSoundCtrl.SoundCue.Pudding;
      case NoteKind.Flick:
        // Any flick lane other than 31 plays the right-flick sound.
        if (lane == 31) {
          return NoteSoundCtrl.SoundCue.LeftFlick;
        } else {
          return NoteSoundCtrl.SoundCue.RightFlick;
        }
      case NoteKind.Bullet:
        return NoteSoundCtrl.SoundCue.Dodge;
      // None tells OnHit to play nothing.
      default:
        return NoteSoundCtrl.SoundCue.None;
    }
  }
}
