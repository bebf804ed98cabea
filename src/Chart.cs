/*
 * Builds a playable chart from a chart file. A loader parses the file, and the constructor then
 * takes the loader's lists and rewrites the timed elements in place: it turns positions into
 * seconds with ToSec over JusticeBpmChanges, divides X values by NoteWidthUnit, and applies play
 * options such as pitch, mirroring and randomisation. BPM changes and scroll speeds are merged
 * into one list, which replaces BpmChanges. The static helpers convert between beats and seconds
 * and between two beat scales. GetLaneX interpolates a lane's offset, so lane points must already
 * be processed when the constructor calls it for notes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCauseAttribute("Namespace: Obfuscator Free is used.")]
public class Chart
{
	public string FilePath;

	public Dictionary<string, string> Headers = new Dictionary<string, string>(); //Header

	public List<NoteState> Notes = new List<NoteState>(); //Notes
	public List<NoteSpec>[] Lanes = new List<NoteSpec>[15]; //Lanes
	public List<NoteSpec>[] LaneArts = new List<NoteSpec>[9]; //LaneArts
	public Color[] LaneColors = new Color[14]; //LaneColors
	public Color[] ArtColors = new Color[9]; //LaneArtColors
	public Color[] PaletteColors = new Color[5]; //LaneArt and LaneColor auto variation

	public List<NoteState> Puddings = new List<NoteState>(); //Puddings
	public List<NoteState> Flicks = new List<NoteState>(); //Flicks

	public List<BulletNote> Bullets = new List<BulletNote>(); //Bullets
	public List<BulletNote> Lasers = new List<BulletNote>(); //Lasers

	public List<NoteState> Warps = new List<NoteState>(); //Warp
	public List<NoteState> Shutters = new List<NoteState>(); //Shutters

	public List<BpmChange> BpmChanges = new List<BpmChange>(); //Bpm Changes
	public List<BpmChange> JusticeBpmChanges = new List<BpmChange>(); //JBpm Changes

	public List<BpmChange> ScrollSpeeds = new List<BpmChange>(); //Scroll Speeds
	/// <summary>
	/// After the constructor, BpmChanges refers to this same list. It stays empty unless both BPM
	/// changes and scroll speeds were loaded.
	/// </summary>
	public List<BpmChange> ResolvedBpmChanges = new List<BpmChange>(); //Merged BPM and Scroll Speeds

	public List<float> BarStartBeats = new List<float>(); //Bar Start Beat
	public List<float> ExtraBarLines = new List<float>(); //Extra Bar Lines

	public string AudioFilePath = "";

	public Chart(string path, PlayOptions options)
	{
		FilePath = path;
		var directoryName = new FileInfo(path).DirectoryName;
		var loader = new KNGKLoader();
		loader.DefaultLoader(path, options);

		NoteWidthUnit = 10f / KANGEKI.FIELD_GLOBAL_WIDTH * 4f;

		// The loader's collections are taken by reference, so the in-place edits below also change
		// the loader's lists and objects.
		Headers = loader.headerData;
		Difficulty = loader.difficulty;

		Notes = loader.noteProps;
		Lanes = loader.lanes;
		LaneArts = loader.laneArts;
		LaneColors = loader.laneColors;
		ArtColors = loader.artColors;

		Puddings = loader.puddingProps;
		Flicks = loader.flickProps;

		Bullets = loader.bulletProps;
		Lasers = loader.laserProps;

		Warps = loader.warpProps;
		Shutters = loader.shutterProps;

		BpmChanges = loader.bpmChanges;
		JusticeBpmChanges = loader.bpmJusticeChanges;
		BarStartBeats = loader.barStartBeats;
		ExtraBarLines = loader.extraBarLines;
		ScrollSpeeds = loader.scrollSpeeds;

		AudioOffset = loader.audioOffset;

		// At pitch 1.5, a 120 BPM change becomes 180 and an audio offset of 0.3 becomes 0.2. The
		// BpmChange objects are edited in place, so the merge below already sees the pitched
		// values.
		if (options.Pitch != 1f)
		{
			foreach (var change in BpmChanges) change.Bpm *= options.Pitch;
			foreach (var change in JusticeBpmChanges) change.Bpm *= options.Pitch;
			AudioOffset = loader.audioOffset / options.Pitch;
		}

		if (ScrollSpeeds.Any() && BpmChanges.Any())
		{
			List<BpmChange> points = new List<BpmChange>();
			foreach (var x in BpmChanges)
			{
				// When a BPM change and a scroll speed share a beat, the BPM entry is kept. Only
				// each point's beat is used; the values are looked up again in the loop below.
				if (!points.Any(z => z.Beat == x.Beat)) points.Add(x);
			}
			foreach (var s in ScrollSpeeds)
			{
				if (!points.Any(z => z.Beat == s.Beat)) points.Add(s);
			}

			var firstBpm = BpmChanges[0].Bpm; //Changed BPM at 0 beat.

			// Scroll speeds are scaled by 0.01, so 100 becomes 1.0. Beat 0 is added here, which is
			// why the loop skips points at beat 0.
			ResolvedBpmChanges.Add(new BpmChange(0.0f, firstBpm, ScrollSpeeds[0].Bpm * 0.01f)); //At 0 beat, use the first BPM and the first scroll speed.

			foreach (var r in points.OrderBy(z => z.Beat))
			{
				float bpm = 0;
				float multiplier = 0;
				if (r.Beat != 0)
				{
					// Example: BPM at 0:120 and 16:180 with scroll at 0:100 and 8:50 gives
					// (0,120,1), (8,120,0.5) and (16,180,0.5). If no scroll speed lies at or
					// before a point, the multiplier falls back to 1.
					bpm = BpmChanges.LastOrDefault(c => c.Beat <= r.Beat)?.Bpm ?? firstBpm;
					multiplier = ScrollSpeeds.LastOrDefault(s => s.Beat <= r.Beat)?.Bpm * 0.01f ?? 1;
					ResolvedBpmChanges.Add(new BpmChange(r.Beat, bpm, multiplier));
				}
			}
		}

		// After this, BpmChanges is the merged list. The conversions to seconds below use
		// JusticeBpmChanges instead.
		BpmChanges.Clear();
		BpmChanges = ResolvedBpmChanges;

		foreach (var r in Notes)
		{
			r.StartSec = ToSec(r.Position, JusticeBpmChanges);
			r.EndSec = ToSec(r.EndBeat, JusticeBpmChanges);
			r.RelativeX /= NoteWidthUnit;

			if (options.AllEx)
			{
				r.IsEx = true;
			}
			else if (options.AllNotEx)
			{
				r.IsEx = false;
			}

			if (options.Mirror)
			{
				// Only a note with exactly one neighbour flag set is changed, and flipping both
				// flags swaps its left and right. Notes with both flags or neither keep them.
				if (r.HasLeftNeighbour && !r.HasRightNeighbour || !r.HasLeftNeighbour && r.HasRightNeighbour)
				{
					r.HasLeftNeighbour = !r.HasLeftNeighbour;
					r.HasRightNeighbour = !r.HasRightNeighbour;
				}
			}

			if (options.RandomRotation) r.Rotation = UnityEngine.Random.Range(KANGEKI.RANDOM_MIN_ROTATION_NOTE, KANGEKI.RANDOM_MAX_ROTATION_NOTE);
			if (options.RandomScale) r.WidthScale = UnityEngine.Random.Range(KANGEKI.RANDOM_MIN_WIDTH_NOTE, KANGEKI.RANDOM_MAX_WIDTH_NOTE);
			if (options.RandomScale) r.HeightScale = UnityEngine.Random.Range(KANGEKI.RANDOM_MIN_HEIGHT_NOTE, KANGEKI.RANDOM_MAX_HEIGHT_NOTE);
		}

		foreach (var r in Warps)
		{
			r.StartSec = ToSec(r.Position, JusticeBpmChanges);
			r.EndSec = ToSec(r.EndBeat, JusticeBpmChanges);
		}

		foreach (var r in Shutters)
		{
			r.StartSec = ToSec(r.Position, JusticeBpmChanges);
			r.EndSec = ToSec(r.EndBeat, JusticeBpmChanges);
		}

		// Lane points are converted here, before the note loop at the end, because GetLaneX reads
		// their scaled and mirrored offsets.
		foreach (var r in Lanes)
		{
			foreach (var v in r)
			{
				v.Position /= 48;
				v.Offset /= NoteWidthUnit;
				v.RelativeX /= NoteWidthUnit;
				v.Sec = ToSec(v.Position, JusticeBpmChanges);
				v.IsHold = !v.IsHold;
				if (options.Mirror)
				{
					v.Offset *= -1;
					v.RelativeX *= -1;
				}
			}
		}

		foreach (var r in LaneArts)
		{
			foreach (var v in r)
			{
				v.Position /= 48;
				v.Offset /= NoteWidthUnit;
				v.Sec = ToSec(v.Position, JusticeBpmChanges);
				v.IsHold = !v.IsHold;
				if (options.Mirror)
				{
					v.Offset *= -1;
				}
			}
		}

		foreach (var r in Puddings)
		{
			r.Position /= 48;
			r.StartSec = ToSec(r.Position, JusticeBpmChanges);
			r.X /= NoteWidthUnit;
			r.UpperX /= NoteWidthUnit;
			// Speed and size are divided by 100, so a speed of 250 becomes 2.5. A size of 0 is
			// raised to the 0.01 minimum.
			r.Speed = Mathf.Clamp(r.Speed / 100, -100, 100);
			r.Size = Mathf.Clamp(r.Size / 100, 0.01f, 10);
			if (options.Mirror)
			{
				r.X *= -1;
				r.UpperX *= -1;
			}

			if (options.RandomScale) r.Size = UnityEngine.Random.Range(KANGEKI.RANDOM_MIN_SIZE_PUDDING, KANGEKI.RANDOM_MAX_SIZE_PUDDING);

			if (options.RandomPuddingType)
			{
				r.PuddingType = UnityEngine.Random.Range(Edit.BelongsCodes.BelongsPudding, Edit.BelongsCodes.BelongsClover);
				// The integer overload of Random.Range excludes its maximum, so Level is 1, 2 or
				// 3.
				r.Level = UnityEngine.Random.Range(1, 4); // do not let 0
			}
		}

		// This pass must run before the one below. It compares raw X values against a window
		// of 48 units. Each count includes the flick itself, so more than 1 means a neighbour
		// exists.
		foreach (var r in Flicks)
		{
			// Example: two flicks at the same position with X 100 and 130. For the one at 100, the
			// right window [100,148] holds both, giving true; its left window [52,100] holds only
			// itself, giving false.
			r.HasRightNeighbour = Flicks.Count(f => r.Position == f.Position && r.X <= f.X && f.X <= r.X + 48f) > 1;
			r.HasLeftNeighbour = Flicks.Count(f => r.Position == f.Position && r.X - 48f <= f.X && f.X <= r.X) > 1;
		}

		foreach (var r in Flicks)
		{
			r.Position /= 48;
			r.StartSec = ToSec(r.Position, JusticeBpmChanges);
			r.X /= NoteWidthUnit;
			if (options.AllEx)
			{
				r.IsEx = true;
			}
			else if (options.AllNotEx)
			{
				r.IsEx = false;
			}
		}

		foreach (var r in Bullets)
		{
			if (options.Mirror)
			{
				r.StartX *= -1;
				r.EndX *= -1;
			}

			if (options.AllHorming != 0)
			{
				// The value is set in the raw scale because HomingBeats is divided by 48 later in
				// this same pass. Bullets that already have a homing value keep it.
				if (r.HomingBeats == 0) r.HomingBeats = options.AllHorming * 48;
			}

			if (options.AllEx) r.IsEx = true;

			r.Beat /= 48;
			r.Time = ToSec(r.Beat, JusticeBpmChanges);
			r.StartX /= NoteWidthUnit;
			r.EndX /= NoteWidthUnit;
			r.Angle = Mathf.Clamp(r.Angle / 100, -100, 100);
			r.Size = Mathf.Clamp(r.Size / 100, 0.01f, 10);
			if (options.RandomScale) r.Size = UnityEngine.Random.Range(KANGEKI.RANDOM_MIN_SIZE_TAPIOCA, KANGEKI.RANDOM_MAX_SIZE_TAPIOCA);
			r.HomingBeats /= 48;
			r.Width /= NoteWidthUnit;
			r.SpeedRate = Mathf.Clamp(r.SpeedRate / 100, -100, 100);
			r.AccelRate = Mathf.Clamp(r.AccelRate / 100, -100, 100);
			r.AimBeats /= 48;
			r.WaitBeats /= 48;
			r.MoveStartBeat /= 48;
		}

		foreach (var r in Lasers)
		{
			r.Beat = r.Beat / 48;
			r.Time = ToSec(r.Beat, JusticeBpmChanges);
			r.StartX = r.StartX / NoteWidthUnit;
			r.EndX = r.EndX / NoteWidthUnit;
		}

		// Mirroring swaps the left and right lane kinds before the lookup. Each note then takes
		// its X from the mirrored lane, whose offsets were already negated above.
		for (int i = 0; i < Notes.Count; i++)
		{
			if (options.Mirror)
			{
				if (Notes[i].Kind == GameCtrl.LANE_LEFT)
				{
					Notes[i].Kind = GameCtrl.LANE_RIGHT;
				}
				else if (Notes[i].Kind == GameCtrl.LANE_RIGHT)
				{
					Notes[i].Kind = GameCtrl.LANE_LEFT;
				}
			}
			Notes[i].X = GetLaneX(Notes[i].Kind, Notes[i].Position);
		}

		AudioFilePath = GetAudioFilePath(directoryName);

		// IntroSeconds is the time of beat 4 on JusticeBpmChanges.
		IntroSeconds = ToSec(4.0f, JusticeBpmChanges);

		// The boss timing stays in beats in BossTimingBeat but is passed to BossInfo in seconds.
		// The boss level is held between 1 and 999.
		var num = ToSec(loader.bossTimingBeat, JusticeBpmChanges);

		BossTimingBeat = loader.bossTimingBeat;
		Boss = new BossInfo(loader.bossName, Mathf.Clamp(loader.bossLv, 1, 999), loader.bossAttr, num);

		BatStartCount = loader.batStartCounts;

		// Each of the five passes draws one colour. The first two go to the left and right lanes.
		// The other three each go to one group of lane indices spaced three apart and to one art
		// colour.
		if (options.RandomLaneColor)
		{
			for (int j = 0; j < 5; j++)
			{
				var color = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
				PaletteColors[j] = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);

				switch (j)
				{
					case 0:
						LaneColors[GameCtrl.LANE_LEFT] = color;
						break;
					case 1:
						LaneColors[GameCtrl.LANE_RIGHT] = color;
						break;
					case 2:
						LaneColors[1] = color;
						LaneColors[4] = color;
						LaneColors[7] = color;
						LaneColors[10] = color;
						LaneColors[13] = color;
						LaneColors[16] = color;
						LaneColors[19] = color;
						LaneColors[22] = color;

						ArtColors[0] = color;
						break;
					case 3:
						LaneColors[2] = color;
						LaneColors[5] = color;
						LaneColors[8] = color;
						LaneColors[11] = color;
						LaneColors[14] = color;
						LaneColors[17] = color;
						LaneColors[20] = color;
						LaneColors[23] = color;

						ArtColors[1] = color;
						break;
					case 4:
						LaneColors[3] = color;
						LaneColors[6] = color;
						LaneColors[9] = color;
						LaneColors[12] = color;
						LaneColors[15] = color;
						LaneColors[18] = color;
						LaneColors[21] = color;
						LaneColors[24] = color;

						ArtColors[2] = color;
						break;
				}
			}
		}
	}
	/// <summary>
	/// Shared by all charts, and the constructor assigns it again with the same expression. The
	/// loaded X values, offsets and widths are divided by it.
	/// </summary>
	public static float NoteWidthUnit = 10f / KANGEKI.FIELD_GLOBAL_WIDTH * 4f;

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public static float Beat2Sec(float beat, float bpm)
	{
		return beat / (bpm / 60);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public static float Sec2Beat(float sec, float bpm)
	{
		return sec * (bpm / 60);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public static float ToSec(float beat, List<BpmChange> bpmChanges)
	{
		float result = 0;
		int i = 0, n = bpmChanges.Count(x => x.Beat <= beat);
		for (; i < n - 1; i++)
		{
			result += Beat2Sec(bpmChanges[i + 1].Beat - bpmChanges[i].Beat, bpmChanges[i].Bpm);
		}
		result += Beat2Sec(beat - bpmChanges[i].Beat, bpmChanges[i].Bpm);
		return result;
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public static float ToBeat(float sec, List<BpmChange> bpmChanges)
	{
		float tempSec = 0;
		int i = 0, n = bpmChanges.Count;
		while (i < n - 1)
		{
			var lastTempSec = tempSec;
			if (bpmChanges[i].Scroll == 0)
			{
				tempSec += Beat2Sec(bpmChanges[i + 1].Beat - bpmChanges[i].Beat, bpmChanges[i].Bpm);
				i++;
				continue;
			}
			tempSec += Beat2Sec(bpmChanges[i + 1].Beat - bpmChanges[i].Beat, bpmChanges[i].Bpm);
			if (tempSec >= sec)
			{
				return bpmChanges[i].Beat + Sec2Beat(sec - lastTempSec, bpmChanges[i].Bpm);
			}
			i++;
		}
		return bpmChanges[n - 1].Beat + Sec2Beat(sec - tempSec, bpmChanges[n - 1].Bpm);
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public static float JBeatToPBeat(float beat, List<BpmChange> bpmChanges)
	{
		float tempPBeat = 0;
		int i = 0, n = bpmChanges.Count;
		for (; i < n - 1; i++)
		{
			var lastTempPBeat = tempPBeat;
			tempPBeat += (bpmChanges[i + 1].Beat - bpmChanges[i].Beat) * bpmChanges[i].Scroll;
			if (bpmChanges[i + 1].Beat >= beat)
			{
				return lastTempPBeat + (beat - bpmChanges[i].Beat) * bpmChanges[i].Scroll;
			}
		}
		return tempPBeat + (beat - bpmChanges[n - 1].Beat) * bpmChanges[i].Scroll;
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	public float GetLaneX(int lane, float beat)
	{
		NoteSpec prev, next;
		float ret = 0;
		if (Lanes[lane].Count <= 1) return 0;

		for (int i = 0; i < Lanes[lane].Count; i++)
		{
			if (Lanes[lane][i].Position == beat)
			{
				prev = Lanes[lane][i];
				ret = prev.Offset;
				break;
			}
			else if (i > 0 && Lanes[lane][i].Position > beat)
			{
				prev = Lanes[lane][i - 1];
				next = Lanes[lane][i];

				if (prev.Offset == next.Offset)
				{
					ret = Lanes[lane][i].Offset;
					break;
				}

				ret = Vector3.Lerp(new Vector3(prev.Offset, 0, 0), new Vector3(next.Offset, 0, 0), (beat - prev.Position) / (next.Position - prev.Position)).x;
				break;
			}
		}

		return ret;
	}

	[NotObfuscatedCauseAttribute("Because of the global Method obfuscation settings.")]
	private string GetAudioFilePath(string kngkPath)
	{
		var wavFiles = Directory.GetFiles(kngkPath, "*.wav");
		if (wavFiles.Any()) return wavFiles.First();

		var oggFiles = Directory.GetFiles(kngkPath, "*.ogg");
		if (oggFiles.Any()) return oggFiles.First();

		var mp3Files = Directory.GetFiles(kngkPath, "*.mp3");
		if (mp3Files.Any()) return mp3Files.First();

		return "";
	}


	public float AudioOffset;
	public float IntroSeconds;
	public float BossTimingBeat;
	public float BatStartCount;
	public int Difficulty;
	public BossInfo Boss;
}
