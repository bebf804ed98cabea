/*
 * Collects the note and event sounds requested during a frame and plays each at most once per
 * frame in LateUpdate, routing it to one of thirteen fixed-pan sources chosen by the event's
 * horizontal position. Callers use Shot to raise a cue flag and fold in an x position, both held
 * in static dictionaries. LateUpdate applies priority rules and per-category volumes from
 * GameCtrl.options, then clears every cue. Init must run before cues are shot or read, because it
 * adds every SoundCue key, loads the default clips and sets the sources' stereo pan. A looping
 * hold sound is also started, stopped and panned here, the settings sliders forward their values
 * to GameCtrl, and LoadAudioFile swaps a clip for a WAV from disk or falls back to the default.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NoteSoundCtrl : MonoBehaviour
{
    /// <summary>
    /// Width of each pan zone in Play: zone edges sit at odd multiples of half this value, so 0.6
    /// makes the centre zone run from -0.3 to 0.3. Init copies it into distanceSlider, and
    /// OnChange3DDistanceSlider replaces it.
    /// </summary>
    private float distanceCoefficient = 0.6f;
    /// <summary>
    /// Play uses this only as an on/off switch: at 0 or below, every cue goes to the centre source.
    /// It also scales the hold-sound pan in LateUpdate. InitVolumeSliders and OnChangePanLevel
    /// overwrite it.
    /// </summary>
    public float panLevel = 0.6f;

    [SerializeField]
    GameCtrl gameCtrl;
    [SerializeField]
    Scorer scorer;
    [SerializeField]
    NotesSoundManager noteSoundManager;
    [SerializeField]
    AudioSource audioSource;
    /// <summary>
    /// Centre source of the thirteen panned sources. Init sets each "m" source k to a pan of -k/6
    /// and each "p" source k to +k/6, so m6 is fully left and p6 fully right.
    /// </summary>
    [SerializeField]
    AudioSource audioSource3D00;
    [SerializeField]
    AudioSource audioSource3Dm1;
    [SerializeField]
    AudioSource audioSource3Dm2;
    [SerializeField]
    AudioSource audioSource3Dm3;
    [SerializeField]
    AudioSource audioSource3Dm4;
    [SerializeField]
    AudioSource audioSource3Dm5;
    [SerializeField]
    AudioSource audioSource3Dm6;
    [SerializeField]
    AudioSource audioSource3Dp1;
    [SerializeField]
    AudioSource audioSource3Dp2;
    [SerializeField]
    AudioSource audioSource3Dp3;
    [SerializeField]
    AudioSource audioSource3Dp4;
    [SerializeField]
    AudioSource audioSource3Dp5;
    [SerializeField]
    AudioSource audioSource3Dp6;
    /// <summary>
    /// Carries the hold clip. LateUpdate starts and stops it when holding begins and ends, and the
    /// volume handlers set its volume to PuddingVolume × NoteVolume.
    /// </summary>
    [SerializeField]
    AudioSource audioSourceHold;
    /// <summary>
    /// Object moved by OnChange3DX and OnChange3DZ from tdXSlider and tdZSlider.
    /// </summary>
    [SerializeField]
    GameObject objSource;
    [SerializeField]
    AudioSource tdSource;
    [SerializeField]
    Slider tdXSlider;
    [SerializeField]
    Slider tdZSlider;
    /// <summary>
    /// Each volume slider is paired with a text field showing its value times 100, floored to an
    /// integer.
    /// </summary>
    [SerializeField]
    Slider masterVolumeSlider;
    [SerializeField]
    Slider bgmVolumeSlider;
    [SerializeField]
    Slider seVolumeSlider;
    [SerializeField]
    Slider noteVolumeSlider;
    [SerializeField]
    Slider sideVolumeSlider;
    [SerializeField]
    Slider holdVolumeSlider;
    [SerializeField]
    Slider holdEndVolumeSlider;
    [SerializeField]
    Slider flickVolumeSlider;
    [SerializeField]
    Slider puddingVolumeSlider;
    [SerializeField]
    Slider tapiocaVolumeSlider;
    [SerializeField]
    Slider laserVolumeSlider;
    [SerializeField]
    Slider panLevelSlider;
    [SerializeField]
    Slider holdPanSlider;
    [SerializeField]
    Slider distanceSlider;
    [SerializeField]
    TextMeshProUGUI masterVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI bgmVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI seVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI noteVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI sideVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI holdVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI holdEndVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI flickVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI puddingVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI tapiocaVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI laserVolumeSliderText;
    [SerializeField]
    TextMeshProUGUI panLevelText;
    [SerializeField]
    TextMeshProUGUI holdPanText;
    [SerializeField]
    TextMeshProUGUI distanceText;

    /// <summary>
    /// Filled in Init from noteSoundManager using the ids in GameCtrl.options.DefaultClips, and
    /// replaceable per file by LoadAudioFile.
    /// </summary>
    private AudioClip clipMacaron;
    private AudioClip clipMacaronGeki;
    private AudioClip clipMacaronEx;
    private AudioClip clipLeftSide;
    private AudioClip clipLeftSideEx;
    private AudioClip clipRightSide;
    private AudioClip clipRightSideEx;
    private AudioClip clipHoldEnd;
    private AudioClip clipLeftFlick;
    private AudioClip clipRightFlick;
    private AudioClip clipPudding;
    private AudioClip clipDodge;
    private AudioClip clipGraze;
    private AudioClip clipDamage;
    private AudioClip clipLaser;
    private AudioClip clipTick;

    //　音源
    [SerializeField]
    private AudioClip clipAllKangeki;
    [SerializeField]
    private AudioClip clipAllGeki;
    [SerializeField]
    private AudioClip clipFullCombo;
    [SerializeField]
    private AudioClip clipFullPudding;
    [SerializeField]
    private AudioClip clipNoDamage;
    [SerializeField]
    private AudioClip clipWin;
    [SerializeField]
    private AudioClip clipWinResult;
    [SerializeField]
    private AudioClip clipLose;
    [SerializeField]
    private AudioClip clipLoseResult;
    [SerializeField]
    private AudioClip clipResultButton;
    [SerializeField]
    private AudioClip clipBossApear;
    [SerializeField]
    private AudioClip clipDefeat;
    /// <summary>
    /// Per-cue flag for the current frame. Shot sets it, and the end of LateUpdate clears it. The
    /// field is static, so every instance shares one set of cues.
    /// </summary>
    public static Dictionary<SoundCue, bool> shotSE = new Dictionary<SoundCue, bool>();
    /// <summary>
    /// Running x position per cue. 999999 is the "no position yet" sentinel that Shot checks and
    /// LateUpdate restores.
    /// </summary>
    public static Dictionary<SoundCue, float> shotSEX = new Dictionary<SoundCue, float>();

    /// <summary>
    /// Tracks whether audioSourceHold is currently playing, so LateUpdate only calls Play or Stop
    /// when holding starts or ends.
    /// </summary>
    public bool currentHold;

    /// <summary>
    /// Every value, None included, gets a dictionary entry in Init. LateUpdate's indexers rely on
    /// these entries existing.
    /// </summary>
    public enum SoundCue
    {
        Macaron = 0,
        MacaronGeki = 1,
        ExMacaron = 2,
        LeftSide = 3,
        ExLeftSide = 4,
        RightSide = 5,
        ExRightSide = 6,
        LeftFlick = 7,
        RightFlick = 8,
        HoldEnd = 9,
        Pudding = 10,
        Dodge = 11,
        Damage = 12,
        Graze = 13,
        Tick = 14,
        FireLaser = 15,
        NoDamage = 16,
        FullPudding = 17,
        FullCombo = 18,
        AllGeki = 19,
        AllKangeki = 20,
        BossApear = 21,
        Defeat = 22,
        Win = 23,
        Lose = 24,
        ResultWin = 25,
        ResultLose = 26,
        ResultButton = 27,
        None = 28
    }

    /// <summary>
    /// Sets up the master volume, dictionaries, clips and source pans. It needs the serialized
    /// references and GameCtrl.options to be assigned.
    /// </summary>
    public void Init()
    {
        // Pushes the master slider's current value into GameCtrl and derives the hold source
        // volume before any sound plays.
        OnChangeMasterVolume();
        distanceSlider.value = distanceCoefficient;
        holdPanSlider.value = 0f;
        holdPanText.text = "0.00";

        // Seeds every cue with false and the sentinel position. Without this, the dictionary reads
        // in Shot and LateUpdate would throw KeyNotFoundException.
        foreach (SoundCue fs in System.Enum.GetValues(typeof(SoundCue)))
        {
            shotSE[fs] = false;
            shotSEX[fs] = 999999f;
        }

        clipMacaron = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Macaron);
        clipMacaronGeki = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.MacaronGeki);
        clipMacaronEx = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.MacaronEx);
        clipLeftSide = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Left);
        clipLeftSideEx = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.LeftEx);
        clipRightSide = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Right);
        clipRightSideEx = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.RightEx);
        clipLeftFlick = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.FlickLeft);
        clipRightFlick = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.FlickRight);
        clipHoldEnd = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.HoldEnd);
        clipPudding = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Pudding);
        clipDodge = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Dodge);
        clipGraze = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Graze);
        clipDamage = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Damage);
        clipLaser = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Laser);
        clipTick = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Tick);

        // The hold clip is placed on its dedicated source rather than kept in a field, because it
        // loops through Play/Stop instead of PlayOneShot.
        audioSourceHold.clip = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Hold);

        audioSource3D00.panStereo = 0f;

        // Pans step by 1/6. For example, m3 gets -0.5 and m6 gets -1.
        audioSource3Dm1.panStereo = -(float)1 / 6f;
        audioSource3Dm2.panStereo = -(float)2 / 6f;
        audioSource3Dm3.panStereo = -(float)3 / 6f;
        audioSource3Dm4.panStereo = -(float)4 / 6f;
        audioSource3Dm5.panStereo = -(float)5 / 6f;
        audioSource3Dm6.panStereo = -(float)6 / 6f;

        audioSource3Dp1.panStereo = (float)1 / 6f;
        audioSource3Dp2.panStereo = (float)2 / 6f;
        audioSource3Dp3.panStereo = (float)3 / 6f;
        audioSource3Dp4.panStereo = (float)4 / 6f;
        audioSource3Dp5.panStereo = (float)5 / 6f;
        audioSource3Dp6.panStereo = (float)6 / 6f;
    }

    /// <summary>
    /// Runs after every Update in the frame, so all cues shot during that frame are collected
    /// first. The early return for OFF skips the clearing loop, so flags raised while OFF stay set
    /// until the first frame in another phase.
    /// </summary>
    private void LateUpdate()
    {
        if(GameCtrl.phase == GameCtrl.GamePhase.OFF)
        {
            return;
        }
        // A zero NoteVolume skips all playback below, but the flags are still cleared at the end.
        if (GameCtrl.options.NoteVolume > 0)
        {
            //　ノートの音
            if (GameCtrl.options.LeftVolume > 0)
            {
                // Only one macaron sound plays per frame, by priority: Ex, then Geki, then plain.
                // It uses that cue's own averaged x.
                if (shotSE[SoundCue.ExMacaron])
                {
                    Play(clipMacaronEx, GameCtrl.options.LeftVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.ExMacaron]);
                }
                else if (shotSE[SoundCue.MacaronGeki])
                {
                    Play(clipMacaronGeki, GameCtrl.options.LeftVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.MacaronGeki]);
                }
                else if (shotSE[SoundCue.Macaron])
                {
                    Play(clipMacaron, GameCtrl.options.LeftVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.Macaron]);
                }
            }
            //　サイドの音
            if (GameCtrl.options.RightVolume > 0)
            {
                // When any left side cue and any right side cue land in the same frame, both are
                // reduced. For example, RightVolume 1 × NoteVolume 0.8 × 0.6 gives 0.48 each.
                float f = 1;
                if ((shotSE[SoundCue.LeftSide] || shotSE[SoundCue.ExLeftSide]) && (shotSE[SoundCue.RightSide] || shotSE[SoundCue.ExRightSide]))
                {
                    f = 0.6f;
                }
                // Ex beats plain on each side, but left and right are decided independently, so
                // two side sounds can play together.
                if (shotSE[SoundCue.ExLeftSide])
                {
                    Play(clipLeftSideEx, GameCtrl.options.RightVolume * GameCtrl.options.NoteVolume * f, shotSEX[SoundCue.ExLeftSide]);
                }
                else if (shotSE[SoundCue.LeftSide])
                {
                    Play(clipLeftSide, GameCtrl.options.RightVolume * GameCtrl.options.NoteVolume * f, shotSEX[SoundCue.LeftSide]);
                }
                if (shotSE[SoundCue.ExRightSide])
                {
                    Play(clipRightSideEx, GameCtrl.options.RightVolume * GameCtrl.options.NoteVolume * f, shotSEX[SoundCue.ExRightSide]);
                }
                else if (shotSE[SoundCue.RightSide])
                {
                    Play(clipRightSide, GameCtrl.options.RightVolume * GameCtrl.options.NoteVolume * f, shotSEX[SoundCue.RightSide]);
                }
            }
            //　フリック
            if (GameCtrl.options.DamageVolume > 0)
            {
                // Left and right flicks are independent and can both play in one frame.
                if (shotSE[SoundCue.LeftFlick])
                {
                    Play(clipLeftFlick, GameCtrl.options.DamageVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.LeftFlick]);
                }
                if (shotSE[SoundCue.RightFlick])
                {
                    Play(clipRightFlick, GameCtrl.options.DamageVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.RightFlick]);
                }
            }
            //　ホールドエンドの音
            if (GameCtrl.options.DodgeVolume > 0 && shotSE[SoundCue.HoldEnd]
                && !shotSE[SoundCue.Macaron] && !shotSE[SoundCue.ExMacaron])
            {
                // HoldEnd is muted in a frame that also has a Macaron or ExMacaron cue. A
                // MacaronGeki cue alone does not mute it.
                Play(clipHoldEnd, GameCtrl.options.DodgeVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.HoldEnd]);
            }

            //　プリンの音

            if (GameCtrl.options.LaserVolume > 0 && shotSE[SoundCue.Pudding])
            {
                // Pudding plays at its averaged x, scaled by LaserVolume × NoteVolume.
                Play(clipPudding, GameCtrl.options.LaserVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.Pudding]);
            }

            //　タピオカドリンクの音
            if (GameCtrl.options.TickVolume > 0)
            {
                // Damage always plays at position 0, the centre zone, whatever x was passed to
                // Shot. Graze takes priority over Dodge.
                if (shotSE[SoundCue.Damage])
                {
                    Play(clipDamage, GameCtrl.options.TickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.Graze])
                {
                    Play(clipGraze, GameCtrl.options.TickVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.Graze]);
                }
                else if (shotSE[SoundCue.Dodge])
                {
                    Play(clipDodge, GameCtrl.options.TickVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.Dodge]);
                }
            }

            //　レーザーの音
            if (GameCtrl.options.ClapVolume > 0 && shotSE[SoundCue.FireLaser])
            {
                // The laser cue is scaled by ClapVolume × NoteVolume.
                Play(clipLaser, GameCtrl.options.ClapVolume * GameCtrl.options.NoteVolume, shotSEX[SoundCue.FireLaser]);
            }

            //　SEの音
            if (GameCtrl.options.FlickVolume > 0)
            {
                // Every cue in this group plays at position 0, so it is centred and ignores any x
                // given to Shot. Each cue is tested separately, so several can sound in one frame.
                if (shotSE[SoundCue.Tick])
                {
                    Play(clipTick, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.Defeat])
                {
                    Play(clipDefeat, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.BossApear])
                {
                    Play(clipBossApear, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.Lose])
                {
                    Play(clipLose, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.Win])
                {
                    Play(clipWin, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.NoDamage])
                {
                    Play(clipNoDamage, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.FullPudding])
                {
                    Play(clipFullPudding, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.FullCombo])
                {
                    Play(clipFullCombo, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.AllGeki])
                {
                    Play(clipAllGeki, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.AllKangeki])
                {
                    Play(clipAllKangeki, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.ResultWin])
                {
                    Play(clipWinResult, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.ResultLose])
                {
                    Play(clipLoseResult, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
                if (shotSE[SoundCue.ResultButton])
                {
                    Play(clipResultButton, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0f);
                }
            }

            // The looping hold sound is handled only when the applause mode is not Clap.
            if (GameCtrl.options.Applause != PlayOptions.ApplauseMode.Clap)
            {
                //　ホールドの音
                if (currentHold && !scorer.AnyHolding())
                {
                    // Acts only on a change in the holding state, so the looping source is not
                    // restarted every frame.
                    currentHold = false;
                    audioSourceHold.Stop();
                }
                else if (!currentHold && scorer.AnyHolding())
                {
                    currentHold = true;
                    audioSourceHold.Play();
                }

                // Pan follows the hold position: x/2 clamped to [-1, 1], then scaled by panLevel.
                // For example, x = 1.2 with panLevel 0.6 gives 0.6 × 0.6 = 0.36. The slider and
                // text mirror the value.
                if (panLevel > 0 && currentHold)
                {
                    float x = 0f;
                    x = gameCtrl.HoldingValue().Item1;
                    float v = Mathf.Clamp(x / 2f, -1f, 1f) * panLevel;
                    audioSourceHold.panStereo = v;
                    holdPanSlider.value = v;
                    holdPanText.text = v.ToString("0.00");
                }
            }
        }

        // Copies the keys into a list so the loop does not enumerate the dictionary it is writing
        // to. Resetting both flag and sentinel makes the next frame's first Shot store x directly.
        List<SoundCue> keys = new List<SoundCue>(shotSE.Keys);
        foreach (SoundCue type in keys)
        {
            shotSE[type] = false;
            shotSEX[type] = 999999f;
        }
    }

    /// <summary>
    /// Picks a source by comparing position with zone edges at (k + 0.5) × distanceCoefficient.
    /// Each check is inclusive at its upper edge. With 0.6, position -1.0 fails -3.3 through -1.5
    /// (-0.9 is the last of these) but meets -0.9, so it plays on m2. Position 0.2 meets 0.3 and
    /// plays on the centre source. With distanceCoefficient 0, every edge is 0: positions at or
    /// below 0 go to m6, and positive ones go to p6.
    /// </summary>
    private void Play(AudioClip clip, float volume, float position)
    {
        // A pan level of zero or below disables positional routing, so everything goes to the
        // centre source. The fixed pans of the other sources are never scaled by panLevel.
        if(panLevel <= 0)
        {
            audioSource3D00.PlayOneShot(clip, volume);
            return;
        }

        if(position <= distanceCoefficient * -5.5f)
        {
            audioSource3Dm6.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * -4.5f)
        {
            audioSource3Dm5.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * -3.5f)
        {
            audioSource3Dm4.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * -2.5f)
        {
            audioSource3Dm3.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * -1.5f)
        {
            audioSource3Dm2.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * -0.5f)
        {
            audioSource3Dm1.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * 0.5f)
        {
            audioSource3D00.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * 1.5f)
        {
            audioSource3Dp1.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * 2.5f)
        {
            audioSource3Dp2.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * 3.5f)
        {
            audioSource3Dp3.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * 4.5f)
        {
            audioSource3Dp4.PlayOneShot(clip, volume);
            return;
        }
        else if (position <= distanceCoefficient * 5.5f)
        {
            audioSource3Dp5.PlayOneShot(clip, volume);
            return;
        }
        else if (position > distanceCoefficient * 5.5f)
        {
            audioSource3Dp6.PlayOneShot(clip, volume);
            return;
        }
    }

    /// <summary>
    /// Coroutine that loads one named WAV from KANGEKI.soundDirectory into the matching clip field.
    /// It must be run with StartCoroutine.
    /// </summary>
    private IEnumerator LoadAudioFile(string fileName)
    {
        string pasP = Path.Combine(KANGEKI.soundDirectory, fileName);

        // ファイルが無い場合デフォルトの値
        if (!File.Exists(pasP))
        {
            // When the file is missing, the field for that name is reset to its default clip.
            // side.wav and side_ex.wav reset both the left and right clips. flick.wav has no case
            // here, so a missing flick.wav changes nothing.
            switch (fileName)
            {
                case "macaron.wav":
                    clipMacaron = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Macaron);
                    break;
                case "macaron_g.wav":
                    clipMacaronGeki = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.MacaronGeki);
                    break;
                case "macaron_ex.wav":
                    clipMacaronEx = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.MacaronEx);
                    break;
                case "side.wav":
                    clipLeftSide = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Left);
                    clipRightSide = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Right);
                    break;
                case "side_ex.wav":
                    clipLeftSideEx = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.LeftEx);
                    clipRightSideEx = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.RightEx);
                    break;
                case "flick_left.wav":
                    clipLeftFlick = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.FlickLeft);
                    break;
                case "flick_right.wav":
                    clipRightFlick = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.FlickRight);
                    break;
                case "hold.wav":
                    audioSourceHold.clip = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Hold);
                    break;
                case "hold_end.wav":
                    clipHoldEnd = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.HoldEnd);
                    break;
                case "pudding.wav":
                    clipPudding = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Pudding);
                    break;
                case "dodge.wav":
                    clipDodge = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Dodge);
                    break;
                case "graze.wav":
                    clipGraze = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Graze);
                    break;
                case "damage.wav":
                    clipDamage = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Damage);
                    break;
                case "laser.wav":
                    clipLaser = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Laser);
                    break;
                case "tick.wav":
                    clipTick = noteSoundManager.GetClip(GameCtrl.options.DefaultClips.Tick);
                    break;
            }
            yield break;
        }

        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip("file:///" + pasP, AudioType.WAV))
        {
            yield return www.SendWebRequest();

            // On a network error, every clip keeps its current value.
            if (!www.isNetworkError)
            {
                var clip = DownloadHandlerAudioClip.GetContent(www);

                switch (fileName)
                {
                    case "macaron.wav":
                        clipMacaron = clip;
                        break;
                    case "macaron_g.wav":
                        clipMacaronGeki = clip;
                        break;
                    case "macaron_ex.wav":
                        clipMacaronEx = clip;
                        break;
                    // A single side or side_ex file is shared by both the left and right cues.
                    case "side.wav":
                        clipLeftSide = clip;
                        clipRightSide = clip;
                        break;
                    case "side_ex.wav":
                        clipLeftSideEx = clip;
                        clipRightSideEx = clip;
                        break;
                    // flick.wav sets both flick clips, while flick_left.wav and flick_right.wav
                    // each replace one side only.
                    case "flick.wav":
                        clipLeftFlick = clip;
                        clipRightFlick = clip;
                        break;
                    case "flick_left.wav":
                        clipLeftFlick = clip;
                        break;
                    case "flick_right.wav":
                        clipRightFlick = clip;
                        break;
                    case "hold.wav":
                        audioSourceHold.clip = clip;
                        break;
                    case "hold_end.wav":
                        clipHoldEnd = clip;
                        break;
                    case "pudding.wav":
                        clipPudding = clip;
                        break;
                    case "dodge.wav":
                        clipDodge = clip;
                        break;
                    case "graze.wav":
                        clipGraze = clip;
                        break;
                    case "damage.wav":
                        clipDamage = clip;
                        break;
                    case "laser.wav":
                        clipLaser = clip;
                        break;
                    case "tick.wav":
                        clipTick = clip;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Raises the cue for this frame and folds x into its position. The first call stores x. Each
    /// later call averages the new x with the running value, so later shots weigh more: 1, then 3,
    /// gives 2, then 5 gives 3.5.
    /// </summary>
    public void Shot(SoundCue type, float x)
    {
        shotSE[type] = true;
        if (shotSEX[type] >= 999999f)
        {
            shotSEX[type] = x;
        }
        else
        {
            shotSEX[type] = (shotSEX[type] + x) / 2;
        }
    }

    /// <summary>
    /// Plays at once on the unpanned audioSource, bypassing the per-frame batching and the zone
    /// routing. It is scaled by FlickVolume × NoteVolume and silent when FlickVolume is 0.
    /// </summary>
    public void PlaySE(AudioClip clip)
    {
        if (GameCtrl.options.FlickVolume > 0)
        {
            audioSource.PlayOneShot(clip, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume);
        }
    }

    /// <summary>
    /// Plays the tick immediately through Play at position 0, so it uses the centre source rather
    /// than waiting for LateUpdate.
    /// </summary>
    public void PlayTick()
    {
        if (GameCtrl.options.FlickVolume > 0)
        {
            Play(clipTick, GameCtrl.options.FlickVolume * GameCtrl.options.NoteVolume, 0);
        }
    }

    /// <summary>
    /// Copies saved options into the sliders and their texts. The pairs are master/NoteVolume,
    /// bgm/HoldVolume, se/FlickVolume, note/LeftVolume, side/RightVolume, hold/PuddingVolume,
    /// holdEnd/DodgeVolume, pudding/LaserVolume, flick/DamageVolume, tapioca/TickVolume and
    /// laser/ClapVolume. Texts are floored, so 0.755 shows as 75.
    /// </summary>
    public void InitVolumeSliders(PlayOptions op)
    {
        //　音量
        masterVolumeSlider.value = op.NoteVolume;
        masterVolumeSliderText.text = Mathf.FloorToInt(op.NoteVolume * 100).ToString("D");

        bgmVolumeSlider.value = op.HoldVolume;
        bgmVolumeSliderText.text = Mathf.FloorToInt(op.HoldVolume * 100).ToString("D");

        seVolumeSlider.value = op.FlickVolume;
        seVolumeSliderText.text = Mathf.FloorToInt(op.FlickVolume * 100).ToString("D");

        noteVolumeSlider.value = op.LeftVolume;
        noteVolumeSliderText.text = Mathf.FloorToInt(op.LeftVolume * 100).ToString("D");

        sideVolumeSlider.value = op.RightVolume;
        sideVolumeSliderText.text = Mathf.FloorToInt(op.RightVolume * 100).ToString("D");

        holdVolumeSlider.value = op.PuddingVolume;
        holdVolumeSliderText.text = Mathf.FloorToInt(op.PuddingVolume * 100).ToString("D");

        holdEndVolumeSlider.value = op.DodgeVolume;
        holdEndVolumeSliderText.text = Mathf.FloorToInt(op.DodgeVolume * 100).ToString("D");

        puddingVolumeSlider.value = op.LaserVolume;
        puddingVolumeSliderText.text = Mathf.FloorToInt(op.LaserVolume * 100).ToString("D");

        flickVolumeSlider.value = op.DamageVolume;
        flickVolumeSliderText.text = Mathf.FloorToInt(op.DamageVolume * 100).ToString("D");

        tapiocaVolumeSlider.value = op.TickVolume;
        tapiocaVolumeSliderText.text = Mathf.FloorToInt(op.TickVolume * 100).ToString("D");

        laserVolumeSlider.value = op.ClapVolume;
        laserVolumeSliderText.text = Mathf.FloorToInt(op.ClapVolume * 100).ToString("D");

        //　パンの強さ
        panLevel = op.Opacity;
        // panLevel was just taken from op.Opacity. This sets both the slider and the runtime pan
        // strength used by Play and the hold pan.
        panLevelSlider.value = panLevel;
        panLevelText.text = Mathf.FloorToInt(panLevel * 100).ToString("D");
    }

    /// <summary>
    /// Called from Init and by the master slider. It shows the floored percentage, hands the value
    /// to GameCtrl, then recomputes the hold source volume from the options as they stand after
    /// that call.
    /// </summary>
    public void OnChangeMasterVolume()
    {
        float sliderValue = masterVolumeSlider.value;
        masterVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateMasterVolume(sliderValue);
        audioSourceHold.volume = GameCtrl.options.PuddingVolume * GameCtrl.options.NoteVolume;
    }

    /// <summary>
    /// Each of these handlers follows the same pattern: read the slider, show its value times 100
    /// floored, and forward the raw 0-to-1 value to the matching GameCtrl update method.
    /// </summary>
    public void OnChangeBgmVolume()
    {
        float sliderValue = bgmVolumeSlider.value;
        bgmVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateBGMVolume(sliderValue);
    }

    public void OnChangeSeVolume()
    {
        float sliderValue = seVolumeSlider.value;
        seVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateSEVolume(sliderValue);
    }

    public void OnChangeNoteVolume()
    {
        float sliderValue = noteVolumeSlider.value;
        noteVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateNoteVolume(sliderValue);
    }

    public void OnChangeSideVolume()
    {
        float sliderValue = sideVolumeSlider.value;
        sideVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateSideVolume(sliderValue);
    }

    /// <summary>
    /// Besides forwarding the value, refreshes the hold source volume. The looping source keeps its
    /// own volume instead of receiving one per PlayOneShot call.
    /// </summary>
    public void OnChangeHoldVolume()
    {
        float sliderValue = holdVolumeSlider.value;
        holdVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateHoldVolume(sliderValue);
        audioSourceHold.volume = GameCtrl.options.PuddingVolume * GameCtrl.options.NoteVolume;
    }

    public void OnChangeHoldEndVolume()
    {
        float sliderValue = holdEndVolumeSlider.value;
        holdEndVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateHoldEndVolume(sliderValue);
    }

    public void OnChangeFlickVolume()
    {
        float sliderValue = flickVolumeSlider.value;
        flickVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateFlickVolume(sliderValue);
    }

    public void OnChangePuddingVolume()
    {
        float sliderValue = puddingVolumeSlider.value;
        puddingVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdatePuddingVolume(sliderValue);
    }

    public void OnChangeTapiocaVolume()
    {
        float sliderValue = tapiocaVolumeSlider.value;
        tapiocaVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateTapiocaVolume(sliderValue);
    }

    public void OnChangeLaserVolume()
    {
        float sliderValue = laserVolumeSlider.value;
        laserVolumeSliderText.text = Mathf.FloorToInt(sliderValue * 100).ToString("D");

        gameCtrl.UpdateLaserVolume(sliderValue);
    }

    /// <summary>
    /// The floored integer is formatted with "0.00", so 0.6 shows as "60.00", unlike the "D" format
    /// of the volume texts.
    /// </summary>
    public void OnChangePanLevel()
    {
        panLevel = panLevelSlider.value;
        panLevelText.text = Mathf.FloorToInt(panLevel * 100).ToString("0.00");

        gameCtrl.UpdatePanLevel(panLevel);
    }

    /// <summary>
    /// The new width takes effect on the next Play call. The text shows it with two decimals.
    /// </summary>
    public void OnChange3DDistanceSlider()
    {
        distanceCoefficient = distanceSlider.value;
        distanceText.text = distanceCoefficient.ToString("0.00");
    }

    //　3D音源テスト用
    public void OnChange3DX()
    {
        // Moves the test object along local X from its slider, keeping its current y and z.
        var p = objSource.transform.localPosition;
        objSource.transform.localPosition = new Vector3(tdXSlider.value, p.y, p.z);
    }

    public void OnChange3DZ()
    {
        // Moves the test object along local Z from its slider, keeping its current x and y.
        var p = objSource.transform.localPosition;
        objSource.transform.localPosition = new Vector3(p.x, p.y, tdZSlider.value);
    }
}
