/*
 * Converts a chart JSON file into the public lists the playfield reads: edge and rail point lists
 * per lane, nine art rails, colors, pudding and flick notes, bullet and laser notes, and scroll
 * speed changes. DefaultLoader resets the lane and art lists, reads the file into EditData0238 and
 * hands it to InputLoadData0238, which converts each section in turn. LoadOnlyItems reads the
 * EditData parallel-array layout and LoadOnlyItems0238 the 0238 layout, filling only item, speed
 * and (for 0238) boss data. No method clears the pudding, flick, bullet, laser or speed lists, so
 * each load appends to them. Mirror swaps which edge data feeds the left and right lanes and
 * negates flick and laser X.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using OPS.Obfuscator.Attribute;
[NotObfuscated]
public class FieldLoader : MonoBehaviour
{
	public int bossAttr;

	/// <summary>
	/// Lane indexes: 0 and 13 hold the left and right field edges, 1 to 12 hold rails 0 to 11, and
	/// rail 12 goes to 14; the art values 21 to 29 are the lane kind of art rails 0 to 8.
	/// </summary>
	public const int LANE_LEFT = 0;
	private const int LANE_LEFTLARGRED = 1;
	private const int LANE_LEFTLEFTRED = 2;
	private const int LANE_LEFTREDLARGRED = 3;
	private const int LANE_LEFTLARGREDLARGRED = 4;
	private const int LANE_LEFTREDLEFTRED = 5;
	private const int LANE_LEFTGREEN = 6;
	private const int LANE_LEFTLARGGREEN = 7;
	private const int LANE_LEFTLEFTGREEN = 8;
	private const int LANE_RIGHTRED = 9;
	private const int LANE_RIGHTLARGRED = 10;
	private const int LANE_RIGHTRIGHTRED = 11;
	private const int LANE_RIGHTREDLARGRED = 12;
	public const int LANE_RIGHT = 13;
	private const int LANE_ART00 = 21;
	private const int LANE_ART01 = 22;
	private const int LANE_ART02 = 23;
	private const int LANE_ART10 = 24;
	private const int LANE_ART11 = 25;
	private const int LANE_ART12 = 26;
	private const int LANE_ART20 = 27;
	private const int LANE_ART21 = 28;
	private const int LANE_ART22 = 29;
	public const int LANE_PUDDING = 30;
	public const int LANE_FLICK_LEFT = 31;
	public const int LANE_FLICK_RIGHT = 32;
	private const int LANE_RIGHTBLUE = 33;
	private const int LANE_RIGHTLARGBLUE = 34;
	private const int LANE_LEFT1 = 37;
	private const int LANE_RIGHT1 = 38;
	private const int LANE_RIGHT2 = 39;
	private EditData jsonData = new EditData();
	/// <summary>
	/// Fifteen lists so every index from the lane mapping, 0 to 14, exists; entries stay null until
	/// DefaultLoader allocates them, while laneColors covers only indexes 0 to 13.
	/// </summary>
	public List<NoteSpec>[] lanes = new List<NoteSpec>[15];
	public List<NoteSpec>[] laneArts = new List<NoteSpec>[9];
	public Color[] laneColors = new Color[14];
	public Color[] artColors = new Color[9];
	public List<NoteState> puddingProps = new List<NoteState>();
	public List<NoteState> flickProps = new List<NoteState>();
	public List<BulletNote> bulletProps = new List<BulletNote>();
	public List<BulletNote> laserProps = new List<BulletNote>();
	public List<BpmChange> scrollSpeeds = new List<BpmChange>();
	public string bossName = "";
	public int bossLv = 1;
	/// <summary>
	/// Kept until a load copies the chart's boss timing.
	/// </summary>
	public int bossTiming = 192;


	//譜面読み込み
	[NotObfuscated]
	public void DefaultLoader(string path, PlayOptions options)
    {
		// Fresh lists on each call, so a second chart does not append to the first chart's rails;
		// the item and speed lists are not reset here.
		for (int j = 0; j < lanes.Length; j++)
		{
			lanes[j] = new List<NoteSpec>();
		}
		for (int j = 0; j < laneArts.Length; j++)
		{
			laneArts[j] = new List<NoteSpec>();
		}

		// Must follow the allocation above: InputLoadData0238 adds straight into lanes and
		// laneArts, and a null entry would throw.
		EditData0238 tempData = LoadFromJson(path);
		InputLoadData0238(tempData, options);
	}


	//レールの種別判定
	[NotObfuscated]
	private NoteType GetLaneType(int i)
    {
		// Rail indexes 0 to 5 give left then right red, green and blue, and 6 to 11 the matching
		// second set; any other index, such as rail 12, falls to LRed.
		switch (i)
		{
			case 0:
				return NoteType.LRed;
			case 1:
				return NoteType.LGreen;
			case 2:
				return NoteType.LBlue;
			case 3:
				return NoteType.RRed;
			case 4:
				return NoteType.RGreen;
			case 5:
				return NoteType.RBlue;
			case 6:
				return NoteType.LRed2;
			case 7:
				return NoteType.LGreen2;
			case 8:
				return NoteType.LBlue2;
			case 9:
				return NoteType.RRed2;
			case 10:
				return NoteType.RGreen2;
			case 11:
				return NoteType.RBlue2;
			default:
				return NoteType.LRed;
		}
	}

	[NotObfuscated]
	private void InputLoadData0238(EditData0238 load, PlayOptions options)
	{
		Debug.Log("----------------------");
		Debug.Log("[[[JSON Converting Start]]]");
		bossName = load.bossName;
		bossLv = load.bossLv;
		bossAttr = load.bossAttr;
		bossTiming = load.bossTiming;
		bool last = false;
		List<Field.FieldSegment> railList;
		// Field.MakeNewField receives the left and right edge arrays; each returned segment
		// supplies a position Start2 plus the values used for either edge.
		railList = Field.MakeNewField(load.lefts.ToList(), load.rights.ToList());

		for (int i = 0; i < railList.Count; i++)
		{
			// The final segment is always emitted with last set and skips the Start2 <= 0 test
			// below.
			if (i == railList.Count - 1)
			{
				last = true;
			}
			else if (railList[i].Start2 <= 0)
			{
				if (railList[i + 1].Start2 <= 0)
				{
					continue;
				}
				// Mirror swaps the sources: the left lane takes Width, IsLocked and Offset and the
				// right lane End, IsFlagged and Scale2; without Mirror it is the other way round.
				if (options.Mirror)
				{
					lanes[LANE_LEFT].Add(new NoteSpec(railList[i].Start2 - 286, railList[i].Width, last, railList[i].IsLocked, LANE_LEFT, NoteType.Left, 0, railList[i].Offset));
					lanes[LANE_RIGHT].Add(new NoteSpec(railList[i].Start2 - 286, railList[i].End, last, railList[i].IsFlagged, LANE_RIGHT, NoteType.Right, 0, railList[i].Scale2));
					lanes[LANE_LEFT].Add(new NoteSpec(railList[i].Start2, railList[i].Width, last, railList[i].IsLocked, LANE_LEFT, NoteType.Left, 0, railList[i].Offset));
					lanes[LANE_RIGHT].Add(new NoteSpec(railList[i].Start2, railList[i].End, last, railList[i].IsFlagged, LANE_RIGHT, NoteType.Right, 0, railList[i].Scale2));
				}
				else
				{
					lanes[LANE_LEFT].Add(new NoteSpec(railList[i].Start2 - 286, railList[i].End, last, railList[i].IsFlagged, LANE_LEFT, NoteType.Left, 0, railList[i].Scale2));
					lanes[LANE_RIGHT].Add(new NoteSpec(railList[i].Start2 - 286, railList[i].Width, last, railList[i].IsLocked, LANE_RIGHT, NoteType.Right, 0, railList[i].Offset));
					lanes[LANE_LEFT].Add(new NoteSpec(railList[i].Start2, railList[i].End, last, railList[i].IsFlagged, LANE_LEFT, NoteType.Left, 0, railList[i].Scale2));
					lanes[LANE_RIGHT].Add(new NoteSpec(railList[i].Start2, railList[i].Width, last, railList[i].IsLocked, LANE_RIGHT, NoteType.Right, 0, railList[i].Offset));
				}
				continue;
			}
			if (options.Mirror)
			{
				lanes[LANE_LEFT].Add(new NoteSpec(railList[i].Start2, railList[i].Width, last, railList[i].IsLocked, LANE_LEFT, NoteType.Left, 0, railList[i].Offset));
				lanes[LANE_RIGHT].Add(new NoteSpec(railList[i].Start2, railList[i].End, last, railList[i].IsFlagged, LANE_RIGHT, NoteType.Right, 0, railList[i].Scale2));
			}
			else
			{
				lanes[LANE_LEFT].Add(new NoteSpec(railList[i].Start2, railList[i].End, last, railList[i].IsFlagged, LANE_LEFT, NoteType.Left, 0, railList[i].Scale2));
				lanes[LANE_RIGHT].Add(new NoteSpec(railList[i].Start2, railList[i].Width, last, railList[i].IsLocked, LANE_RIGHT, NoteType.Right, 0, railList[i].Offset));
			}
		}

		// Rails 0 to 12 go to lane n, which is i + 1 except rail 12, sent to 14 because 13 holds
		// the right edge.
		for (int i = 0; i < LANE_RIGHT; i++)
		{
			for (int j = 0; j < load.rails[i].points.Length; j++)
			{
				int n = (i == LANE_RIGHTREDLARGRED) ? 14 : i + 1;
				// The stored curve plus one is the sample count; a stored value of 2 or more marks
				// a curved point, which reads points j - 1 and j + 1, so such a point needs a
				// neighbour on each side.
				int curve = load.rails[i].points[j].curve + 1;
				if (curve > 2)
				{
					// A CURVE_FINENESS below 1 scales the sample count down, clamped to 2 to 15.
					// Example: stored curve 9 gives 10, and a fineness of 0.5 gives CeilToInt(5) =
					// 5 samples at t = 0, 0.25, 0.5, 0.75 and 1.
					if (KANGEKI.CURVE_FINENESS < 1)
					{
						curve = Mathf.Clamp(Mathf.CeilToInt(curve * KANGEKI.CURVE_FINENESS), 2, 15);
					}
					for (int m = 0; m < curve; m++)
					{
						Vector3 tPos = Field.CurvePoints(load.rails[i].points[j - 1], load.rails[i].points[j], load.rails[i].points[j + 1], (float)m / (float)(curve - 1));
						// The t = 1 sample is dropped, so a curve adds one point fewer than its
						// sample count; the five samples above add four points.
						if (m != curve - 1)
						{
							lanes[n].Add(new NoteSpec(tPos.z, tPos.x, load.rails[i].points[j].line, false, n, GetLaneType(i), load.rails[i].points[j].y, load.rails[i].points[j].relativeX));
						}
					}
				}
				else if (j == load.rails[i].points.Length - 1 || !load.rails[i].points[j].line || load.rails[i].points[j + 1].curve == 1)
				{
					Vector3 tPos = Field.GetPosition(load.rails[i].points[j].z, load.rails[i].points[j].x, 1);

					lanes[n].Add(new NoteSpec(tPos.z, tPos.x, load.rails[i].points[j].line, false, n, GetLaneType(i), load.rails[i].points[j].y, load.rails[i].points[j].relativeX));
				}
			}
		}

		// railColors 0 to 11 fill laneColors 1 to 12, the same offset used for rails; the edges
		// take indexes 0 and 13 from leftColor and rightColor.
		for (int i = 0; i < LANE_RIGHTREDLARGRED; i++)
		{
			laneColors[i + 1] = new Color(load.railColors[i].r, load.railColors[i].g, load.railColors[i].b);
		}
		laneColors[0] = new Color(load.leftColor.r, load.leftColor.g, load.leftColor.b);
		laneColors[LANE_RIGHT] = new Color(load.rightColor.r, load.rightColor.g, load.rightColor.b);


		// Art rails use the same curve sampling without the fineness scaling or the straight-point
		// filter. Dividing by the stored curve equals dividing by samples minus one: stored curve
		// 4 gives 5 samples at t = 0, 0.25, 0.5, 0.75 and 1, and four points are added. Lane kind
		// is i + 21.
		for (int i = 0; i < 9; i++)
		{
			for (int j = 0; j < load.artRails[i].points.Length; j++)
			{
				int curve = load.artRails[i].points[j].curve + 1;
				if (curve > 2)
				{
					for (int m = 0; m < curve; m++)
					{
						Vector3 tPos = Field.CurvePoints(load.artRails[i].points[j - 1], load.artRails[i].points[j], load.artRails[i].points[j + 1], (float)m / (float)load.artRails[i].points[j].curve);
						if (m != curve - 1)
						{
							laneArts[i].Add(new NoteSpec(tPos.z, tPos.x, load.artRails[i].points[j].line, false, i + LANE_ART00, NoteType.Art, load.artRails[i].points[j].y, load.artRails[i].points[j].relativeX));
						}
					}
				}
				else
				{
					Vector3 tPos = Field.GetPosition(load.artRails[i].points[j].z, load.artRails[i].points[j].x, 1);
					laneArts[i].Add(new NoteSpec(tPos.z, tPos.x, load.artRails[i].points[j].line, false, i + LANE_ART00, NoteType.Art, load.artRails[i].points[j].y, load.artRails[i].points[j].relativeX));
				}
			}
		}

		for (int i = 0; i < 9; i++)
		{
			artColors[i] = new Color(load.artColors[i].r, load.artColors[i].g, load.artColors[i].b);
		}

		// The z value fills both of the first two NoteState arguments; X, UpperX, Speed and Size
		// are copied unchanged.
		foreach (JItem0238 m in load.puddings)
		{
			NoteState itm = new NoteState(m.z, m.z, LANE_PUDDING, NoteKind.Pudding, false)
			{
				X = m.x,
				UpperX = m.upperX,
				Speed = m.speed,
				Size = m.size,
			};
			puddingProps.Add(itm);
		}

		// A flick starts as LANE_FLICK_LEFT, or LANE_FLICK_RIGHT under Mirror, and a type equal to
		// LANE_ART00 or BelongsCode411 flips it; Mirror also negates X. Example: x = 3, type 21
		// and Mirror give Kind LANE_FLICK_LEFT and X = -3.
		foreach (JItem0238 m in load.flicks)
		{
			NoteState itm;

			if (options.Mirror)
			{
				itm = new NoteState(m.z, m.z, LANE_FLICK_RIGHT, NoteKind.Flick, false);
				if (m.type == LANE_ART00 || m.type == Edit.BelongsCodes.BelongsCode411)
				{
					itm.Kind = LANE_FLICK_LEFT;
				}
				itm.X = m.x * -1;
			}
			else
			{
				itm = new NoteState(m.z, m.z, LANE_FLICK_LEFT, NoteKind.Flick, false);
				if (m.type == LANE_ART00 || m.type == Edit.BelongsCodes.BelongsCode411)
				{
					itm.Kind = LANE_FLICK_RIGHT;
				}
				itm.X = m.x;
			}
			itm.IsEx = m.ex;
			itm.IgnoreBpm = m.absolute;
			flickProps.Add(itm);
		}

		foreach (JItem0238 m in load.tapiocas)
		{
			int lv = 0;
			int type = 0;
			// Random.Range with int bounds excludes the maximum, so a random level is 1 to 3 and a
			// random type 420 to 422.
			if (options.RandomTapiocaType)
			{
				lv = UnityEngine.Random.Range(1, 4);
				type = UnityEngine.Random.Range(420, 423);
			}
			else
			{
				lv = m.level;
				type = m.type;
			}

			BulletNote tlc = new BulletNote(m.z, m.speed, m.upperX, m.x, type, m.horming, m.size, lv, m.ex);

			// Children repeat the base with offsets of the child step times j, and grandchildren
			// add the grandchild step times k. j = 0 adds no child but still runs the grandchild
			// loop, and k = 0 adds a bullet with the child's own values. Example: 2 children and 1
			// grandchild give 3 × 2 = 6 grandchild-loop bullets, 2 children and the base, 9 in
			// all. Grandchildren are ignored when children is 0.
			if (m.child.children > 0)
			{
				for (int j = 0; j < m.child.children + 1; j++)
				{
					int chZ = m.child.z * j;
					int chX = m.child.x * j;
					int chUpperX = m.child.upperX * j;
					float chSpeed = m.child.speed * j;
					float chSize = m.child.size * j;

					if (m.grandChild.children > 0)
					{
						for (int k = 0; k < m.grandChild.children + 1; k++)
						{
							int grZ = m.grandChild.z * k;
							int grX = m.grandChild.x * k;
							int grUpperX = m.grandChild.upperX * k;
							float grSpeed = m.grandChild.speed * k;
							float grSize = m.grandChild.size * k;
							BulletNote chlc = new BulletNote(m.z + chZ + grZ, m.speed + chSpeed + grSpeed, m.upperX + chUpperX + grUpperX, m.x + chX + grX, type, m.horming, m.size + chSize + grSize, lv, m.ex);
							bulletProps.Add(chlc);
						}
					}
					if (j != 0)
					{
						BulletNote chlc = new BulletNote(m.z + chZ, m.speed + chSpeed, m.upperX + chUpperX, m.x + chX, type, m.horming, m.size + chSize, lv, m.ex);
						bulletProps.Add(chlc);
					}
				}
			}
			// The base bullet is added after every bullet derived from it.
			bulletProps.Add(tlc);
		}
		Debug.Log("----------------------");
		// Lasers carry no speed or homing and are never ex.
		foreach (JLaser0238 m in load.lasers)
		{
			if (options.Mirror)
			{
				// Lasers use type 99 and level 1. Mirroring negates both X values. NextIndex is
				// -1 only on the last laser.
				BulletNote itm = new BulletNote(m.z, 0, m.upperX * -1, m.x * -1, 99, 0, m.size, 1, false);
				itm.NextIndex = m.isLast ? -1 : 0;
				laserProps.Add(itm);
			}
			else
			{
				BulletNote itm = new BulletNote(m.z, 0, m.upperX, m.x, 99, 0, m.size, 1, false);
				itm.NextIndex = m.isLast ? -1 : 0;
				laserProps.Add(itm);
			}
		}

		// The list begins with an entry at 0 with value 100; each speed point's z is divided by
		// 48, so z = 96 becomes 2. Points keep file order.
		scrollSpeeds.Add(new BpmChange(0, 100, 1));
		foreach (JPoint0238 m in load.speeds)
		{
			scrollSpeeds.Add(new BpmChange(m.z / 48f, m.x, 1));
		}
		Debug.Log("----------------------");
	}

	[NotObfuscated]
	private Vector3 CurvePoints(int startX, int startZ, int centerX, int centerZ, int endX, int endZ, float t)
	{
		Vector3 center = new Vector3(centerX, 0, centerZ);
		Vector3 start = new Vector3(startX, 0, startZ);
		Vector3 end = new Vector3(endX, 0, endZ);

		Vector3 tPos = Vector3.Lerp(start, center, t);
		Vector3 tPos2 = Vector3.Lerp(center, end, t);
		return Vector3.Lerp(tPos, tPos2, t);
	}

	[NotObfuscated]
	private EditData0238 LoadFromJson(string path)
	{
		string json = "";
		// Reads the whole file as text; StreamReader throws if the path does not exist, and
		// JsonUtility fills EditData0238 fields by matching names, leaving absent ones at their
		// initial values.
		StreamReader sr = new StreamReader(path);
		json = sr.ReadToEnd();
		sr.Close();

		return JsonUtility.FromJson<EditData0238>(json);
	}

	[NotObfuscated]
	public void LoadOnlyItems(string path, bool mirror)
	{
		string json = "";
		StreamReader sr = new StreamReader(path);
		json = sr.ReadToEnd();
		sr.Close();

		// This layout stores each item section as parallel arrays indexed by j. A file with
		// version 238 returns before any list changes.
		EditData load = JsonUtility.FromJson<EditData>(json);

		if (load.version == 238)
		{
			return;
		}

		// puddingProps[j] is the pudding just added only when the list was empty on entry; mirror
		// negates X.
		for (int j = 0; j < load.puddings.z.Length; j++)
		{
			puddingProps.Add(new NoteState(load.puddings.z[j], load.puddings.z[j], LANE_PUDDING, NoteKind.Pudding, false));
			if (mirror)
			{
				puddingProps[j].X = load.puddings.x[j] * -1f;
			}
			else
			{
				puddingProps[j].X = load.puddings.x[j];
			}
		}
		// Only type 21 flips a flick's direction here. A horming array, when present and
		// non-empty, marks nonzero entries as ex; an ex array, when present, then overrides IsEx
		// and also supplies IgnoreBpm from absolute. flickProps[j] has the same empty-list
		// precondition as puddings.
		for (int j = 0; j < load.flicks.z.Length; j++)
		{
			if (mirror)
			{
				flickProps.Add(new NoteState(load.flicks.z[j], load.flicks.z[j], LANE_FLICK_RIGHT, NoteKind.Flick, false));
				if (load.flicks.type[j] == LANE_ART00)
				{
					flickProps[j].Kind = LANE_FLICK_LEFT;
				}

				if (load.flicks.horming != null && load.flicks.horming.Length != 0)
				{
					if (load.flicks.horming[j] != 0)
					{
						flickProps[j].IsEx = true;
					}

				}
				flickProps[j].X = load.flicks.x[j] * -1f;
			}
			else
			{
				flickProps.Add(new NoteState(load.flicks.z[j], load.flicks.z[j], LANE_FLICK_LEFT, NoteKind.Flick, false));
				if (load.flicks.type[j] == LANE_ART00)
				{
					flickProps[j].Kind = LANE_FLICK_RIGHT;
				}
				if (load.flicks.horming != null && load.flicks.horming.Length != 0)
				{
					if (load.flicks.horming[j] != 0)
					{
						flickProps[j].IsEx = true;
					}
				}
				flickProps[j].X = load.flicks.x[j];
			}

			if (load.flicks.ex != null)
			{
				flickProps[j].IsEx = load.flicks.ex[j];
				flickProps[j].IgnoreBpm = load.flicks.absolute[j];
			}
		}

		// The fan-out matches InputLoadData0238, with xTop as upper X, no random option and ex
		// always false.
		for (int j = 0; j < load.tapiocas.z.Length; j++)
		{
			BulletNote tlc = new BulletNote(load.tapiocas.z[j], load.tapiocas.speed[j], load.tapiocas.xTop[j], load.tapiocas.x[j], load.tapiocas.type[j], load.tapiocas.horming[j], load.tapiocas.size[j], load.tapiocas.level[j], false);
			if (load.tapiocas.children[j] > 0)
			{
				for (int k = 0; k < load.tapiocas.children[j] + 1; k++)
				{
					int chZ = load.tapiocas.chZ[j] * k;
					int chX = load.tapiocas.chX[j] * k;
					int chUpperX = load.tapiocas.chXTop[j] * k;
					float chSpeed = load.tapiocas.chSpeed[j] * k;
					float chSize = load.tapiocas.chSize[j] * k;

					if (load.tapiocas.grandChildren[j] > 0)
					{
						for (int m = 0; m < load.tapiocas.grandChildren[j] + 1; m++)
						{
							int grZ = load.tapiocas.grZ[j] * m;
							int grX = load.tapiocas.grX[j] * m;
							int grUpperX = load.tapiocas.grXTop[j] * m;
							float grSpeed = load.tapiocas.grSpeed[j] * m;
							float grSize = load.tapiocas.grSize[j] * m;
							BulletNote chlc = new BulletNote(load.tapiocas.z[j] + chZ + grZ, load.tapiocas.speed[j] + chSpeed + grSpeed, load.tapiocas.xTop[j] + chUpperX + grUpperX, load.tapiocas.x[j] + chX + grX, load.tapiocas.type[j], load.tapiocas.horming[j], load.tapiocas.size[j] + chSize + grSize, load.tapiocas.level[j], false);
							bulletProps.Add(chlc);
						}
					}
					if (k != 0)
					{
						BulletNote chlc = new BulletNote(load.tapiocas.z[j] + chZ, load.tapiocas.speed[j] + chSpeed, load.tapiocas.xTop[j] + chUpperX, load.tapiocas.x[j] + chX, load.tapiocas.type[j], load.tapiocas.horming[j], load.tapiocas.size[j] + chSize, load.tapiocas.level[j], false);
						bulletProps.Add(chlc);
					}
				}
			}
			bulletProps.Add(tlc);
		}


		// Built the same way as the speed list in InputLoadData0238.
		scrollSpeeds.Add(new BpmChange(0, 100, 1));
		for (int j = 0; j < load.speeds.z.Length; j++)
		{
			scrollSpeeds.Add(new BpmChange(load.speeds.z[j] / 48f, load.speeds.x[j], 1));
		}
	}
	[NotObfuscated]
	public void LoadOnlyItems0238(string path, bool mirror)
	{
		Debug.Log(path);
		string json = "";
		StreamReader sr = new StreamReader(path);
		json = sr.ReadToEnd();
		sr.Close();

		// Loads boss fields and items from the 0238 layout but no rails or colors.
		EditData0238 load = JsonUtility.FromJson<EditData0238>(json);

		bossName = load.bossName;
		bossLv = load.bossLv;
		bossAttr = load.bossAttr;
		bossTiming = load.bossTiming;

		// Only X is copied to puddings here, and it is not mirrored.
		foreach (JItem0238 m in load.puddings)
		{
			NoteState itm = new NoteState(m.z, m.z, LANE_PUDDING, NoteKind.Pudding, false)
			{
				X = m.x,
			};
			puddingProps.Add(itm);
		}

		// Only type 21 flips a flick's direction here.
		foreach (JItem0238 m in load.flicks)
		{
			NoteState itm;
			if (mirror)
			{
				itm = new NoteState(m.z, m.z, LANE_FLICK_RIGHT, NoteKind.Flick, false);
				if (m.type == LANE_ART00)
				{
					itm.Kind = LANE_FLICK_LEFT;
				}

				itm.X = m.x * -1;
			}
			else
			{
				itm = new NoteState(m.z, m.z, LANE_FLICK_LEFT, NoteKind.Flick, false);
				if (m.type == LANE_ART00)
				{
					itm.Kind = LANE_FLICK_RIGHT;
				}

				itm.X = m.x;
			}
			itm.IsEx = m.ex;
			itm.IgnoreBpm = m.absolute;
			flickProps.Add(itm);
		}

		// Tapiocas keep the stored type and level and are never ex; the fan-out matches
		// InputLoadData0238.
		foreach (JItem0238 m in load.tapiocas)
		{
			BulletNote tlc = new BulletNote(m.z, m.speed, m.upperX, m.x, m.type, m.horming, m.size, m.level, false);
			if (m.child.children > 0)
			{
				for (int j = 0; j < m.child.children + 1; j++)
				{
					int chZ = m.child.z * j;
					int chX = m.child.x * j;
					int chUpperX = m.child.upperX * j;
					float chSpeed = m.child.speed * j;
					float chSize = m.child.size * j;

					if (m.grandChild.children > 0)
					{
						for (int k = 0; k < m.grandChild.children + 1; k++)
						{
							int grZ = m.grandChild.z * k;
							int grX = m.grandChild.x * k;
							int grUpperX = m.grandChild.upperX * k;
							float grSpeed = m.grandChild.speed * k;
							float grSize = m.grandChild.size * k;
							BulletNote chlc = new BulletNote(m.z + chZ + grZ, m.speed + chSpeed + grSpeed, m.upperX + chUpperX + grUpperX, m.x + chX + grX, m.type, m.horming, m.size + chSize + grSize, m.level, false);
							bulletProps.Add(chlc);
						}
					}
					if (j != 0)
					{
						BulletNote chlc = new BulletNote(m.z + chZ, m.speed + chSpeed, m.upperX + chUpperX, m.x + chX, m.type, m.horming, m.size + chSize, m.level, false);
						bulletProps.Add(chlc);
					}
				}
			}
			bulletProps.Add(tlc);
		}

		Debug.Log("----------------------");
		// Lasers are built as in InputLoadData0238.
		foreach (JLaser0238 m in load.lasers)
		{
			if (mirror)
			{
				BulletNote itm = new BulletNote(m.z, 0, m.upperX * -1, m.x * -1, 99, 0, m.size, 1, false);
				itm.NextIndex = m.isLast ? -1 : 0;
				laserProps.Add(itm);
			}
			else
			{
				BulletNote itm = new BulletNote(m.z, 0, m.upperX, m.x, 99, 0, m.size, 1, false);
				itm.NextIndex = m.isLast ? -1 : 0;
				laserProps.Add(itm);
			}
		}

		scrollSpeeds.Add(new BpmChange(0, 100, 1));
		foreach (JPoint0238 m in load.speeds)
		{
			scrollSpeeds.Add(new BpmChange(m.z / 48f, m.x, 1));
		}
	}
}
