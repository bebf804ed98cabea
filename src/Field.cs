/*
 * Sets up and tears down the chart editor's field. Start builds the per-rail and per-group lists
 * and creates the two fixed events. It then lays out the bar lines and either loads the auto-load
 * chart file or builds a blank field. After that it reopens the tested chart on return from a test
 * play and restores the saved view. EraseField brings a loaded field back to the blank state: it
 * destroys the edit objects, empties the lists and keeps only the two fixed events. Both methods
 * use the static editObjects list, which holds placed objects next to their own typed lists, so
 * the shown objects are added to both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;
using Newtonsoft.Json;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine.Networking;
using OPS.Obfuscator.Attribute;

public partial class Field : MonoBehaviour
{
	/// <summary>
	/// isLoading is set true near the top and cleared only at the very end, after editUI and
	/// editLogger run InitComplete, so it covers all of setup, including any chart load.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	private void Start()
    {
        // A new Guid is made on every Start, so its value differs from one run of the scene to the
        // next.
        NULLID = Guid.NewGuid();
        // The field length is set here and in EraseField to the same constant, and the default
        // rail points below are placed relative to it.
        Field.MAX_FIELD_Z = 57792;
        this.audioSource = base.GetComponent<AudioSource>();
        isLoading = true;
        Lane.trailBorderMaterial = this.borderTrailMaterial;
        this.editLogger.Init();
        this.textCreationTime.text = "0:00:00";
        this.paramText.UpdateFieldParamText();
        this.paramText.UpdateItemParamText();
        this.autosaveInterval = KANGEKI.AUTOSAVE_INTERVAL;
        this.barLines2 = new List<BarLine>();
        // editObjects is static and replaced here, so objects from an earlier run of the scene
        // drop out of it.
        editObjects = new List<EditObject>();
        this.playerData.LoadPlayerProp();
        this.playerData.InitPlayTime();
        this.editUI.SetVolumeSlider(UserdataCtrl.playerProp.EditOptions.Volume);
        this.editUI.SetDDPointScale(UserdataCtrl.playerProp.EditOptions.ObjectScale);
        this.editUI.SetDDCursorThickness(UserdataCtrl.playerProp.EditOptions.CursorThickness);
        Field.currentPointScale = this.editUI.GetPointScale();
        this.editLogger.ddLogging.value = UserdataCtrl.playerProp.EditOptions.Logging;
        // All five view flags start on and all selection modes start off here; the restore block
        // near the end only turns views off and relies on these defaults.
        Field.viewingNotes = true;
        Field.viewingPuddings = true;
        Field.viewingFlicks = true;
        Field.viewingTapiocas = true;
        Field.viewingLasers = true;
        Field.pointSelecting = false;
        Field.noteSelecting = false;
        Field.artPointSelecting = false;
        Field.itemSelecting = false;
        Field.laserSelecting = false;
        Field.eventSelecting = false;
        Field.barSelecting = false;
        // editSession is static, so a session left from an earlier run is kept with its options; a
        // new one is built from GameCtrl.hiSpeed and the player's saved options only when none
        // exists.
        if (Field.editSession == null)
        {
            Field.editSession = new PlayOptions(GameCtrl.hiSpeed);
            this.playerData.InitPlayerOption(ref Field.editSession);
        }
        this.spreview.SetMasterVolume(editSession.NoteVolume);
        this.spreview.SetBGMVolume(UserdataCtrl.playerProp.PreviewBGMVolume);
        this.spreview.SetTickVolume(UserdataCtrl.playerProp.PreviewTickVolume);
        this.spreview.SetNoteVolume(UserdataCtrl.playerProp.PreviewNoteVolume);
        this.spreview.SetPuddingVolume(UserdataCtrl.playerProp.PreviewPuddingVolume);
        this.spreview.SetJudgeOrange(UserdataCtrl.playerProp.PreviewJudgeOrange);
        this.spreview.SetJudgeBlue(UserdataCtrl.playerProp.PreviewJudgeBlue);
        this.spreview.SetPitch(UserdataCtrl.playerProp.PreviewPitch);
        this.spreview.SetCameraPosAtStop(UserdataCtrl.playerProp.PreviewPositionAtStop);
        this.editUI.SetHispeedSlider(editSession.Speed);
        this.editUI.SetInvincible(editSession.Invincible);
        this.editUI.SetCenterLine(editSession.ShowCombo);
        this.editUI.SetZombie(UserdataCtrl.playerProp.Zombie);
        this.editUI.SetPlayerControlDDValue(editSession.Control);
        this.editUI.SetRivalControlDDValue(editSession.Anchor);
        this.leftPoints = new List<Edit.Point>();
        this.rightPoints = new List<Edit.Point>();
        // Each rail index gets its own empty point list, trail list and mesh-vertex list, which
        // later code fills.
        for (int i = 0; i < Field.RAILS; i++)
        {
            this.railPoints[i] = new List<Edit.Point>();
            this.laneTrails[i] = new List<LaneTrail>();
            this.railMeshVertices[i] = new List<Vector3>();
        }
        // RailGroups gets nine empty lists, and EraseField empties each of them again.
        for (int j = 0; j < 9; j++)
        {
            this.RailGroups[j] = new List<ArtRail>();
        }
        // The two events are created before any chart is loaded and go into both events and
        // editObjects; EraseField moves them back to these same z values (384 and 192) and does
        // not delete them.
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.editEventPrefab);
        Edit.Event @event = new Edit.Event(384, 100, Edit.BelongsCodes.BelongsCode510);
        @event.pointCube = gameObject;
        @event.Behaviour = gameObject.GetComponent<EditEvent>();
        @event.Behaviour.Init(@event.belongs);
        @event.SetValue(false);
        @event.SetPosition();
        GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(this.editEventPrefab);
        Edit.Event event2 = new Edit.Event(192, 100, Edit.BelongsCodes.BelongsCode520);
        event2.pointCube = gameObject2;
        event2.Behaviour = gameObject2.GetComponent<EditEvent>();
        event2.Behaviour.Init(event2.belongs);
        event2.SetValue(false);
        event2.SetPosition();
        this.events.Add(@event);
        Field.editObjects.Add(@event);
        this.events.Add(event2);
        Field.editObjects.Add(event2);
        // 301 bar lines are built from index 0, and EraseField rebuilds the same count.
        this.InitBarLines(301, 0);
        this.autoLoad = UserdataCtrl.playerProp.EditOptions.AutoLoadKngk;
        if (this.autoLoad)
        {
            if (File.Exists(UserdataCtrl.playerProp.EditOptions.AutoLoadKngkPath))
            {
                this.inputFileName.text = Path.GetFileName(UserdataCtrl.playerProp.EditOptions.AutoLoadKngkPath);
                this.LoadKNGK(UserdataCtrl.playerProp.EditOptions.AutoLoadKngkPath);
                // After loading, any rail left without points gets three default points: z 0, z
                // MAX_FIELD_Z - 1 with the fourth flag set, and z MAX_FIELD_Z, each with code
                // modeRail + 200. For rail 3 the code is 203, and with the field at 57792 the
                // points sit at 0, 57791 and 57792.
                for (int k = 0; k < Field.RAILS; k++)
                {
                    if (this.railPoints[k].Count == 0)
                    {
                        // modeRail is set to k so the redraw below runs with it, and it is set
                        // back to -1 after the loop.
                        this.modeRail = k;
                        this.railPoints[k] = new List<Edit.Point>();
                        Edit.Point point = new Edit.Point(0, 0, false, false, 1, 1, 0, this.modeRail + 200);
                        Edit.Point point2 = new Edit.Point(Field.MAX_FIELD_Z - 1, 0, false, true, 1, 1, 0, this.modeRail + 200);
                        Edit.Point point3 = new Edit.Point(Field.MAX_FIELD_Z, 0, false, false, 1, 1, 0, this.modeRail + 200);
                        this.railPoints[k].Add(point);
                        this.railPoints[k].Add(point2);
                        this.railPoints[k].Add(point3);
                        Field.editObjects.Add(point);
                        Field.editObjects.Add(point2);
                        Field.editObjects.Add(point3);
                        this.ReDrawCurrentRail();
                        // The points are deactivated only after the rail has been redrawn.
                        point.Activate(false);
                        point2.Activate(false);
                        point3.Activate(false);
                    }
                }
                this.modeRail = -1;
            }
            else
            {
                // A saved path that no longer exists turns auto-load off in the stored options and
                // falls back to the same blank setup as the else branch.
                UserdataCtrl.playerProp.EditOptions.AutoLoadKngk = false;
                UserdataCtrl.playerProp.EditOptions.AutoLoadKngkPath = "";
                this.autoLoad = false;
                this.InitField();
                this.InitRails();
                this.editUI.conAudioOffset.Init(0f);
                this.editUI.inputDesigner.text = UserdataCtrl.playerProp.PlayerName;
            }
        }
        else
        {
            this.InitField();
            this.InitRails();
            this.editUI.conAudioOffset.Init(0f);
            this.editUI.inputDesigner.text = UserdataCtrl.playerProp.PlayerName;
        }

        // The way back from a test play reopens the tested chart; the auto-load switch stays as the
        // user set it.
        if (GameCtrl.fromEditMode)
        {
            GameCtrl.fromEditMode = false;
            // autoLoad is false here when the saved path was missing, so in that case the tested
            // chart is still reopened.
            if (!this.autoLoad && File.Exists(GameCtrl.beatmap.FilePath))
            {
                this.LoadKNGK(GameCtrl.beatmap.FilePath);
            }
        }

        // With the cursor locked, the saved camera position, grid indices, selected star and view
        // switches are put back.
        if (Field.ViewOptions.IsCursorLocked)
        {
            this.editorCamera.InitCameraPosition(Field.ViewOptions.CursorPosition);
            this.editUI.InitGridZ(Field.ViewOptions.ActiveIndex);
            this.editUI.InitGridX(Field.ViewOptions.PreviousIndex);
            // A SelectedIndex of 0 means no star click is replayed.
            if (Field.ViewOptions.SelectedIndex != 0)
            {
                this.editUI.OnClickStar(Field.ViewOptions.SelectedIndex);
            }
            // Each Show flag that is off switches off one view through its Init call; flags that
            // are on need no call because the views start on.
            if (!Field.ViewOptions.ShowGrid)
            {
                this.editUI.InitViewNotes(false);
            }
            if (!Field.ViewOptions.ShowLabels)
            {
                this.editUI.InitViewPuddings(false);
            }
            if (!Field.ViewOptions.ShowHandles)
            {
                this.editUI.InitViewFlicks(false);
            }
            if (!Field.ViewOptions.ShowRulers)
            {
                this.editUI.InitViewTapiocas(false);
            }
            if (!Field.ViewOptions.ShowGuides)
            {
                this.editUI.InitViewLasers(false);
            }
        }
        this.editUI.InitComplete();
        this.editLogger.InitComplete();
        isLoading = false;
    }

    [NotObfuscatedCause("Because of the global Method obfuscation settings.")]
    public void EraseField()
    {
        Field.MAX_FIELD_Z = 57792;
        // Segment visuals are destroyed and the lists are cleared only after each loop, because
        // clearing a list while enumerating it throws.
        foreach (Field.FieldSegment segment in this.lineObjects)
        {
            UnityEngine.Object.Destroy(segment.Visual);
        }
        using (List<Edit.Point>.Enumerator enumerator2 = this.leftPoints.GetEnumerator())
        {
            while (enumerator2.MoveNext())
            {
                Edit.Point point = enumerator2.Current;
                point.Delete();
            }
        }
        using (List<Edit.Point>.Enumerator enumerator2 = this.rightPoints.GetEnumerator())
        {
            while (enumerator2.MoveNext())
            {
                Edit.Point point2 = enumerator2.Current;
                point2.Delete();
            }
        }
        this.lineObjects.Clear();
        this.leftPoints.Clear();
        this.rightPoints.Clear();
        foreach (List<Edit.Point> list in this.railPoints)
        {
            using (List<Edit.Point>.Enumerator enumerator2 = list.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    Edit.Point point3 = enumerator2.Current;
                    point3.Delete();
                }
            }
            list.Clear();
        }
        // For items, only the pointCube GameObject is destroyed before the list is cleared.
        using (List<Edit.Item>.Enumerator enumerator3 = this.NormalItems.GetEnumerator())
        {
            while (enumerator3.MoveNext())
            {
                Edit.Item item = enumerator3.Current;
                UnityEngine.Object.Destroy(item.pointCube);
            }
        }
        this.NormalItems.Clear();
        using (List<Edit.Item>.Enumerator enumerator3 = this.BonusItems.GetEnumerator())
        {
            while (enumerator3.MoveNext())
            {
                Edit.Item item2 = enumerator3.Current;
                UnityEngine.Object.Destroy(item2.pointCube);
            }
        }
        this.BonusItems.Clear();
        using (List<Edit.Item>.Enumerator enumerator3 = this.SpeedItems.GetEnumerator())
        {
            while (enumerator3.MoveNext())
            {
                Edit.Item item3 = enumerator3.Current;
                UnityEngine.Object.Destroy(item3.pointCube);
            }
        }
        this.SpeedItems.Clear();
        using (List<EditLaser>.Enumerator enumerator5 = this.lasers.GetEnumerator())
        {
            while (enumerator5.MoveNext())
            {
                EditLaser editLaser = enumerator5.Current;
                editLaser.AllDelete();
            }
        }
        this.lasers.Clear();
        // Points of the grouped rails are deleted, with the rails.
        foreach (List<ArtRail> list2 in this.RailGroups)
        {
            foreach (ArtRail artRail in list2)
            {
                foreach (Edit.Point point4 in artRail.Points)
                {
                    point4.Delete();
                }
                UnityEngine.Object.Destroy(artRail.Container);
            }
            list2.Clear();
        }
        // Bar lines are deleted and rebuilt to the 301 that Start creates, and each is then set to
        // 192 through UpdateBarLine.
        this.DeleteBarLines();
        this.InitBarLines(301, 0);
        for (int i = 0; i < 301; i++)
        {
            this.UpdateBarLine(i, 192);
        }
        using (List<Edit.Note>.Enumerator enumerator8 = this.notes.GetEnumerator())
        {
            while (enumerator8.MoveNext())
            {
                Edit.Note note = enumerator8.Current;
                note.Delete();
            }
        }
        this.notes.Clear();
        // The two events built in Start are found by belongs code, moved back to their starting z
        // and kept; every other event is deleted.
        Edit.Event event2 = null;
        Edit.Event event3 = null;
        foreach (Edit.Event event4 in this.events)
        {
            if (event4.belongs == Edit.BelongsCodes.BelongsCode510)
            {
                event4.z = 384;
                event4.SetPosition();
                event2 = event4;
            }
            else if (event4.belongs == Edit.BelongsCodes.BelongsCode520)
            {
                event4.z = 192;
                event4.SetPosition();
                event3 = event4;
            }
            else
            {
                event4.Delete();
            }
        }
        // editObjects is cleared as a whole, so only the two kept events are put back in it; no
        // default rail points are recreated here.
        this.events.Clear();
        Field.editObjects.Clear();
        this.events.Add(event2);
        this.events.Add(event3);
        Field.editObjects.Add(event2);
        Field.editObjects.Add(event3);
        // Chart-level settings go back to fixed starting values: boss level 1, attribute 0, and
        // both creation-time counters at zero.
        this.traceCtrl.ClearTraces();
        this.editUI.SetBossLv(1);
        this.editUI.SetBossAttr(0);
        this.creationTime2 = 0f;
        this.creationTime = 0;
    }
}
