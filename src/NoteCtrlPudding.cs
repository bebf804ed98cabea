/*
 * Drives one pudding note on the field. Each frame it pulses its scale, sets z from the beat
 * distance, and either follows the player in x or keeps its lane position. The attract flag gets
 * set automatically, or in manual play when the player is within attractArea during the window. An
 * attracted note scores once its start time is reached, and a note left unattracted past the
 * window counts as lost. CancelAttract clears the flag and the timer, so attraction starts over.
 */
using UnityEngine;

public class NoteCtrlPudding : NoteControllerBase
{
	/// <summary>
	/// Shared pulse scale for every pudding on a whole beat, written through SetCurrentScale.
	/// </summary>
	public static float currentScale = 1f;

	[SerializeField]
	private SpriteRenderer noteImage;

	private Transform myTransform;

	private Scorer mScore;

	private BombCtrl mBombCtrl;

	private int goodCount;

	private float _time;

	/// <summary>
	/// Half-width of the manual pickup zone around the player. It stays 0 until InitAttractArea
	/// runs, and until then only an exact x match attracts.
	/// </summary>
	public static float attractArea;

	public bool attract;

	public float onbeat;

	public static void InitAttractArea()
	{
		attractArea = GameCtrl.globalWidth * 0.25f;
	}

	public override void Init(Scorer score)
	{
		// Caches the transform before SetTransform, which reads it.
		myTransform = base.transform;
		mScore = score;
		noteProp.IsRemoved = false;
		SetTransform();
		Transform transform = myTransform.Find("Pudding");
		transform.transform.localScale = new Vector3(0.4f * KANGEKI.PUDDING_BASESIZE * noteProp.Size, 0.4f * KANGEKI.PUDDING_BASESIZE * noteProp.Size, 1f);
		if (noteProp.Rotation != 0f)
		{
			transform.transform.Rotate(0f, 0f, noteProp.Rotation);
		}
		// Fractional part of the beat, e.g. Position 3.25 gives 0.25; zero means the note sits
		// on a whole beat.
		onbeat = noteProp.Position - Mathf.Floor(noteProp.Position);
		Debug.Log($"onbeat[{onbeat}]");
	}

	public void InitSprite(Sprite sp, Color color)
	{
		noteImage.sprite = sp;
	}

	private void Update()
	{
		// Removed notes do no further work.
		if (noteProp.IsRemoved)
		{
			return;
		}
		Hearting();
		// Movement toward the player starts half an attract period before StartSec, while the flag
		// itself can be set a full period before.
		if (attract && noteProp.StartSec - KANGEKI.PUDDING_ATTRACT_TIME / 2f <= GameCtrl.currentJusticeSec)
		{
			_time += Time.deltaTime;
			Attracting();
		}
		else
		{
			// Without attraction the note keeps its lane position and only scrolls.
			SetTransform();
		}
		if (!noteProp.IsWarped)
		{
			if (attract)
			{
				AllPerfect();
			}
			else if (GameCtrl.options.AutoPudding)
			{
				AutoJudgeAttract();
			}
			else
			{
				ManualJudgeAttract();
			}
		}
	}

	public static void SetCurrentScale(float value)
	{
		currentScale = value;
	}

	private void Hearting()
	{
		// Off-beat notes get their own point on the pudding curve, keyed by the fractional beat,
		// so they pulse out of step with whole-beat notes.
		if (onbeat == 0f || !KANGEKI.PUDDING_ANIMATION_OFFSET)
		{
			myTransform.localScale = Vector3.one * currentScale * noteProp.Size;
		}
		else
		{
			myTransform.localScale = Vector3.one * GameCtrl.CurrentPuddingCurveValue(onbeat) * noteProp.Size;
		}
	}

	private void SetTransform()
	{
		// X blends from X+UpperX at z >= FIELD_SPACE_MAXZ down to X at z = 0, using last frame's
		// world z. For example, at z = MAXZ/2 the x is X + UpperX/2.
		myTransform.localPosition = new Vector3(noteProp.X + noteProp.UpperX - noteProp.UpperX * Mathf.Max(0f, (KANGEKI.FIELD_SPACE_MAXZ - myTransform.position.z) / KANGEKI.FIELD_SPACE_MAXZ), KANGEKI.PUDDING_Y, (noteProp.StartPlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed * noteProp.Speed + GameCtrl.fieldOffset);
	}

	private void Attracting()
	{
		try
		{
			Vector3 localPosition = myTransform.localPosition;
			// Each frame x closes a fraction _time/(2*PUDDING_ATTRACT_TIME) of the remaining gap
			// to the player. When _time is half the attract time, it closes a quarter. The result
			// is clamped to ±99999.
			myTransform.localPosition = new Vector3(Mathf.Clamp((PlayerCtrl.GetPlayerX() - localPosition.x) * (_time / KANGEKI.PUDDING_ATTRACT_TIME / 2f) + localPosition.x, -99999f, 99999f), KANGEKI.PUDDING_Y, (noteProp.StartPlayBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed * noteProp.Speed + GameCtrl.fieldOffset);
		}
		catch
		{
			// If the player lookup throws, the note is parked at the local origin rather than
			// failing the frame.
			myTransform.localPosition = Vector3.zero;
		}
	}

	private void AllPerfect()
	{
		if (!noteProp.IsRemoved && !noteProp.IsWarped && noteProp.StartSec <= GameCtrl.currentJusticeSec)
		{
			// Collection is scored at the note's world position once start time is reached.
			mScore.GetPudding(myTransform.position, noteProp.X, noteProp.Level, noteProp.PuddingType);
			DestroyNote();
		}
	}

	private void AutoJudgeAttract()
	{
		if (noteProp.StartSec - KANGEKI.PUDDING_ATTRACT_TIME <= GameCtrl.currentJusticeSec)
		{
			attract = true;
		}
	}

	private void ManualJudgeAttract()
	{
		// Manual pickup needs both the window to be open and the note's lane x to be within
		// attractArea of the player. The player's x is read directly here, while Attracting reads
		// it through GetPlayerX.
		if (noteProp.StartSec - KANGEKI.PUDDING_ATTRACT_TIME <= GameCtrl.currentJusticeSec && Mathf.Abs(noteProp.X - PlayerCtrl.playerX) <= attractArea)
		{
			attract = true;
		}
		else if (noteProp.StartSec + KANGEKI.PUDDING_ATTRACT_TIME <= GameCtrl.currentJusticeSec)
		{
			mScore.LossPudding();
			DestroyNote();
		}
	}

	public override void CancelAttract()
	{
		attract = false;
		// Resetting the timer makes any later attraction begin its slide from zero again.
		_time = 0f;
	}

	public override bool IsAttracting()
	{
		return attract;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (!GameCtrl.options.AutoPudding)
		{
			_ = noteProp.StartSec - 0.1f;
			_ = GameCtrl.currentJusticeSec;
		}
	}
}
