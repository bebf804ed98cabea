/*
 * Saves and loads the chart editor's data as JSON and handles a few editor buttons. SaveToJson0400
 * copies the UI metadata, side, rail and art points, colors, items, lasers, events, notes, traces
 * and bar lengths into an EditData0400 and writes it with JsonUtility. Before writing, it copies
 * any existing file to a backup. SaveKngkButton and QuickSaveKngk wrap that method and share
 * currentKngkPath with LoadKNGK. LoadKNGK erases the field, reads the file and checks its version
 * field. Files whose version is not 1023 go to LoadKNGK0400, and 1023 files are rebuilt here
 * object by object while isLoading is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class Field : MonoBehaviour
{
	public void HelpButton()
	{
		// This button only logs the unimplemented message.
		PrintLog(EditLog.MessageKey.UNIMPLEMENTED);
	}

	/// <summary>
	/// Only NormalItems are reset. Size and speed go to 100, and upperX and horming go to 0. Bonus
	/// and speed items and all other item fields are left as they are.
	/// </summary>
	public void ResetPudding()
	{
		foreach (Edit.Item item in NormalItems)
		{
			item.size = 100;
			item.upperX = 0;
			item.speed = 100;
			item.horming = 0;
		}
	}

	public void OSNMode()
	{
	}

	/// <summary>
	/// Swaps the point lists at rail slots 12 and 24. Both local names refer to the same railPoints
	/// array, and both lists are read before either write, so the swap loses neither list.
	/// </summary>
	public void SwapPRail()
	{
		List<Edit.Point>[] array = railPoints;
		List<Edit.Point>[] array2 = railPoints;
		List<Edit.Point> list = railPoints[24];
		List<Edit.Point> value = railPoints[12];
		array[12] = list;
		array2[24] = value;
		// Each moved point's belongs code is rewritten to match its new slot, 212 or 224. This
		// follows the 200 + index scheme the loader uses for rails.
		foreach (Edit.Point point in railPoints[12])
		{
			point.belongs = Edit.BelongsCodes.BelongsCode212;
		}
		foreach (Edit.Point point2 in railPoints[24])
		{
			point2.belongs = Edit.BelongsCodes.BelongsCode224;
		}
	}

	/// <summary>
	/// Every "." is removed before parsing, so the digits after it scale the result: "1.5" gives 15
	/// and "12.34" gives 1234. Text that fails to parse gives 0.
	/// </summary>
	private static int ConvertOffsetStringToInt(string str)
	{
		float num;
		if (float.TryParse(str.Replace(".", ""), out num))
		{
			return Mathf.RoundToInt(num);
		}
		return 0;
	}

	public bool SaveToJson0400(string filePath)
	{
		EditData0400 editData = new EditData0400();
		editData.version = 400;
		editData.title = editUI.inputTitle.text;
		editData.artist = editUI.inputArtist.text;
		editData.genre = editUI.inputGenre.text;
		editData.designer = editUI.inputDesigner.text;
		editData.scoreTitle = editUI.inputScoreTitle.text;
		editData.difficulty = editUI.ddDifficulty.value;
		// An empty level field is saved as "1" and an empty BPM field as "120".
		editData.lv = editUI.inputLv.text == "" ? "1" : editUI.inputLv.text;
		editData.bpm = editUI.inputBPM.text == "" ? "120" : editUI.inputBPM.text;
		editData.bossName = editUI.GetBossName();
		editData.bossLv = editUI.GetBossLv();
		editData.bossAttr = editUI.GetBossAttr();
		editData.audioOffset = Field.ConvertOffsetStringToInt(editUI.conAudioOffset.input.text);
		// Left and right side points are copied field by field into JPoint0400 entries, in list
		// order.
		List<JPoint0400> list = new List<JPoint0400>();
		foreach (Edit.Point point in leftPoints)
		{
			list.Add(new JPoint0400
			{
				x = point.x,
				y = point.y,
				z = point.z,
				guard = point.guard,
				line = point.line,
				curve = point.curve,
				relativeX = point.relativeX
			});
		}
		editData.left = list.ToArray();
		List<JPoint0400> list2 = new List<JPoint0400>();
		foreach (Edit.Point point2 in rightPoints)
		{
			list2.Add(new JPoint0400
			{
				x = point2.x,
				y = point2.y,
				z = point2.z,
				guard = point2.guard,
				line = point2.line,
				curve = point2.curve,
				relativeX = point2.relativeX
			});
		}
		editData.right = list2.ToArray();
		JColor jcolor = new JColor();
		jcolor.r = sideColors[0].r;
		jcolor.g = sideColors[0].g;
		jcolor.b = sideColors[0].b;
		editData.leftColor = jcolor;
		JColor jcolor2 = new JColor();
		jcolor2.r = sideColors[1].r;
		jcolor2.g = sideColors[1].g;
		jcolor2.b = sideColors[1].b;
		editData.rightColor = jcolor2;
		// num is the write index into array, so output slot n holds railPoints list n. It is
		// reused below for art lanes.
		int num = 0;
		JRail0400[] array = new JRail0400[26];
		foreach (List<Edit.Point> list3 in railPoints)
		{
			List<JPoint0400> list4 = new List<JPoint0400>();
			foreach (Edit.Point point3 in list3)
			{
				list4.Add(new JPoint0400
				{
					x = point3.x,
					y = point3.y,
					z = point3.z,
					guard = point3.guard,
					line = point3.line,
					curve = point3.curve,
					relativeX = point3.relativeX
				});
			}
			array[num] = new JRail0400();
			array[num].points = list4.ToArray();
			num++;
		}
		editData.lanes = array;
		// Colors are written for all 26 lanes, and only RGB is kept, not alpha.
		JColor[] array2 = new JColor[26];
		for (int i = 0; i < 26; i++)
		{
			array2[i] = new JColor
			{
				r = laneColors[i].r,
				g = laneColors[i].g,
				b = laneColors[i].b
			};
		}
		editData.laneColors = array2;
		num = 0;
		// Each art group is flattened into one point list. Every point is written with line set to
		// true, then the last point of each ArtRail is set to false. For example, rails of 3 and 2
		// points give the flags true, true, false, true, false. The loader splits rails at each
		// false.
		JRail0400[] array3 = new JRail0400[9];
		foreach (List<Field.ArtRail> list5 in RailGroups)
		{
			List<JPoint0400> list6 = new List<JPoint0400>();
			foreach (Field.ArtRail artRail in list5)
			{
				foreach (Edit.Point point4 in artRail.Points)
				{
					list6.Add(new JPoint0400
					{
						x = point4.x,
						y = point4.y,
						z = point4.z,
						guard = point4.guard,
						line = true,
						curve = point4.curve,
						relativeX = point4.relativeX
					});
				}
				list6.Last<JPoint0400>().line = false;
			}
			array3[num] = new JRail0400();
			array3[num].points = list6.ToArray();
			num++;
		}
		editData.artLanes = array3;
		// The array has 26 slots, but only the first 9 art colors are copied. Slots 9 and above
		// stay null.
		JColor[] array4 = new JColor[26];
		for (int j = 0; j < 9; j++)
		{
			JColor jcolor3 = new JColor();
			jcolor3.r = artColors[j].r;
			jcolor3.g = artColors[j].g;
			jcolor3.b = artColors[j].b;
			array4[j] = new JColor();
			array4[j] = jcolor3;
		}
		editData.artColors = array4;
		List<JItem0400> list7 = new List<JItem0400>();
		// Items are written as normal, then bonus, then speed. Union drops any item that compares
		// equal to one already yielded.
		foreach (Edit.Item item in NormalItems.Union(BonusItems.Union(SpeedItems)))
		{
			JItem0400 jitem = new JItem0400();
			jitem.x = item.x;
			jitem.y = item.y;
			jitem.z = item.z;
			jitem.speed = item.speed;
			jitem.upperX = item.upperX;
			jitem.type = item.type;
			jitem.size = item.size;
			jitem.rotation = item.rotation;
			jitem.level = item.level;
			jitem.horming = item.horming;
			jitem.ignoreBpm = item.ignoreBpm;
			jitem.ignoreSSpeed = item.ignoreSSpeed;
			jitem.ex = item.ex;
			List<JExtraParam> list8 = new List<JExtraParam>();
			// extra is assigned only when the item has at least one parameter, so items without
			// extras leave the field unset.
			if (item.extra.Count((Edit.Item.ExtraParam _) => true) > 0)
			{
				foreach (Edit.Item.ExtraParam extraParam in item.extra)
				{
					JExtraParam jextraParam = new JExtraParam();
					jextraParam.type = extraParam.ParamType;
					jextraParam.value = extraParam.Value;
					jextraParam.begin = extraParam.Begin;
					jextraParam.duration = extraParam.Duration;
					list8.Add(jextraParam);
				}
			}
			if (list8.Count((JExtraParam _) => true) > 0)
			{
				jitem.extra = list8.ToArray();
			}
			// A second child level is written only inside the first. children2 is dropped when
			// children is 0.
			List<JChild0400> list9 = new List<JChild0400>();
			if (item.children > 0)
			{
				list9.Add(new JChild0400
				{
					children = item.children,
					z = item.childZ,
					x = item.childX,
					speed = item.childSpeed,
					upperX = item.childUpperX,
					size = item.childSize,
					easeZ = CurveEasing.Ease2String(item.childEaseZ),
					easeX = CurveEasing.Ease2String(item.childEaseX)
				});
				if (item.children2 > 0)
				{
					list9.Add(new JChild0400
					{
						children = item.children2,
						z = item.child2Z,
						x = item.child2X,
						speed = item.child2Speed,
						upperX = item.child2UpperX,
						size = item.child2Size,
						easeZ = CurveEasing.Ease2String(item.grandEaseZ),
						easeX = CurveEasing.Ease2String(item.grandEaseX)
					});
				}
				if (list9.Count > 0)
				{
					jitem.children = list9.ToArray();
				}
			}
			list7.Add(jitem);
		}
		editData.items = list7.ToArray();
		// Lasers are gathered into one flat list. After each EditLaser group, the flag on the
		// list's current last entry is set, so isLast marks the end of each group. Both loaders
		// regroup lasers on this flag. SetLast changes the live laser objects, not copies.
		List<Edit.Laser> list10 = new List<Edit.Laser>();
		foreach (EditLaser editLaser in lasers)
		{
			foreach (Edit.Laser laser in editLaser.Lasers)
			{
				laser.SetLast(false);
				list10.Add(laser);
			}
			if (list10.Any<Edit.Laser>())
			{
				list10.Last<Edit.Laser>().SetLast(true);
			}
		}
		List<JLaser0400> list11 = new List<JLaser0400>();
		foreach (Edit.Laser laser2 in list10)
		{
			list11.Add(new JLaser0400
			{
				z = laser2.z,
				x = laser2.x,
				y = laser2.y,
				upperX = laser2.upperX,
				size = laser2.size,
				level = laser2.level,
				curve = laser2.curve,
				isLast = laser2.IsLast
			});
		}
		editData.lasers = list11.ToArray();
		List<JEvent> list12 = new List<JEvent>();
		// Events are written in z order, with speed as value and the belongs code as type.
		foreach (Edit.Event @event in from n in events
		orderby n.z
		select n)
		{
			list12.Add(new JEvent
			{
				z = @event.z,
				value = @event.speed,
				type = @event.belongs
			});
		}
		editData.events = list12.ToArray();
		List<JNote> list13 = new List<JNote>();
		// Notes are taken in z order. End notes, lanes 26 and 27, and any note whose z and lane
		// match a note already written are skipped.
		foreach (Edit.Note note in from n in notes
		orderby n.z
		select n)
		{
			int num2 = note.Lane();
			if (!note.IsChild && !list13.Any((JNote n) => n.zBegin == note.z && n.lane == num2) && num2 != 26 && num2 != 27)
			{
				// zEnd equals zBegin unless the note has a child. The loader treats differing
				// values as a long note and rebuilds the end note.
				int num3 = note.z;
				if (note.Child != null)
				{
					num3 = note.Child.z;
				}
				list13.Add(new JNote
				{
					zBegin = note.z,
					zEnd = num3,
					ex = note.ex,
					lane = num2,
					align = 0,
					width = note.width,
					height = note.height,
					rotation = note.rotation,
					speed = 100,
					upperX = 0,
					type = 0,
					ignoreBpm = false,
					ignoreSSpeed = false
				});
			}
		}
		editData.notes = list13.ToArray();
		List<JTrace> list14 = new List<JTrace>();
		foreach (Trace trace in traceCtrl.traces)
		{
			list14.Add(trace.GetJTrace());
		}
		editData.traces = list14.ToArray();
		editData.creationTime = creationTime;
		editData.barDurations = barLines.Select((EditBar n) => n.length).ToArray<int>();
		// An existing target file is first copied to Overwrite_backup.kngk, replacing any older
		// backup. Any failure in the copy or the write is logged and returns false. Success resets
		// the autosave countdown.
		try
		{
			if (File.Exists(filePath))
			{
				File.Copy(filePath, Path.Combine(KANGEKI.editDirectory, "Overwrite_backup.kngk"), true);
			}
			StreamWriter streamWriter = new StreamWriter(filePath);
			streamWriter.Write(JsonUtility.ToJson(editData));
			streamWriter.Flush();
			streamWriter.Close();
			autosaveInterval = KANGEKI.AUTOSAVE_INTERVAL;
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			return false;
		}
	}

	public void SaveKngkButton()
	{
		string text = editUI.SaveFile("kngk");
		// An empty path from the dialog ends quietly with no log or sound.
		if (text == "")
		{
			return;
		}
		if (SaveToJson0400(text))
		{
			// The saved path is remembered so QuickSaveKngk can reuse it.
			currentKngkPath = text;
			PrintLog(EditLog.MessageKey.SAVE_SUCCESS, Path.GetFileName(text));
			PlaySE(Field.SoundEffect.Save);
			return;
		}
		PrintLog(EditLog.MessageKey.SAVE_FAILED);
		PlaySE(Field.SoundEffect.Failed);
	}

	public void QuickSaveKngk()
	{
		// Quick save needs a path set by an earlier save or load. Otherwise it reports a failure.
		if (currentKngkPath == "")
		{
			PrintLog(EditLog.MessageKey.SAVE_FAILED);
			PlaySE(Field.SoundEffect.Failed);
			return;
		}
		if (SaveToJson0400(currentKngkPath))
		{
			PrintLog(EditLog.MessageKey.SAVE_SUCCESS, Path.GetFileName(currentKngkPath));
			PlaySE(Field.SoundEffect.Save);
			return;
		}
		PrintLog(EditLog.MessageKey.SAVE_FAILED);
		PlaySE(Field.SoundEffect.Failed);
	}

	public string GetKngkPath()
	{
		return editUI.OpenFile("kngk");
	}

	/// <summary>
	/// If the dialog returns an empty path, LoadKNGK returns false before the field is erased.
	/// </summary>
	public void LoadKngkButton()
	{
		string kngkPath = GetKngkPath();
		LoadKNGK(kngkPath);
	}

	/// <summary>
	/// Returns true only when a load completes. Exceptions are logged, reported as LOAD_FAILED and
	/// return false. The field is erased before the file is read, so a failed read leaves it empty.
	/// </summary>
	public bool LoadKNGK(string filePath = "")
	{
		bool result;
		try
		{
			isLoading = true;
			if (filePath == "")
			{
				isLoading = false;
				result = false;
			}
			else
			{
				this.EraseField();
				StreamReader streamReader = new StreamReader(filePath);
				string json = "";
				json = streamReader.ReadToEnd();
				streamReader.Close();
				// The header is parsed as the 1023 layout first, only to read the version.
				// Every version except 1023 is read again by the 0400 loader, which refuses files
				// without its fields. 1023 files are read here.
				EditData1023 editData = JsonUtility.FromJson<EditData1023>(json);
				if (editData.version != 1023)
				{
					result = LoadKNGK0400(json, filePath);
				}
				else
				{
					// Side points get belongs code 100 for left and 101 for right. Each point goes
					// into its side list and into the shared editObjects list.
					foreach (JPoint0238 jpoint in editData.left)
					{
						Edit.Point point = new Edit.Point(jpoint.z, jpoint.x, jpoint.gard, jpoint.line, jpoint.curve, jpoint.y, jpoint.relativeX, Edit.BelongsCodes.BelongsCode100);
						leftPoints.Add(point);
						Field.editObjects.Add(point);
					}
					foreach (JPoint0238 jpoint2 in editData.right)
					{
						Edit.Point point2 = new Edit.Point(jpoint2.z, jpoint2.x, jpoint2.gard, jpoint2.line, jpoint2.curve, jpoint2.y, jpoint2.relativeX, Edit.BelongsCodes.BelongsCode101);
						rightPoints.Add(point2);
						Field.editObjects.Add(point2);
					}
					sideColors[0] = new Color(editData.leftColor.r, editData.leftColor.g, editData.leftColor.b);
					sideColors[1] = new Color(editData.rightColor.r, editData.rightColor.g, editData.rightColor.b);
					editUI.InitSideButtons();
					ReDrawCurrentField("LEFT");
					ReDrawCurrentField("RIGHT");
					ReMeshField();
					SetActiveFieldLeft(false);
					SetActiveFieldRight(false);
					// Exactly 26 rails and rail colors are read. A file with fewer throws, and the
					// load is reported as failed. Each rail point gets belongs code 200 + index.
					for (int i = 0; i < 26; i++)
					{
						Debug.Log(string.Format("INput Rail Loaddata i[{0}]", i));
						Color color;
						{
							foreach (JPoint0238 jpoint3 in editData.rails[i].points)
							{
								Edit.Point point3 = new Edit.Point(jpoint3.z, jpoint3.x, jpoint3.gard, jpoint3.line, jpoint3.curve, jpoint3.y, jpoint3.relativeX, 200 + i);
								railPoints[i].Add(point3);
								Field.editObjects.Add(point3);
							}
							// An empty rail gets three default points at 0, MAX_FIELD_Z - 1 and
							// MAX_FIELD_Z. Only the middle point has line set.
							if (!railPoints[i].Any<Edit.Point>())
							{
								Edit.Point point4 = new Edit.Point(0, 0, false, false, 1, 1, 0, 200 + i);
								Edit.Point point5 = new Edit.Point(Field.MAX_FIELD_Z - 1, 0, false, true, 1, 1, 0, 200 + i);
								Edit.Point point6 = new Edit.Point(Field.MAX_FIELD_Z, 0, false, false, 1, 1, 0, 200 + i);
								railPoints[i].Add(point4);
								railPoints[i].Add(point5);
								railPoints[i].Add(point6);
								Field.editObjects.Add(point4);
								Field.editObjects.Add(point5);
								Field.editObjects.Add(point6);
							}
							color = new Color(editData.railColors[i].r, editData.railColors[i].g, editData.railColors[i].b);
							laneColors[i] = color;
						}
					}
					editUI.InitRailButtons();
					for (int j = 0; j < 26; j++)
					{
						// modeRail is set to each rail in turn for ReDrawCurrentRail, then reset
						// to -1. All rail points are then deactivated.
						this.modeRail = j;
						ReDrawCurrentRail();
					}
					this.modeRail = -1;
					foreach (List<Edit.Point> list3 in railPoints)
					{
						foreach (Edit.Point point7 in list3)
						{
							point7.Activate(false);
						}
					}
					foreach (JItem1023 jitem in editData.items)
					{
						// Each 1023 item is converted to the current item form before it is
						// created.
						LoadCreateItem(ConvertJItem1023(jitem));
					}
					SetActivePuddings(false);
					SetActiveFlicks(false);
					SetActiveTapiocas(false);
					// Lasers are buffered until one has isLast set. The buffered group then
					// becomes one laser object and the buffer is cleared. Lasers after the final
					// isLast are not created.
					List<Edit.Laser> list4 = new List<Edit.Laser>();
					foreach (JLaser0238 jlaser in editData.lasers)
					{
						Edit.Laser laser = new Edit.Laser(jlaser.z, jlaser.x, jlaser.upperX, jlaser.size, Edit.BelongsCodes.BelongsCode450);
						laser.y = jlaser.y;
						list4.Add(laser);
						if (jlaser.isLast)
						{
							CreateLoadNewLaser(list4);
							list4.Clear();
						}
					}
					SetActiveLasers(false);
					List<Edit.Point> list5 = new List<Edit.Point>();
					for (int k = 0; k < 9; k++)
					{
						Color color2 = new Color(editData.artColors[k].r, editData.artColors[k].g, editData.artColors[k].b);
						artColors[k] = color2;
						// modeArt holds the current art group while its rails are rebuilt, and is
						// reset to -1 after the loop.
						modeArt = k;
						RailGroups[k].Clear();
						foreach (JPoint0238 jpoint4 in editData.artRails[k].points)
						{
							Edit.Point point8 = new Edit.Point(jpoint4.z, jpoint4.x, jpoint4.gard, jpoint4.line, jpoint4.curve, jpoint4.y, jpoint4.relativeX, 300 + k);
							list5.Add(point8);
							// A point with line set to false closes a run. A run of two or more
							// points becomes an ArtRail built from fresh copies that carry the
							// rail's Id, the art flag and a point cube. A single point is
							// discarded.
							if (!point8.line)
							{
								if (list5.Count > 1)
								{
									Field.ArtRail artRail = new Field.ArtRail(artColors[modeArt], new GameObject());
									foreach (Edit.Point point9 in list5)
									{
										Edit.Point point10 = new Edit.Point(point9.z, point9.x, point9.guard, point9.line, point9.curve, point9.y, point9.relativeX, 300 + k);
										point10.belongsId = artRail.Id;
										point10.SetArt(true);
										point10.CreatePointCube(pointPrefab);
										artRail.Points.Add(point10);
										Field.editObjects.Add(point10);
									}
									RailGroups[k].Add(artRail);
									ReDrawArtRail(artRail);
								}
								list5.Clear();
							}
						}
					}
					modeArt = -1;
					editUI.InitArtButtons();
					foreach (List<Field.ArtRail> list6 in RailGroups)
					{
						foreach (Field.ArtRail artRail2 in list6)
						{
							foreach (Edit.Point point11 in artRail2.Points)
							{
								point11.Activate(false);
							}
						}
					}
					int num = 0;
					// Bar lengths are applied by index, starting at bar 0.
					foreach (int barlength in editData.barDurations)
					{
						this.UpdateBarLine(num, barlength);
						num++;
					}
					foreach (JEvent jevent in editData.events)
					{
						// Types 510 and 520 update an existing event of that type. First throws if
						// none exists, which ends the load as failed. Types 500 to 503 add new
						// events, and any other type is ignored.
						if (jevent.type == Edit.BelongsCodes.BelongsCode510)
						{
							Edit.Event event2 = events.First((Edit.Event n) => n.belongs == Edit.BelongsCodes.BelongsCode510);
							event2.z = jevent.z;
							event2.speed = jevent.value;
							event2.SetPosition();
						}
						else if (jevent.type == Edit.BelongsCodes.BelongsCode520)
						{
							Edit.Event event3 = events.First((Edit.Event n) => n.belongs == Edit.BelongsCodes.BelongsCode520);
							event3.z = jevent.z;
							event3.speed = jevent.value;
							event3.SetPosition();
						}
						else if (jevent.type == Edit.BelongsCodes.BelongsCode500 || jevent.type == Edit.BelongsCodes.BelongsCode501 || jevent.type == Edit.BelongsCodes.BelongsCode502 || jevent.type == Edit.BelongsCodes.BelongsCode503)
						{
							Edit.Event event4 = new Edit.Event(jevent.z, jevent.value, jevent.type);
							AddNewEventNote(event4);
						}
					}
					foreach (JNote jnote in editData.notes)
					{
						// The saved lane number is mapped back to a belongs code, and x is taken
						// from that lane's position at the note's z.
						int num2 = Edit.Note.LaneToBelongs(jnote.lane);
						Edit.Note note = new Edit.Note(jnote.zBegin, this.GetLaneX(jnote.zBegin, num2), jnote.ex, jnote.width, jnote.height, jnote.rotation, num2);
						note.ignoreBpm = jnote.ignoreBpm;
						note.ignoreSSpeed = jnote.ignoreSSpeed;
						bool flag = jnote.zBegin != jnote.zEnd;
						this.InitNotePrefab(note, false);
						notes.Add(note);
						Field.editObjects.Add(note);
						// For a long note, an end note is created at zEnd with ex false. It is
						// linked both ways to its parent and given the parent's id as belongsId.
						if (flag)
						{
							Edit.Note note2 = new Edit.Note(jnote.zEnd, this.GetLaneX(jnote.zEnd, num2), false, jnote.width, jnote.height, jnote.rotation, num2);
							note2.IsChild = true;
							note2.belongsId = note.id;
							note2.Parent = note;
							note.Child = note2;
							note.Update();
							this.InitEndNotePrefab(note2);
							notes.Add(note2);
							Field.editObjects.Add(note2);
						}
					}
					// Long trails are redrawn only after every parent and end note exists.
					RedrawLongTrails();
					editUI.inputTitle.text = editData.title;
					editUI.inputArtist.text = editData.artist;
					editUI.inputGenre.text = editData.genre;
					editUI.inputDesigner.text = editData.designer;
					editUI.inputScoreTitle.text = editData.scoreTitle;
					editUI.inputLv.text = editData.lv;
					editUI.inputBPM.text = editData.bpm;
					editUI.SetDifficulty(editData.difficulty);
					editUI.SetBossName(editData.bossName);
					editUI.SetBossLv(editData.bossLv);
					editUI.SetBossAttr(editData.bossAttr);
					editUI.conAudioOffset.Init(editData.audioOffset);
					// traces may be missing from the file, and then they are skipped.
					if (editData.traces != null)
					{
						traceCtrl.LoadTraces(editData.traces);
					}
					// The file's creation time is kept in creationTime2, and creationTime holds
					// its floor. SaveToJson0400 writes creationTime.
					creationTime2 = editData.creationTime;
					creationTime = Mathf.FloorToInt(creationTime2);
					ValidHispeed();
					barLines2.Clear();
					pendingIndex = 0;
					PrintLog(EditLog.MessageKey.LOAD_SUCCESS, Path.GetFileName(filePath));
					currentKngkPath = filePath;
					isLoading = false;
					result = true;
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex);
			PrintLog(EditLog.MessageKey.LOAD_FAILED);
			isLoading = false;
			result = false;
		}
		return result;
	}
}
