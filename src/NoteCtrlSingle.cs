using UnityEngine;

/// <summary>
/// Tap note on a lane, judged on timing unless replaying or made a dummy by the options.
/// </summary>
public class NoteCtrlSingle : NoteControllerBase
{
	private Transform myTransform;

	public LaneCtrl parentLane;

	public float extraSpeed = 1f;

	private Scorer mScore;

	private bool isSideNote;

	private bool dummy = true;

	private float shift;

	public override void Init(Scorer score)
	{
		myTransform = base.transform;
		noteProp.judged = false;
		mScore = score;
		InitPosition();
		myTransform.localScale = new Vector3(noteProp.width * KANGEKI.MACARON_WIDTH * GameCtrl.realMacaronWidthRate, noteProp.height * KANGEKI.MACARON_HEIGHT * GameCtrl.realMacaronHeightRate, 1f);
		// Only one of the shift flags set moves the note; both or neither leaves shift at zero.
		if (noteProp.rightShift && !noteProp.leftShift)
		{
			shift = KANGEKI.MACARON_WIDTH * (noteProp.width - 1f) * 0.4f;
		}
		if (noteProp.leftShift && !noteProp.rightShift)
		{
			shift = KANGEKI.MACARON_WIDTH * (noteProp.width - 1f) * -0.4f;
		}
		if (noteProp.type == GameCtrl.LANE_LEFT || noteProp.type == GameCtrl.LANE_RIGHT)
		{
			isSideNote = true;
		}
		else
		{
			isSideNote = false;
		}
		// Dummy notes, centre notes under butw or side notes under sidew, are scored as Kangeki
		// automatically at their timing.
		if (GameCtrl.options.butw && !isSideNote)
		{
			dummy = true;
		}
		else if (GameCtrl.options.sidew && isSideNote)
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
		if (GameCtrl.options.replay)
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
		localPosition.x = noteProp.n + parentLane.currentRelativeX + shift;
		localPosition.x *= GameCtrl.currentFieldScaleX;
		localPosition.y = KANGEKI.MACARON_Y;
		// Z comes from seconds, judged beats, or scroll beats in that priority; only the
		// scroll-beat form applies extraSpeed.
		if (noteProp.timingIsSec)
		{
			localPosition.z = (noteProp.timing - GameCtrl.currentJusticeSec) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
		}
		else if (noteProp.timingIsBeat)
		{
			localPosition.z = (noteProp.timingbeat - GameCtrl.currentJusticeBeat) * GameCtrl.hiSpeed + GameCtrl.fieldOffset;
		}
		else
		{
			localPosition.z = (noteProp.scrollbeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed * extraSpeed + GameCtrl.fieldOffset;
		}
		myTransform.localPosition = localPosition;
	}

	private void AllPerfect()
	{
		if (!noteProp.auto && !noteProp.judged && noteProp.timing < GameCtrl.currentJusticeSec)
		{
			if (GameCtrl.options.BombColorChangeValue)
			{
				mScore.SetBombColor(noteProp.type, noteProp.firstColor.colorDefault);
			}
			mScore.OnHit(JudgeType.Kangeki, myTransform.position, noteProp.type, noteProp.shortnote, noteProp.isSpecial, 0f, 0f);
			DestroyNote();
		}
	}

	private void Playing()
	{
		// A note not hit within the Hit judge width after its timing counts as Miss.
		if (!noteProp.auto && !noteProp.judged && noteProp.timing - GameCtrl.currentJusticeSec < -Judger.JudgeWidth[JudgeType.Hit])
		{
			mScore.OnHit(JudgeType.Miss, myTransform.position, noteProp.type, noteProp.shortnote, noteProp.isSpecial, 0f, 0f);
			DestroyNote();
		}
	}

	public override void Hit()
	{
		// Positive offsets are late, negative early, after adding judgeOffset.
		float time_offset = GameCtrl.currentJusticeSec + GameCtrl.judgeOffset - noteProp.timing;
		JudgeType judgeType;
		// Short notes always receive KoK regardless of offset, but the offset is still recorded.
		if (noteProp.shortnote)
		{
			judgeType = JudgeType.KoK;
		}
		else
		{
			judgeType = Judger.GetJudgeType(Mathf.Abs(time_offset));
		}
		mScore.UpdateJudgeSlider(time_offset);
		mScore.AggregateJudgeTime(time_offset);
		if (GameCtrl.options.BombColorChangeValue)
		{
			mScore.SetBombColor(noteProp.type, noteProp.firstColor.colorDefault);
		}
		mScore.OnHit(judgeType, myTransform.position, noteProp.type, noteProp.shortnote, noteProp.isSpecial, 0f, time_offset);
		DestroyNote();
	}
}
