/*
 * Prepares a play session of a rhythm game and handles its end. Initialize resets timers and
 * flags, creates empty note collections, loads player data and chart header values, then builds
 * the camera, lanes, notes, bar lines and UI in a fixed order before hiding the loading panel. Any
 * exception in that sequence switches the phase to ERROR and shows the exception text.
 * CloseToMainMenu is a coroutine that plays the win or lose sequence in timed steps and then opens
 * the result screen. InitLaneProps groups each lane's commands into segments for rendering, and
 * TraceCameraPosZEmphasis shakes the camera for a set time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class GameCtrl : MonoBehaviour
{
    /// <summary>
    /// Step order matters here: randomization runs before the duplicate check and InitMacarons, and
    /// allNotes is only read after every Init* call has run.
    /// </summary>
    private async void Initialize()
    {
        phase = GamePhase.Ready;
        sceneChange = false;
        currentSec = 0.0f;
        currentBeat = 0.0f;
        currentJusticeSec = 0.0f;
        currentJusticeBeat = 0.0f;
        currentAudioTime = 0.0f;
        playingBGMTime = 0.0f;
        speedScale = 1f;
        judgeTimer = 0.0f;
        comboTimer = 0.0f;
        fadeTimer = 0.0f;
        scrollSpeed = 0.0f;
        stopTimer = 0.0f;
        startTime = 0.0f;
        endTime = 0.0f;
        musicLastTime = 0.0f;
        offsetTime = 0.0f;
        isPaused = false;
        isStopping = false;
        isFinished = false;
        isGoal = false;
        isAutoPlay = false;
        isBossTime = false;
        isODTime = false;
        // allowableField is derived from globalWidth further down, so globalWidth must be set
        // before that line.
        globalWidth = 192f / Chart.NoteWidthUnit;
        player.Init();
        NoteCtrlBullet.InitHitArea();
        NoteCtrlPudding.InitAttractArea();
        // With RealMacaron off, both rates are 1 and note sizes stay unscaled.
        realMacaronWidthRate = options.RealMacaron ? REALMACARON_WIDTH : 1f;
        realMacaronHeightRate = options.RealMacaron ? REALMACARON_HEIGHT : 1f;
        existingNotes = new List<NoteControllerBase>();
        existingBullets = new List<NoteCtrlBullet>();
        existingLasers = new List<NoteCtrlLaser>();
        allNotes = new List<NoteControllerBase>();
        redNotes = new List<NoteControllerBase>();
        greenNotes = new List<NoteControllerBase>();
        blueNotes = new List<NoteControllerBase>();
        allBullets = new List<NoteCtrlBullet>();
        allLasers = new List<NoteCtrlLaser>();
        allBarLines = new List<BarLineCtrl>();
        allWarpNotes = new List<NoteCtrlWarp>();
        allShutterNotes = new List<NoteCtrlShutter>();
        // The seed is the current millisecond, from 0 to 999, so at most 1000 distinct random
        // sequences are possible; later UnityEngine.Random draws, such as the camera shake below,
        // follow from it.
        UnityEngine.Random.InitState(DateTime.Now.Millisecond);
        try
        {
            initPanel.SetActive(true);
            f1Panel.SetActive(false);
            f2Panel.SetActive(false);
            playerData.LoadPlayerProp();
            playerData.InitPlayTime();
            KANGEKI.ApplyVSync();
            hiSpeed = options.Speed;
            // Auto buttons are on only when both AutoMacaron and AutoSide are set.
            autoButton = options.AutoMacaron && options.AutoSide;
            // A level of "13+" gives textLevel "13" and textLevelPlus "+". Replace removes every
            // "+", not only the trailing one.
            var text1 = beatmap.Headers["PLAYLEVEL"];
            if (text1.EndsWith("+"))
            {
                text1 = text1.Replace("+", "");
                textLevelPlus = "+";
            }
            else
            {
                textLevelPlus = "";
            }
            textLevel = text1;
            hiddenTransform = fields.transform;
            // Looks up Lane0 to Lane25 into laneObjects, and only ArtLane0 to ArtLane8 into
            // lineObjects. Find returns null for any name missing from the scene.
            for (var index2 = 0; index2 < 26; ++index2)
            {
                laneObjects[index2] = GameObject.Find("Lane" + index2);
                if (index2 < 9)
                {
                    lineObjects[index2] = GameObject.Find("ArtLane" + index2);
                }
            }
            // Volume is the product of the two options, so 0.8 and 0.5 give 0.4.
            audioSource.volume = options.NoteVolume * options.HoldVolume;
            audioSource.pitch = options.Pitch;
            backgroundCtrl.Init(textureBackground, texturePlate);
            centerLine.SetActive(options.ShowCombo);
            centerSubLine.SetActive(options.ShowCombo);
            jacket.texture = jacketTexture;
            jacketLeft.texture = textureLeft;
            jacketCenter.texture = textureCenter;
            jacketRight.texture = textureRight;
            bossCtrl.SetJacket(textureBoss);
            playerCard.Init(texturePlayer);
            playerCard.Activate(UserdataCtrl.playerProp.ShowPlayerCard);
            readyCtrl.Init();
            enterBossBeat = beatmap.BossTimingBeat;
            enterBossSec = beatmap.Boss.AppearSec;

            InitCamera();
            noteSoundCtrl.InitVolumeSliders(options);
            noteSoundCtrl.Init();
            InitLaneProps();
            InitLaneArts();

            // With the Stelth background, the ground field, the bar lines and the side-lane field
            // rendering are all skipped.
            if (options.Background != PlayOptions.BackgroundTone.Stelth)
            {
                var field = ground.GetComponent<FieldCtrl>();
                field.FieldRender(beatmap.Lanes[LANE_LEFT], beatmap.Lanes[LANE_RIGHT], 0.0f);
            }

            InitPuddings();
            InitFlicks();
            InitTapiocas();
            InitLasers();
            InitPutNotes();

            RandomMacaron(beatmap.Notes);
            RandomSide(beatmap.Notes);
            
            if (options.ShowBeat)
            {
                InitSideLane(LANE_LEFT);
                InitSideLane(LANE_RIGHT);
            }
            // FixDuplicationSingleNotes runs only when the count is at least one.
            if (CountDuplicationNotes(beatmap.Notes) > 0)
            {
                FixDuplicationSingleNotes(beatmap.Notes);
            }
            InitMacarons();
            if (options.AllPush > 0.0f)
            {
                AllPushMacaron();
            }
            InitNoteJudgeTiming();
            if (options.Background != PlayOptions.BackgroundTone.Stelth)
            {
                InitBarLines();
            }
            InitWarpNotes();
            InitShutterNotes();
            SetStart4Count();

            // These assignments make allNotes, allBullets and allLasers refer to the existing
            // lists themselves, so a later change to either name is seen through both.
            allNotes = existingNotes;
            allBullets = existingBullets;
            allLasers = existingLasers;
            foreach (var note in allNotes)
            {
                note.Init(scorer);
            }
            
            // Kinds 1 to 24 split into colours by remainder mod 3: 1 gives red, 2 gives green, 0
            // gives blue. For example, kind 13 leaves 1 and is red. Kinds outside 1 to 24, such as
            // 0 or 25, fall in none of the three lists.
            sideNotes = allNotes.Where(n => n.noteProp.Kind == LANE_LEFT || n.noteProp.Kind == LANE_RIGHT).ToList();
            redNotes = allNotes.Where(n => n.noteProp.Kind == 1 || n.noteProp.Kind == 4 || n.noteProp.Kind == 7 || n.noteProp.Kind == 10 || n.noteProp.Kind == 13 || n.noteProp.Kind == 16 || n.noteProp.Kind == 19 || n.noteProp.Kind == 22).ToList();
            greenNotes = allNotes.Where(n => n.noteProp.Kind == 2 || n.noteProp.Kind == 5 || n.noteProp.Kind == 8 || n.noteProp.Kind == 11 || n.noteProp.Kind == 14 || n.noteProp.Kind == 17 || n.noteProp.Kind == 20 || n.noteProp.Kind == 23).ToList();
            blueNotes = allNotes.Where(n => n.noteProp.Kind == 3 || n.noteProp.Kind == 6 || n.noteProp.Kind == 9 || n.noteProp.Kind == 12 || n.noteProp.Kind == 15 || n.noteProp.Kind == 18 || n.noteProp.Kind == 21 || n.noteProp.Kind == 24).ToList();

            // One colour per kind index 0 to 25; scorer.Init receives this array below.
            var colors = new Color[26];
            for (var index = 0; index < 26; ++index)
            {
                colors[index] = GetNoteColor(index);
            }

            scorer.cardProps = cardProps;
            scorer.bossProp = beatmap.Boss;
            // musicLastTime must be set before it is passed to the UI as seconds and as beats
            // converted with the justice BPM changes.
            musicLastTime = GetMusicLastTime();
            currentBpm = GetCurrentJusticeBPM();
            currentSpd = GetCurrentSpd();
            scorer.Init(colors);
            uiCtrl.Init();
            // The stored offsets are copied in and then applied by the two Update calls.
            fieldOffset = UserdataCtrl.playerProp.FieldOffset;
            judgeOffset = UserdataCtrl.playerProp.JudgeOffset;
            UpdateFieldOffset();
            UpdateJudgeOffset();
            fieldOuting = false;
            if (options.ShowLane)
            {
                fieldOutMask.SetActive(false);
            }
            // Every note and bullet starts inactive.
            foreach (var note in allNotes)
            {
                note.SetActive(false);
            }
            foreach (var bullet in allBullets)
            {
                bullet.Activate(false);
            }
            uiCtrl.SetMusicMaxSec(musicLastTime);
            uiCtrl.SetMusicMaxBeat(Chart.ToBeat(musicLastTime, beatmap.JusticeBpmChanges));
            // These overlays scale their width with the global field width, so they stay matched
            // to the field.
            bossCover.transform.localScale = new Vector3(2f * KANGEKI.FIELD_GLOBAL_WIDTH, 0.1f, 1f);
            orangeLine.transform.localScale = new Vector3(2f * KANGEKI.FIELD_GLOBAL_WIDTH, 0.1f, 1f);
            coverBlue.transform.localScale = new Vector3(3f, 4.8f * KANGEKI.FIELD_GLOBAL_WIDTH, 1f);
            coverOutMask.transform.localScale = new Vector3(4.8f * KANGEKI.FIELD_GLOBAL_WIDTH, 20f, 1f);
            allowableField = KANGEKI.ALLOWABLE_AREA * globalWidth;
            // Pudding size starts at the maximum, eases to the base size at 0.5, holds until 0.95,
            // then returns to the maximum at 1. All tangents are flat.
            puddingAnimatecurve = new AnimationCurve(
                new Keyframe(0.0f, KANGEKI.PUDDING_MAXSIZE, 0.0f, 0.0f),
                new Keyframe(0.5f, KANGEKI.PUDDING_BASESIZE, 0.0f, 0.0f),
                new Keyframe(0.95f, KANGEKI.PUDDING_BASESIZE, 0.0f, 0.0f),
                new Keyframe(1f, KANGEKI.PUDDING_MAXSIZE, 0.0f, 0.0f));
            inputCtrl.Init();
            // Runs as a coroutine, so the clip is usually not assigned yet when the next line
            // reads it; the loader writes the clip's length once it has loaded.
            StartCoroutine(new AudioClipLoader(0) { Owner = this, FilePath = beatmap.AudioFilePath });
            // Until then the max time shown is 0.
            playingBGMLength = audioSource.clip != null ? audioSource.clip.length : 0.0f;
            uiCtrl.SetMusicMaxTime(playingBGMLength);
            // Counts one play and adds 40 GP per boost step before saving, so a multiplier of 2
            // adds 80. This happens at load time, before any note is played.
            playerData.AddPlayTrack(1);
            playerData.AddTotalGP(options.BoostMultiplier * 40);
            playerData.SavePlayerProp();
            // When entered from the editor, the F1 panel opens straight away.
            if (fromEditMode)
            {
                F1Panel(true);
            }
            initPanel.SetActive(false);
        }
        catch (Exception ex)
        {
            // On failure, initPanel is left active because the deactivation at the end of the try
            // block is never reached.
            Debug.Log(ex);
            scorer.Activate(false);
            player.Activate(false);
            phase = GamePhase.ERROR;
            errorLog.text = ex.ToString();
        }
    }

    /// <summary>
    /// A win needs overdrive time reached and the scorer not in zombie state, for the sequence, the
    /// result and its sound alike.
    /// </summary>
    private IEnumerator CloseToMainMenu()
    {
      // The steps take about 7.9 seconds: a 4.8 s wait, then the win/lose cue, 3 s, closing the
      // banner, 0.1 s, and then the result screen.
      scorer.AddZScore();
      inputCtrl.Count(false);
      yield return new WaitForSeconds(4.8f);
      uiCtrl.UnFanfare();
      if (isODTime && !Scorer.isZombie)
      {
        noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Win, 0f);
      }
      else
      {
        noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.Lose, 0f);
      }

      if (isODTime && !Scorer.isZombie)
      {
        phase = GamePhase.Win;
        uiCtrl.Win();
        player.Win();
      }
      else
      {
        phase = GamePhase.Lose;
        uiCtrl.Lose();
        player.Lose();
      }

      yield return new WaitForSeconds(3f);
      uiCtrl.CloseWinLose();
      yield return new WaitForSeconds(0.1f);
      // The outcome is tested again here, so if isODTime or Scorer.isZombie changes during the
      // waits, this result can differ from the banner already shown.
      resultCtrl.Init(isODTime && !Scorer.isZombie);
      resultCtrl.Open();
      PlayerCtrl.DefaultMouseMode();
      if (isODTime && !Scorer.isZombie)
      {
        noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.ResultWin, 0f);
      }
      else
      {
        noteSoundCtrl.Shot(NoteSoundCtrl.SoundCue.ResultLose, 0f);
      }
    }

    private async void InitCamera()
    {
        // Each camera axis takes its value from the options field shown. CameraTextUpdate runs
        // after all four so the text shows the final values.
        SetCameraAngle(options.ScrollDistance);
        SetCameraPosX(options.Delay);
        SetCameraPosY(options.JudgeWindowPositive);
        SetCameraPosZ(options.JudgeWindowNegative);
        uiCtrl.CameraTextUpdate();
    }

    /// <summary>
    /// Resets each laneCtrls slot to an empty list. It then builds render segments from each
    /// non-empty lane command list and collects the side-lane commands into left and right for the
    /// field renderer.
    /// </summary>
    private async void InitLaneProps()
    {
        var left = new List<NoteSpec>();
        var right = new List<NoteSpec>();
        for (var index = 0; index < laneCtrls.Length; ++index)
        {
            laneCtrls[index] = new List<LaneCtrl>();
        }
        foreach (var notesCommand in beatmap.Lanes)
        {
            if (notesCommand.Count == 0)
                continue;
            var tmpCommands = new List<NoteSpec>();
            for (var i = 0; i < notesCommand.Count; ++i)
            {
                // Position is stored as a justice beat; PlayBeat is overwritten with that position
                // converted to a play beat using the normal BPM changes.
                notesCommand[i].PlayBeat = Chart.JBeatToPBeat(notesCommand[i].Position, beatmap.BpmChanges);
                // Side-lane commands are gathered in full. At the last command, the whole run goes
                // to left or right according to that command's Index.
                if (notesCommand[i].Index == LANE_LEFT || notesCommand[i].Index == LANE_RIGHT)
                {
                    if (i == notesCommand.Count - 1)
                    {
                        tmpCommands.Add(notesCommand[i]);
                        if (notesCommand[i].Index == LANE_LEFT)
                        {
                            foreach (var noteChangeInfo in tmpCommands)
                            {
                                left.Add(noteChangeInfo);
                            }
                        }
                        else if (notesCommand[i].Index == LANE_RIGHT)
                        {
                            foreach (var noteChangeInfo in tmpCommands)
                            {
                                right.Add(noteChangeInfo);
                            }
                        }
                        tmpCommands.Clear();
                        break;
                    }
                    tmpCommands.Add(notesCommand[i]);
                }
                else if (i == 0 && !notesCommand[i].IsHold)
                {
                    tmpCommands.Add(notesCommand[i]);
                }
                else if (notesCommand[i].IsHold)
                {
                    // A hold that follows a non-hold closes the current segment and renders it. A
                    // hold that follows another hold is skipped. For N,N,H,H,N,H this renders
                    // [N,N,H] at the first H and [N,H] at the last. Non-holds left after the last
                    // closing hold are never rendered.
                    if (i != 0 && !notesCommand[i - 1].IsHold)
                    {
                        tmpCommands.Add(notesCommand[i]);
                        LaneRenderer(tmpCommands);
                        tmpCommands.Clear();
                    }
                }
                else
                {
                    tmpCommands.Add(notesCommand[i]);
                }
            }
        }
        if (options.Background != PlayOptions.BackgroundTone.Stelth)
        {
            FieldLaneRenderer(left, right);
        }
    }

    /// <summary>
    /// Only the x coordinate is offset. When second is zero or negative, the loop is skipped and
    /// the position is simply restored.
    /// </summary>
    private IEnumerator TraceCameraPosZEmphasis(float strength, float second)
    {
        var baseCameraPosition = mainCamera.transform.localPosition;
        var currentSec = 0.0f;
        while (currentSec < second)
        {
            // The offset is always on the positive side: base x 1, strength 0.2 and a draw of 0.5
            // give 1.1.
            var num = baseCameraPosition.x + UnityEngine.Random.Range(0.0f, 1f) * strength;
            mainCamera.transform.localPosition = new Vector3(num, baseCameraPosition.y, baseCameraPosition.z);
            // Time is counted in scaled frame time, so the shake lasts longer when the time scale
            // is lowered.
            currentSec += Time.deltaTime;
            yield return null;
        }
        // Restores the position captured at the start, so the shake leaves no lasting offset.
        mainCamera.transform.localPosition = baseCameraPosition;
    }
}
