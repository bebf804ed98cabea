/*
 * Controls one macaron note. Each frame it places the note on its lane and then runs one of three
 * paths: Simulate when the HUD is hidden, automatic Kangeki for auto-played notes, or a miss check
 * otherwise. Hit scores the player's timing.
 */
using UnityEngine;

public class NoteCtrlSingle : NoteControllerBase
{
	private Transform myTransform;

	public LaneCtrl parentLane;

	public float extraSpeed = 1f;

	private Scorer mScore;

	private bool isSideNote;

	/// <summary>
	/// Overwritten in Init, so the initial true applies only before Init runs.
	/// </summary>
	private bool dummy = true;

	private float shift;

	public override void Init(Scorer score)
	{
		myTransform = base.transform;
		noteProp.IsRemoved = false;
		mScore = score;
		InitPosition();
		myTransform.localScale = new Vector3(noteProp.WidthScale * KANGEKI.MACARON_WIDTH * GameCtrl.realMacaronWidthRate, noteProp.HeightScale * KANGEKI.MACARON_HEIGHT * GameCtrl.realMacaronHeightRate, 1f);
		if (noteProp.HasLeftNeighbour && !noteProp.HasRightNeighbour)
		{
			// With a neighbour on the left only, the note shifts right by 0.4 of its extra width.
			// For example, WidthScale 2 shifts it by 0.4*MACARON_WIDTH. A right-only neighbour
			// mirrors this, and having both or none leaves the shift at 0.
			shift = KANGEKI.MACARON_WIDTH * (noteProp.WidthScale - 1f) * 0.4f;
		}
		if (noteProp.HasRightNeighbour && !noteProp.HasLeftNeighbour)
		{
			shift = KANGEKI.MACARON_WIDTH * (noteProp.WidthScale - 1f) * -0.4f;
		}
		if (noteProp.Kind == GameCtrl.LANE_LEFT || noteProp.Kind == GameCtrl.LANE_RIGHT)
		{
			isSideNote = true;
		}
		else
		{
			isSideNote = false;
		}
		// Dummy notes, centre notes under AutoMacaron or side notes under AutoSide, are scored as Kangeki
		// automatically at their timing.
		if (GameCtrl.options.AutoMacaron && !isSideNote)
		{
			dummy = true;
		}
		else if (GameCtrl.options.AutoSide && isSideNote)
		{
			dummy = true;
		}
		else
		{
			dummy = false;
		}
	}

	private void Update()
	{
		SetTransform();
		if (GameCtrl.options.HideHud)
		{
			Simulate();
		}
		else if (dummy)
		{
			AllPerfect();
		}
		else
		{
			Playing();
		}
	}

	private void SetTransform()
	{
		Vector3 localPosition = default(Vector3);
		localPosition.x = noteProp.X + parentLane.currentRelativeX + shift;
		// The field scale applies after the lane offset and shift, so it stretches all three.
		localPosition.x *= GameCtrl.currentFieldScaleX;
		localPosition.y = KANGEKI.MACARON_Y;
		// Depth comes from seconds when scroll speed is ignored, from the justice beat when BPM is
		// ignored, or else from play beats times extraSpeed.
		if (noteProp.IgnoreScrollSpeed)
		{
			localPosition.z = (noteProp.StartSec - GameCtrl.currentJusticeSec) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
		}
		else if (noteProp.IgnoreBpm)
		{
			localPosition.z = (noteProp.Position - GameCtrl.currentJusticeBeat) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
		}
		else
		{
			localPosition.z = (noteProp.StartPlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed * extraSpeed + GameCtrl.fieldOffset;
		}
		myTransform.localPosition = localPosition;
	}

	private void AllPerfect()
	{
		if (!noteProp.IsWarped && !noteProp.IsRemoved && noteProp.StartSec < GameCtrl.currentJusticeSec)
		{
			if (GameCtrl.options.ColorfulMacaron)
			{
				mScore.SetBombColor(noteProp.Kind, noteProp.Note.colorDefault);
			}
			mScore.OnHit(JudgeType.Kangeki, myTransform.position, noteProp.Kind, noteProp.IsEx, noteProp.Track, 0f, 0f);
			DestroyNote();
		}
	}

	private void Playing()
	{
		// A miss fires once the note has passed its start time by more than the Hit judge width.
		if (!noteProp.IsWarped && !noteProp.IsRemoved && noteProp.StartSec - GameCtrl.currentJusticeSec < -Judger.JudgeWidth[JudgeType.Hit])
		{
			mScore.OnHit(JudgeType.Miss, myTransform.position, noteProp.Kind, noteProp.IsEx, noteProp.Track, 0f, 0f);
			DestroyNote();
		}
	}

	public override void Hit()
	{
		// A positive offset means late. For example, with a justice time of 10.05, a judge offset
		// of 0 and StartSec 10, the offset is 0.05, and it is judged on its absolute value.
		float time_offset = GameCtrl.currentJusticeSec + GameCtrl.judgeOffset - noteProp.StartSec;
		JudgeType judgeType;
		if (noteProp.IsEx)
		{
			// Ex notes always judge as Knockout, whatever the timing.
			judgeType = JudgeType.Knockout;
		}
		else
		{
			judgeType = Judger.GetJudgeType(Mathf.Abs(time_offset));
		}
		mScore.UpdateJudgeSlider(time_offset);
		mScore.AggregateJudgeTime(time_offset);
		if (GameCtrl.options.ColorfulMacaron)
		{
			mScore.SetBombColor(noteProp.Kind, noteProp.Note.colorDefault);
		}
		mScore.OnHit(judgeType, myTransform.position, noteProp.Kind, noteProp.IsEx, noteProp.Track, 0f, time_offset);
		DestroyNote();
	}
}
