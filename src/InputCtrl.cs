/*
 * Turns keyboard keys, a connected controller read through OntrollReader, or on-screen virtual
 * buttons into per-frame button state that other code reads through static flags and lane lookups.
 * Each frame the owner calls ManualUpdate (during play) or SelectorUpdate (on the selection
 * screen); both clear the one-frame push and up flags first, then feed every press and release
 * into PushDown and PushUp. PushDown sets the flags, lights the button's border and counts
 * presses, and during an active game in GameScene passes the press to Hit, which judges the first
 * matching note within the hit window. The same class also tracks lever motion as buffered left
 * and right flick totals and edits and restores key bindings while keeping their on-screen labels
 * in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class InputCtrl : MonoBehaviour
{
    [SerializeField] private GameCtrl gameCtrl;
    /// <summary>
    /// When reader.foundDevice is true, ManualUpdate and SelectorUpdate read buttons from this
    /// reader and skip the keyboard, and UpdateFlickValue takes its lever value from it instead of
    /// PlayerCtrl.inputXone.
    /// </summary>
    [SerializeField] public OntrollReader reader;

    [SerializeField] private GameObject virtualButtons;
    /// <summary>
    /// Each border is set to KANGEKI.COLOR_PRIMARY by PushDown and to releasedColor by PushUp, so
    /// it is visible only while its button is held.
    /// </summary>
    [SerializeField] private Image borderRed1;
    [SerializeField] private Image borderGreen1;
    [SerializeField] private Image borderBlue1;

    [SerializeField] private Image borderRed2;
    [SerializeField] private Image borderGreen2;
    [SerializeField] private Image borderBlue2;

    [SerializeField] private Image borderSide1;
    [SerializeField] private Image borderSide2;

    [SerializeField] private Image borderMenu1;
    [SerializeField] private Image borderMenu2;

    /// <summary>
    /// Only SelectorUpdate writes this slider; it shows the device lever, or 0 when no device is
    /// found.
    /// </summary>
    [SerializeField] private Slider sliderLever;
    [SerializeField] private TextMeshProUGUI textLeverValue;
    [SerializeField] private TextMeshProUGUI textLeftValue;
    [SerializeField] private TextMeshProUGUI textRightValue;

    [SerializeField] private TextMeshProUGUI textRed1;
    [SerializeField] private TextMeshProUGUI textRed2;
    [SerializeField] private TextMeshProUGUI textGreen1;
    [SerializeField] private TextMeshProUGUI textGreen2;
    [SerializeField] private TextMeshProUGUI textBlue1;
    [SerializeField] private TextMeshProUGUI textBlue2;
    [SerializeField] private TextMeshProUGUI textSide1;
    [SerializeField] private TextMeshProUGUI textSide2;
    [SerializeField] private TextMeshProUGUI textMenu1;
    [SerializeField] private TextMeshProUGUI textMenu2;

    [SerializeField] private TextMeshProUGUI readyText;
    /// <summary>
    /// Live bindings, changed by SetKeyConfig and reset by SetDefaultKey; they hold ten buttons, so
    /// MENU3 and MENU4 can come only from the device or virtual buttons, never from the keyboard.
    /// </summary>
    public static Dictionary<KANGEKI.ButtonId, KeyCode> keys = new Dictionary<KANGEKI.ButtonId, KeyCode>()
        {
            {KANGEKI.ButtonId.RED1,KeyCode.S},
            {KANGEKI.ButtonId.GREEN1,KeyCode.D},
            {KANGEKI.ButtonId.BLUE1,KeyCode.F},
            {KANGEKI.ButtonId.RED2,KeyCode.J},
            {KANGEKI.ButtonId.GREEN2,KeyCode.K},
            {KANGEKI.ButtonId.BLUE2,KeyCode.L},
            {KANGEKI.ButtonId.SIDE1,KeyCode.LeftShift},
            {KANGEKI.ButtonId.SIDE2,KeyCode.P},
            {KANGEKI.ButtonId.MENU1,KeyCode.Space},
            {KANGEKI.ButtonId.MENU2,KeyCode.Return}
        };
    /// <summary>
    /// A second dictionary with the same pairs as keys, so editing keys leaves it intact and
    /// SetDefaultKey can copy the defaults back.
    /// </summary>
    public static Dictionary<KANGEKI.ButtonId, KeyCode> defaultKeys = new Dictionary<KANGEKI.ButtonId, KeyCode>()
        {
            {KANGEKI.ButtonId.RED1,KeyCode.S},
            {KANGEKI.ButtonId.GREEN1,KeyCode.D},
            {KANGEKI.ButtonId.BLUE1,KeyCode.F},
            {KANGEKI.ButtonId.RED2,KeyCode.J},
            {KANGEKI.ButtonId.GREEN2,KeyCode.K},
            {KANGEKI.ButtonId.BLUE2,KeyCode.L},
            {KANGEKI.ButtonId.SIDE1,KeyCode.LeftShift},
            {KANGEKI.ButtonId.SIDE2,KeyCode.P},
            {KANGEKI.ButtonId.MENU1,KeyCode.Space},
            {KANGEKI.ButtonId.MENU2,KeyCode.Return}
        };
    /// <summary>
    /// Push flags are true only in the frame a press was handled: PushOff clears them (except the
    /// Menu3 and Menu4 ones) at the start of each ManualUpdate and SelectorUpdate.
    /// </summary>
    public static bool pushRed1 = false;
    public static bool pushRed2 = false;
    public static bool pushGreen1 = false;
    public static bool pushGreen2 = false;
    public static bool pushBlue1 = false;
    public static bool pushBlue2 = false;
    public static bool pushSide1 = false;
    public static bool pushSide2 = false;
    public static bool pushMenu1 = false;
    public static bool pushMenu2 = false;
    public static bool pushMenu3 = false;
    public static bool pushMenu4 = false;
    /// <summary>
    /// Up flags mark a release in the current frame and are cleared by PushOff alongside the push
    /// flags.
    /// </summary>
    public static bool upRed1 = false;
    public static bool upRed2 = false;
    public static bool upGreen1 = false;
    public static bool upGreen2 = false;
    public static bool upBlue1 = false;
    public static bool upBlue2 = false;
    public static bool upSide1 = false;
    public static bool upSide2 = false;
    public static bool upMenu1 = false;
    public static bool upMenu2 = false;
    public static bool upMenu3 = false;
    public static bool upMenu4 = false;
    /// <summary>
    /// Hold flags stay true from PushDown until the matching PushUp, across frames; Start clears
    /// them through HoldOff.
    /// </summary>
    public static bool holdRed1 = false;
    public static bool holdRed2 = false;
    public static bool holdGreen1 = false;
    public static bool holdGreen2 = false;
    public static bool holdBlue1 = false;
    public static bool holdBlue2 = false;
    public static bool holdSide1 = false;
    public static bool holdSide2 = false;
    public static bool holdMenu1 = false;
    public static bool holdMenu2 = false;
    public static bool holdMenu3 = false;
    public static bool holdMenu4 = false;
    
    /// <summary>
    /// Set from the device on every UpdateOntrollerInput, even when autoButton makes it skip the
    /// buttons.
    /// </summary>
    public static float lever = 0f;
    /// <summary>
    /// Press counters rise only while counting is true, and Init sets them back to 0.
    /// </summary>
    public static int countRed1 = 0;
    public static int countRed2 = 0;
    public static int countGreen1 = 0;
    public static int countGreen2 = 0;
    public static int countBlue1 = 0;
    public static int countBlue2 = 0;
    public static int countSide1 = 0;
    public static int countSide2 = 0;
    public static int countMenu1 = 0;
    public static int countMenu2 = 0;
    public static int countMenu3 = 0;
    public static int countMenu4 = 0;
    public static float countLever = 0f;
    /// <summary>
    /// Switched by Count; while false, PushDown and UpdateFlickValue leave every counter unchanged.
    /// </summary>
    public static bool counting = false;

    // -----フリック処理-----
    public static float totalLeft = 0f;
    /// <summary>
    /// Sum of the buffered positive lever changes; totalLeft is the matching sum of negative
    /// changes, so it is never above 0.
    /// </summary>
    public static float totalRight = 0f;
    /// <summary>
    /// Starts at 0, so the first UpdateFlickValue records the whole first reading as one movement.
    /// </summary>
    private float previousLever;

    /// <summary>
    /// Each queue keeps at most flickBufferSize samples, one per UpdateFlickValue call, so the
    /// totals cover only the latest calls.
    /// </summary>
    private Queue<float> leftFlicks = new Queue<float>();
    private Queue<float> rightFlicks = new Queue<float>();

    /// <summary>
    /// Hit window, compared with the gap between a note's StartSec and GameCtrl.currentJusticeSec;
    /// Start replaces this 0.3 with Judger.JudgeWidth[JudgeType.Hit].
    /// </summary>
    private float judgeWidth = 0.3f;
    private int flickBufferSize = 12;

    /// <summary>
    /// False while Init runs and true once it has finished.
    /// </summary>
    public bool ready = false;

    /// <summary>
    /// Built in Start from KANGEKI.COLOR_DARK with alpha 0, so a released border is fully
    /// transparent.
    /// </summary>
    private Color releasedColor;

    /// <summary>
    /// Reverse lookup of a key's button; for an unbound key FirstOrDefault gives a default pair, so
    /// the result is the enum's default value rather than an error.
    /// </summary>
    public static KANGEKI.ButtonId Kbutton(KeyCode code)
    {
        return keys.FirstOrDefault(k => k.Value == code).Key;
    }

    /// <summary>
    /// Receives only values at or below 0 from UpdateFlickValue; after enqueueing, the oldest
    /// sample is dropped once more than flickBufferSize are held.
    /// </summary>
    public void FlickLeft(float value)
    {
        leftFlicks.Enqueue(value);
        if (leftFlicks.Count > flickBufferSize)
        {
            leftFlicks.Dequeue();
        }
        // Summing the whole queue on every call makes the total the net leftward movement over the
        // last twelve samples.
        totalLeft = leftFlicks.Sum(v => v);
        // The label shows the magnitude, because left values are stored as negatives.
        textLeftValue.text = Mathf.Abs(totalLeft).ToString("0.00");
    }

    /// <summary>
    /// Mirror of FlickLeft for values at or above 0, with the same buffer size and no sign change
    /// on the label.
    /// </summary>
    public void FlickRight(float value)
    {
        rightFlicks.Enqueue(value);
        if (rightFlicks.Count > flickBufferSize)
        {
            rightFlicks.Dequeue();
        }
        totalRight = rightFlicks.Sum(v => v);
        textRightValue.text = totalRight.ToString("0.00");
    }

    /// <summary>
    /// Splits one lever change into its left and right parts; each call pushes exactly one sample
    /// into each queue, the part in the other direction being 0. Example: previous 0.2 and current
    /// 0.5 give a change of 0.3, so FlickLeft gets 0 and FlickRight gets 0.3.
    /// </summary>
    public void UpdateFlickValue()
    {
        float value = reader.foundDevice ? reader.GetLever() : PlayerCtrl.inputXone;
        FlickLeft(Mathf.Min(value - previousLever, 0));
        FlickRight(Mathf.Max(value - previousLever, 0));
        if (counting)
        {
            // Counts distance in both directions, so 0.2→0.5→0.2 adds 0.6 while counting.
            countLever += Mathf.Abs(value - previousLever);
        }
        // Must come after both flick calls and the counter, which all need the old value.
        previousLever = value;
        textLeverValue.text = value.ToString("0.00");
    }

    /// <summary>
    /// Stops counting before zeroing the counters, so no press lands between the reset and the end
    /// of Init.
    /// </summary>
    public void Init()
    {
        ready = false;
        Count(false);
        countRed1 = 0;
        countRed2 = 0;
        countGreen1 = 0;
        countGreen2 = 0;
        countBlue1 = 0;
        countBlue2 = 0;
        countSide1 = 0;
        countSide2 = 0;
        countMenu1 = 0;
        countMenu2 = 0;
        countMenu3 = 0;
        countMenu4 = 0;
        countLever = 0f;
        // The controller is set up only when GameCtrl asks for it and not when arriving from edit
        // mode; otherwise the ready message is cleared.
        if (GameCtrl.useOntroller && !GameCtrl.fromEditMode)
        {
            InitOntroller();
        }
        else
        {
            readyText.text = "";
        }
        ready = true;
    }

    /// <summary>
    /// Both branches show the string returned by reader.Init(), whether or not a device was found.
    /// </summary>
    public void InitOntroller ()
    {
        string text = reader.Init();
        if (reader.foundDevice)
        {
            readyText.text = text;
        }
        else
        {
            readyText.text = text;
        }
    }


    /// <summary>
    /// Puts all push, up and hold flags into a released state before the first frame reads them.
    /// </summary>
    void Start()
    {
        // The default 0.3 is used only by calls made before Start runs.
        judgeWidth = Judger.JudgeWidth[JudgeType.Hit];

        PushOff();
        HoldOff();

        releasedColor = KANGEKI.COLOR_DARK;
        // Alpha 0 keeps the dark tint but makes released borders invisible.
        releasedColor.a = 0f;
    }

    /// <summary>
    /// Controls whether PushDown increments the press counters and UpdateFlickValue accumulates
    /// countLever.
    /// </summary>
    public void Count(bool b)
    {
        counting = b;
    }

    // 押し込み情報
    public void PushDown(KANGEKI.ButtonId input)
    {
        // State, border colour and counter are updated for every press, in any scene or phase;
        // MENU3 and MENU4 have no border. Only the judging at the end is limited to an active
        // game.
        switch (input)
        {
            case KANGEKI.ButtonId.RED1:
                pushRed1 = true;
                holdRed1 = true;
                borderRed1.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countRed1++;
                break;
            case KANGEKI.ButtonId.RED2:
                pushRed2 = true;
                holdRed2 = true;
                borderRed2.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countRed2++;
                break;
            case KANGEKI.ButtonId.GREEN1:
                pushGreen1 = true;
                holdGreen1 = true;
                borderGreen1.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countGreen1++;
                break;
            case KANGEKI.ButtonId.GREEN2:
                pushGreen2 = true;
                holdGreen2 = true;
                borderGreen2.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countGreen2++;
                break;
            case KANGEKI.ButtonId.BLUE1:
                pushBlue1 = true;
                holdBlue1 = true;
                borderBlue1.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countBlue1++;
                break;
            case KANGEKI.ButtonId.BLUE2:
                pushBlue2 = true;
                holdBlue2 = true;
                borderBlue2.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countBlue2++;
                break;
            case KANGEKI.ButtonId.SIDE1:
                pushSide1 = true;
                holdSide1 = true;
                borderSide1.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countSide1++;
                break;
            case KANGEKI.ButtonId.SIDE2:
                pushSide2 = true;
                holdSide2 = true;
                borderSide2.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countSide2++;
                break;
            case KANGEKI.ButtonId.MENU1:
                pushMenu1 = true;
                holdMenu1 = true;
                borderMenu1.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countMenu1++;
                break;
            case KANGEKI.ButtonId.MENU2:
                pushMenu2 = true;
                holdMenu2 = true;
                borderMenu2.color = KANGEKI.COLOR_PRIMARY;
                if (counting) countMenu2++;
                break;
            case KANGEKI.ButtonId.MENU3:
                pushMenu3 = true;
                holdMenu3 = true;
                if (counting) countMenu3++;
                break;
            case KANGEKI.ButtonId.MENU4:
                pushMenu4 = true;
                holdMenu4 = true;
                if (counting) countMenu4++;
                break;
        }
        // Presses outside GameScene stop here, after the flags and borders are updated, so menus
        // can still read them.
        if (SceneManager.GetActiveScene().name != "GameScene")
        {
            // ゲーム中じゃない場合は無視する
            return;
        }
        if (GameCtrl.phase == GameCtrl.GamePhase.OFF)
        {
            // ゲーム前/終了後
            return;
        }
        // Reached only in GameScene with a phase other than OFF.
        Hit(input);
    }

    /// <summary>
    /// Each press judges at most one note. For a colour button the first note in list order that is
    /// not removed, not yet hit and within judgeWidth of the current time is hit; notes later in
    /// the list are ignored even if closer in time.
    /// </summary>
    public void Hit(KANGEKI.ButtonId input)
    {
        // While the field is moving out, presses change flags and borders in PushDown but judge no
        // notes.
        if (GameCtrl.fieldOuting) return;

        switch (input)
        {
            case KANGEKI.ButtonId.RED1:
            case KANGEKI.ButtonId.RED2:
                if (!GameCtrl.options.AutoMacaron)
                {
                    // Example with judgeWidth 0.3: a red note at 10.2 and current time 10.0 differ
                    // by 0.2, so it is hit; one at 10.4 differs by 0.4 and is left alone.
                    if(GameCtrl.redNotes.Any(n => !n.noteProp.IsRemoved && !n.hitted && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth))
                    {
                        // Uses the same condition as the Any check just above, so First always
                        // finds a note here.
                        GameCtrl.redNotes.First(n => !n.noteProp.IsRemoved && !n.hitted && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth).Hit();
                    }
                }
                break;

            case KANGEKI.ButtonId.GREEN1:
            case KANGEKI.ButtonId.GREEN2:
                if (!GameCtrl.options.AutoMacaron)
                {
                    if(GameCtrl.greenNotes.Any(n => !n.noteProp.IsRemoved && !n.hitted && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth))
                    {
                        GameCtrl.greenNotes.First(n => !n.noteProp.IsRemoved && !n.hitted && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth).Hit();
                    }
                }
                break;

            case KANGEKI.ButtonId.BLUE1:
            case KANGEKI.ButtonId.BLUE2:
                if (!GameCtrl.options.AutoMacaron)
                {
                    if(GameCtrl.blueNotes.Any(n => !n.noteProp.IsRemoved && !n.hitted && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth))
                    {
                        GameCtrl.blueNotes.First(n => !n.noteProp.IsRemoved && !n.hitted && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth).Hit();
                    }
                }
                break;

            case KANGEKI.ButtonId.SIDE1:
            case KANGEKI.ButtonId.SIDE2:
                // The side buttons are gated by the AutoSide option, while the colour buttons are gated
                // by AutoMacaron.
                if (!GameCtrl.options.AutoSide)
                {
                    // 分離
                    if (GameCtrl.options.DistinguishSide)
                    {
                        // With separated sides, SIDE1 can hit only notes whose Kind is LANE_LEFT
                        // and SIDE2 only those with LANE_RIGHT.
                        int channel = input == KANGEKI.ButtonId.SIDE1 ? GameCtrl.LANE_LEFT : GameCtrl.LANE_RIGHT;

                        if (GameCtrl.sideNotes.Any(n => !n.noteProp.IsRemoved && !n.hitted && n.noteProp.Kind == channel && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth))
                        {
                            GameCtrl.sideNotes.First(n => !n.noteProp.IsRemoved && !n.hitted && n.noteProp.Kind == channel && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth).Hit();
                        }
                    }
                    // 非分離
                    else
                    {
                        // Without separation either side button hits the first eligible side note,
                        // whatever its Kind.
                        if (GameCtrl.sideNotes.Any(n => !n.noteProp.IsRemoved && !n.hitted && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth))
                        {
                            GameCtrl.sideNotes.First(n => !n.noteProp.IsRemoved && !n.hitted && Mathf.Abs(n.noteProp.StartSec - GameCtrl.currentJusticeSec) <= judgeWidth).Hit();
                        }
                    }
                }
                break;

                case KANGEKI.ButtonId.MENU1:
                    // In iOS mode MENU1 opens panel F1 only during an active game; the matching
                    // PushUp closes it in any scene.
                    if (KANGEKI.iosMode)
                    {
                        gameCtrl.F1Panel(true);
                    }
                    break;

                case KANGEKI.ButtonId.MENU2:
                    if (KANGEKI.iosMode)
                    {
                        gameCtrl.F2Panel(true);
                    }
                    break;
        }
    }

    /// <summary>
    /// Release clears the hold flag, sets the up flag for this frame and hides the border; unlike
    /// PushDown it never reaches Hit and counts nothing.
    /// </summary>
    public void PushUp(KANGEKI.ButtonId input)
    {
        switch (input)
        {
            case KANGEKI.ButtonId.RED1:
                upRed1 = true;
                holdRed1 = false;
                borderRed1.color = releasedColor;
                break;

            case KANGEKI.ButtonId.RED2:
                upRed2 = true;
                holdRed2 = false;
                borderRed2.color = releasedColor;
                break;

            case KANGEKI.ButtonId.GREEN1:
                upGreen1 = true;
                holdGreen1 = false;
                borderGreen1.color = releasedColor;
                break;

            case KANGEKI.ButtonId.GREEN2:
                upGreen2 = true;
                holdGreen2 = false;
                borderGreen2.color = releasedColor;
                break;

            case KANGEKI.ButtonId.BLUE1:
                upBlue1 = true;
                holdBlue1 = false;
                borderBlue1.color = releasedColor;
                break;

            case KANGEKI.ButtonId.BLUE2:
                upBlue2 = true;
                holdBlue2 = false;
                borderBlue2.color = releasedColor;
                break;

            case KANGEKI.ButtonId.SIDE1:
                upSide1 = true;
                holdSide1 = false;
                borderSide1.color = releasedColor;
                break;

            case KANGEKI.ButtonId.SIDE2:
                upSide2 = true;
                holdSide2 = false;
                borderSide2.color = releasedColor;
                break;

            case KANGEKI.ButtonId.MENU1:
                upMenu1 = true;
                holdMenu1 = false;
                borderMenu1.color = releasedColor;
                // Closing the panel here pairs with the F1Panel(true) call in Hit, so releasing
                // MENU1 undoes the press.
                if (KANGEKI.iosMode)
                {
                    gameCtrl.F1Panel(false);
                }
                break;

            case KANGEKI.ButtonId.MENU2:
                upMenu2 = true;
                holdMenu2 = false;
                borderMenu2.color = releasedColor;
                if (KANGEKI.iosMode)
                {
                    gameCtrl.F2Panel(false);
                }
                break;

            case KANGEKI.ButtonId.MENU3:
                upMenu3 = true;
                holdMenu3 = false;
                break;

            case KANGEKI.ButtonId.MENU4:
                upMenu4 = true;
                holdMenu4 = false;
                break;
        }
    }

    /// <summary>
    /// Maps a lane number to the buttons that serve it: 0 and 25 are the side lanes, and lanes 1 to
    /// 24 cycle red, green, blue by (lane - 1) mod 3. Example: lane 7 gives (7 - 1) mod 3 = 0, so
    /// red.
    /// </summary>
    public static bool HoldButton(int lane)
    {
        switch (lane)
        {
            // Lane 0 follows only SIDE1 when sides are separated; otherwise either side button
            // holds it, matching how Hit treats side notes.
            case 0:
                if (GameCtrl.options.DistinguishSide)
                {
                    return holdSide1;
                }
                else
                {
                    return holdSide1 || holdSide2;
                }

            // Either red button holds any red lane; the two red buttons are not tied to lane
            // positions.
            case 1:
            case 4:
            case 7:
            case 10:
            case 13:
            case 16:
            case 19:
            case 22:
                return holdRed1 || holdRed2;

            case 2:
            case 5:
            case 8:
            case 11:
            case 14:
            case 17:
            case 20:
            case 23:
                return holdGreen1 || holdGreen2;

            case 3:
            case 6:
            case 9:
            case 12:
            case 15:
            case 18:
            case 21:
            case 24:
                return holdBlue1 || holdBlue2;

            case 25:
                if (GameCtrl.options.DistinguishSide)
                {
                    return holdSide2;
                }
                else
                {
                    return holdSide1 || holdSide2;
                }

            // Any lane outside 0 to 25, negative ones included, reports not held.
            default:
                return false;
        }
    }
    
    /// <summary>
    /// Lanes use the same mapping as HoldButton, but side lanes 0 and 25 always report only their
    /// own side button, whatever the DistinguishSide option is.
    /// </summary>
    public static bool UpButton(int lane)
    {
        switch (lane)
        {
            case 0:
                return upSide1;

            case 1:
            case 4:
            case 7:
            case 10:
            case 13:
            case 16:
            case 19:
            case 22:
                return upRed1 || upRed2;

            case 2:
            case 5:
            case 8:
            case 11:
            case 14:
            case 17:
            case 20:
            case 23:
                return upGreen1 || upGreen2;

            case 3:
            case 6:
            case 9:
            case 12:
            case 15:
            case 18:
            case 21:
            case 24:
                return upBlue1 || upBlue2;

            case 25:
                return upSide2;

            default:
                return false;
        }
    }

    /// <summary>
    /// Same lane mapping as UpButton; true only in the frame of the press, because PushOff clears
    /// push flags each update.
    /// </summary>
    public static bool PushButton(int lane)
    {
        switch (lane)
        {
            case 0:
                return pushSide1;

            case 1:
            case 4:
            case 7:
            case 10:
            case 13:
            case 16:
            case 19:
            case 22:
                return pushRed1 || pushRed2;

            case 2:
            case 5:
            case 8:
            case 11:
            case 14:
            case 17:
            case 20:
            case 23:
                return pushGreen1 || pushGreen2;

            case 3:
            case 6:
            case 9:
            case 12:
            case 15:
            case 18:
            case 21:
            case 24:
                return pushBlue1 || pushBlue2;

            case 25:
                return pushSide2;

            default:
                return false;
        }
    }

    /// <summary>
    /// Covers only the ten keyboard-bindable buttons' presses in this frame; MENU3, MENU4 and
    /// releases do not count.
    /// </summary>
    public static bool PushAny()
    {
        return pushRed1 || pushRed2 || pushGreen1 || pushGreen2 || pushBlue1 || pushBlue2 || pushSide1 || pushSide2 || pushMenu1 || pushMenu2;
    }

    /// <summary>
    /// Gameplay update: clears the one-frame flags, then reads from the device when one is found,
    /// otherwise from the keyboard. The order matters, because clearing after reading would erase
    /// this frame's presses.
    /// </summary>
    public void ManualUpdate()
    {
        PushOff();

        if (reader.foundDevice)
        {
            UpdateOntrollerInput();
        }
        else
        {
            // With autoButton on, keyboard presses are ignored entirely and the hold flags stay as
            // they were.
            if (!GameCtrl.autoButton)
            {
                // Presses are handled before releases, so a key that goes down and up in one frame
                // ends with push and up true and hold false.
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.SIDE1])) PushDown(KANGEKI.ButtonId.SIDE1);
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.SIDE2])) PushDown(KANGEKI.ButtonId.SIDE2);
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.RED1])) PushDown(KANGEKI.ButtonId.RED1);
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.RED2])) PushDown(KANGEKI.ButtonId.RED2);
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.GREEN1])) PushDown(KANGEKI.ButtonId.GREEN1);
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.GREEN2])) PushDown(KANGEKI.ButtonId.GREEN2);
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.BLUE1])) PushDown(KANGEKI.ButtonId.BLUE1);
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.BLUE2])) PushDown(KANGEKI.ButtonId.BLUE2);
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.MENU1])) PushDown(KANGEKI.ButtonId.MENU1);
                if (Input.GetKeyDown(keys[KANGEKI.ButtonId.MENU2])) PushDown(KANGEKI.ButtonId.MENU2);

                // Each release is looked up through the current bindings, so a key rebound while
                // held no longer releases its old button.
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.SIDE1])) PushUp(KANGEKI.ButtonId.SIDE1);
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.SIDE2])) PushUp(KANGEKI.ButtonId.SIDE2);
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.RED1])) PushUp(KANGEKI.ButtonId.RED1);
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.RED2])) PushUp(KANGEKI.ButtonId.RED2);
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.GREEN1])) PushUp(KANGEKI.ButtonId.GREEN1);
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.GREEN2])) PushUp(KANGEKI.ButtonId.GREEN2);
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.BLUE1])) PushUp(KANGEKI.ButtonId.BLUE1);
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.BLUE2])) PushUp(KANGEKI.ButtonId.BLUE2);
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.MENU1])) PushUp(KANGEKI.ButtonId.MENU1);
                if (Input.GetKeyUp(keys[KANGEKI.ButtonId.MENU2])) PushUp(KANGEKI.ButtonId.MENU2);
            }
        }
    }

    /// <summary>
    /// Selection-screen update: like ManualUpdate it clears flags and reads the device, but it also
    /// shows the raw lever to four places and does not check autoButton on the keyboard path.
    /// </summary>
    public void SelectorUpdate()
    {
        PushOff();

        if (reader.foundDevice)
        {
            UpdateOntrollerInput();
            textLeverValue.text = reader.GetLever().ToString("0.0000");
            sliderLever.value = reader.GetLever();
        }
        else
        {
            textLeverValue.text = "-";
            sliderLever.value = 0;
            // Walks the bound keys and maps each back with Kbutton, so the ten bound buttons are
            // covered without naming them one by one.
            foreach (KeyCode key in keys.Values)
            {
                if (Input.GetKeyDown(key)) PushDown(Kbutton(key));
                if (Input.GetKeyUp(key)) PushUp(Kbutton(key));
            }
        }
    }

    /// <summary>
    /// Reads one device sample and stores its lever value before the autoButton check, so the lever
    /// stays live when buttons are automated.
    /// </summary>
    private void UpdateOntrollerInput()
    {
        // ReadFromDevice must run first: GetButtonDown, GetButtonUp and GetLever are called after
        // it within this same frame.
        reader.ReadFromDevice();
        lever = reader.GetLever();

        // Under autoButton no device press or release reaches PushDown or PushUp, so flags and
        // hits come only from elsewhere.
        if (GameCtrl.autoButton)
        {
            return;
        }

        // 押したら
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_RED1))
        {
            // All twelve downs are handled before any up, as on the keyboard path, so a press and
            // release in one sample both register.
            PushDown(KANGEKI.ButtonId.RED1);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_RED2))
        {
            PushDown(KANGEKI.ButtonId.RED2);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_GREEN1))
        {
            PushDown(KANGEKI.ButtonId.GREEN1);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_GREEN2))
        {
            PushDown(KANGEKI.ButtonId.GREEN2);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_BLUE1))
        {
            PushDown(KANGEKI.ButtonId.BLUE1);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_BLUE2))
        {
            PushDown(KANGEKI.ButtonId.BLUE2);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_SIDE1))
        {
            PushDown(KANGEKI.ButtonId.SIDE1);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_SIDE2))
        {
            PushDown(KANGEKI.ButtonId.SIDE2);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_MENU1))
        {
            PushDown(KANGEKI.ButtonId.MENU1);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_MENU2))
        {
            PushDown(KANGEKI.ButtonId.MENU2);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_MENU3))
        {
            PushDown(KANGEKI.ButtonId.MENU3);
        }
        if (reader.GetButtonDown(KANGEKI.ONTROLLER_MENU4))
        {
            PushDown(KANGEKI.ButtonId.MENU4);
        }

        // 離したら
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_RED1))
        {
            // The release checks mirror the press checks one for one, including MENU3 and MENU4,
            // which only the device can produce.
            PushUp(KANGEKI.ButtonId.RED1);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_RED2))
        {
            PushUp(KANGEKI.ButtonId.RED2);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_GREEN1))
        {
            PushUp(KANGEKI.ButtonId.GREEN1);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_GREEN2))
        {
            PushUp(KANGEKI.ButtonId.GREEN2);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_BLUE1))
        {
            PushUp(KANGEKI.ButtonId.BLUE1);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_BLUE2))
        {
            PushUp(KANGEKI.ButtonId.BLUE2);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_SIDE1))
        {
            PushUp(KANGEKI.ButtonId.SIDE1);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_SIDE2))
        {
            PushUp(KANGEKI.ButtonId.SIDE2);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_MENU1))
        {
            PushUp(KANGEKI.ButtonId.MENU1);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_MENU2))
        {
            PushUp(KANGEKI.ButtonId.MENU2);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_MENU3))
        {
            PushUp(KANGEKI.ButtonId.MENU3);
        }
        if (reader.GetButtonUp(KANGEKI.ONTROLLER_MENU4))
        {
            PushUp(KANGEKI.ButtonId.MENU4);
        }
    }

    /// <summary>
    /// Returns the first key pressed this frame, in the order Enum.GetValues lists KeyCode, and
    /// logs it; KeyCode.Percent is returned when no key went down.
    /// </summary>
    public KeyCode GetPushKeyCode()
    {
        if (Input.anyKeyDown)
        {
            // Input.anyKeyDown is checked first so the enum is scanned only in frames that had a
            // press.
            foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(key))
                {
                    Debug.Log(key);
                    return key;
                }
            }
        }
        // Callers must treat KeyCode.Percent as no key, so that key itself can never be captured
        // here.
        return KeyCode.Percent;
    }

    /// <summary>
    /// Clears the push and up flags of the ten bindable buttons; the Menu3 and Menu4 flags are left
    /// untouched.
    /// </summary>
    private void PushOff()
    {
        pushRed1 = false;
        pushRed2 = false;
        pushGreen1 = false;
        pushGreen2 = false;
        pushBlue1 = false;
        pushBlue2 = false;
        pushSide1 = false;
        pushSide2 = false;
        pushMenu1 = false;
        pushMenu2 = false;

        upRed1 = false;
        upRed2 = false;
        upGreen1 = false;
        upGreen2 = false;
        upBlue1 = false;
        upBlue2 = false;
        upSide1 = false;
        upSide2 = false;
        upMenu1 = false;
        upMenu2 = false;
    }

    /// <summary>
    /// Releases every bindable button's hold flag without setting up flags or changing borders;
    /// Start calls it once.
    /// </summary>
    private void HoldOff()
    {
        holdSide1 = false;
        holdSide2 = false;
        holdRed1 = false;
        holdRed2 = false;
        holdGreen1 = false;
        holdGreen2 = false;
        holdBlue1 = false;
        holdBlue2 = false;
        holdMenu1 = false;
        holdMenu2 = false;
    }

    /// <summary>
    /// Binds code to button, and if another button already had that code, swaps the two keys so no
    /// key serves two buttons. Example: RED1=S and GREEN1=D, then SetKeyConfig(RED1, D) finds
    /// GREEN1, gives it S and sets RED1 to D.
    /// </summary>
    public void SetKeyConfig(KANGEKI.ButtonId button, KeyCode code)
    {
        if (keys.Any(k => k.Value == code))
        {
            KANGEKI.ButtonId conflic = keys.FirstOrDefault(k => k.Value == code).Key;
            // After this line keys[conflic] holds button's old key, so the next line leaves
            // keys[button] as it was; the final assignment below sets the new code.
            keys[conflic] = keys[button];
            keys[button] = keys[conflic];
            UpdateButtonLabel(conflic);
        }
        // Runs with or without a conflict; if code was already bound to this same button, nothing
        // changes.
        keys[button] = code;
        UpdateButtonLabel(button);
    }

    /// <summary>
    /// Copies every default back into keys and then refreshes all labels; buttons missing from
    /// defaultKeys would throw, but both dictionaries hold the same ten.
    /// </summary>
    public void SetDefaultKey()
    {
        // The keys are copied to a list first, so the dictionary is not enumerated while its
        // values are reassigned.
        foreach (var button in keys.Keys.ToList())
        {
            keys[button] = defaultKeys[button];
        }
        InitButtonLabel();
    }

    /// <summary>
    /// Shows the bound key's name on that button's label; MENU3 and MENU4 have no case and no
    /// label.
    /// </summary>
    public void UpdateButtonLabel(KANGEKI.ButtonId button)
    {
        switch (button)
        {
            case KANGEKI.ButtonId.RED1:
                textRed1.text = keys[button].ToString();
                break;
                
            case KANGEKI.ButtonId.RED2:
                textRed2.text = keys[button].ToString();
                break;

            case KANGEKI.ButtonId.GREEN1:
                textGreen1.text = keys[button].ToString();
                break;

            case KANGEKI.ButtonId.GREEN2:
                textGreen2.text = keys[button].ToString();
                break;

            case KANGEKI.ButtonId.BLUE1:
                textBlue1.text = keys[button].ToString();
                break;

            case KANGEKI.ButtonId.BLUE2:
                textBlue2.text = keys[button].ToString();
                break;

            case KANGEKI.ButtonId.SIDE1:
                textSide1.text = keys[button].ToString();
                break;
                
            case KANGEKI.ButtonId.SIDE2:
                textSide2.text = keys[button].ToString();
                break;
                
            case KANGEKI.ButtonId.MENU1:
                textMenu1.text = keys[button].ToString();
                break;

            case KANGEKI.ButtonId.MENU2:
                textMenu2.text = keys[button].ToString();
                break;
        }
    }

    /// <summary>
    /// Refreshes each label from the current bindings, for use after bindings change in bulk.
    /// </summary>
    public void InitButtonLabel()
    {
        foreach (var button in keys.Keys.ToList())
        {
            UpdateButtonLabel(button);
        }
    }

    /// <summary>
    /// The name is turned into a ButtonId by KANGEKI.GetButton and sent through PushDown, so
    /// virtual presses set flags, count and judge notes just like keys.
    /// </summary>
    public void VirtualPushDown(string button)
    {
        PushDown(KANGEKI.GetButton(button));
    }

    /// <summary>
    /// Release counterpart of VirtualPushDown, sent through PushUp with the same name conversion.
    /// </summary>
    public void VirtualPushUp(string button)
    {
        PushUp(KANGEKI.GetButton(button));
    }
}
