/*
 * Drives one flick note each frame: Init places, scales and tilts it and shifts its arrows by the
 * fractional part of Position, then Update moves it along z with the beat and picks one of three
 * judging paths from the options. In normal play, JudgeFlickValue turns the accumulated horizontal
 * swipe from InputCtrl into grade flags, and Playing scores the best flag once that grade's time
 * arrives, then destroys the note. Kind 31 reads leftward (negative) swipes and Kind 32 rightward
 * ones, and its arrows scroll the same way, wrapping within a 2.5-wide span.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using UnityEngine;

public class NoteCtrlFlick : NoteControllerBase
{
	[SerializeField]
	private SpriteRenderer backSprite;

	[SerializeField]
	private Transform[] arrows;

	[SerializeField]
	private Transform macaron;

	private Transform noteTransform;

	/// <summary>
	/// Minimum swipe size for each grade in the note's direction, checked from largest to smallest.
	/// For example, a leftward total of 0.12 on Kind 31 passes Kangeki (0.1) but not Knockout
	/// (0.16). It is static, so a change affects every flick note.
	/// </summary>
	public static Dictionary<JudgeType, float> judgeValue = new Dictionary<JudgeType, float>
	{
		{ JudgeType.Knockout, 0.16f },
		{ JudgeType.Kangeki, 0.1f },
		{ JudgeType.Geki, 0.05f },
		{ JudgeType.Hit, 0.01f }
	};

	private Scorer scorer;
	private BombCtrl bombCtrl;
	/// <summary>
	/// Grade flags, cleared in Init and only ever set after that. More than one can be true at
	/// once; Playing checks them from the highest down, so the best grade wins.
	/// </summary>
	private bool knockoutFlicked;
	private bool kangekiFlicked;
	private bool gekiFlicked;
	private bool hitFlicked;

	/// <summary>
	/// Must run before Update, because it caches the transform and scorer that SetTransform and the
	/// scoring calls use. It also clears the flags and IsRemoved so the note starts unjudged.
	/// </summary>
	public override void Init(Scorer score)
	{
		this.noteTransform = base.transform;
		this.scorer = score;
		this.knockoutFlicked = false;
		this.kangekiFlicked = false;
		this.gekiFlicked = false;
		this.hitFlicked = false;
		base.noteProp.IsRemoved = false;
		// Replaces the field's default step with the shared flick speed.
		this.arrowSpeed = KANGEKI.FLICK_ANIMATE_SPEED;
		this.SetTransform();
		// Starting arrow shift in [0, 1). For example, Position 2.3 gives 0.3.
		float arrowOffset = Mathf.Repeat(base.noteProp.Position, 1f);
		// Kind 31 arrows start shifted left by the offset and Kind 32 arrows right; any other Kind
		// keeps its layout.
		if (base.noteProp.Kind == 31) {
			foreach (Transform arrow in this.arrows) {
				Vector3 localPosition = arrow.localPosition;
				localPosition.x -= arrowOffset;
				arrow.localPosition = localPosition;
			}
		} else if (base.noteProp.Kind == 32) {
			foreach (Transform arrow in this.arrows) {
				Vector3 localPosition = arrow.localPosition;
				localPosition.x += arrowOffset;
				arrow.localPosition = localPosition;
			}
		}
		if (base.noteProp.Rotation != 0f) {
			// Yaw by -Rotation and roll by an eighth of it. For example, Rotation 16 gives -16 and 2
			// degrees.
			this.noteTransform.Rotate(0f, -base.noteProp.Rotation, base.noteProp.Rotation / 8f);
		}
		this.noteTransform.localScale = new Vector3(KANGEKI.FLICK_WIDTH, 1f, KANGEKI.FLICK_HEIGHT);
		this.macaron.localScale = new Vector3(0.465f * KANGEKI.FLICK_MACARON_WIDTH, 0.4f * KANGEKI.FLICK_MACARON_HEIGHT, 1f);
	}
	
	/// <summary>
	/// SetTransform runs first so judging sees this frame's position. HideHud takes priority over
	/// AutoFlick: with both set, Simulate runs and AllPerfect is not called.
	/// </summary>
	private void Update()
	{
		this.SetTransform();
		if (GameCtrl.options.HideHud) {
			this.Simulate();
		} else if (GameCtrl.options.AutoFlick) {
			this.AllPerfect();
		} else {
			this.Playing();
		}
		// Only Kind 31 and 32 animate arrows; any other value leaves them still.
		if (base.noteProp.Kind == 31) {
			foreach (Transform tf in this.arrows) {
				this.SetLeftArrow(tf);
			}
			return;
		}
		if (base.noteProp.Kind == 32) {
			foreach (Transform tf2 in this.arrows) {
				this.SetRightArrow(tf2);
			}
		}
	}

	/// <summary>
	/// Steps an arrow left and wraps it. For example, with a speed of 0.02, x -1.24 becomes -1.26,
	/// which is below -1.25, so it wraps to 1.24.
	/// </summary>
	private float LeftArrowPosition(float x)
	{
		x -= this.arrowSpeed;
		if (x < -1.25f) {
			return x + 2.5f;
		}
		return x;
	}
	
	/// <summary>
	/// Mirror of LeftArrowPosition: with a speed of 0.02, x 1.24 becomes 1.26 and wraps to -1.24.
	/// </summary>
	private float RightArrowPosition(float x)
	{
		x += this.arrowSpeed;
		if (x > 1.25f) {
			return x - 2.5f;
		}
		return x;
	}
	
	public void SetBackSprite(Sprite sprite)
	{
		this.backSprite.sprite = sprite;
	}
	
	private void SetLeftArrow(Transform tf)
	{
		Vector3 localPosition = tf.localPosition;
		localPosition.x = this.LeftArrowPosition(localPosition.x);
		tf.localPosition = localPosition;
	}
	
	private void SetRightArrow(Transform tf)
	{
		Vector3 localPosition = tf.localPosition;
		localPosition.x = this.RightArrowPosition(localPosition.x);
		tf.localPosition = localPosition;
	}
	
	private void SetTransform()
	{
		// z is fieldOffset exactly at beat StartPlayBeat. For example, StartPlayBeat 10, beat 8,
		// hiSpeed 3, extraSpeed 1 and offset 0 give z = 6.
		this.noteTransform.localPosition = new Vector3(base.noteProp.X, KANGEKI.FLICK_Y, (base.noteProp.StartPlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed * this.extraSpeed + GameCtrl.fieldOffset);
	}

	/// <summary>
	/// Auto play gives Kangeki rather than Knockout once StartSec is reached. The IsRemoved check
	/// keeps a note already marked removed from scoring.
	/// </summary>
	private void AllPerfect()
	{
		if (!base.noteProp.IsRemoved && base.noteProp.StartSec <= GameCtrl.currentJusticeSec) {
			this.scorer.OnHit(JudgeType.Kangeki, this.noteTransform.position, base.noteProp.Kind, base.noteProp.IsEx, base.noteProp.Track, base.noteProp.Rotation, 0f);
			this.DestroyNote();
		}
	}

	/// <summary>
	/// Lower grades wait longer before scoring, so a swipe that keeps growing can still reach a
	/// higher grade. Knockout scores at StartSec, Kangeki after the Knockout width, and so on. With no
	/// grade at all, the note misses after the Flick width.
	/// </summary>
	private void Playing()
	{
		if (this.knockoutFlicked) {
			if (base.noteProp.StartSec <= GameCtrl.currentJusticeSec) {
				this.scorer.OnHit(JudgeType.Knockout, this.noteTransform.position, base.noteProp.Kind, base.noteProp.IsEx, base.noteProp.Track, base.noteProp.Rotation, 0f);
				this.DestroyNote();
			}
		} else if (this.kangekiFlicked) {
			// For example, with StartSec 10 and a Knockout width of 0.05, a Kangeki swipe scores
			// at 10.05.
			if (base.noteProp.StartSec + Judger.JudgeWidth[JudgeType.Knockout] <= GameCtrl.currentJusticeSec) {
				this.scorer.OnHit(JudgeType.Kangeki, this.noteTransform.position, base.noteProp.Kind, base.noteProp.IsEx, base.noteProp.Track, base.noteProp.Rotation, 0f);
				this.DestroyNote();
			}
		} else if (this.gekiFlicked) {
			if (base.noteProp.StartSec + Judger.JudgeWidth[JudgeType.Kangeki] <= GameCtrl.currentJusticeSec) {
				this.scorer.OnHit(JudgeType.Geki, this.noteTransform.position, base.noteProp.Kind, base.noteProp.IsEx, base.noteProp.Track, base.noteProp.Rotation, 0f);
				this.DestroyNote();
			}
		} else if (this.hitFlicked) {
			if (base.noteProp.StartSec + Judger.JudgeWidth[JudgeType.Geki] <= GameCtrl.currentJusticeSec) {
				this.scorer.OnHit(JudgeType.Hit, this.noteTransform.position, base.noteProp.Kind, base.noteProp.IsEx, base.noteProp.Track, base.noteProp.Rotation, 0f);
				this.DestroyNote();
			}
		} else if (base.noteProp.StartSec + Judger.JudgeWidth[JudgeType.Flick] <= GameCtrl.currentJusticeSec) {
			this.scorer.OnHit(JudgeType.Miss, this.noteTransform.position, base.noteProp.Kind, base.noteProp.IsEx, base.noteProp.Track, base.noteProp.Rotation, 0f);
			this.DestroyNote();
		}
		// Swipes are read from the Flick width before StartSec. This also runs on the frame the note
		// scores.
		if (base.noteProp.StartSec - Judger.JudgeWidth[JudgeType.Flick] <= GameCtrl.currentJusticeSec) {
			this.JudgeFlickValue();
		}
	}

	/// <summary>
	/// Sets at most one flag per call, choosing the highest grade the current total reaches, and
	/// does nothing once Knockout is set. For example, on Kind 32 a totalRight of 0.07 sets
	/// gekiFlicked, and a later frame at 0.2 sets knockoutFlicked.
	/// </summary>
	private void JudgeFlickValue()
	{
		if (this.knockoutFlicked) {
			return;
		}
		if (base.noteProp.Kind == 31) {
			// When IsEx is set, any swipe of the opposite sign counts as Knockout.
			if (base.noteProp.IsEx && InputCtrl.totalLeft > 0f) {
				this.knockoutFlicked = true;
				return;
			}
			if (InputCtrl.totalLeft < -NoteCtrlFlick.judgeValue[JudgeType.Knockout]) {
				this.knockoutFlicked = true;
				return;
			}
			if (InputCtrl.totalLeft < -NoteCtrlFlick.judgeValue[JudgeType.Kangeki]) {
				this.kangekiFlicked = true;
				return;
			}
			if (InputCtrl.totalLeft < -NoteCtrlFlick.judgeValue[JudgeType.Geki]) {
				this.gekiFlicked = true;
				return;
			}
			if (InputCtrl.totalLeft < -NoteCtrlFlick.judgeValue[JudgeType.Hit]) {
				this.hitFlicked = true;
				return;
			}
		} else if (base.noteProp.Kind == 32) {
			// Mirror of Kind 31, using totalRight and positive thresholds; with IsEx set, any
			// negative swipe counts.
			if (base.noteProp.IsEx && InputCtrl.totalRight < 0f) {
				this.knockoutFlicked = true;
				return;
			}
			if (InputCtrl.totalRight > NoteCtrlFlick.judgeValue[JudgeType.Knockout]) {
				this.knockoutFlicked = true;
				return;
			}
			if (InputCtrl.totalRight > NoteCtrlFlick.judgeValue[JudgeType.Kangeki]) {
				this.kangekiFlicked = true;
				return;
			}
			if (InputCtrl.totalRight > NoteCtrlFlick.judgeValue[JudgeType.Geki]) {
				this.gekiFlicked = true;
				return;
			}
			if (InputCtrl.totalRight > NoteCtrlFlick.judgeValue[JudgeType.Hit]) {
				this.hitFlicked = true;
			}
		}
	}

	/// <summary>
	/// Unlike Playing, this ignores the swipe flags and grades by timing alone, scoring as soon as
	/// it is called.
	/// </summary>
	public override void Hit()
	{
		JudgeType type;
		// IsEx notes always score Knockout. Others are graded by their absolute time offset from
		// StartSec.
		if (base.noteProp.IsEx) {
			type = JudgeType.Knockout;
		} else {
			type = Judger.GetJudgeType(Math.Abs(base.noteProp.StartSec - GameCtrl.currentJusticeSec));
		}
		this.scorer.OnHit(type, this.noteTransform.position, base.noteProp.Kind, base.noteProp.IsEx, base.noteProp.Track, base.noteProp.Rotation, 0f);
		this.DestroyNote();
	}
	/// <summary>
	/// Distance each arrow moves per frame in local units.
	/// </summary>
	private float arrowSpeed = 0.02f;

	/// <summary>
	/// Scales this note's approach speed in SetTransform on top of GameCtrl.hiSpeed.
	/// </summary>
	public float extraSpeed = 1f;
}
