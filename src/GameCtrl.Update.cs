using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class GameCtrl : MonoBehaviour
{
	/// <summary>
	/// Per-frame driver. Input and play time are updated first, then the pre-start phases, then the
	/// shared timing values (computed only in Play), then the Play or Pause handling. After that
	/// come the Escape hold, the F1/F2 panels and the background, which run in every phase except
	/// ERROR.
	/// </summary>
	private void Update()
	{
		// Returning here also skips input, the Escape hold and the panels, so an ERROR phase stays
		// frozen.
		if (phase == GamePhase.ERROR) {
			return;
		}
		playerData.UpdatePlayTime();
		inputCtrl.ManualUpdate();
		switch (phase) {
			case GamePhase.Ready:
				{
					// judgeTimer tracks Time.time until play starts, so it ends up holding the
					// time of the frame that took the start input.
					judgeTimer = Time.time;
					// comboTimer serves as a wait counter here. Ready moves on only after more
					// than one second, and only once the player and the input both report ready.
					// The increment comes after the check, so each frame tests the total from
					// earlier frames.
					if (comboTimer > 1f && player.ready && inputCtrl.ready) {
						phase = GamePhase.ReadyOK;
						readyCtrl.OK();
						inputCtrl.Count(true);
					}
					comboTimer += Time.deltaTime;
					player.ManualUpdate();
					break;
				}
			case GamePhase.ReadyOK:
				{
					judgeTimer = Time.time;
					// With autoButton set, only Space or a left click starts play. Otherwise, a
					// left click or any of the listed buttons does. Both branches run the same
					// start steps.
					if (autoButton) {
						if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0)) {
							readyCtrl.GO();
							SetPlayerAnimateParams(Mathf.Abs(GetCurrentSpd()));
							phase = GamePhase.Play;
							// The song is scheduled on the DSP clock, speedScale plus AudioOffset
							// seconds after the start frame, which gives notes a lead-in.
							audioSource.PlayScheduled(AudioSettings.dspTime + speedScale + beatmap.AudioOffset);
						}
					} else if (Input.GetMouseButtonDown(0) || InputCtrl.pushRed1 || InputCtrl.pushRed2 || InputCtrl.pushGreen1 || InputCtrl.pushGreen2 || InputCtrl.pushBlue1 || InputCtrl.pushBlue2 || InputCtrl.pushSide1 || InputCtrl.pushSide2 || InputCtrl.pushMenu1 || InputCtrl.pushMenu2) {
						readyCtrl.GO();
						SetPlayerAnimateParams(Mathf.Abs(GetCurrentSpd()));
						phase = GamePhase.Play;
						audioSource.PlayScheduled(AudioSettings.dspTime + speedScale + beatmap.AudioOffset);
					}
					player.ManualUpdate();
					break;
				}
		}
		// Play was set in the switch above, so this block already runs in the frame that starts
		// play.
		if (phase == GamePhase.Play) {
			currentAudioTime = (float)audioSource.time;
			// playedBGM latches once the audio time goes past zero. After that, a reading of zero
			// is taken as the end of the track (playingBGMLength).
			if (!playedBGM && currentAudioTime > 0f) {
				playedBGM = true;
			}
			playingBGMTime = playedBGM ? (currentAudioTime == 0f ? playingBGMLength : currentAudioTime) : playingBGMTime;
			// Example: the start frame is at Time.time 4, so judgeTimer is 4, with speedScale 2
			// and endTime, offsetTime and fadeTimer all 0. That gives currentSec -2 at the start,
			// and it reaches 0 two seconds later, when the scheduled audio begins. fadeTimer takes
			// out the time spent paused.
			currentSec = Time.time + endTime + offsetTime - speedScale - judgeTimer - fadeTimer;
			// With SYNCAUDIO set and the audio running, justice time follows the playback position
			// plus the offsets. Otherwise it uses the same clock formula as currentSec.
			currentJusticeSec = KANGEKI.SYNCAUDIO && currentAudioTime > 0f ? currentAudioTime + beatmap.AudioOffset + offsetTime : Time.time + endTime + offsetTime - speedScale - judgeTimer - fadeTimer;
			currentJusticeBeat = Chart.ToBeat(currentJusticeSec, beatmap.JusticeBpmChanges);
			currentBeat = Chart.JBeatToPBeat(currentJusticeBeat, beatmap.BpmChanges);
			// This is the fraction of the current beat; for example, beat 12.25 gives 0.25. It
			// drives the pudding scale curve once per beat.
			currentOneBeat = currentJusticeBeat - Mathf.Floor(currentJusticeBeat);
			NoteCtrlPudding.SetCurrentScale(GetPuddingCurveValue(currentOneBeat));
			currentFieldLeft = GetFieldLeft(currentJusticeBeat);
			currentFieldRight = GetFieldRight(currentJusticeBeat);
			currentFieldLeftGard = GetFieldLeftGard(currentJusticeBeat);
			currentFieldRightGard = GetFieldRightGard(currentJusticeBeat);
			currentFieldScaleX = fields.transform.localScale.x;
		}
		switch (phase) {
			case GamePhase.Play:
				{
					if (autoButton) {
						// Pausing is refused while currentJusticeSec is at or below zero, that is,
						// during the lead-in. Without autoButton it needs one menu button held
						// while the other is pressed.
						if (currentJusticeSec > 0f && Input.GetKeyDown(KeyCode.Space)) {
							PhasePause();
						}
					} else if (currentJusticeSec > 0f && ((InputCtrl.holdMenu1 && InputCtrl.pushMenu2) || (InputCtrl.holdMenu2 && InputCtrl.pushMenu1))) {
						PhasePause();
					}
					SetFieldTransform();
					// In the first Play frame every note and bullet is activated. In later frames
					// only the ones still inactive are.
					foreach (NoteControllerBase activeNote in allNotes.Where((NoteControllerBase x) => !x.isActive)) {
						activeNote.SetActive(true);
					}
					foreach (NoteCtrlBullet activeBullet in allBullets.Where((NoteCtrlBullet x) => !x.isActive)) {
						activeBullet.Activate(true);
					}
					BpmChange currentBpmChange = GetCurrentBpmChange();
					currentBpm = GetCurrentJusticeBPM();
					currentSpd = currentBpmChange.Scroll;
					// stopTimer stores floor(Bpm*Scroll*100) of the change handled last; for
					// example, Bpm 150 with Scroll 0.5 gives 7500. Animation is reset only when
					// this number changes. Zero scroll stops the animation, and negative scroll
					// sets isAutoPlay and reverses it. Non-negative scroll after a reverse clears
					// isAutoPlay and plays forward again.
					if (Mathf.FloorToInt(currentBpmChange.Bpm * currentBpmChange.Scroll * 100f) != stopTimer) {
						if (currentBpmChange.Scroll == 0f) {
							PlayerAnimateStop();
						} else {
							SetPlayerAnimateParams(Mathf.Abs(GetCurrentSpd()));
						}
						if (currentBpmChange.Scroll < 0f) {
							isAutoPlay = true;
							PlayerAnimateReverse();
						} else if (currentBpmChange.Scroll >= 0f && isAutoPlay) {
							isAutoPlay = false;
							PlayerAnimateForward();
						}
						stopTimer = Mathf.FloorToInt(currentBpmChange.Bpm * currentBpmChange.Scroll * 100f);
					}
					player.ManualUpdate();
					bossCtrl.ManualUpdate();
					FieldOutInCtrl();
					inputCtrl.UpdateFlickValue();
					// The boss appears once, when justice time reaches AppearSec. Only after that
					// can OD time latch, which happens when Scorer.bossDefeat becomes positive.
					if (!isBossTime) {
						if (currentJusticeSec >= beatmap.Boss.AppearSec) {
							isBossTime = true;
							uiCtrl.AppearBoss();
							scorer.AppearBoss();
							backgroundCtrl.AppearBoss();
						}
					} else if (!isODTime && Scorer.bossDefeat > 0) {
						isODTime = true;
					}
					// The goal fires once, when justice time passes musicLastTime by 1.5 Hit judge
					// widths. For example, a width of 0.1 ends the music 0.15 s after
					// musicLastTime.
					if (!isGoal && musicLastTime + Judger.JudgeWidth[JudgeType.Hit] * 1.5f < currentJusticeSec) {
						isGoal = true;
						scorer.MusicEnd();
						StartCoroutine(EndEffect());
					}
					break;
				}
			case GamePhase.Pause:
				{
					if (autoButton) {
						if (Input.GetKeyDown(KeyCode.Space)) {
							PhaseUnPause();
						}
					} else if ((InputCtrl.holdMenu1 && InputCtrl.pushMenu2) || (InputCtrl.holdMenu2 && InputCtrl.pushMenu1)) {
						PhaseUnPause();
					}
					// The time spent paused builds up here. Because this value is subtracted in
					// the clock formulas, the chart does not advance during a pause.
					fadeTimer += Time.deltaTime;
					player.ManualUpdate();
					FieldOutInCtrl();
					break;
				}
		}
		// scrollSpeed works as a hold timer. Holding Escape, or both menu buttons when autoButton
		// is off, for more than one second leaves for the select scene. isFinished keeps that from
		// firing twice. Releasing the keys resets the timer.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			scrollSpeed = 0f;
		} else if (Input.GetKey(KeyCode.Escape)) {
			if (!isFinished && scrollSpeed > 1f) {
				isFinished = true;
				phase = GamePhase.Escape;
				ToSelectScene();
			}
			scrollSpeed += Time.deltaTime;
		} else if (!autoButton) {
			if (InputCtrl.holdMenu1 && InputCtrl.holdMenu2) {
				if (!isFinished && scrollSpeed > 1f) {
					isFinished = true;
					phase = GamePhase.Escape;
					ToSelectScene();
				}
				scrollSpeed += Time.deltaTime;
			} else if (scrollSpeed != 0f) {
				scrollSpeed = 0f;
			}
		}
		// While isPaused is set, F1 or menu 1 closes the F1 panel and menu 2 opens F2. While F2 is
		// open, F2 or menu 2 closes it and menu 1 opens F1. Otherwise F1/F2 or a menu button opens
		// the matching panel and switches the mouse mode.
		if (isPaused) {
			if (Input.GetKeyUp(KeyCode.F1) || InputCtrl.pushMenu1) {
				F1Panel(false);
				ValidateMouseMode(false);
			} else if (InputCtrl.pushMenu2) {
				F2Panel(true);
			}
		} else if (isF2PanelOpen) {
			if (Input.GetKeyUp(KeyCode.F2) || InputCtrl.pushMenu2) {
				F2Panel(false);
				ValidateMouseMode(false);
			} else if (InputCtrl.pushMenu1) {
				F1Panel(true);
			}
		} else if (Input.GetKey(KeyCode.F1) || InputCtrl.pushMenu1) {
			F1Panel(true);
			ValidateMouseMode(true);
		} else if (Input.GetKey(KeyCode.F2) || InputCtrl.pushMenu2) {
			F2Panel(true);
			ValidateMouseMode(true);
		}
		backgroundCtrl.ManualUpdate();
	}

	/// <summary>
	/// Collects notes across all lanes, setting each note's play beat along the way. Every note
	/// with IsHold set ends a run, and that run is sent to LaneRenderer before a new run starts.
	/// </summary>
	private void InitLaneArts()
	{
		List<NoteSpec> list = new List<NoteSpec>();
		foreach (List<NoteSpec> lane in beatmap.LaneArts) {
			foreach (NoteSpec item in lane) {
				item.PlayBeat = Chart.JBeatToPBeat(item.Position, beatmap.BpmChanges);
				list.Add(item);
				if (item.IsHold) {
					LaneRenderer(list);
					list.Clear();
				}
			}
		}
	}

	/// <summary>
	/// -99 marks that no segment is open. The first note opens one: the end is the note's position
	/// and the start is max(0, end - notification length). For example, a note at beat 10 with a
	/// length of 4 gives a start of 6. The end then moves to the last lane note after the start.
	/// When no such note exists, the segment closes with a start spec, the lane specs inside it and
	/// an end spec, and the markers reset.
	/// </summary>
	private void InitSideLane(int lane)
	{
		float lineStart = -99f;
		float lineEnd = -99f;
		List<NoteSpec> list = new List<NoteSpec>();
		foreach (NoteState item in beatmap.Notes.Where((NoteState x) => x.Kind == lane)) {
			if (lineStart == -99f && lineEnd == -99f) {
				lineEnd = item.Position;
				lineStart = Mathf.Max(0f, lineEnd - KANGEKI.SIDE_LANE_NOTIFICATION_LENGTH);
			}
			if (beatmap.Notes.Any((NoteState x) => x.Position > lineStart && x.Kind == lane)) {
				NoteState lastNote = beatmap.Notes.Last((NoteState x) => x.Position > lineStart && x.Kind == lane);
				lineEnd = lastNote.Position;
			} else {
				global::NoteType nt = ((lane == LANE_LEFT) ? global::NoteType.Left : global::NoteType.Right);
				NoteSpec startSpec = new NoteSpec(lineStart, GetLaneX(lane, lineStart, false), true, false, lane, nt, 0, 0f);
				startSpec.Sec = Chart.ToSec(startSpec.Position, beatmap.JusticeBpmChanges);
				// When a lane spec already sits exactly at lineStart, it takes the place of the
				// synthetic start spec, so that position is not listed twice.
				if (beatmap.Lanes[lane].Any((NoteSpec x) => x.Position == lineStart)) {
					list.AddRange(beatmap.Lanes[lane].Where((NoteSpec x) => x.Position >= lineStart && x.Position < lineEnd));
				} else {
					list.Add(startSpec);
					list.AddRange(beatmap.Lanes[lane].Where((NoteSpec x) => x.Position > lineStart && x.Position < lineEnd));
				}
				NoteSpec endSpec = new NoteSpec(lineEnd, GetLaneX(lane, lineEnd, false), false, false, lane, nt, 0, 0f);
				endSpec.Sec = Chart.ToSec(endSpec.Position, beatmap.JusticeBpmChanges);
				list.Add(endSpec);
				lineStart = -99f;
				lineEnd = -99f;
			}
		}
		// The list is split into runs that end at each spec without IsHold, and each run is sent
		// to SideLaneRenderer.
		List<NoteSpec> list2 = new List<NoteSpec>();
		foreach (NoteSpec item2 in list) {
			item2.PlayBeat = Chart.JBeatToPBeat(item2.Position, beatmap.BpmChanges);
			list2.Add(item2);
			if (!item2.IsHold) {
				SideLaneRenderer(list2);
				list2.Clear();
			}
		}
	}

	private void InitBarLines()
	{
		List<float> list = new List<float>();
		new List<float>();
		float musicLastBeat = GetMusicLastBeat();
		list = beatmap.BarStartBeats.Where((float x) => x <= musicLastBeat).ToList();
		// Extra bar lines toggle: a beat already in the list is removed and any other beat is
		// added. For example, bars {0,4,8} with extras {4,6} become {0,8,6}.
		foreach (float extraLine in beatmap.ExtraBarLines) {
			if (list.Any((float x) => x == extraLine)) {
				list.Remove(extraLine);
			} else {
				list.Add(extraLine);
			}
		}
		FieldCtrl component = ground.GetComponent<FieldCtrl>();
		foreach (float item in list) {
			float laneX = GetLaneX(LANE_LEFT, item, false);
			float laneX2 = GetLaneX(LANE_RIGHT, item, false);
			float num = Chart.JBeatToPBeat(item, beatmap.BpmChanges);
			float num2 = Chart.ToSec(item, beatmap.JusticeBpmChanges);
			GameObject gameObject = component.CreateBarStarts(num, options.Background != PlayOptions.BackgroundTone.White);
			BarLineCtrl component2 = gameObject.GetComponent<BarLineCtrl>();
			component2.beat = item;
			component2.beatPosition = num;
			// With a left x of -2 and a right x of 2, the center is 0 and the scale is 1, a
			// quarter of the lane span.
			component2.centerPosition = (laneX + laneX2) / 2f;
			component2.centerScale = (laneX2 - laneX) / 4f;
			// BarLine states keep the bar time in seconds in StartSec.
			NoteState barProp = new NoteState(item, item, 99, NoteKind.BarLine, false);
			barProp.StartSec = num2;
			component2.noteProp = barProp;
			allBarLines.Add(component2);
			gameObject.transform.parent = notesBarLine.transform;
		}
	}

	/// <summary>
	/// Each pudding is added to both existingNotes and allNotes, so Update activates it. Its combo
	/// count is reset to 0.
	/// </summary>
	private void InitPuddings()
	{
		foreach (NoteState item in beatmap.Puddings) {
			GameObject gameObject = UnityEngine.Object.Instantiate(prefabPudding);
			// Pudding states keep their scroll position in StartPlayBeat, and flick states do the same
			// further down.
			item.StartPlayBeat = Chart.JBeatToPBeat(item.Position, beatmap.BpmChanges);
			item.ComboCount = 0;
			if (options.RandomPudding) {
				float num = UnityEngine.Random.Range((0f - KANGEKI.RANDOM_X_RANGE_PUDDING) * globalWidth, KANGEKI.RANDOM_X_RANGE_PUDDING * globalWidth);
				// The random offset is clamped to the field plus 95% of the attract area on each
				// side. For example, globalWidth 5 and attractArea 1 give -5.95 to 5.95. When the
				// UpperX flag is set, UpperX moves by the opposite amount.
				item.X = Mathf.Clamp(item.X + num, (0f - globalWidth) - NoteCtrlPudding.attractArea * 0.95f, globalWidth + NoteCtrlPudding.attractArea * 0.95f);
				if (KANGEKI.RANDOM_X_WITHUPPERX_PUDDING) {
					item.UpperX -= num;
				}
			}
			if (options.RandomRotation) {
				item.Rotation = UnityEngine.Random.Range(-90f, 90f);
			}
			existingNotes.Add(gameObject.GetComponent<NoteControllerBase>());
			allNotes.Add(gameObject.GetComponent<NoteControllerBase>());
			gameObject.GetComponent<NoteControllerBase>().noteProp = item;
			gameObject.GetComponent<NoteCtrlPudding>().InitSprite(prefabManager.GetPuddingSprite(item.PuddingType, item.Level), Color.white);
			gameObject.transform.parent = notesPudding.transform;
		}
	}

	private void InitFlicks()
	{
		foreach (NoteState item in beatmap.Flicks) {
			if (options.RandomFlick) {
				if (options.RandomFlick) {
					float num = UnityEngine.Random.Range((0f - KANGEKI.RANDOM_X_RANGE_FLICK) * globalWidth, KANGEKI.RANDOM_X_RANGE_FLICK * globalWidth);
					item.X += num;
				}
				// RoundToInt of a random value in [0,1] picks Kind 31 or 32. The prefab below is
				// chosen afterwards, so it matches the new kind.
				item.Kind = 31 + Mathf.RoundToInt(UnityEngine.Random.value);
			}
			if (options.RandomRotation) {
				item.Rotation = UnityEngine.Random.Range(KANGEKI.RANDOM_MIN_ROTATION_FLICK, KANGEKI.RANDOM_MAX_ROTATION_FLICK);
			}
			GameObject gameObject = null;
			gameObject = UnityEngine.Object.Instantiate(prefabManager.GetFlick(item.Kind, item.IsEx));
			item.StartPlayBeat = Chart.JBeatToPBeat(item.Position, beatmap.BpmChanges);
			// Neighbour back sprites are set only for kinds 31 and 32.
			if (item.HasLeftNeighbour || item.HasRightNeighbour) {
				if (item.Kind == 31) {
					gameObject.GetComponent<NoteCtrlFlick>().SetBackSprite(prefabManager.GetFlickLeftBack(item.HasLeftNeighbour, item.HasRightNeighbour));
				} else if (item.Kind == 32) {
					gameObject.GetComponent<NoteCtrlFlick>().SetBackSprite(prefabManager.GetFlickRightBack(item.HasLeftNeighbour, item.HasRightNeighbour));
				}
			}
			if (options.RandomSpeed) {
				gameObject.GetComponent<NoteCtrlFlick>().extraSpeed = UnityEngine.Random.Range(KANGEKI.RANDOM_MIN_SPEED_FLICK, KANGEKI.RANDOM_MAX_SPEED_FLICK);
			}
			existingNotes.Add(gameObject.GetComponent<NoteControllerBase>());
			allNotes.Add(gameObject.GetComponent<NoteControllerBase>());
			gameObject.GetComponent<NoteControllerBase>().noteProp = item;
			gameObject.transform.parent = notesFlick.transform;
		}
	}

	private void InitTapiocas()
	{
		foreach (BulletNote item in beatmap.Bullets) {
			// With AllHormingCritical set and RandomTapioca off, bullet power is divided by ten.
			if (!options.RandomTapioca && options.AllHormingCritical) {
				item.Power /= 10f;
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(prefabDonut);
			// Size scales the X and Z axes only; Y stays 1.
			gameObject.transform.localScale = new Vector3(item.Size, 1f, item.Size);
			item.PositionBeat = Chart.JBeatToPBeat(item.Beat, beatmap.BpmChanges);
			NoteCtrlBullet component = gameObject.GetComponent<NoteCtrlBullet>();
			existingBullets.Add(component);
			gameObject.GetComponent<NoteCtrlBullet>().bulletProp = item;
			gameObject.transform.parent = notesTapioca.transform;
			component.InitSprite(prefabManager.GetTapiocaSprite(item.SpriteKind, item.SpriteLevel), Color.white);
			component.Init(scorer);
		}
	}

	/// <summary>
	/// Laser points come in order, and a point whose NextIndex is -1 ends a laser. The collected
	/// points are copied before the shared list is cleared. The two alerts fall two beats and one
	/// beat before the first point, converted to seconds; for example, a laser at beat 16 gives
	/// alerts at beats 14 and 15.
	/// </summary>
	private void InitLasers()
	{
		List<BulletNote> list = new List<BulletNote>();
		foreach (BulletNote item in beatmap.Lasers) {
			list.Add(item);
			if (item.NextIndex == -1) {
				GameObject gameObject = UnityEngine.Object.Instantiate(prefabLaser);
				existingLasers.Add(gameObject.GetComponent<NoteCtrlLaser>());
				NoteCtrlLaser component = gameObject.GetComponent<NoteCtrlLaser>();
				component.laserPoints = list.ToList();
				component.alertAlphaSec = Chart.ToSec(list[0].Beat - 2f, beatmap.JusticeBpmChanges);
				component.alertBetaSec = Chart.ToSec(list[0].Beat - 1f, beatmap.JusticeBpmChanges);
				list.Clear();
				gameObject.transform.parent = notesLaser.transform;
			}
		}
	}
}
