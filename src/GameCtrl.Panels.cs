using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using OPS.Obfuscator.Attribute;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public partial class GameCtrl : MonoBehaviour
{
/// <summary>
/// Opening this panel while paused closes the F1 panel, and also clears Scorer.permitted; closing
/// the panel here never sets it back.
/// </summary>
[NotObfuscated]
	public void F2Panel(bool b)
	{
		isF2PanelOpen = b;
		f2Panel.SetActive(b);
		if (b && isPaused)
		{
			F1Panel(false);
		}

		if (b)
		{
			Scorer.permitted = false;
		}
	}

	[NotObfuscated]
	public void ValidateMouseMode(bool b)
	{
		if (options.Control != PlayOptions.ControlMode.Mouse)
		{
			return;
		}

		// && binds tighter than ||, so the mouse is released either when b is set while it is
		// locked, or whenever the phase is outside Play, Ready and ReadyOK.
		if (b && player.mouseLock || phase != GamePhase.Play && phase != GamePhase.Ready && phase != GamePhase.ReadyOK)
		{
			player.MouseMode(false);
			return;
		}

		// Only Play locks the mouse again; Ready and ReadyOK can only release it.
		if (!b && !player.mouseLock && phase == GamePhase.Play)
		{
			player.MouseMode(true);
		}
	}

	[NotObfuscated]
	private void SetCameraAngle(float value)
	{
		// Pitch is held to 0..90 degrees, and yaw and roll are reset to 0.
		mainCamera.transform.eulerAngles = new Vector3(Mathf.Clamp(value, 0f, 90f), 0f, 0f);
	}

	/// <summary>
	/// The clamped pitch is stored in options.ScrollDistance, so the angle survives into saved
	/// options. For example, 85 + 10 stores 90.
	/// </summary>
	[NotObfuscated]
	private void ChangeCameraAngle(float value)
	{
		var eulerAngles = mainCamera.transform.eulerAngles;
		eulerAngles.x = Mathf.Clamp(eulerAngles.x + value, 0f, 90f);
		mainCamera.transform.eulerAngles = eulerAngles;
		options.ScrollDistance = eulerAngles.x;
		uiCtrl.CameraTextUpdate();
	}

	[NotObfuscated]
	private void SetCameraPosX(float value)
	{
		var position = mainCamera.transform.position;
		position.x = Mathf.Clamp(value, -1f, 1f);
		mainCamera.transform.position = position;
	}

	[NotObfuscated]
	private void ChangeCameraPosX(float value)
	{
		// Steps may reach -10..10, a wider range than the 0.5-wide clamps in SetCameraPosX; the
		// result is stored in options.Delay.
		var position = mainCamera.transform.position;
		position.x = Mathf.Clamp(position.x + value, -10f, 10f);
		mainCamera.transform.position = position;
		options.Delay = position.x;
		uiCtrl.CameraTextUpdate();
	}

	[NotObfuscated]
	private void SetCameraPosY(float value)
	{
		var position = mainCamera.transform.position;
		position.y = Mathf.Clamp(value, 0.5f, 10f);
		mainCamera.transform.position = position;
	}

	[NotObfuscated]
	private void ChangeCameraPosY(float value)
	{
		// The height stays within 0.2..20 and is stored in options.JudgeWindowPositive.
		var position = mainCamera.transform.position;
		position.y = Mathf.Clamp(position.y + value, 0.2f, 20f);
		mainCamera.transform.position = position;
		options.JudgeWindowPositive = position.y;
		uiCtrl.CameraTextUpdate();
	}

	[NotObfuscated]
	private void SetCameraPosZ(float value)
	{
		var position = mainCamera.transform.position;
		position.z = Mathf.Clamp(value, -5f, 5f);
		mainCamera.transform.position = position;
	}

	[NotObfuscated]
	private void ChangeCameraPosZ(float value)
	{
		// Depth stays within -15..15 and is stored in options.JudgeWindowNegative.
		var position = mainCamera.transform.position;
		position.z = Mathf.Clamp(position.z + value, -15f, 15f);
		mainCamera.transform.position = position;
		options.JudgeWindowNegative = position.z;
		uiCtrl.CameraTextUpdate();
	}

	[NotObfuscated]
	public void UpdateMasterVolume(float value)
	{
		options.NoteVolume = value;
		// The output volume is the product of both options. For example, 0.8 * 0.5 plays at 0.4.
		audioSource.volume = options.NoteVolume * options.HoldVolume;
	}

	[NotObfuscated]
	public void UpdateBGMVolume(float value)
	{
		options.HoldVolume = value;
		audioSource.volume = options.NoteVolume * options.HoldVolume;
	}

	[NotObfuscated]
	public void UpdateSEVolume(float value)
	{
		options.FlickVolume = value;
	}

	[NotObfuscated]
	public void UpdateNoteVolume(float value)
	{
		options.LeftVolume = value;
	}

	[NotObfuscated]
	public void UpdateSideVolume(float value)
	{
		options.RightVolume = value;
	}

	[NotObfuscated]
	public void UpdateHoldVolume(float value)
	{
		options.PuddingVolume = value;
	}

	[NotObfuscated]
	public void UpdateHoldEndVolume(float value)
	{
		options.DodgeVolume = value;
	}

	[NotObfuscated]
	public void UpdatePuddingVolume(float value)
	{
		options.LaserVolume = value;
	}

	[NotObfuscated]
	public void UpdateFlickVolume(float value)
	{
		options.DamageVolume = value;
	}

	[NotObfuscated]
	public void UpdateTapiocaVolume(float value)
	{
		options.TickVolume = value;
	}

	[NotObfuscated]
	public void UpdateLaserVolume(float value)
	{
		options.ClapVolume = value;
	}

	[NotObfuscated]
	public void UpdatePanLevel(float value)
	{
		options.Opacity = value;
	}

	[NotObfuscated]
	private void Shake(float duration, float magnitude)
	{
		StartCoroutine(DoShake(duration, magnitude));
	}

	[NotObfuscated]
	private IEnumerator DoShake(float duration, float magnitude)
	{
		var t = 0f;
		var cam = mainCamera.transform;
		// The base pitch leaves out ScrollDistance, so an angle change made during the shake is
		// still followed each frame.
		var orgX = cam.eulerAngles.x - options.ScrollDistance;
		var orgY = cam.eulerAngles.y;
		var orgZ = cam.eulerAngles.z;
		// Falloff is linear from 1 at t = 0 to 0 at t = duration. With magnitude 2, pitch jitters
		// up to ±1 degree at the start and yaw up to ±2.
		var falloff = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(duration, 0f));
		while (t < duration)
		{
			t += Time.deltaTime;
			cam.eulerAngles = new Vector3(orgX + options.ScrollDistance + (UnityEngine.Random.value - 0.5f) * magnitude * falloff.Evaluate(t), orgY + (UnityEngine.Random.value - 0.5f) * magnitude * falloff.Evaluate(t) * 2f, orgZ);
			yield return null;
		}

		// This restores the unshaken pose; roll is never shaken.
		cam.eulerAngles = new Vector3(orgX + options.ScrollDistance, orgY, orgZ);
	}

	[NotObfuscated]
	public void ButtonCameraReset()
	{
		// Only the four camera fields take the defaults; the rest of options is kept.
		var defaultOptions = new PlayOptions(5f);
		options.ScrollDistance = defaultOptions.ScrollDistance;
		options.Delay = defaultOptions.Delay;
		options.JudgeWindowPositive = defaultOptions.JudgeWindowPositive;
		options.JudgeWindowNegative = defaultOptions.JudgeWindowNegative;
		InitCamera();
	}

	[NotObfuscated]
	public void ButtonCameraAngle(float value)
	{
		// Modifiers multiply together. For example, Alt+Ctrl turns a step of 1 into 12, and all
		// three together give 60.
		if (Field.GetKeyAlt())
		{
			value *= 3f;
		}
		if (Field.GetKeyControl())
		{
			value *= 4f;
		}
		if (Field.GetKeyShift())
		{
			value *= 5f;
		}
		ChangeCameraAngle(value);
	}

	[NotObfuscated]
	public void ButtonCameraPosX(float value)
	{
		if (Field.GetKeyAlt())
		{
			value *= 3f;
		}
		if (Field.GetKeyControl())
		{
			value *= 4f;
		}
		if (Field.GetKeyShift())
		{
			value *= 5f;
		}
		ChangeCameraPosX(value);
	}

	[NotObfuscated]
	public void ButtonCameraPosY(float value)
	{
		if (Field.GetKeyAlt())
		{
			value *= 3f;
		}
		if (Field.GetKeyControl())
		{
			value *= 4f;
		}
		if (Field.GetKeyShift())
		{
			value *= 5f;
		}
		ChangeCameraPosY(value);
	}

	[NotObfuscated]
	public void ButtonCameraPosZ(float value)
	{
		if (Field.GetKeyAlt())
		{
			value *= 3f;
		}
		if (Field.GetKeyControl())
		{
			value *= 4f;
		}
		if (Field.GetKeyShift())
		{
			value *= 5f;
		}
		ChangeCameraPosZ(value);
	}

	[NotObfuscated]
	private void AddMusicTime(float skipTime)
	{
		// Skips run only in Play, from a time inside [0, musicLastTime), and only to a target
		// strictly between 1s and musicLastTime - 1. For example, with a 120s track, 115 + 5 is
		// refused.
		if (currentJusticeSec < 0f || currentJusticeSec >= musicLastTime || currentJusticeSec + skipTime >= musicLastTime - 1f || currentJusticeSec + skipTime <= 1f || phase != GamePhase.Play)
		{
			return;
		}

		// This finishes any field open/close tween and restores full scale, so a skip never leaves
		// the field half-closed.
		panelTween.Complete();
		fields.transform.localScale = Vector3.one;
		scorer.HoldStop();
		if (skipTime > 0f)
		{
			foreach (var item in existingNotes.Where(nc => nc.noteProp.StartSec <= currentJusticeSec + skipTime))
			{
				item.DestroyNote();
			}

			foreach (var item in existingBullets.Where(nb => nb.bulletProp.Time <= currentJusticeSec + skipTime))
			{
				item.DestroyNote();
			}

			// Lasers still showing their alert are removed whatever their time.
			foreach (var item in allLasers.Where(la => la.isAlertingAlpha && !la.isDestroy))
			{
				item.DestroyNote();
			}

			foreach (var item in existingLasers.Where(la => la.laserPoints[la.laserPoints.Count - 1].Time <= currentJusticeSec + skipTime))
			{
				item.DestroyNote();
			}

			foreach (var item in allShutterNotes.Where(ns => ns.noteProp.StartSec <= currentJusticeSec + skipTime))
			{
				item.DestroyNote();
			}
		}
		else
		{
			// Going back, notes up to 1s ahead are destroyed first. Those after the target are
			// then revived by the next loop, so the destroy must come first.
			foreach (var item in allNotes.Where(nc => nc.noteProp.StartSec <= currentJusticeSec + 1f))
			{
				item.DestroyNote();
			}

			foreach (var item in allNotes.Where(nc => nc.noteProp.StartSec > currentJusticeSec + skipTime))
			{
				item.Revive();
				// Long notes get their position from the later processed-long-note pass instead.
				if (item.noteProp.Track != NoteKind.Long)
				{
					item.InitPosition();
				}
			}

			foreach (var item in allBullets.Where(nb => nb.bulletProp.Time > currentJusticeSec + skipTime))
			{
				item.Revive();
				item.InitPosition();
			}

			foreach (var item in allLasers.Where(la => la.isAlertingAlpha && !la.isDestroy))
			{
				item.DestroyNote();
			}

			foreach (var item in allLasers.Where(la => la.laserPoints[0].Time > currentJusticeSec + skipTime))
			{
				item.Revive();
			}

			foreach (var item in allNotes.Where(delegate(NoteControllerBase nc)
			{
				var noteProp = nc.noteProp;
				return noteProp.Track == NoteKind.Long && nc.isProcessed;
			}))
			{
				item.CancelAttract();
				item.InitPosition();
			}

			foreach (var item in allBarLines.Where((BarLineCtrl bl) => bl.noteProp.StartSec > currentJusticeSec + skipTime))
			{
				item.Revive();
			}

			foreach (var item in allWarpNotes.Where((NoteCtrlWarp wn) => wn.noteProp.StartSec > currentJusticeSec + skipTime))
			{
				item.Revive();
			}

			foreach (var lanes in laneCtrls)
			{
				foreach (var item in lanes.Where((LaneCtrl lc) => lc.timing > currentJusticeSec + skipTime))
				{
					// Lane waves later than the target restart from 0.
					item.wave = 0;
				}
			}

			foreach (var item in allShutterNotes.Where(ns => ns.noteProp.StartSec > currentJusticeSec + skipTime))
			{
				item.Revive();
			}
		}

		endTime += skipTime;
		// Audio time moves by skipTime scaled by pitch. For example, -5s at pitch 1.5 rewinds the
		// audio 7.5s.
		audioSource.time += skipTime * options.Pitch;
	}

	[NotObfuscated]
	public void Warp(float warpTime)
	{
		offsetTime += warpTime;
	}

	[NotObfuscated]
	public void CloseField(float duration)
	{
		var endValue = new Vector3(0f, 1f, 1f);
		fields.transform.localScale = Vector3.one;
		panelTween.Complete();
		// Scale x runs linearly from 1 to 0, collapsing the field sideways; OpenField runs the
		// reverse.
		panelTween = fields.transform.DOScale(endValue, duration).SetEase(Ease.Linear);
	}

	[NotObfuscated]
	public void OpenField(float duration)
	{
		var endValue = new Vector3(0f, 1f, 1f);
		fields.transform.localScale = endValue;
		panelTween.Complete();
		panelTween = fields.transform.DOScale(Vector3.one, duration).SetEase(Ease.Linear);
	}

	[NotObfuscated]
	public void GetFieldScaleX()
	{
		currentFieldScaleX = fields.transform.localScale.x;
	}

	[NotObfuscated]
	public void ButtonMusicSkip(float value)
	{
		AddMusicTime(value);
	}

	[NotObfuscated]
	public void Zombie()
	{
		player.PlayDamageReaction();
	}

	[NotObfuscated]
	public void Lose()
	{
		phase = GamePhase.Lose;
		// In zombie mode the damage reaction is not played here.
		if (!Scorer.isZombie)
		{
			player.PlayDamageReaction();
		}
		audioSource.Pause();
		scorer.HoldStop();
		notesSingle.SetActive(false);
		notesLong.SetActive(false);
		notesEvent.SetActive(false);
		notesFlick.SetActive(false);
		notesPudding.SetActive(false);
		notesTapioca.SetActive(false);
		notesLaser.SetActive(false);
		centerLine.SetActive(false);
		centerSubLine.SetActive(false);
		StartCoroutine(LoseEffect());
	}

	[NotObfuscated]
	public void RetryMusic()
	{
		// sceneChange makes repeated calls a no-op, so only one scene load starts.
		if (sceneChange)
		{
			return;
		}

		sceneChange = true;
		inputCtrl.reader.DisposeDevice();
		// Play from the editor leaves the saved profile and options untouched.
		if (!fromEditMode)
		{
			playerData.SavePlayerProp();
			playerData.SaveOption(options);
		}

		scorer.ResultButton();
		FadeManager.Instance.LoadScene("GameScene", 1f);
	}

	[NotObfuscated]
	public void ToSelectScene()
	{
		if (sceneChange)
		{
			return;
		}

		sceneChange = true;
		inputCtrl.reader.DisposeDevice();
		PlayerCtrl.DefaultMouseMode();
		// After an error, nothing is saved or awarded.
		if (phase == GamePhase.ERROR)
		{
			phase = GamePhase.OFF;
			FadeManager.Instance.LoadScene("SelectScene", 1f);
		}
		else if (fromEditMode)
		{
			phase = GamePhase.OFF;
			scorer.ResultButton();
			FadeManager.Instance.LoadScene("EditScene", 1f);
		}
		else
		{
			// Rewards scale with BoostMultiplier. For example, a boost of 2 gives 6 intimacy
			// instead of 3.
			playerData.AddPlayJuwel(Scorer.gotJewel * options.BoostMultiplier);
			playerData.AddPlayMoney(Scorer.gotMoney * options.BoostMultiplier);
			playerData.AddIntimacy(3 * options.BoostMultiplier);
			playerData.AddCounts();
			playerData.SavePlayerProp();
			playerData.SaveOption(options);
			scorer.ResultButton();
			// This reads phase before it is set to OFF, so an escaped play never writes a best
			// record.
			if (UserdataCtrl.playerProp.SaveBestRecord && phase != GamePhase.Escape)
			{
				SaveJSON();
			}

			phase = GamePhase.OFF;
			FadeManager.Instance.LoadScene("SelectScene", 1f);
		}
	}

	[NotObfuscated]
	public void SaveJSON()
	{
		try
		{
			// The record file sits beside the chart, with every ".kngk" in the path replaced. For
			// example, "a.kngk" becomes "a.krc".
			var streamWriter = new StreamWriter(beatmap.FilePath.Replace(".kngk", ".krc"));
			if (bestRecord == null)
			{
				bestRecord = new BestRecord();
				bestRecord.CreateBestRecord();
			}

			bestRecord.CreateRecord();
			bestRecord.UpdateJRcord();
			streamWriter.Write(JsonUtility.ToJson(bestRecord));
			streamWriter.Flush();
			streamWriter.Close();
		}
		catch (Exception ex)
		{
			// A failed write is only logged; leaving the scene goes on regardless.
			Debug.LogError(ex);
		}
	}

	private List<float>[] laneTimes = new List<float>[26];

	private List<float>[] laneKeys = new List<float>[26];

	private List<float[]>[] lanePositions = new List<float[]>[26];

	private List<NoteState> laneEvents = new List<NoteState>();

	private GameObject[] laneObjects = new GameObject[26];

	private GameObject[] lineObjects = new GameObject[9];

	private float speedScale = 1f;
}
