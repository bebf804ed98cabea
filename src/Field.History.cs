/*
 * Handles the editor side of the chart field: the multi-select line, flags for drag and long drag,
 * queued sound effects, bar lines, the starting field points and rails, and an undo/redo stack.
 * Edits are recorded through AddHistory or AddHistories, which insert one BarLine holding a group
 * of TeamEntry records at the front of barLines2. pendingIndex counts how many of those front
 * entries have been undone. Undo therefore reads barLines2[pendingIndex] and then advances it,
 * while Redo steps it back first and replays that entry. Recording a new edit while pendingIndex
 * is above zero first discards the undone entries through CheckDo. After each replayed TeamEntry,
 * CheckRedraw uses its Rank range to refresh the affected objects, and sound requests flagged in
 * shotSE during a frame are played as a single clip in LateUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;
using System.Linq;

/// <summary>
/// [編集時]譜面データ編集処理
/// </summary>
public partial class Field : MonoBehaviour
{
	#region 編集フィールド制御および共通処理
	//複数選択ラインを生成
	private void CreateMultiSelector()
	{
		// Any earlier marker is destroyed, so only one selection line exists at a time. All four
		// vertices start on the Target cell at height 1.25, which collapses the shape to a single
		// point.
		isLaneVisible = true;
		if (selectionMarker != null)
		{
			Destroy(selectionMarker);
		}
		selectionMarker = Instantiate(multiSelectLinePrefab);
		selectorLine = selectionMarker.GetComponent<LineRenderer>();

		Vector3 tmp = new Vector3((float)Target.x, 1.25f, (float)Target.z);

		for (int i = 0; i < 4; i++)
		{
			selectorLine.SetPosition(i, tmp);
		}
	}

	//ドラッグ開始
	private void DragBegin()
	{
		laneCount = Target.z;
		selectedLane = Target.x;
	}

	//ドラッグ終了
	private void DragEnd()
	{
		// Besides recording the Target position as DragBegin does, ending a drag also resets
		// laserWidth to zero.
		laserWidth = 0f;
		laneCount = Target.z;
		selectedLane = Target.x;
	}
	//ロングドラッグ開始
	private void LongDragBegin()
	{
		isItemVisible = true;
		DragBegin();
		// drags is a lazy query, so the Any and GroupBy calls below each enumerate notes again.
		IEnumerable<Edit.Note> drags = notes.Where(note => note.IsSelected);
		// The point display turns on only when every selected note has Belongs of 0
		// or more, and all of those share one Belongs value.
		isPointVisible = !drags.Any(note => note.belongs < 0) && drags.GroupBy(note => note.belongs).Count() == 1;
		// The preview note stays hidden for the whole long drag, and LongDragEnd shows it again.
		editTarget.ActivatePreviewNote(false);
	}
	//ロングドラッグ終了
	private void LongDragEnd()
	{
		isItemVisible = false;
		DragEnd();
		isPointVisible = false;
		editTarget.ActivatePreviewNote(true);
	}

	//エディタSE処理
	private void LateUpdate()
	{
		// Every effect flagged true since the last frame is collected here. At most one clip plays
		// for them, and the flags are cleared even when nothing plays because scrollSpeed is zero.
		List<SoundEffect> tmp = new List<SoundEffect>();
		tmp = shotSE.Where(se => se.Value).Select(se => se.Key).ToList();
		if (scrollSpeed > 0f && tmp.Count > 0)
		{
			// scrollSpeed is passed as the PlayOneShot volume scale.
			audioSource.PlayOneShot(GetAudioClip(tmp), scrollSpeed);
		}
		foreach (SoundEffect a in tmp)
		{
			shotSE[a] = false;
		}
	}

	//リストからオーディオクリップ取得
	private AudioClip GetAudioClip(List<SoundEffect> keys)
	{
		// The first matching group wins, so a list holding both Select and Failed yields seFailed.
		// Undo and Redo are not checked in this overload, so a list holding only them falls
		// through to seClick, while the single-type overload returns seKey for them.
		if (keys.Contains(SoundEffect.Failed))
		{
			return seFailed;
		}
		else if (keys.Contains(SoundEffect.Success) ||keys.Contains(SoundEffect.Save) || keys.Contains(SoundEffect.Exit))
		{
			return seApply2;
		}
		else if (keys.Contains(SoundEffect.Gard) || keys.Contains(SoundEffect.Copy) || keys.Contains(SoundEffect.Paste) || keys.Contains(SoundEffect.Curve) || keys.Contains(SoundEffect.Curve3) || keys.Contains(SoundEffect.Mirror) || keys.Contains(SoundEffect.Merge) || keys.Contains(SoundEffect.Slice))
		{
			return seApply1;
		}
		else if (keys.Contains(SoundEffect.Star))
		{
			return seStar;
		}
		else if (keys.Contains(SoundEffect.Switch))
		{
			return seSwitch;
		}
		else if (keys.Contains(SoundEffect.Load))
		{
			return seLoad;
		}
		else if (keys.Contains(SoundEffect.Open))
		{
			return seOpen;
		}
		else if (keys.Contains(SoundEffect.Close))
		{
			return seClose;
		}
		else if (keys.Contains(SoundEffect.Value) || keys.Contains(SoundEffect.Move) || keys.Contains(SoundEffect.Move3) || keys.Contains(SoundEffect.Insert) || keys.Contains(SoundEffect.Insert3) || keys.Contains(SoundEffect.Delete) || keys.Contains(SoundEffect.Delete3))
		{
			return seKey;
		}
		else if (keys.Contains(SoundEffect.Button) || keys.Contains(SoundEffect.ButtonEX))
		{
			return seClick;
		}
		else if (keys.Contains(SoundEffect.Select) || keys.Contains(SoundEffect.UnSelect))
		{
			return seSelect;
		}
		else
		{
			return seClick;
		}
	}
	//タイプからオーディオクリップ取得
	private AudioClip GetAudioClip(SoundEffect type)
	{
		// Maps one effect to its clip, and any value without a case gets seClick.
		switch (type)
		{
			case SoundEffect.Button:
			case SoundEffect.ButtonEX:
				return seClick;
			case SoundEffect.Gard:
			case SoundEffect.Copy:
			case SoundEffect.Paste:
			case SoundEffect.Curve:
			case SoundEffect.Curve3:
			case SoundEffect.Mirror:
			case SoundEffect.Merge:
			case SoundEffect.Slice:
				return seApply1;
			case SoundEffect.Value:
			case SoundEffect.Insert:
			case SoundEffect.Insert3:
			case SoundEffect.Delete:
			case SoundEffect.Delete3:
			case SoundEffect.Move:
			case SoundEffect.Move3:
			case SoundEffect.Undo:
			case SoundEffect.Redo:
				return seKey;
			case SoundEffect.Select:
			case SoundEffect.UnSelect:
				return seSelect;
			case SoundEffect.Success:
				return seApply2;
			case SoundEffect.Failed:
				return seFailed;
			case SoundEffect.Star:
				return seStar;
			case SoundEffect.Switch:
				return seSwitch;
			case SoundEffect.Load:
				return seLoad;
			case SoundEffect.Open:
				return seOpen;
			case SoundEffect.Close:
				return seClose;
			case SoundEffect.Save:
			case SoundEffect.Exit:
				return seApply2;
			default:
				return seClick;
		}
	}
	#endregion
	#region バーライン用処理
	//バーライン初回生成 開始位置／生成個数／追加がある場合はそこから
	private void InitBarLines(int count, int startIndex = 0)
	{
		// Every bar is 192 units long and new bars continue from the end of the last existing bar.
		// For example, if the last bar has z 384 and length 192, nextHeight is 576, and count 2
		// creates bars at 576 and 768. startIndex only sets their index numbers, not their
		// positions.
		int length = 192;
		int nextHeight = 0;
		if (barLines.Any())
		{
			nextHeight = barLines.Last().z + barLines.Last().length;
		}
		for (int i = 0; i < count; i++)
		{
			CreateBarLine(startIndex + i, nextHeight + (i * length), length);
		}
	}

	//バーライン1つ生成
	private void CreateBarLine(int index, int height, int length)
	{
		GameObject newBar = Instantiate(barMainPrefab);
		// Each bar is parented under barParent, initialised with its index and position, and given
		// sub lines before it is added to barLines.
		newBar.transform.parent = barParent.transform;
		EditBar bar = newBar.GetComponent<EditBar>();
		bar.Init(index, height, length);
		bar.InitLines(barSubPrefab);
		barLines.Add(bar);
	}
	//バーライン全削除
	public void DeleteBarLines()
	{
		// Each bar's lines are destroyed before the list is cleared, so nothing stays in the scene
		// without a reference.
		foreach (var item in barLines)
		{
			item.DestroyLines();
		}
		barLines.Clear();
	}
	#endregion
	#region エディタ初期状態・譜面フィールド処理
	//フィールド初期設定
	private void InitField()
	{
		sideColors[0] = KANGEKI.COLOR_NOTE_LEFT;
		sideColors[1] = KANGEKI.COLOR_NOTE_RIGHT;

		//片側地面と端ポイントByRail
		editUI.InitSideButtons();
		// Two segments at z 0 and z MAX_FIELD_Z, each spanning x from -96 to 96, bound the field.
		lineObjects.Add(new FieldSegment(0f, -96f, 96f, false, false, 0f, 0f, null));
		lineObjects.Add(new FieldSegment(MAX_FIELD_Z, -96f, 96f, false, false, 0f, 0f, null));
		// Each side gets three points at z 0, MAX_FIELD_Z - 1 and MAX_FIELD_Z. Left points sit at
		// MIN_FIELD_X with BelongsCode100 and right points at MAX_FIELD_X with BelongsCode101.
		// They are also added to editObjects, so they appear in both lists.
		leftPoints.Add(new Edit.Point(0, MIN_FIELD_X, false, true, 1, 1, 0, Edit.BelongsCodes.BelongsCode100));
		leftPoints.Add(new Edit.Point(MAX_FIELD_Z - 1, MIN_FIELD_X, false, true, 1, 1, 0, Edit.BelongsCodes.BelongsCode100));
		leftPoints.Add(new Edit.Point(MAX_FIELD_Z, MIN_FIELD_X, false, true, 1, 1, 0, Edit.BelongsCodes.BelongsCode100));
		rightPoints.Add(new Edit.Point(0, MAX_FIELD_X, false, true, 1, 1, 0, Edit.BelongsCodes.BelongsCode101));
		rightPoints.Add(new Edit.Point(MAX_FIELD_Z - 1, MAX_FIELD_X, false, true, 1, 1, 0, Edit.BelongsCodes.BelongsCode101));
		rightPoints.Add(new Edit.Point(MAX_FIELD_Z, MAX_FIELD_X, false, true, 1, 1, 0, Edit.BelongsCodes.BelongsCode101));
		editObjects.AddRange(leftPoints);
		editObjects.AddRange(rightPoints);
		// Both sides are drawn and meshed while visible, and only afterwards are both fields
		// switched off.
		ReDrawCurrentField("LEFT");
		ReDrawCurrentField("RIGHT");
		ReMeshField();
		SetActiveFieldLeft(false);
		SetActiveFieldRight(false);
	}

	#endregion
	#region レール処理
	//レール初期設定
	private void InitRails()
	{
		//レール色
		for (int i = 0; i < RAILS; i++)
		{
			// Rails 24 and 25 have their own colours. Every other rail cycles red, green, blue by
			// i % 3, so rail 7 is green and rail 8 is blue.
			if (i == 24)
			{
				laneColors[i] = KANGEKI.COLOR_PRIMARY;
			}
			else if (i == 25)
			{
				laneColors[i] = KANGEKI.COLOR_NOTE_MAGENTA;
			}
			else if (i % 3 == 0)
			{
				laneColors[i] = KANGEKI.COLOR_NOTE_RED;
			}
			else if (i % 3 == 1)
			{
				laneColors[i] = KANGEKI.COLOR_NOTE_GREEN;
			}
			else
			{
				laneColors[i] = KANGEKI.COLOR_NOTE_BLUE;
			}
		}

		//現在のレール表示
		editUI.InitRailButtons();

		//レール作成 初期は見えないように
		for (int rIndex = 0; rIndex < RAILS; rIndex++)
		{
			// modeRail is set to the rail being built because the belongs code below is derived
			// from it (rail 3 gives 203). It is reset to -1 once every rail exists.
			modeRail = rIndex;
			railPoints[rIndex] = new List<Edit.Point>();
			// Each rail starts with three points at x 0 and z 0, MAX_FIELD_Z - 1 and MAX_FIELD_Z.
			// Only the middle one passes true as the fourth argument.
			Edit.Point pRailStart = new Edit.Point(0, 0, false, false, 1, 1, 0, modeRail + 200);
			Edit.Point pRailIppai = new Edit.Point(MAX_FIELD_Z - 1, 0, false, true, 1, 1, 0, modeRail + 200);
			Edit.Point pRailEnd = new Edit.Point(MAX_FIELD_Z, 0, false, false, 1, 1, 0, modeRail + 200);
			railPoints[rIndex].Add(pRailStart);
			railPoints[rIndex].Add(pRailIppai);
			railPoints[rIndex].Add(pRailEnd);
			editObjects.Add(pRailStart);
			editObjects.Add(pRailIppai);
			editObjects.Add(pRailEnd);
			ReDrawCurrentRail();
		};
		modeRail = -1;
		//レーン軌跡リスト初期化
		for (int rIndex = 0; rIndex < RAILS; rIndex++)
		{
			laneTrails[rIndex] = new List<LaneTrail>();
		};

		//選択状態を初期化
		foreach (var pointList in railPoints)
		{
			// Every rail point is deactivated after drawing, so no rail starts selected.
			foreach (var p in pointList)
			{
				p.Activate(false);
			}
		}

		//コンボ色
		artColors[0] = KANGEKI.COLOR_NOTE_RED;
		artColors[1] = KANGEKI.COLOR_NOTE_GREEN;
		artColors[2] = KANGEKI.COLOR_NOTE_BLUE;
		artColors[3] = KANGEKI.COLOR_NOTE_CYAN;
		artColors[4] = KANGEKI.COLOR_NOTE_MAGENTA;
		artColors[5] = KANGEKI.COLOR_PRIMARY;
		artColors[6] = Color.white;
		artColors[7] = Color.gray;
		artColors[8] = Color.black;
		for (int cbn = 0; cbn < 9; cbn++)
		{
			RailGroups[cbn] = new List<ArtRail>();
		}
		editUI.InitArtButtons();
	}
	#endregion
	#region SE処理
	private void InitShotSE()
	{
		// Copying the keys first lets the loop assign values without enumerating the dictionary it
		// is changing.
		foreach (SoundEffect k in new List<SoundEffect>(shotSE.Keys))
		{
			shotSE[k] = false;
		}
	}
	#endregion
	#region 履歴管理処理

	//履歴ログ
	private void LogHistory(TeamEntry[] does)
	{
		// Dumps each recorded group to the console. Index and bid are printed only when FirstId
		// and SecondId differ.
		Debug.Log("□Does");
		for (int i = 0; i < does.Length; i++)
		{
			Debug.Log($"--Histories[{i}/{does.Length - 1}]");
			Debug.Log($"--●belongs[{does[i].Rank}] --●id[{does[i].FirstId}] ");
			if (does[i].FirstId != does[i].SecondId)
			{
				Debug.Log($"--index[{does[i].Stage}] --●bid[{does[i].SecondId}] ");
			}
			for (int j = 0; j < does[i].Members.Count; j++)
			{
				Debug.Log($"----Actions[{j}/{does[i].Members.Count - 1}] Type[{does[i].Members[j].Actor}] iValue[{does[i].Members[j].Level}]  bValue[{does[i].Members[j].Loop}]");
			}
		}
	}
	//履歴追加
	private void AddHistory(TeamEntry history)
	{
		// Undone entries are dropped first, so Redo can never replay them after a new edit. The
		// new entry then becomes index 0.
		CheckDo();

		heightCount++;
		BarLine tmp = new BarLine(1);
		tmp.histories[0] = history;
		barLines2.Insert(0, tmp);
	}
	//履歴追加 一連の履歴
	private void AddHistories(List<TeamEntry> historyList)
	{
		// A null or empty list records nothing. Null items are filtered out, and count uses the
		// same filter, so the BarLine size matches the array that replaces its histories.
		if (historyList == null || historyList.Count == 0)
		{
			return;
		}
		CheckDo();
		int count = historyList.Count(history => history != null);
		heightCount++;
		BarLine tmp = new BarLine(count);
		tmp.histories = historyList.Where(history => history != null).ToArray();
		barLines2.Insert(0, tmp);
	}
	//履歴Undo
	public void Undo()
	{
		// Undo stops once pendingIndex reaches defaultZ or runs past the stored entries. For
		// example, with 3 entries and pendingIndex at 3, nothing older is left.
		if (pendingIndex >= defaultZ || barLines2.Count <= pendingIndex)
		{
			PrintLog(EditLog.MessageKey.UNDO_LIMIT);
			PlaySE(SoundEffect.Failed);
			return;
		}

		// Any current selection is cleared before objects are removed or reinserted.
		if (pointSelecting || artPointSelecting || itemSelecting || noteSelecting)
		{
			UnSelectAllObjects();
		}

		// For an entry containing a Merge, created objects are removed first in descending Rank
		// order. Deleted objects are then reinserted in ascending order, with their stored actions
		// reapplied through RedoAction. This branch returns without a log message or sound.
		if(barLines2[pendingIndex].histories.Any(history => history.Members.Any(action => action.Actor == EditCommand.Merge)))
		{
			foreach (TeamEntry history in barLines2[pendingIndex].histories.OrderByDescending(history => history.Rank))
			{
				if (history.Members.Any(action => action.Actor == EditCommand.Create))
				{
					EditObjectRemove(history.FirstId, history.Rank, history.SecondId, history.Stage);
				}
					CheckRedraw(history);
			}
			foreach (TeamEntry history in barLines2[pendingIndex].histories.OrderBy(history => history.Rank))
			{
				if (history.Members.Any(action => action.Actor == EditCommand.Delete))
				{
					EditObjectInsert(history.FirstId, history.Rank, history.SecondId, history.Stage);
					foreach (EffectParams action in history.Members)
					{
						RedoAction(action, history.FirstId);
					}
				}
				CheckRedraw(history);
			}
			pendingIndex++;
			return;
		}
        else
		{
			// A Create is undone by removal, except at Rank 300–399, which sets doRemove and stops
			// the loop so a second pass removes them all in descending Rank. A Delete is undone by
			// reinserting the object and reapplying its actions. Any other entry subtracts its
			// AddBelongs level and runs UndoAction on each action.
			bool doRemove = false;
			foreach(TeamEntry history in barLines2[pendingIndex].histories)
			{
				if (history.Members.Any(action => action.Actor == EditCommand.Create))
				{
					if (300 <= history.Rank && history.Rank < 400)
					{
						doRemove = true;
						break;
					}
					else
					{
						EditObjectRemove(history.FirstId, history.Rank, history.SecondId, history.Stage);
					}
				}
				else if (history.Members.Any(action => action.Actor == EditCommand.Delete))
				{
					EditObjectInsert(history.FirstId, history.Rank, history.SecondId, history.Stage);

					foreach (EffectParams action in history.Members)
					{
						RedoAction(action, history.FirstId);
					}
				}
				else
				{
					editObjects.Find((editObject) =>
					{
						return editObject.belongs == history.Rank;
					});
					if (history.Members.Any(action => action.Actor == EditCommand.AddBelongs))
					{
						// First throws InvalidOperationException if no edit object has the
						// recorded FirstId.
						EffectParams addBelong = history.Members.First(action => action.Actor == EditCommand.AddBelongs);
						editObjects.First((editObject) =>
						{
							return editObject.id == history.FirstId;
						}).AddBelongs(-addBelong.Level);
					}
					foreach (EffectParams action in history.Members)
					{
						UndoAction(action, history.FirstId);
					}
				}
				CheckRedraw(history);
			}
			if (doRemove)
			{
				foreach (TeamEntry history in barLines2[pendingIndex].histories.OrderByDescending(history => history.Rank))
				{
					if (history.Members.Any(action => action.Actor == EditCommand.Create))
					{
						EditObjectRemove(history.FirstId, history.Rank, history.SecondId, history.Stage);
					}
					CheckRedraw(history);
				}
			}


			// Advancing pendingIndex makes the next Undo read the next older entry.
			pendingIndex++;



			PrintLog(EditLog.MessageKey.UNDO_SUCCESS);
			PlaySE(SoundEffect.Undo);
		}
	}

	//履歴Redo
	public void Redo()
	{
		// pendingIndex 0 means nothing has been undone, so there is nothing to redo.
		if (pendingIndex == 0 || barLines2.Count == 0)
		{
			PrintLog(EditLog.MessageKey.REDO_LIMIT);
			PlaySE(SoundEffect.Failed);
			return;
		}
		// The index is decremented before use, so Redo replays the entry undone most recently.
		pendingIndex--;
		if (pointSelecting || artPointSelecting || itemSelecting)
		{
			UnSelectAllObjects();
		}


		// This mirrors Undo. A Create is reinserted and its actions are reapplied, and a Delete is
		// removed, with Rank 300–399 deferred to a second pass. Any other entry adds its
		// AddBelongs level back and reruns each action.
		bool doRemove = false;
		foreach (TeamEntry history in barLines2[pendingIndex].histories)
		{
			if (history.Members.Any(action => action.Actor == EditCommand.Create) )
			{
				EditObjectInsert(history.FirstId, history.Rank, history.SecondId, history.Stage);

				foreach (EffectParams action in history.Members)
				{
					RedoAction(action, history.FirstId);
				}
				CheckRedraw(history);
			}
			else if (history.Members.Any(action => action.Actor == EditCommand.Delete))
			{
				if (300 <= history.Rank && history.Rank < 400)
				{
					doRemove = true;
					break;
				}
				else
				{
					EditObjectRemove(history.FirstId, history.Rank, history.SecondId, history.Stage);
				}
			}
			else
			{
				editObjects.Find((editObject) =>
				{
					return editObject.belongs == history.Rank;
				});
				if (history.Members.Any(action => action.Actor == EditCommand.AddBelongs))
				{
					EffectParams addBelong = history.Members.First(action => action.Actor == EditCommand.AddBelongs);
					editObjects.First((editObject) =>
					{
						return editObject.id == history.FirstId;
					}).AddBelongs(addBelong.Level);
				}
				foreach (EffectParams action in history.Members)
				{
					RedoAction(action, history.FirstId);
				}
				CheckRedraw(history);
			}
		}
		if (doRemove)
		{
			// The deferred pass removes every Delete in the entry, highest Rank first.
			foreach (TeamEntry history in barLines2[pendingIndex].histories.OrderByDescending(history => history.Rank))
			{
				if (history.Members.Any(action => action.Actor == EditCommand.Delete))
				{
					EditObjectRemove(history.FirstId, history.Rank, history.SecondId, history.Stage);
				}
			}
		}
		PrintLog(EditLog.MessageKey.REDO_SUCCESS);
		PlaySE(SoundEffect.Redo);
	}
	//次の履歴を削除
	private void CheckDo()
	{
		// Undone entries sit at the front of barLines2, so removing index 0 pendingIndex times
		// discards them. For example, 5 entries with pendingIndex 2 leave 3.
		if (pendingIndex > 0)
		{
			for (int i = 0; i < pendingIndex; i++)
			{
				barLines2.RemoveAt(0);
			}
			pendingIndex = 0;
		}
	}
	//履歴に応じた再描画
	private void CheckRedraw(TeamEntry history)
	{
		// Any non-Select action routes the redraw by Rank range. Entries made only of Select
		// actions skip this block.
		if (history.Members.Any(action => action.Actor != EditCommand.Select))
		{
			// The 100–199 range marks the field dirty. Rank 100 also sets isSelecting, and Rank
			// 101 sets endPointPlaced.
			if (100 <= history.Rank && history.Rank < 200)
			{
				isDirty = true;

				if (history.Rank == Edit.BelongsCodes.BelongsCode100)
				{
					isSelecting = true;
				}
				else if (history.Rank == Edit.BelongsCodes.BelongsCode101)
				{
					endPointPlaced = true;
				}
			}
			else if (200 <= history.Rank && history.Rank < 300)
			{
				// The rail index is the Rank minus 200, so Rank 205 enables rail 5.
				railEnabled[history.Rank - 200] = true;
			}
			else if (300 <= history.Rank && history.Rank < 400)
			{
				// The art rail is redrawn if it still exists, and when a single point remains,
				// that point is selected.
				ArtRail t = DoRailObj(history.Rank, history.SecondId);
				if (t != null)
				{
					ReDrawArtRail(t);
					if (t.Points.Count == 1)
					{
						SelectArtRailPoint(t.Points[0]);
					}
				}
			}
			else if (history.Rank == Edit.BelongsCodes.BelongsCode450)
			{
				// A laser is reordered and redrawn only when one with SecondId still exists.
				if (lasers.Any(laser => laser.laserId == history.SecondId))
				{
					EditLaser laser = DoLaser(history.FirstId, history.Rank, history.SecondId);
					laser.OrderBy();
					laser.Draw();
				}
			}
			else if (history.Rank == Edit.BelongsCodes.BelongsCode500 || history.Rank == Edit.BelongsCodes.BelongsCode501 || history.Rank == Edit.BelongsCodes.BelongsCode502 || history.Rank == Edit.BelongsCodes.BelongsCode503 || history.Rank == Edit.BelongsCodes.BelongsCode510 || history.Rank == Edit.BelongsCodes.BelongsCode520)
			{
				// An event must match both the Rank and FirstId before it is repositioned and its
				// value refreshed.
				Edit.Event evn = events.FirstOrDefault(editObject =>
				{
					return editObject.belongs == history.Rank && editObject.id == history.FirstId;
				});

				if (evn != null)
				{
					evn.SetPosition();
					evn.SetValue(IsNoBar(evn));
				}

			}
			else if (600 <= history.Rank && history.Rank < 800)
			{
				// Redrawing stops here if no note with FirstId remains.
				Edit.Note tmp = DoNote(history.FirstId);

				if (tmp == null)
				{
					return;
				}
				// A newly created note gets its prefab, using the end-note variant for a child
				// note.
				if (history.Members.Any(action => action.Actor == EditCommand.Create))
				{
					if (tmp.IsChild)
					{
						InitEndNotePrefab(tmp);
					}
					else
					{
						InitNotePrefab(tmp, false);
					}
				}
				UpdateNoteX(tmp);
				// CreateParent links the end note to this note in both directions and then redraws
				// the long trails.
				if (history.Members.Any(action => action.Actor == EditCommand.CreateParent))
				{
					Edit.Note end = DoEndNote(tmp.id);
					tmp.Child = end;
					tmp.Child.IsChild = true;
					tmp.Child.Parent = tmp;
					tmp.Update(true);
					RedrawLongTrails();
				}
				else if (tmp.IsChild)
				{
					// A child without a parent reference is reattached through belongsId before
					// the trails are redrawn.
					if (tmp.Parent == null)
					{
						tmp.Parent = DoNote(tmp.belongsId);
					}
					tmp.Update(true);
					RedrawLongTrails();
				}
                else
				{
					if(tmp.HasAnother())
						RedrawLongTrails();
				}

			}
		}
		// Select actions matter only for Rank 400–499, where the first item whose type equals its
		// belongs value is instantiated.
		if (history.Members.Any(action => action.Actor == EditCommand.Select))
		{
			if (400 <= history.Rank && history.Rank < 500)
			{
				List<Edit.Item> tmps = DoItems(history.Rank);
				if (tmps.Any(tmp => tmp.type == tmp.belongs))
				{
					InstantiateItem(tmps.FirstOrDefault(tmp => tmp.type == tmp.belongs));
				}
			}
		}
	}
	#endregion
}
