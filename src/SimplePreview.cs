/*
 * Plays a chart preview in step with its music file. StartPreview converts the chosen beat to
 * seconds and picks the first wav, ogg or mp3 in the folder. It then starts LoadAudioFile, which
 * schedules the clip, caches the field's ordered note, pudding and warp ticks (48 per beat) and
 * sets playing. Each frame, Update derives seconds and beat from the clip time, moves the judge
 * line and camera, and plays metronome, note and pudding sounds as their cached next beats are
 * passed. Pause, Restart and the skip methods move the clip time, Stop restores the editor view,
 * and sliders map 0–100 values to volume, alpha and pitch.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class SimplePreview : MonoBehaviour
{
    [SerializeField] EditorCamera eCamera;
    [SerializeField] Field field;
    [SerializeField] EditUI editUI;
    [SerializeField] Target target;

    [SerializeField] AudioSource audioSource;
    [SerializeField] AudioSource previewSource;
    [SerializeField] Transform jtransform;
    [SerializeField] GameObject spBase;
    [SerializeField] GameObject btnPause;
    [SerializeField] GameObject btnRestart;

    [SerializeField] Slider slMaster;
    [SerializeField] Slider slBGM;
    [SerializeField] Slider slTick;
    [SerializeField] Slider slNote;
    [SerializeField] Slider slPudding;
    [SerializeField] Slider slPitch;
    [SerializeField] Slider slJudgeOrange;
    [SerializeField] Slider slJudgeBlue;

    [SerializeField] TextMeshProUGUI textBeatValue;
    [SerializeField] TextMeshProUGUI textSecValue;
    [SerializeField] TextMeshProUGUI textAudioTimeValue;
    [SerializeField] TextMeshProUGUI textBarValue;
    [SerializeField] TextMeshProUGUI textPitch;
    [SerializeField] TextMeshProUGUI judgeHeight;

    [SerializeField] GameObject judgecover;
    [SerializeField] SpriteRenderer judgeOrange;
    [SerializeField] SpriteRenderer judgeBlue;

    [SerializeField] Dropdown ddCameraPos;

    [SerializeField] AudioClip seMetronome4;
    [SerializeField] AudioClip seMetronome1;
    [SerializeField] AudioClip seMacaron;
    [SerializeField] AudioClip sePudding;

    /// <summary>
    /// Captured when playback starts; Stop returns the camera here when the stop-position dropdown
    /// is 0.
    /// </summary>
    Vector3 savedCameraPosition;

    /// <summary>
    /// Every ToBeat and ToSec conversion here uses this list, so UpdateBpmChanges must run before
    /// StartPreview.
    /// </summary>
    List<BpmChange> bpmChanges = new List<BpmChange>();
    float currentSec;
    float currentBeat;
    float previewStartSec;
    float barStartBeat;
    /// <summary>
    /// Last value computed by GetWarpBeat, in beats; SkipBeat subtracts it to turn the displayed
    /// beat back into a tempo-map beat.
    /// </summary>
    float warpBeat = 0;
    int barNumber;
    /// <summary>
    /// The next-beat thresholds below are compared with currentBeat each frame; 100000000 means
    /// nothing is left to play.
    /// </summary>
    float nextBarBeat;
    float nextTickBeat;
    float nextNoteBeat;
    float nextPuddingBeat;
    /// <summary>
    /// Added to the judge line's z each frame, e.g. at beat 2 the line sits at 2*48+96-102 = 90;
    /// UpJudgeCover shifts it.
    /// </summary>
    float judgeheightSetting=-102;

    public static bool playing = false;
    public static bool pausing = false;

    /// <summary>
    /// Holds the negated editor offset; firstBarSec is the chart time of the first bar, which the
    /// clip is aligned to.
    /// </summary>
    float audioOffset;
    float scheduledOffset;
    float firstBarSec;
    float clipLength;
    float skippedSec;
    /// <summary>
    /// Sorted tick lists from the field; the FirstOrDefault lookups depend on this order.
    /// </summary>
    List<int> noteTicks = new List<int>();
    List<int> puddingTicks = new List<int>();
    List<Edit.Event> warpEvents = new List<Edit.Event>();
    float masterVolume = 1;
    float bgmVolume = 0.35f;
    float tickVolume = 1;
    float noteVolume = 0.5f;
    float puddingVolume = 0.5f;
    /// <summary>
    /// Stays true for exactly one Update after a start or skip, so thresholds jumped over do not
    /// all sound at once.
    /// </summary>
    bool suppressSounds = false;

    /// <summary>
    /// Resets position and hides the preview panel, but leaves previewSource as it is.
    /// </summary>
    public void Init()
    {
        playing = false;
        spBase.SetActive(false);
        currentSec = 0;
        currentBeat = 0;
        previewStartSec = 0;
    }

    public void UpdateBpmChanges(List<BpmChange> changes)
    {
        bpmChanges.Clear();
        // The field now refers to the caller's list instead of a copy.
        bpmChanges = changes;

        foreach (BpmChange k in bpmChanges) {
            Debug.Log(string.Format("beat[{0}] bpm[{1}] spd[{2}]",k.Beat,k.Bpm,k.Scroll));
        }
    }

    public void Pause()
    {
        // Repeated calls are ignored, so the button swap below happens once.
        if (pausing) {
            return;
        }

        pausing = true;
        previewSource.Pause();
        btnPause.SetActive(false);
        btnRestart.SetActive(true);
    }

    public void Restart()
    {
        if (!pausing) {
            return;
        }

        // Update auto-pauses within 0.2 s of the end, so resuming there rewinds to the start
        // instead of pausing again at once.
        if(previewSource.time >= clipLength - 0.2f) {
            previewSource.time = 0;
        }

        pausing = false;
        previewSource.Play();
        btnPause.SetActive(true);
        btnRestart.SetActive(false);
    }

    public void Stop()
    {
        playing = false;
        pausing = false;
        previewSource.Stop();
        spBase.SetActive(false);
        btnPause.SetActive(true);
        btnRestart.SetActive(false);
        judgecover.SetActive(false);

        // Value 0 returns the camera to where it was before the preview; other values normalize
        // it. The choice is stored in the player properties below.
        if (ddCameraPos.value == 0){
            eCamera.SetCameraPosition(savedCameraPosition);
        } else {
            eCamera.NormalizePosition();
        }

        eCamera.DefaultBackground();
        editUI.SliderChangeVolume();
        target.ActivateLines(true);

        UserdataCtrl.playerProp.PreviewPositionAtStop = ddCameraPos.value;
    }

    public void SkipSec(float value)
    {
        // A skip is refused outside the clip, when it would land within a second of either end, or
        // while paused. For example, with a 120 s clip at 118.5 s, a skip of 1 reaches 119.5 ≥ 119
        // and is ignored.
        if (currentSec < 0 || currentSec >= clipLength) {
            return;
        }

        if (previewSource.time + value >= clipLength - 1) {
            return;
        }

        if(previewSource.time + value <= 1) {
            return;
        }

        if (pausing) {
            return;
        }

        previewSource.time += value;
        skippedSec += value;
        // Same derivation as Update, so the displayed beat matches the new clip time at once.
        currentSec = previewSource.time + audioOffset + firstBarSec;
        currentBeat = Chart.ToBeat(currentSec, bpmChanges);
        currentBeat += GetWarpBeat(Mathf.FloorToInt(currentBeat * 48f));

        // Thresholds are rebuilt from the new position so beats passed by the jump are not
        // replayed; beat ticks resume one beat after the next bar.
        var bar = field.GetNextBarBeat(Mathf.FloorToInt(currentBeat * 48f));
        barNumber = bar.Item1;
        nextBarBeat = bar.Item2;
        nextTickBeat = nextBarBeat + 1;
        nextNoteBeat = GetNextNoteBeat(Mathf.FloorToInt(currentBeat * 48f));
        nextPuddingBeat = GetNextPuddingBeat(Mathf.FloorToInt(currentBeat * 48f));
        suppressSounds = true;
    }

    public void SkipBeat(float value)
    {
        // Removing warpBeat maps the displayed beat to the tempo map. For example, beat 10 with
        // warp 2 and value 4 converts ToSec(12), and the difference goes through SkipSec's guards.
        var p = Chart.ToSec(currentBeat + value - warpBeat, bpmChanges);
        SkipSec(p - currentSec);
    }

    void Update()
    {
        if (!playing) {
            return;
        }

        if (pausing) {
            return;
        }

        // The frame still updates below, so the display shows the final position.
        if (previewSource.time >= clipLength - 0.2f) {
            Pause();
        }

        // Inverse of the clip time set in LoadAudioFile: clip time plus offset plus first-bar
        // seconds gives chart seconds.
        currentSec = previewSource.time + audioOffset + firstBarSec;

        // The warp lookup reads currentBeat before this assignment, so it uses the previous
        // frame's beat.
        currentBeat = Chart.ToBeat(currentSec, bpmChanges) + GetWarpBeat(Mathf.FloorToInt(currentBeat * 48f));

        // 48 units per beat plus 96, e.g. beat 3 gives 240 for both the judge line and the camera.
        var currentPos = currentBeat * 48 + 96;
        var pos = jtransform.localPosition;
        pos.z = currentPos + judgeheightSetting;
        jtransform.localPosition = pos;
        eCamera.PreviewCameraPosition(currentPos);

        // A bar boundary takes priority over a beat tick, so at most one metronome sound plays per
        // frame. Reaching a bar records its start for the bar display and looks up the following
        // bar.
        if (nextBarBeat <= currentBeat) {
            barStartBeat = nextBarBeat;
            nextTickBeat = nextBarBeat + 1;
            var bar = field.GetNextBarBeat(Mathf.FloorToInt(nextBarBeat * 48f));
            barNumber = bar.Item1;
            nextBarBeat = bar.Item2;
            PlayTick();
        } else if (nextTickBeat <= currentBeat) {
            nextTickBeat++;
            PlayTick();
        }

        UpdateText();

        // The next note is searched from the current beat, so several notes passed in one frame
        // produce a single sound.
        if(nextNoteBeat <= currentBeat) {
            nextNoteBeat = GetNextNoteBeat(Mathf.FloorToInt(currentBeat * 48f));
            PlayNote();
        }

        if(nextPuddingBeat <= currentBeat) {
            nextPuddingBeat = GetNextPuddingBeat(Mathf.FloorToInt(currentBeat * 48f));
            PlayPudding();
        }

        // Cleared only after this frame's thresholds have advanced silently.
        if (suppressSounds) {
            suppressSounds = false;
        }
    }

    /// <summary>
    /// Returns the first tick strictly after current, in beats, e.g. ticks [96,144] with current 96
    /// gives 3. With none left, FirstOrDefault gives 0 and the sentinel is returned, so the
    /// threshold is never reached.
    /// </summary>
    public float GetNextNoteBeat(int current)
    {
        int next = noteTicks.FirstOrDefault(n => n > current);
        if (next != 0) {
            return next / 48f;
        }

        return 100000000;
    }

    public float GetNextPuddingBeat(int current)
    {
        int next = puddingTicks.FirstOrDefault(n => n > current);
        if (next != 0) {
            return next / 48f;
        }

        return 100000000;
    }

    /// <summary>
    /// Sums the speed of every warp whose tick is before current and converts it to beats. For
    /// example, warps at 96 (speed 48) and 480 (speed 96) with current 200 give 1 beat. The result
    /// is also stored in warpBeat.
    /// </summary>
    float GetWarpBeat(int current)
    {
        if (!warpEvents.Any()) {
            return 0;
        }

        warpBeat = warpEvents.Where(n => n.z < current).Sum(n => n.speed) / 48f;
        return warpBeat;
    }

    /// <summary>
    /// Checks the same three extensions in the same order as StartPreview.
    /// </summary>
    public bool ExistsAudioFile(string kngkPath)
    {
        if (Directory.GetFiles(kngkPath, "*.wav").Any()) {
            return true;
        }
        if (Directory.GetFiles(kngkPath, "*.ogg").Any()) {
            return true;
        }
        if (Directory.GetFiles(kngkPath, "*.mp3").Any()) {
            return true;
        }
        return false;
    }

    public void StartPreview(string kngkPath,float begin)
    {
        currentBeat = begin;
        // Warps must be loaded before GetWarpBeat, which returns 0 when the list is empty.
        warpEvents = field.GetOrderedWarps();
        currentBeat -= GetWarpBeat(Mathf.FloorToInt(currentBeat * 48f));
        currentSec = Chart.ToSec(currentBeat, bpmChanges);

        var wavFiles = Directory.GetFiles(kngkPath, "*.wav");
        if (wavFiles.Any()) {
            StartCoroutine(LoadAudioFile(wavFiles.First(), currentBeat, currentSec));
            return;
        }

        var oggFiles = Directory.GetFiles(kngkPath, "*.ogg");
        if (oggFiles.Any()) {
            StartCoroutine(LoadAudioFile(oggFiles.First(), currentBeat, currentSec));
            return;
        }

        var mp3Files = Directory.GetFiles(kngkPath, "*.mp3");
        if (mp3Files.Any()) {
            StartCoroutine(LoadAudioFile(mp3Files.First(), currentBeat, currentSec));
            return;
        }

        // With no audio file, playing stays false and Update does nothing.
        previewSource.Pause();
    }

    /// <summary>
    /// Coroutine; if the file is missing or the request reports a network error, playback never
    /// starts.
    /// </summary>
    IEnumerator LoadAudioFile(string filePath, float startBeat, float startSec = 0)
    {

        if (!File.Exists(filePath)){
            previewSource.Pause();
            yield break;
        }
        
        var audioType = GetAudioType(filePath);
        using (var request = UnityWebRequestMultimedia.GetAudioClip("file://" + filePath, audioType)){
            yield return request.SendWebRequest();

            if (!request.isNetworkError){
                var myClip = DownloadHandlerAudioClip.GetContent(request);
                previewSource.clip = myClip;
                clipLength = myClip.length;
                // A start past the end of the clip falls back to the beginning.
                startSec = (myClip.length > startSec) ? startSec : 0;
                // The first bar's tick is converted to beats, then to seconds through the tempo
                // map.
                firstBarSec = Chart.ToSec(field.Get1stBarZ() / 48f, bpmChanges);
                Debug.Log(string.Format("■beat4sec[{0}] 1st bar[{1}] bpmChanges[{2}]",firstBarSec,field.Get1stBarZ(),bpmChanges.Count()));

                var audioOffsetOrigin = editUI.conAudioOffset.value;
                audioOffset = -audioOffsetOrigin;
                Debug.Log(string.Format("■audioOffset[{0}] audioOffsetOrigin[{1}] startSec[{2}]",audioOffset,audioOffsetOrigin,startSec));
                // The offset is applied on both sides: the clip starts earlier by the offset and
                // its playback is delayed by the same amount on the DSP clock. The music starts
                // with the first bar, so its seconds come off as Update adds them back. Time is
                // clamped to 0 because a negative clip time is invalid.
                previewSource.time = Mathf.Max(0, startSec - audioOffset - firstBarSec);
                previewSource.PlayScheduled(AudioSettings.dspTime + audioOffset);
                // Keeps the offset used for this schedule.
                scheduledOffset = audioOffset;

                playing = true;
                spBase.SetActive(true);
                judgecover.SetActive(true);
                eCamera.PreviewBackground();
                savedCameraPosition = eCamera.GetCameraPosition();
                target.ActivateLines(false);

                // Bar and beat-tick thresholds start from the requested beat, as in SkipSec.
                var bar = field.GetNextBarBeat(Mathf.FloorToInt(startBeat * 48f));
                barNumber = bar.Item1;
                nextBarBeat = bar.Item2;
                nextTickBeat = nextBarBeat + 1;

                noteTicks.Clear();
                // The lists are replaced with the field's ordered lists after clearing the old
                // ones.
                noteTicks = field.GetOrderedNotes();
                puddingTicks.Clear();
                puddingTicks = field.GetOrderedPuddings();
                warpEvents.Clear();
                warpEvents = field.GetOrderedWarps();

                nextNoteBeat = GetNextNoteBeat(Mathf.FloorToInt(startBeat * 48f));
                nextPuddingBeat = GetNextPuddingBeat(Mathf.FloorToInt(startBeat * 48f));

                audioSource.volume = 1;
                UpdateText();
                OnChangePitch();
                // Prevents the start position from firing sounds on the first frame.
                suppressSounds = true;
            }
        }
    }

    AudioType GetAudioType(string filePath)
    {
        // The extension is lower-cased, so ".OGG" also matches; others map to UNKNOWN.
        switch (Path.GetExtension(filePath).ToLower()){
            case ".ogg":
                return AudioType.OGGVORBIS;
            case ".mp3":
                return AudioType.MPEG;
            case ".wav":
                return AudioType.WAV;
            default:
                return AudioType.UNKNOWN;
        }
    }

    public void UpdateText()
    {
        textBeatValue.text = currentBeat.ToString("0.00");
        textSecValue.text = currentSec.ToString("0.00");
        textAudioTimeValue.text = previewSource.time.ToString("0.00");
        // Shows bar number and beats into the bar, e.g. bar 5 at beat 18.5 with the bar starting
        // at 16 gives "5:2.50".
        textBarValue.text = barNumber.ToString("0") + ":" + (currentBeat - barStartBeat).ToString("0.00");
    }

    void PlayTick()
    {
        if (suppressSounds) {
            return;
        }

        // Volume is the product of master and category; the note and pudding sounds below follow
        // the same rule.
        audioSource.PlayOneShot(seMetronome4, masterVolume * tickVolume);
    }

    void PlayNote()
    {
        if (suppressSounds) {
            return;
        }

        audioSource.PlayOneShot(seMacaron, masterVolume * noteVolume);
    }

    void PlayPudding()
    {
        if (suppressSounds) {
            return;
        }

        audioSource.PlayOneShot(sePudding, masterVolume * puddingVolume);
    }

    public void OnChangeMasterVolume()
    {
        // Sliders run 0–100. The music volume is master times BGM, e.g. 80 and 35 give 0.28.
        // Unlike the other sliders, master is not saved to the player properties.
        masterVolume = slMaster.value / 100;
        previewSource.volume = masterVolume * bgmVolume;
    }

    public void OnChangeBGMVolume()
    {
        UserdataCtrl.playerProp.PreviewBGMVolume = slBGM.value;
        bgmVolume = slBGM.value / 100;
        previewSource.volume = masterVolume * bgmVolume;
    }

    public void OnChangeTickVolume()
    {
        UserdataCtrl.playerProp.PreviewTickVolume = slTick.value;
        tickVolume = slTick.value / 100;
    }

    public void OnChangeNoteVolume()
    {
        UserdataCtrl.playerProp.PreviewNoteVolume = slNote.value;
        noteVolume = slNote.value / 100;
    }

    public void OnChangePuddingVolume()
    {
        UserdataCtrl.playerProp.PreviewPuddingVolume = slPudding.value;
        puddingVolume = slPudding.value / 100;
    }

    public void OnChangeJudgeOrange()
    {
        UserdataCtrl.playerProp.PreviewJudgeOrange = slJudgeOrange.value;
        var c = judgeOrange.color;
        c.a = slJudgeOrange.value / 100;
        judgeOrange.color = c;
    }

    public void OnChangeJudgeBlue()
    {
        UserdataCtrl.playerProp.PreviewJudgeBlue = slJudgeBlue.value;
        var c = judgeBlue.color;
        c.a = slJudgeBlue.value / 100;
        judgeBlue.color = c;
    }

    public void SetMasterVolume(float value)
    {
        // Takes a 0–1 value and floors it to a percentage, e.g. 0.756 becomes 75; the other
        // setters take slider values directly.
        slMaster.value = Mathf.Floor(value * 100);
        OnChangeMasterVolume();
    }

    public void SetBGMVolume(float value)
    {
        slBGM.value = value;
        OnChangeBGMVolume();
    }

    public void SetTickVolume(float value)
    {
        slTick.value = value;
        OnChangeTickVolume();
    }

    public void SetNoteVolume(float value)
    {
        slNote.value = value;
        OnChangeNoteVolume();
    }

    public void SetPuddingVolume(float value)
    {
        slPudding.value = value;
        OnChangePuddingVolume();
    }

    public void SetPitch(float value)
    {
        slPitch.value = value;
        OnChangePitch();
    }

    public void SetJudgeOrange(float value)
    {
        slJudgeOrange.value = value;
        OnChangeJudgeOrange();
    }

    public void SetJudgeBlue(float value)
    {
        slJudgeBlue.value = value;
        OnChangeJudgeBlue();
    }

    public void SetCameraPosAtStop(int value)
    {
        ddCameraPos.value = value;
    }

    public void UpJudgeCover(float value)
    {
        // Moves the judge line offset; the line's position follows on the next Update.
        judgeheightSetting += value;
        judgeHeight.text = judgeheightSetting.ToString("0.00");
    }

    public void OnChangePitch()
    {
        UserdataCtrl.playerProp.PreviewPitch = slPitch.value;
        // The slider holds tenths, so 10 plays at normal speed and 15 at 1.5×. Only the music
        // changes pitch, and beats follow the clip time.
        var p = slPitch.value / 10;
        textPitch.text = p.ToString("0.0");
        previewSource.pitch = p;
    }
}
