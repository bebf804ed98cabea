/*
 * Runs one held note on a lane. It builds the trail meshes that join the note's path points, and
 * each frame it places the head, the tail and the trail container. It scores the head, the
 * half-beat ticks and the tail, and it sets how the trail looks. Init must run first: it caches
 * transforms, stores the scorer, works out tick times, builds meshes and places the note. Each
 * frame Update positions the note and scores it by one of three paths (simulated, automatic or
 * live input), then LateUpdate steps the trail's look from the hold state. DestroyNote tears the
 * meshes down and Revive rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NoteCtrlLong : NoteControllerBase
{
	public override void Init(Scorer score)
	{
		// Clears the removed and judged flags so that Update and LateUpdate act on the note again
		// and the head can be scored.
		noteProp.IsShown = false;
		noteProp.IsRemoved = false;
		isProcessed = false;
		hitted = false;
		trailMode = NoteTrailCtrl.TrailMode.Default;
		// Caches the three transforms that SetTransform writes to every frame.
		beginTransform = objBegin.transform;
		trailsTransform = objTrails.transform;
		endTransform = objEnd.transform;
		// The scorer must be stored before SetSecTrailJudges runs, because that method calls it.
		scorer = score;
		// Head and tail share one scale. Width grows with WidthScale and height with HeightScale,
		// both times the field's current size rates.
		beginTransform.localScale = new Vector3(noteProp.WidthScale * KANGEKI.MACARON_WIDTH * GameCtrl.realMacaronWidthRate, noteProp.HeightScale * KANGEKI.MACARON_HEIGHT * GameCtrl.realMacaronHeightRate, 1f);
		endTransform.localScale = new Vector3(noteProp.WidthScale * KANGEKI.MACARON_WIDTH * GameCtrl.realMacaronWidthRate, noteProp.HeightScale * KANGEKI.MACARON_HEIGHT * GameCtrl.realMacaronHeightRate, 1f);
		// Shifts a wide note sideways by 0.4 of its extra width. For WidthScale 2 that is 0.4 ×
		// MACARON_WIDTH; for WidthScale 1 the shift is zero.
		if (noteProp.HasLeftNeighbour && !noteProp.HasRightNeighbour)
		{
			offsetX = KANGEKI.MACARON_WIDTH * (noteProp.WidthScale - 1f) * 0.4f;
		}
		if (noteProp.HasRightNeighbour && !noteProp.HasLeftNeighbour)
		{
			offsetX = KANGEKI.MACARON_WIDTH * (noteProp.WidthScale - 1f) * -0.4f;
		}
		// Side lanes are the two lanes given by LANE_LEFT and LANE_RIGHT. This flag picks which
		// auto option applies and is passed to lane x lookups and to each trail controller.
		if (noteProp.Kind == GameCtrl.LANE_LEFT || noteProp.Kind == GameCtrl.LANE_RIGHT)
		{
			isSideLane = true;
		}
		else
		{
			isSideLane = false;
		}
		// Auto play is chosen by lane group: AutoMacaron covers the non-side lanes and AutoSide
		// covers the side lanes. For example, a side-lane note with only AutoMacaron on is played
		// live.
		if (GameCtrl.options.AutoMacaron && !isSideLane)
		{
			isAutoPlay = true;
		}
		else if (GameCtrl.options.AutoSide && isSideLane)
		{
			isAutoPlay = true;
		}
		else
		{
			isAutoPlay = false;
		}
		// Order matters here. Tick times are worked out before the meshes are built. SetTransform
		// reads trailProps and parentLane, so both must be assigned before Init.
		SetSecTrailJudges();
		RailRenderer();
		base.transform.localPosition = Vector3.zero;
		SetTransform();
	}

	[SerializeField]
	private GameObject starBomb;

	[SerializeField]
	private GameObject objBegin;

	[SerializeField]
	private GameObject objTrails;

	[SerializeField]
	private GameObject objEnd;

	[SerializeField]
	private GameObject prefabTrail;

	[SerializeField]
	private GameObject prefabCorner9;

	[SerializeField]
	private GameObject prefabTrailHorizontal;

	/// <summary>
	/// Holds one object per path segment, in path order, so index i is the segment from
	/// trailProps[i] to trailProps[i + 1]. Corner objects are not listed here; they are children of
	/// these objects.
	/// </summary>
	private List<GameObject> trailObjects = new List<GameObject>();

	/// <summary>
	/// Holds the controllers of segments and corners together. MakeCorner adds a segment's corners
	/// before the segment itself is added, so these indexes do not line up with trailObjects.
	/// </summary>
	private List<NoteTrailCtrl> trailCtrls = new List<NoteTrailCtrl>();

	private Transform beginTransform;

	private Transform trailsTransform;

	private Transform endTransform;

	public Color trailColor;

	private Scorer scorer;

	private BombCtrl beginBomb;

	private BombCtrl endBomb;

	private List<BombCtrl> trailBombs;

	public LaneCtrl parentLane;

	/// <summary>
	/// Tick times in justice seconds, in the order of their beats. judgedTrailCount indexes the
	/// next tick to score, and Revive resets it to zero.
	/// </summary>
	private List<float> trailJudgeSecs;

	public int judgeCount;

	private int judgedTrailCount;

	/// <summary>
	/// Path points of the trail. SetTransform reads the first and last, so the list needs at least
	/// one point. RailRenderer builds one segment per consecutive pair.
	/// </summary>
	public List<Placement> trailProps;

	private float offsetX;

	private Vector3 beginPosition;

	private Vector3 endPosition;

	private bool isSideLane;

	private bool isAutoPlay = true;

	/// <summary>
	/// Set after a horizontal segment is built and cleared by the next sloped one, which then
	/// starts one corner depth further along. It carries over between TrailMesh calls, so segments
	/// must be built in path order.
	/// </summary>
	private bool cornerShifted;

	/// <summary>
	/// Seconds the button has been up since it was last held; it is zero while held. Both ticks and
	/// the tail are graded on this value.
	/// </summary>
	private float releaseTime;

	/// <summary>
	/// Thickness in z of a horizontal bar and its corners. It is negated when the bar runs
	/// backward.
	/// </summary>
	private static float cornerDepth = 0.24f;

	private NoteTrailCtrl.TrailMode trailMode;

	private void Update()
	{
		if (!noteProp.IsRemoved)
		{
			// Positions are updated before judging, so the hit calls use this frame's
			// beginPosition and endPosition.
			SetTransform();
			// HideHud takes priority over auto play: with both on, Simulate scores the note.
			if (GameCtrl.options.HideHud)
			{
				Simulate();
			}
			else if (isAutoPlay)
			{
				AllPerfect();
			}
			else
			{
				Playing();
			}
		}
	}

	private void LateUpdate()
	{
		if (noteProp.IsRemoved)
		{
			return;
		}
		// Auto play counts as always holding, so the trail turns to Blink once the head time has
		// passed.
		if (isAutoPlay)
		{
			TrailStatCtrl(true);
			return;
		}
		bool holding = InputCtrl.HoldButton(noteProp.Kind);
		TrailStatCtrl(holding);
	}

	public override void SetActive(bool b)
	{
		base.gameObject.SetActive(b);
		noteProp.IsShown = b;
		// A note shown while the field is going out is drawn black at once, together with its
		// trails.
		if (b && GameCtrl.fieldOuting)
		{
			noteProp.Note.SetBlackColor();
			TrailBlack();
		}
	}

	private void SetTransform()
	{
		// Before the head is judged, its x is the first path point; after that, it follows the
		// lane's current x. The tail adds the note's RelativeX, but the head does not.
		beginPosition.x = (isProcessed ? GameCtrl.GetLaneCurrentX(noteProp.Kind, isSideLane) : trailProps[0].X) + parentLane.currentRelativeX + offsetX;
		beginPosition.x *= GameCtrl.currentFieldScaleX;
		beginPosition.y = KANGEKI.MACARON_Y;
		endPosition.x = trailProps[trailProps.Count - 1].X + noteProp.RelativeX + parentLane.currentRelativeX + offsetX;
		endPosition.x *= GameCtrl.currentFieldScaleX;
		endPosition.y = KANGEKI.MACARON_Y;
		Vector3 localPosition;
		localPosition.x = parentLane.currentRelativeX + offsetX;
		localPosition.x *= GameCtrl.currentFieldScaleX;
		localPosition.y = KANGEKI.MACARON_Y - 0.01f;
		// Each z is the distance still to travel times hiSpeed, plus fieldOffset, so a point due
		// now sits at fieldOffset. Example: StartPlayBeat 10, currentBeat 8, hiSpeed 3 and
		// fieldOffset 1 give z 7. The branches differ only in timeline: justice seconds, justice
		// beats or play beats.
		if (noteProp.IgnoreScrollSpeed)
		{
			beginPosition.z = (noteProp.StartSec - GameCtrl.currentJusticeSec) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
			endPosition.z = (noteProp.EndSec - GameCtrl.currentJusticeSec) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
			localPosition.z = (noteProp.StartSec - GameCtrl.currentJusticeSec) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
		}
		else if (noteProp.IgnoreBpm)
		{
			beginPosition.z = (noteProp.Position - GameCtrl.currentJusticeBeat) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
			endPosition.z = (noteProp.EndBeat - GameCtrl.currentJusticeBeat) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
			localPosition.z = (noteProp.Position - GameCtrl.currentJusticeBeat) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
		}
		else
		{
			beginPosition.z = (noteProp.StartPlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
			endPosition.z = (noteProp.EndPlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
			localPosition.z = (noteProp.StartPlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
		}
		// Once judged, the head is pinned at fieldOffset while the tail keeps approaching.
		beginPosition.z = isProcessed ? GameCtrl.fieldOffset : beginPosition.z;
		beginTransform.localPosition = beginPosition;
		endTransform.localPosition = endPosition;
		// The trail container sits at the head's unpinned start depth, 0.01 below the note height.
		// Segment meshes are placed inside it relative to trailProps[0].
		trailsTransform.localPosition = localPosition;
	}

	/// <summary>
	/// Scores every part Kangeki on time. The head, tick and tail checks run in that order within
	/// one frame, so the head and tail can fire on the same frame. At most one tick is scored per
	/// frame.
	/// </summary>
	private void AllPerfect()
	{
		if (!isProcessed && noteProp.StartSec <= GameCtrl.currentJusticeSec)
		{
			// With ColorfulMacaron on, the bomb is tinted with the note's default colour before
			// each hit.
			if (GameCtrl.options.ColorfulMacaron)
			{
				scorer.SetBombColor(noteProp.Kind, noteProp.Note.colorDefault);
			}
			scorer.OnHit(JudgeType.Kangeki, beginPosition, noteProp.Kind, noteProp.IsEx, noteProp.Track, 0f, 0f);
			foreach (NoteTrailCtrl item in trailCtrls)
			{
				item.SetBlink();
			}
			isProcessed = true;
		}
		// Checking judgeCount > judgedTrailCount keeps the index into trailJudgeSecs in range.
		if (isProcessed && judgeCount > 0 && judgeCount > judgedTrailCount && trailJudgeSecs[judgedTrailCount] <= GameCtrl.currentJusticeSec)
		{
			if (GameCtrl.options.ColorfulMacaron)
			{
				scorer.SetBombColor(noteProp.Kind, noteProp.Note.colorDefault);
			}
			scorer.OnHit(JudgeType.Kangeki, beginPosition, noteProp.Kind, false, NoteKind.Trail, 0f, 0f);
			judgedTrailCount++;
		}
		if (isProcessed && noteProp.EndSec <= GameCtrl.currentJusticeSec)
		{
			if (GameCtrl.options.ColorfulMacaron)
			{
				scorer.SetBombColor(noteProp.Kind, noteProp.Note.colorDefault);
			}
			scorer.OnHit(JudgeType.Kangeki, endPosition, noteProp.Kind, false, NoteKind.HoldEnd, 0f, 0f);
			// DestroyNote sets IsRemoved, so Update stops calling this method.
			DestroyNote();
		}
	}

	public override void Simulate()
	{
		// SimulatedOffset delays the simulated head hit past StartSec.
		if (!isProcessed && noteProp.StartSec + noteProp.SimulatedOffset <= GameCtrl.currentJusticeSec)
		{
			scorer.OnHit(JudgeType.Kangeki, beginPosition, noteProp.Kind, noteProp.IsEx, noteProp.Track, 0f, 0f);
			foreach (NoteTrailCtrl item in trailCtrls)
			{
				item.SetBlinking(true);
			}
			isProcessed = true;
		}
		// Unlike AllPerfect, ticks here score Knockout while the head and tail score Kangeki, and
		// nothing is tinted.
		if (isProcessed && judgeCount > 0 && judgeCount > judgedTrailCount && trailJudgeSecs[judgedTrailCount] <= GameCtrl.currentJusticeSec)
		{
			scorer.OnHit(JudgeType.Knockout, beginPosition, noteProp.Kind, false, NoteKind.Trail, 0f, 0f);
			judgedTrailCount++;
		}
		if (isProcessed && noteProp.EndSec <= GameCtrl.currentJusticeSec)
		{
			scorer.OnHit(JudgeType.Kangeki, endPosition, noteProp.Kind, false, NoteKind.HoldEnd, 0f, 0f);
			DestroyNote();
		}
	}

	public override void Hit()
	{
		JudgeType judgeType;
		// When IsEx is set the head always scores KoK, whatever the timing.
		if (noteProp.IsEx)
		{
			judgeType = JudgeType.Knockout;
		}
		else
		{
			judgeType = Judger.GetJudgeType(Mathf.Abs(GameCtrl.currentJusticeSec + GameCtrl.judgeOffset - noteProp.StartSec));
		}
		scorer.OnHit(judgeType, beginPosition, noteProp.Kind, noteProp.IsEx, noteProp.Track, 0f, 0f);
		// The timing is signed: now plus judgeOffset minus StartSec. A press 0.02 s late gives
		// 0.02 and an early press gives a negative value. The grade above uses the absolute value.
		float timing = GameCtrl.currentJusticeSec + GameCtrl.judgeOffset - noteProp.StartSec;
		scorer.UpdateJudgeSlider(timing);
		scorer.AggregateJudgeTime(timing);
		foreach (NoteTrailCtrl item in trailCtrls.Where((NoteTrailCtrl t) => t != null))
		{
			item.SetBlinking(true);
		}
		// isProcessed pins the head at fieldOffset in SetTransform and opens the tick and tail
		// paths in AllPerfect and Simulate. hitted stops Playing from scoring a head miss.
		isProcessed = true;
		hitted = true;
	}

	private void Playing()
	{
		bool holding = InputCtrl.HoldButton(noteProp.Kind);
		// releaseTime grows only while the button is up and snaps back to zero on the first held
		// frame. Example: three released frames of 1/60 s give 0.05.
		if (holding && releaseTime != 0f)
		{
			releaseTime = 0f;
		}
		else if (!holding)
		{
			releaseTime += Time.deltaTime;
		}
		// The tail is checked first. Once EndSec has passed the note is destroyed, so no later tick
		// or head miss is scored.
		if (noteProp.EndSec <= GameCtrl.currentJusticeSec)
		{
			// The widths are tried from Knockout to Hit, and the first width that holds
			// releaseTime sets the grade.
			if (releaseTime <= Judger.JudgeWidth[JudgeType.Knockout])
			{
				scorer.OnHit(JudgeType.Knockout, endPosition, noteProp.Kind, false, NoteKind.HoldEnd, 0f, 0f);
			}
			else if (releaseTime <= Judger.JudgeWidth[JudgeType.Kangeki])
			{
				scorer.OnHit(JudgeType.Kangeki, endPosition, noteProp.Kind, false, NoteKind.HoldEnd, 0f, 0f);
			}
			else if (releaseTime <= Judger.JudgeWidth[JudgeType.Geki])
			{
				scorer.OnHit(JudgeType.Geki, endPosition, noteProp.Kind, false, NoteKind.HoldEnd, 0f, 0f);
			}
			else if (releaseTime <= Judger.JudgeWidth[JudgeType.Hit])
			{
				scorer.OnHit(JudgeType.Hit, endPosition, noteProp.Kind, false, NoteKind.HoldEnd, 0f, 0f);
			}
			else
			{
				scorer.OnHit(JudgeType.Miss, endPosition, noteProp.Kind, false, NoteKind.HoldEnd, 0f, 0f);
				// Only a missed tail calls HoldEnd on the scorer.
				scorer.HoldEnd(noteProp.Kind);
			}
			DestroyNote();
		}
		else if (!hitted && !noteProp.IsWarped && !noteProp.IsRemoved && noteProp.StartSec - GameCtrl.currentJusticeSec < -Judger.JudgeWidth[JudgeType.Hit])
		{
			scorer.OnHit(JudgeType.Miss, beginPosition, noteProp.Kind, noteProp.IsEx, noteProp.Track, 0f, 0f);
			hitted = true;
		}
		else if (0 < judgeCount && judgedTrailCount < judgeCount && trailJudgeSecs[judgedTrailCount] <= GameCtrl.currentJusticeSec)
		{
			if (releaseTime <= Judger.JudgeWidth[JudgeType.Knockout])
			{
				scorer.OnHit(JudgeType.Knockout, beginPosition, noteProp.Kind, false, NoteKind.Trail, 0f, 0f);
			}
			else if (releaseTime <= Judger.JudgeWidth[JudgeType.Kangeki])
			{
				scorer.OnHit(JudgeType.Kangeki, beginPosition, noteProp.Kind, false, NoteKind.Trail, 0f, 0f);
			}
			else if (releaseTime <= Judger.JudgeWidth[JudgeType.Geki])
			{
				scorer.OnHit(JudgeType.Geki, beginPosition, noteProp.Kind, false, NoteKind.Trail, 0f, 0f);
			}
			else if (releaseTime <= Judger.JudgeWidth[JudgeType.Hit])
			{
				scorer.OnHit(JudgeType.Hit, beginPosition, noteProp.Kind, false, NoteKind.Trail, 0f, 0f);
			}
			else
			{
				scorer.OnHit(JudgeType.Miss, beginPosition, noteProp.Kind, false, NoteKind.Trail, 0f, 0f);
			}
			judgedTrailCount++;
		}
	}

	private void TrailStatCtrl(bool holding)
	{
		// Moves the trail between four looks. Any state but Black turns Black when the field goes
		// out, and Black leaves only when the field comes back in. Half returns to Blink on a
		// press, and Blink turns Half on release. Only Blink calls StatUpdate each frame.
		NoteTrailCtrl.TrailMode mode = trailMode;
		switch (mode)
		{
		case NoteTrailCtrl.TrailMode.Default:
			if (GameCtrl.fieldOut)
			{
				TrailBlack();
			}
			else if (noteProp.StartSec <= GameCtrl.currentJusticeSec)
			{
				if (holding)
				{
					TrailBlink();
				}
				else
				{
					TrailHalf();
				}
			}
			break;
		case NoteTrailCtrl.TrailMode.Black:
			if (GameCtrl.fieldIn)
			{
				// When the field comes back in, the look is chosen again as from Default, or set
				// to Default before StartSec.
				if (noteProp.StartSec <= GameCtrl.currentJusticeSec)
				{
					if (holding)
					{
						TrailBlink();
					}
					else
					{
						TrailHalf();
					}
				}
				else
				{
					TrailDefault();
				}
			}
			break;
		case NoteTrailCtrl.TrailMode.Half:
			if (GameCtrl.fieldOut)
			{
				TrailBlack();
			}
			else if (InputCtrl.PushButton(noteProp.Kind))
			{
				TrailBlink();
			}
			break;
		case NoteTrailCtrl.TrailMode.Blink:
			if (GameCtrl.fieldOut)
			{
				TrailBlack();
			}
			else if (InputCtrl.UpButton(noteProp.Kind) && !holding)
			{
				TrailHalf();
			}
			foreach (NoteTrailCtrl item in from t in trailCtrls
				where t != null
				select t)
			{
				item.StatUpdate();
			}
			break;
		}
	}

	private void TrailDefault()
	{
		// Each Trail* method records the mode for TrailStatCtrl and then applies it to each live
		// controller. Unity's null check skips controllers whose objects were destroyed.
		trailMode = NoteTrailCtrl.TrailMode.Default;
		foreach (NoteTrailCtrl item in trailCtrls.Where((NoteTrailCtrl t) => t != null))
		{
			item.SetDefault();
		}
	}

	private void TrailBlack()
	{
		trailMode = NoteTrailCtrl.TrailMode.Black;
		foreach (NoteTrailCtrl item in trailCtrls.Where((NoteTrailCtrl t) => t != null))
		{
			item.SetBlack();
		}
	}

	private void TrailHalf()
	{
		trailMode = NoteTrailCtrl.TrailMode.Half;
		foreach (NoteTrailCtrl item in trailCtrls.Where((NoteTrailCtrl t) => t != null))
		{
			item.SetHalf();
		}
	}

	private void TrailBlink()
	{
		trailMode = NoteTrailCtrl.TrailMode.Blink;
		foreach (NoteTrailCtrl item in trailCtrls.Where((NoteTrailCtrl t) => t != null))
		{
			item.SetBlink();
		}
	}

	public override void DestroyNote()
	{
		// IsRemoved is set first so that Update and LateUpdate stop at once. Destroying a segment
		// also removes its corners, which are its children. Clearing both lists lets RailRenderer
		// rebuild from index zero.
		noteProp.IsRemoved = true;
		foreach (GameObject item in trailObjects.Where((GameObject t) => t != null))
		{
			UnityEngine.Object.Destroy(item);
		}
		trailObjects.Clear();
		trailCtrls.Clear();
		SetActive(false);
	}

	public override void Revive()
	{
		SetActive(true);
		noteProp.IsRemoved = false;
		// Judging progress restarts, but the tick times and combo counts from SetSecTrailJudges
		// are kept. RailRenderer rebuilds the meshes that DestroyNote removed.
		isProcessed = false;
		hitted = false;
		judgedTrailCount = 0;
		base.transform.localPosition = Vector3.zero;
		trailsTransform.localPosition = Vector3.zero;
		RailRenderer();
	}

	private void RailRenderer()
	{
		int count = trailProps.Count;
		// Builds one segment per consecutive pair: 3 points give segment 0–1 with beyond 2, and
		// segment 1–2 with no beyond. Fewer than two points build nothing. beyond lets TrailMesh
		// tell which way a horizontal segment turns next.
		for (int i = 0; i < count - 1; i++)
		{
			Placement beyond = null;
			if (i < count - 2)
			{
				beyond = trailProps[i + 2];
			}
			trailObjects.Add(TrailMesh(trailProps[i], trailProps[i + 1], beyond));
			// trailObjects[i] relies on the list being empty when the loop starts. trailCtrls
			// cannot be indexed this way because MakeCorner has already added corner controllers
			// to it.
			trailCtrls.Add(trailObjects[i].GetComponent<NoteTrailCtrl>());
		}
		TrailInit();
	}

	public void TrailInit()
	{
		// Starts every controller, corners included.
		foreach (NoteTrailCtrl item in trailCtrls)
		{
			item.TrailStart();
		}
	}

	private void TrailHalf(bool b)
	{
		foreach (NoteTrailCtrl item in trailCtrls.Where((NoteTrailCtrl t) => t != null))
		{
			item.SetHalf(b);
		}
		// isProcessed is set to the opposite of b, so turning half on marks the head unjudged and
		// SetTransform stops pinning it.
		isProcessed = !b;
	}

	/// <summary>
	/// Ticks fall every half beat after Position. Ticks inside a warp zone are skipped. A tick
	/// landing exactly on EndBeat is left to the tail but still counts in ComboCount. Example: Position
	/// 4, EndBeat 5 gives a tick at 4.5 and a tick exactly at 5, so judgeCount is 1 and ComboCount is 3.
	/// </summary>
	private void SetSecTrailJudges()
	{
		trailJudgeSecs = new List<float>();
		trailBombs = new List<BombCtrl>();
		scorer.GetBombColor(noteProp.Kind, false);
		bool endsOnJudge = false;
		float beat = 0f;
		int index = 0;
		// If EndBeat is zero or less the loop never runs and there are no ticks.
		while (beat < noteProp.EndBeat)
		{
			// beat steps through Position + 0.5, Position + 1 and so on. index counts every step,
			// whether it is skipped or not.
			beat = noteProp.Position + 0.5f * (float)index + 0.5f;
			index++;
			if (GameCtrl.IsWarpZone(beat))
			{
				continue;
			}
			if (beat == noteProp.EndBeat)
			{
				endsOnJudge = true;
				continue;
			}
			// Ticks are stored as justice seconds so they compare directly with currentJusticeSec.
			trailJudgeSecs.Add(Chart.ToSec(beat, GameCtrl.beatmap.JusticeBpmChanges));
			// BossComboCount counts the tick, head and tail judgements that fall at or after the boss entry
			// beat.
			if (beat >= GameCtrl.enterBossBeat)
			{
				noteProp.BossComboCount++;
			}
		}
		judgeCount = trailJudgeSecs.Count();
		if (noteProp.Position >= GameCtrl.enterBossBeat)
		{
			noteProp.BossComboCount++;
		}
		if (noteProp.EndBeat >= GameCtrl.enterBossBeat)
		{
			noteProp.BossComboCount++;
		}
		noteProp.ComboCount = judgeCount + 1;
		if (endsOnJudge)
		{
			noteProp.ComboCount++;
		}
	}

	private GameObject TrailMesh(Placement begin, Placement end, Placement beyond)
	{
		float width = KANGEKI.TRAIL_WIDTH;
		float beginZ = 0f;
		// Each mesh is built in the segment's own space: begin sits at z 0 and end at (end.Y -
		// begin.Y) × hiSpeed. Example: begin.Y 2, end.Y 3 and hiSpeed 4 give endZ 4.
		float endZ = (end.Y - begin.Y) * GameCtrl.hiSpeed;
		float height = 0f;
		bool isHorizontal = endZ == beginZ;
		bool isReverse = endZ < beginZ;
		// A horizontal segment takes its direction from the next point. If beyond lies behind it,
		// the bar and corners are built backward. Example: Y values 2, 2, 1 with hiSpeed 3 give (1
		// - 2) × 3 = -3, which is below endZ 0, so isReverse is true.
		if (isHorizontal && beyond != null && !isReverse)
		{
			isReverse = (beyond.Y - begin.Y) * GameCtrl.hiSpeed < endZ;
		}
		float depth = cornerDepth;
		if (isReverse)
		{
			depth = -1f * cornerDepth;
		}
		// When the next point is flagged and either end of this segment is flagged, the start
		// moves back by one corner depth.
		if (beyond != null && beyond.Flag && (begin.Flag || end.Flag))
		{
			beginZ -= depth;
		}
		List<Vector3> trailVertices;
		List<Vector3> beginCornerVertices;
		List<Vector3> endCornerVertices;
		GameObject beginCorner = null;
		GameObject endCorner = null;
		if (isHorizontal)
		{
			if (begin.X < end.X)
			{
				// The bar runs between the inner edges of the two corners, and each corner spans
				// width on either side of its point. Both branches list the bar's vertices from
				// lower x to higher x.
				trailVertices = new List<Vector3>
				{
					new Vector3(begin.X + width, height, beginZ),
					new Vector3(begin.X + width, height, beginZ + depth),
					new Vector3(end.X - width, height, beginZ + depth),
					new Vector3(end.X - width, height, beginZ)
				};
				if (isReverse)
				{
					// Backward corners list the same spatial corners in the same order as forward
					// ones. Only the z values swap, because depth is negative, so
					// KANGEKI.TRIANGLES faces the same way.
					beginCornerVertices = new List<Vector3>
					{
						new Vector3(begin.X - width, height, beginZ + depth),
						new Vector3(begin.X - width, height, beginZ),
						new Vector3(begin.X + width, height, beginZ),
						new Vector3(begin.X + width, height, beginZ + depth)
					};
					endCornerVertices = new List<Vector3>
					{
						new Vector3(end.X - width, height, beginZ + depth),
						new Vector3(end.X - width, height, beginZ),
						new Vector3(end.X + width, height, beginZ),
						new Vector3(end.X + width, height, beginZ + depth)
					};
					// The code passed to MakeCorner only picks the UV set. begin.Flag swaps which
					// code the begin corner gets.
					beginCorner = MakeCorner(begin.Flag ? 256 : 658, beginCornerVertices, begin, end, isReverse);
					endCorner = MakeCorner(254, endCornerVertices, begin, end, begin.Flag ? (!isReverse) : isReverse);
				}
				else
				{
					beginCornerVertices = new List<Vector3>
					{
						new Vector3(begin.X - width, height, beginZ),
						new Vector3(begin.X - width, height, beginZ + depth),
						new Vector3(begin.X + width, height, beginZ + depth),
						new Vector3(begin.X + width, height, beginZ)
					};
					endCornerVertices = new List<Vector3>
					{
						new Vector3(end.X - width, height, beginZ),
						new Vector3(end.X - width, height, beginZ + depth),
						new Vector3(end.X + width, height, beginZ + depth),
						new Vector3(end.X + width, height, beginZ)
					};
					beginCorner = MakeCorner(begin.Flag ? 658 : 256, beginCornerVertices, begin, end, begin.Flag ? (!isReverse) : isReverse);
					endCorner = MakeCorner(458, endCornerVertices, begin, end, begin.Flag ? (!isReverse) : isReverse);
				}
				cornerShifted = true;
			}
			else
			{
				trailVertices = new List<Vector3>
				{
					new Vector3(end.X + width, height, beginZ),
					new Vector3(end.X + width, height, beginZ + depth),
					new Vector3(begin.X - width, height, beginZ + depth),
					new Vector3(begin.X - width, height, beginZ)
				};
				if (isReverse)
				{
					beginCornerVertices = new List<Vector3>
					{
						new Vector3(begin.X - width, height, beginZ + depth),
						new Vector3(begin.X - width, height, beginZ),
						new Vector3(begin.X + width, height, beginZ),
						new Vector3(begin.X + width, height, beginZ + depth)
					};
					endCornerVertices = new List<Vector3>
					{
						new Vector3(end.X - width, height, beginZ + depth),
						new Vector3(end.X - width, height, beginZ),
						new Vector3(end.X + width, height, beginZ),
						new Vector3(end.X + width, height, beginZ + depth)
					};
					beginCorner = MakeCorner(begin.Flag ? 254 : 458, beginCornerVertices, begin, end, begin.Flag ? (!isReverse) : isReverse);
					endCorner = MakeCorner(256, endCornerVertices, begin, end, begin.Flag ? (!isReverse) : isReverse);
				}
				else
				{
					beginCornerVertices = new List<Vector3>
					{
						new Vector3(begin.X - width, height, beginZ),
						new Vector3(begin.X - width, height, beginZ + depth),
						new Vector3(begin.X + width, height, beginZ + depth),
						new Vector3(begin.X + width, height, beginZ)
					};
					endCornerVertices = new List<Vector3>
					{
						new Vector3(end.X - width, height, beginZ),
						new Vector3(end.X - width, height, beginZ + depth),
						new Vector3(end.X + width, height, beginZ + depth),
						new Vector3(end.X + width, height, beginZ)
					};
					beginCorner = MakeCorner(begin.Flag ? 458 : 254, beginCornerVertices, begin, end, begin.Flag ? (!isReverse) : isReverse);
					endCorner = MakeCorner(658, endCornerVertices, begin, end, begin.Flag ? (!isReverse) : isReverse);
				}
				cornerShifted = true;
			}
		}
		else if (isReverse)
		{
			if (cornerShifted)
			{
				// After a horizontal bar, a sloped segment starts one corner depth further on,
				// past the bar's thickness.
				beginZ += depth;
				cornerShifted = false;
			}
			// End comes first here so the quad lists lower z first, which matches the vertex
			// pattern of the forward case.
			trailVertices = new List<Vector3>
			{
				new Vector3(end.X - width, height, endZ),
				new Vector3(begin.X - width, height, beginZ),
				new Vector3(begin.X + width, height, beginZ),
				new Vector3(end.X + width, height, endZ)
			};
		}
		else
		{
			if (cornerShifted)
			{
				beginZ += depth;
				cornerShifted = false;
			}
			trailVertices = new List<Vector3>
			{
				new Vector3(begin.X - width, height, beginZ),
				new Vector3(end.X - width, height, endZ),
				new Vector3(end.X + width, height, endZ),
				new Vector3(begin.X + width, height, beginZ)
			};
		}
		GameObject trailObject = UnityEngine.Object.Instantiate(prefabTrail);
		trailObject.layer = 9;
		Mesh mesh = trailObject.GetComponent<MeshFilter>().mesh;
		trailObject.GetComponent<MeshRenderer>().sortingLayerName = "NoteLongTrail";
		mesh.SetVertices(trailVertices);
		// A backward horizontal bar keeps its forward vertex order while its z runs the other way,
		// so it takes TRIANGLES_BACK2 instead of TRIANGLES.
		if (isHorizontal & isReverse)
		{
			mesh.SetTriangles(KANGEKI.TRIANGLES_BACK2, 0);
		}
		else
		{
			mesh.SetTriangles(KANGEKI.TRIANGLES, 0);
		}
		mesh.SetUVs(0, isHorizontal ? KANGEKI.UV_HORIZONTAL : KANGEKI.UV_DEFAULT);
		mesh.RecalculateNormals();
		NoteTrailCtrl noteTrailCtrl = trailObject.AddComponent<NoteTrailCtrl>();
		noteTrailCtrl.beginTrailProp = begin;
		noteTrailCtrl.endTrailProp = end;
		noteTrailCtrl.offColor = trailColor;
		// halfColor halves each channel, and onColor adds 0.5 to each channel, capped at 1.
		// Example: trailColor (0.6, 0.2, 0) gives half (0.3, 0.1, 0) and on (1, 0.7, 0.5).
		noteTrailCtrl.halfColor = new Color(trailColor.r / 2f, trailColor.g / 2f, trailColor.b / 2f);
		noteTrailCtrl.renderY = GameCtrl.GetLaneRenderY(noteProp.Kind, begin.Index);
		noteTrailCtrl.onColor = new Color(Mathf.Min(trailColor.r + 0.5f, 1f), Mathf.Min(trailColor.g + 0.5f, 1f), Mathf.Min(trailColor.b + 0.5f, 1f));
		noteTrailCtrl.parentLane = parentLane;
		noteTrailCtrl.relX = noteProp.RelativeX;
		noteTrailCtrl.isReverse = isReverse;
		noteTrailCtrl.isSideLane = isSideLane;
		// Each segment gets its own NoteState running from begin.Scale to end.Scale. Its start and
		// end seconds are derived through the justice BPM changes.
		NoteState trailState = new NoteState(begin.Scale, end.Scale, noteProp.Kind, noteProp.Track, false);
		trailState.StartSec = Chart.ToSec(trailState.Position, GameCtrl.beatmap.JusticeBpmChanges);
		trailState.EndSec = Chart.ToSec(trailState.EndBeat, GameCtrl.beatmap.JusticeBpmChanges);
		noteTrailCtrl.noteProp = trailState;
		if (beginCorner != null)
		{
			// Corners are parented under the segment so they move with it and are destroyed with
			// it.
			beginCorner.transform.parent = trailObject.transform;
		}
		if (endCorner != null)
		{
			endCorner.transform.parent = trailObject.transform;
		}
		// The offset is set before parenting. SetParent with worldPositionStays false keeps it as
		// a local offset inside the trail container, so the segment starts (begin.Y -
		// trailProps[0].Y) × hiSpeed past the head.
		trailObject.transform.localPosition = new Vector3(0f, 0f, ((isReverse && isHorizontal) ? end.Y : begin.Y) - trailProps[0].Y) * GameCtrl.hiSpeed;
		trailObject.transform.SetParent(objTrails.transform, false);
		return trailObject;
	}

	private GameObject MakeCorner(int direction, List<Vector3> vers, Placement begin, Placement end, bool reverse)
	{
		GameObject cornerObject = UnityEngine.Object.Instantiate(prefabCorner9);
		cornerObject.layer = 9;
		Mesh mesh = cornerObject.GetComponent<MeshFilter>().mesh;
		cornerObject.GetComponent<MeshRenderer>().sortingLayerName = "NoteLongTrail";
		mesh.SetVertices(vers);
		mesh.SetTriangles(KANGEKI.TRIANGLES, 0);
		List<Vector2> uvs;
		// Codes 458, 254 and 658 pick the mirrored, right and left UVs. Any other code, such as
		// 256, gets the default UVs.
		if (direction == 458)
		{
			uvs = KANGEKI.UV_MIRROR;
		}
		else if (direction == 254)
		{
			uvs = KANGEKI.UV_RIGHT;
		}
		else if (direction == 658)
		{
			uvs = KANGEKI.UV_LEFT;
		}
		else
		{
			uvs = KANGEKI.UV_DEFAULT;
		}
		mesh.SetUVs(0, uvs);
		mesh.RecalculateNormals();
		NoteTrailCtrl noteTrailCtrl = cornerObject.AddComponent<NoteTrailCtrl>();
		noteTrailCtrl.beginTrailProp = begin;
		noteTrailCtrl.endTrailProp = end;
		noteTrailCtrl.offColor = trailColor;
		noteTrailCtrl.renderY = GameCtrl.GetLaneRenderY(noteProp.Kind, begin.Index);
		noteTrailCtrl.onColor = new Color(Mathf.Min(trailColor.r + 0.5f, 1f), Mathf.Min(trailColor.g + 0.5f, 1f), Mathf.Min(trailColor.b + 0.5f, 1f));
		noteTrailCtrl.parentLane = parentLane;
		noteTrailCtrl.relX = noteProp.RelativeX;
		noteTrailCtrl.isReverse = reverse;
		noteTrailCtrl.isSideLane = isSideLane;
		noteTrailCtrl.isCorner = true;
		noteTrailCtrl.direction = direction;
		NoteState cornerState = new NoteState(begin.Scale, end.Scale, noteProp.Kind, noteProp.Track, false);
		cornerState.StartSec = Chart.ToSec(cornerState.Position, GameCtrl.beatmap.JusticeBpmChanges);
		cornerState.EndSec = Chart.ToSec(cornerState.EndBeat, GameCtrl.beatmap.JusticeBpmChanges);
		noteTrailCtrl.noteProp = cornerState;
		// The corner's controller joins trailCtrls so it follows every look change. The corner
		// object is not added to trailObjects; it is removed through its parent segment.
		trailCtrls.Add(noteTrailCtrl);
		return cornerObject;
	}
}
