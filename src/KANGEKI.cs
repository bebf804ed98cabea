/*
 * Holds the game's shared settings and a few helpers that every scene reads directly through
 * static members. The settings cover controller button numbers, data folder paths, field and note
 * geometry, render queues, quad index and UV tables, timing, ranges for the random options, score
 * values, editor camera limits, colours and text gradients. The helpers turn user text into a
 * button or an int, pick a random index, shade a colour and apply the frame rate chosen in the
 * profile. Static fields start in the order they are written, so each gradient is built only after
 * the colours it uses are set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// The game's shared constants and small helpers. Play positions are in world units, where the
/// field's 192 chart ticks of width span 192 / Chart.NoteWidthUnit units; chart times are in beats
/// (48 ticks) and seconds.
/// </summary>
public class KANGEKI : MonoBehaviour
{
    /// <summary>
    /// The number behind each ButtonId equals the ONTROLLER_ constant of the same name (RED1 is 0,
    /// MENU4 is 11), so both lists must keep the same order for a cast between them to hold.
    /// </summary>
    public enum ButtonId
    {
        RED1,
        GREEN1,
        BLUE1,
        RED2,
        GREEN2,
        BLUE2,
        SIDE1,
        SIDE2,
        MENU1,
        MENU2,
        MENU3,
        MENU4
    }

    // Device button numbers of the controller, in the order OntrollReader reports them.
    public static readonly int ONTROLLER_RED1 = 0;
    public static readonly int ONTROLLER_GREEN1 = 1;
    public static readonly int ONTROLLER_BLUE1 = 2;
    public static readonly int ONTROLLER_RED2 = 3;
    public static readonly int ONTROLLER_GREEN2 = 4;
    public static readonly int ONTROLLER_BLUE2 = 5;
    public static readonly int ONTROLLER_SIDE1 = 6;
    public static readonly int ONTROLLER_SIDE2 = 7;
    public static readonly int ONTROLLER_MENU1 = 8;
    public static readonly int ONTROLLER_MENU2 = 9;
    public static readonly int ONTROLLER_MENU3 = 10;
    public static readonly int ONTROLLER_MENU4 = 11;

    public static bool iosMode = false;
    // The judge clock follows the music's playback position once the clip reports one.
    public static bool SYNCAUDIO = true;

    // Folders under the data folder; each is created when first asked for.
    public static string musicDirectory => DataFolder("Music");
    /// <summary>
    /// Each read of one of these properties calls DataFolder again and so touches the file system;
    /// read it once into a local when it is used in a loop.
    /// </summary>
    public static string editDirectory => DataFolder("Edit");
    public static string soundDirectory => DataFolder("Sound");
    public static string cardDirectory => DataFolder("Card");
    public static string captureDirectory => DataFolder("Capture");
    public static string playerModelDirectory => DataFolder("PlayerModel");

    // Field and lane geometry. A FIELD_GLOBAL_WIDTH of 2 makes Chart.NoteWidthUnit 20 ticks, so
    // the default field from x -96 to 96 spans 9.6 units.
    public static readonly float FIELD_GLOBAL_WIDTH = 2f;
    public static readonly float ALLOWABLE_AREA = 0.05f;
    public static readonly float FIELD_SPACE_MAXZ = 40f;
    public static readonly float FIELD_Y = 0f;
    public static readonly float FIELD_GUARD_WIDTH = 0.3f;
    public static readonly float FIELD_GUARD_ALPHA = 0.5f;
    public static readonly bool FIELD_GUARD_FLIP = false;
    public static readonly float FIELD_LINE_WIDTH = 0.08f;
    public static readonly float FIELD_LINE_HEIGHT = 0.01f;
    public static readonly float FIELD_WALL_SLOPE = 1f;
    public static readonly float LANE_WIDTH = 0.05f;
    public static readonly float LANE_Y = 0.005f;
    public static readonly float SIDE_LANE_NOTIFICATION_WIDTH = 3f;
    public static readonly float SIDE_LANE_NOTIFICATION_LENGTH = 4f;
    public static readonly float TRAIL_WIDTH = 0.4f;
    public static readonly float MACARON_WIDTH = 1f;
    public static readonly float MACARON_HEIGHT = 1f;
    public static readonly float MACARON_Y = 0.01f;
    public static readonly float FLICK_WIDTH = 1f;
    public static readonly float FLICK_HEIGHT = 1f;
    public static readonly float FLICK_MACARON_WIDTH = 1f;
    public static readonly float FLICK_MACARON_HEIGHT = 1f;
    public static readonly float FLICK_Y = 0.02f;
    public static readonly float FLICK_ANIMATE_SPEED = 2f;
    public static readonly float PUDDING_Y = 0.3f;
    public static readonly float PUDDING_BASESIZE = 1f;
    public static readonly float PUDDING_MAXSIZE = 1.2f;
    public static readonly float PUDDING_ATTRACT_TIME = 0.2f;
    public static readonly bool PUDDING_ANIMATION_OFFSET = true;
    public static readonly float LASER_Y = 0.02f;
    public static readonly float LASER_FLOORZ = -5f;
    public static readonly float LASER_ALERT_SPEED = 2f;
    public static readonly float LASER_ENTER = 0.2f;
    public static readonly float LASER_LEAVE = 0.3f;
    public const float PLAYER_SCALE = 1f;

    // Render queues, back to front.
    public static readonly int RQ_FIELD_BACK = 2000;
    public static readonly int RQ_FIELD = 2001;
    public static readonly int RQ_FIELD_LGARD = 2002;
    public static readonly int RQ_FIELD_RGARD = 2003;
    public static readonly int RQ_LANE_BASE = 100;
    public static readonly int RQ_TRAIL = 2600;

    // A quad's corners run near-left, far-left, far-right, near-right.
    public static readonly List<int> TRIANGLES = new List<int> { 0, 1, 2, 0, 2, 3 };
    /// <summary>
    /// Both of these lists reverse the winding of TRIANGLES (0, 2, 1 in place of 0, 1, 2), so the
    /// same four corners form a quad that faces the other way and is seen from behind.
    /// </summary>
    public static readonly List<int> TRIANGLES_BACK = new List<int> { 0, 2, 1, 0, 3, 2 };
    public static readonly List<int> TRIANGLES_BACK2 = new List<int> { 0, 2, 1, 0, 3, 2 };
    /// <summary>
    /// Each UV list gives the texture coordinate of the four corners in the corner order above.
    /// With UV_DEFAULT, v runs from 0 at the near edge to 1 at the far edge. UV_MIRROR swaps left
    /// and right. UV_HORIZONTAL, UV_LEFT and UV_RIGHT turn the texture so that u runs along the
    /// depth.
    /// </summary>
    public static readonly List<Vector2> UV_DEFAULT = new List<Vector2> { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
    public static readonly List<Vector2> UV_MIRROR = new List<Vector2> { new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f), new Vector2(0f, 0f) };
    public static readonly List<Vector2> UV_HORIZONTAL = new List<Vector2> { new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(0f, 0f) };
    public static readonly List<Vector2> UV_LEFT = new List<Vector2> { new Vector2(1f, 1f), new Vector2(1f, 0f), new Vector2(0f, 0f), new Vector2(0f, 1f) };
    public static readonly List<Vector2> UV_RIGHT = new List<Vector2> { new Vector2(0f, 1f), new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f) };

    // Timing, in seconds unless named in beats.
    public static readonly float TIMING_SEPARATE = 0.01f;
    public static readonly float HIT_INTERVAL = 1f;
    public static readonly float SIMULATE_VALUE1 = 0.6f;
    public static readonly float SIMULATE_VALUE2 = 0.85f;
    public static readonly float SIMULATE_VALUE3 = 0.97f;
    /// <summary>
    /// An AUTOSAVE_INTERVAL of 300 seconds is five minutes.
    /// </summary>
    public static readonly float AUTOSAVE_INTERVAL = 300f;
    public static readonly int AUTOSAVE_MAXFILE = 10;
    public static readonly float CURVE_FINENESS = 1f;

    // Ranges of the random options: rotations in degrees, sizes and speeds as factors, x ranges as
    // shares of the field width (the tapioca one in bars of 192 ticks).
    public static readonly float RANDOM_MIN_ROTATION_NOTE = -30f;
    public static readonly float RANDOM_MAX_ROTATION_NOTE = 30f;
    public static readonly float RANDOM_MIN_WIDTH_NOTE = 0.5f;
    public static readonly float RANDOM_MAX_WIDTH_NOTE = 1.5f;
    public static readonly float RANDOM_MIN_HEIGHT_NOTE = 0.5f;
    public static readonly float RANDOM_MAX_HEIGHT_NOTE = 1.5f;
    public static readonly float RANDOM_MIN_SPEED_NOTE = 0.75f;
    public static readonly float RANDOM_MAX_SPEED_NOTE = 1.25f;
    public static readonly float RANDOM_MIN_ROTATION_FLICK = -45f;
    public static readonly float RANDOM_MAX_ROTATION_FLICK = 45f;
    public static readonly float RANDOM_MIN_SPEED_FLICK = 0.75f;
    public static readonly float RANDOM_MAX_SPEED_FLICK = 1.25f;
    public static readonly float RANDOM_MIN_SIZE_PUDDING = 0.5f;
    public static readonly float RANDOM_MAX_SIZE_PUDDING = 2f;
    public static readonly float RANDOM_MIN_SPEED_PUDDING = 0.5f;
    public static readonly float RANDOM_MAX_SPEED_PUDDING = 1.5f;
    public static readonly float RANDOM_MIN_SIZE_TAPIOCA = 0.5f;
    public static readonly float RANDOM_MAX_SIZE_TAPIOCA = 2f;
    public static readonly float RANDOM_MIN_SPEED_TAPIOCA = 0.5f;
    public static readonly float RANDOM_MAX_SPEED_TAPIOCA = 1.5f;
    /// <summary>
    /// With the default field of 9.6 units, a share of 0.25 is 2.4 units. The tapioca range of 0.5
    /// bar is 96 ticks.
    /// </summary>
    public static readonly float RANDOM_X_RANGE_PUDDING = 0.25f;
    public static readonly float RANDOM_X_RANGE_FLICK = 0.25f;
    public static readonly float RANDOM_X_RANGE_TAPIOCA = 0.5f;
    public static readonly bool RANDOM_X_WITHUPPERX_PUDDING = true;

    // Score: the note score and the pudding score add up to the 1010000 of a perfect play.
    public static readonly int TOTAL_BASE_SCORE = 1000000;
    public static readonly int TOTAL_PUDDING_SCORE = 10000;
    public static readonly int DAMAGE_SCORE = -1000;
    public static readonly float BASE_DAMAGE = 10f;
    public static readonly int RECORD_MAX_NUM = 100;

    // Editor, in chart ticks.
    public static readonly float EDIT_ZZ = 1f;
    public static readonly float EDIT_RAIL_WIDTH = 2f;
    // A wheel notch at the default sensitivity (rate 0.1) moves the camera as far as a pan, zoom or page step.
    public static readonly float EDIT_CAMERA_SPEED_X = 200f;
    /// <summary>
    /// At the default rate of 0.1, one notch moves the camera 200 × 0.1 = 20 ticks in x, 250 × 0.1
    /// = 25 in y, and 1920 × 0.1 = 192 ticks in z, which is one bar.
    /// </summary>
    public static readonly float EDIT_CAMERA_SPEED_Y = 250f;
    public static readonly float EDIT_CAMERA_SPEED_Z = 1920f;
    /// <summary>
    /// The x limits of ±400 ticks leave the default field, which runs from -96 to 96, well inside
    /// the area the camera can reach.
    /// </summary>
    public static readonly float EDIT_CAMERA_MIN_X = -400f;
    public static readonly float EDIT_CAMERA_MAX_X = 400f;
    public static readonly float EDIT_CAMERA_MIN_Y = 10f;
    public static readonly float EDIT_CAMERA_MAX_Y = 2000f;

    public static readonly string SELECT_TEXTALIGN_PLAYERNAME = "LEFT";
    public static readonly string SELECT_TEXTALIGN_PLAYERTITLE = "LEFT";

    public static readonly Color COLOR_PRIMARY = new Color(1f, 0.4f, 0.6f);
    public static readonly Color COLOR_SECONDARY = new Color(0.3f, 0.8f, 1f);
    public static readonly Color COLOR_ACCENT = new Color(1f, 0.55f, 0.1f);
    public static readonly Color COLOR_TEXTACCENT = new Color(1f, 0.85f, 0.2f);
    public static readonly Color COLOR_BASE = new Color(0.9f, 0.9f, 0.9f);
    public static readonly Color COLOR_DARK = new Color(0.15f, 0.15f, 0.15f);
    public static readonly Color COLOR_HEART = new Color(1f, 0.3f, 0.45f);
    public static readonly Color COLOR_ORANGE = new Color(1f, 0.6f, 0.1f);
    public static readonly Color COLOR_KOK_PINK = new Color(1f, 0.45f, 0.8f);
    public static readonly Color COLOR_OD_RANK1 = new Color(0.6f, 0.9f, 1f);
    public static readonly Color COLOR_RANKB = new Color(0.3f, 0.6f, 1f);
    public static readonly Color COLOR_RANKC = new Color(0.4f, 0.8f, 0.4f);
    public static readonly Color COLOR_BASIC = new Color(0.3f, 0.8f, 0.3f);
    public static readonly Color COLOR_ADVANCED = new Color(1f, 0.8f, 0.1f);
    public static readonly Color COLOR_EXPERT = new Color(1f, 0.25f, 0.3f);
    public static readonly Color COLOR_MASTER = new Color(0.7f, 0.3f, 1f);
    public static readonly Color COLOR_LUNATIC = new Color(0.75f, 0.2f, 0.9f);
    public static readonly Color COLOR_LUNATIC_DARK_RED = new Color(0.45f, 0f, 0.1f);
    public static readonly Color COLOR_NOTE_RED = new Color(1f, 0.25f, 0.3f);
    public static readonly Color COLOR_NOTE_GREEN = new Color(0.3f, 0.9f, 0.35f);
    public static readonly Color COLOR_NOTE_BLUE = new Color(0.25f, 0.5f, 1f);
    public static readonly Color COLOR_NOTE_CYAN = new Color(0.2f, 0.9f, 1f);
    public static readonly Color COLOR_NOTE_MAGENTA = new Color(1f, 0.3f, 0.9f);
    /// <summary>
    /// These two colours have the same values as COLOR_NOTE_MAGENTA and COLOR_NOTE_CYAN but are
    /// separate fields, so changing one of them does not change the other.
    /// </summary>
    public static readonly Color COLOR_NOTE_LEFT = new Color(1f, 0.3f, 0.9f);
    public static readonly Color COLOR_NOTE_RIGHT = new Color(0.2f, 0.9f, 1f);
    public static readonly Color COLOR_EDITORCAMERA_BASE = new Color(0.1f, 0.1f, 0.12f);
    public static readonly Color COLOR_EDITORCAMERA_PREVIEW = new Color(0.05f, 0.05f, 0.2f);

    // Pudding bomb colours by pudding level 1 to 3.
    public static readonly Color[] PUDDING_COLORS = { new Color(1f, 0.85f, 0.3f), new Color(1f, 0.55f, 0.2f), new Color(1f, 0.3f, 0.5f) };
    // Indexed by CardData.type: attack, boost, guard.
    public static readonly Color[] CARD_TYPE_COLORS = { new Color(1f, 0.3f, 0.3f), new Color(1f, 0.8f, 0.2f), new Color(0.3f, 0.6f, 1f) };
    // Indexed by CardData.attribute (and BossInfo.attr): red, blue, yellow, orange.
    public static readonly Color[] CARD_ATTRIBUTE_COLORS = { new Color(1f, 0.3f, 0.3f), new Color(0.3f, 0.55f, 1f), new Color(1f, 0.85f, 0.2f), new Color(1f, 0.6f, 0.1f) };
    /// <summary>
    /// The darker panel shades use the same attribute order as CARD_ATTRIBUTE_COLORS.
    /// </summary>
    public static readonly Color[] CARD_ATTRIBUTE_PANEL_COLORS = { new Color(0.5f, 0.15f, 0.15f), new Color(0.15f, 0.25f, 0.5f), new Color(0.5f, 0.42f, 0.1f), new Color(0.5f, 0.3f, 0.05f) };
    // Indexed by the player's title grade.
    public static readonly string[] TITLE_GRADE_COLORCODES = { "#B0B0B0", "#8FD46A", "#5AB4FF", "#B57CFF", "#FF7CC8", "#FFB347", "#FFD700", "#FF5A5A", "#FFFFFF", "#00FFE0" };

    /// <summary>
    /// These initialisers use colour fields declared above them. If a gradient is moved above a
    /// COLOR_ field it uses, it reads that colour before it is set and gets an all-zero, fully
    /// clear colour.
    /// </summary>
    public static readonly VertexGradient GRAD_WHITE = Grad(Color.white, new Color(0.85f, 0.85f, 0.85f));
    public static readonly VertexGradient GRAD_SEMI_WHITE = Grad(new Color(1f, 1f, 1f, 0.8f), new Color(0.85f, 0.85f, 0.85f, 0.8f));
    public static readonly VertexGradient GRAD_SEMI_DARK = Grad(new Color(0.3f, 0.3f, 0.3f, 0.8f), new Color(0.1f, 0.1f, 0.1f, 0.8f));
    public static readonly VertexGradient GRAD_PRIMARY = Grad(COLOR_PRIMARY, new Color(1f, 0.2f, 0.4f));
    public static readonly VertexGradient GRAD_KOK = Grad(new Color(1f, 0.75f, 0.95f), COLOR_KOK_PINK);
    public static readonly VertexGradient GRAD_KANGEKI = Grad(new Color(1f, 0.95f, 0.5f), new Color(1f, 0.6f, 0.1f));
    public static readonly VertexGradient GRAD_GEKI = Grad(new Color(0.6f, 1f, 0.6f), new Color(0.2f, 0.8f, 0.3f));
    public static readonly VertexGradient GRAD_HIT = Grad(new Color(0.6f, 0.85f, 1f), new Color(0.2f, 0.5f, 1f));
    public static readonly VertexGradient GRAD_MISS = Grad(new Color(0.7f, 0.7f, 0.7f), new Color(0.4f, 0.4f, 0.4f));
    public static readonly VertexGradient GRAD_PUDDING = Grad(new Color(1f, 0.95f, 0.6f), new Color(0.9f, 0.6f, 0.2f));
    public static readonly VertexGradient GRAD_COMBO = Grad(new Color(1f, 1f, 0.8f), new Color(1f, 0.8f, 0.3f));
    public static readonly VertexGradient GRAD_LUNATIC = Grad(new Color(0.9f, 0.5f, 1f), COLOR_LUNATIC);
    public static readonly VertexGradient GRAD_ULTIMATE = Grad(new Color(1f, 0.4f, 0.4f), COLOR_LUNATIC_DARK_RED);

    /// <summary>
    /// VertexGradient takes top-left, top-right, bottom-left and bottom-right, so passing top twice
    /// and then bottom twice gives a plain vertical gradient.
    /// </summary>
    static VertexGradient Grad(Color top, Color bottom)
    {
        return new VertexGradient(top, top, bottom, bottom);
    }

    static string DataFolder(string name)
    {
        // The folder sits inside Application.dataPath, so where it ends up depends on the platform
        // and on whether the game runs in the editor or in a build.
        string path = Path.Combine(Application.dataPath, name);
        // CreateDirectory does nothing when the folder already exists and also creates any missing
        // parents. It throws if the path can't be created, and that exception reaches whoever read
        // the property.
        Directory.CreateDirectory(path);
        return path;
    }

    /// <summary>
    /// Resolves a button label such as "RED1" or "menu2" to its ButtonId; any other text throws.
    /// </summary>
    public static ButtonId GetButton(string name)
    {
        // Trimming and ignoring case make " menu2 " parse as MENU2. Enum.Parse also accepts a
        // number, so "3" gives RED2, while a number outside 0 to 11 gives a value with no name
        // instead of throwing. A null name throws at Trim.
        return (ButtonId)Enum.Parse(typeof(ButtonId), name.Trim(), true);
    }

    /// <summary>
    /// Reads an int from user input; text that is no whole number gives 0.
    /// </summary>
    public static int PInt(string text)
    {
        int value;
        // TryParse also accepts surrounding spaces and a sign, so " -12 " gives -12. Text such as
        // "1.5", a value beyond the int range, an empty string or null all give 0.
        return int.TryParse(text, out value) ? value : 0;
    }

    public static int RandIndex(int count)
    {
        // The upper bound of the int overload is exclusive, so the result runs from 0 to count -
        // 1. A count of 0 returns 0, which is no valid index, so callers must pass a non-empty
        // count.
        return UnityEngine.Random.Range(0, count);
    }

    /// <summary>
    /// Moves a colour a tenth of the way to white per positive step and to black per negative
    /// step; 0 keeps it.
    /// </summary>
    public static Color ColorLightness(Color color, int lightness)
    {
        // Any lightness of 0 or less picks black, but a lightness of 0 gives a lerp factor of 0
        // and keeps the colour as it is.
        Color target = lightness > 0 ? Color.white : Color.black;
        // The step is |lightness| / 10, clamped to 1. For example, lightness 3 moves
        // COLOR_NOTE_RED (1, 0.25, 0.3) 30% of the way to white, giving (1, 0.475, 0.51). A
        // lightness of -15 clamps to 1 and gives plain black.
        Color result = Color.Lerp(color, target, Mathf.Clamp01(Mathf.Abs(lightness) / 10f));
        // Lerp also moves alpha toward the target's alpha of 1, so without this line a
        // half-transparent colour would become more opaque as it is shaded.
        result.a = color.a;
        return result;
    }

    /// <summary>
    /// Applies the profile's frame rate setting the same way the settings screen does.
    /// </summary>
    public static void ApplyVSync()
    {
        // This reads the loaded profile, so it must run only after UserdataCtrl.playerProp has
        // been filled.
        Setting.FrameRateMode mode = UserdataCtrl.playerProp.VSyncMode;
        if (mode == Setting.FrameRateMode.VSYNC)
        {
            // Syncing to every screen refresh sets the rate by itself. A target of -1 hands the
            // rate back to the platform default, so that no fixed cap from an earlier call stays
            // in place.
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
        }
        else
        {
            // V-sync has to be off for targetFrameRate to cap the rate.
            QualitySettings.vSyncCount = 0;
            // FPS30, FPS90 and FPS120 get their own numbers, and every other mode falls through to
            // 60.
            Application.targetFrameRate = mode == Setting.FrameRateMode.FPS30 ? 30
                : mode == Setting.FrameRateMode.FPS90 ? 90
                : mode == Setting.FrameRateMode.FPS120 ? 120 : 60;
        }
    }
}
