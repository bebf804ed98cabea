using UnityEngine;

/// <summary>
/// Tapioca bullet: flies in from its upper x at the far end of the field to its lower x at the
/// player line and, at its time, hurts the player standing under it, is grazed by one standing
/// close or is dodged.
/// </summary>
public class NoteCtrlBullet : NoteControllerBase
{
	[SerializeField]
	private SpriteRenderer noteImage;

	public BulletNote bulletProp;

	private Scorer scorer;

	private static float hitArea;

	private static float grazeArea;

	/// <summary>
	/// Where the player stood when the bullet stopped homing; the bullet lands that far off its
	/// own lower x.
	/// </summary>
	private float homingX;

	/// <summary>
	/// Reach of a bullet of Size 1, from the field width: within hitArea of its lower x the player
	/// is hit, within grazeArea grazed.
	/// </summary>
	public static void InitHitArea()
	{
		hitArea = GameCtrl.globalWidth * 0.04f;
		grazeArea = GameCtrl.globalWidth * 0.12f;
	}

	public override void Init(Scorer score)
	{
		scorer = score;
		isProcessed = false;
		isReleased = false;
		homingX = 0f;
		SetTransform();
	}

	public void InitSprite(Sprite sp, Color color)
	{
		noteImage.sprite = sp;
		noteImage.color = color;
	}

	public void Activate(bool b)
	{
		SetActive(b);
	}

	private void Update()
	{
		SetTransform();
		if (!isProcessed && bulletProp.Time <= GameCtrl.currentJusticeSec)
		{
			Judge();
			DestroyNote();
		}
	}

	/// <summary>
	/// Scrolls with the play beat at its own speed rate; x runs from the upper x at the far end of
	/// the field to the lower x at the player line. A homing bullet follows the player's x until
	/// HomingBeats before its beat, as the editor's prehoming preview shows it.
	/// </summary>
	private void SetTransform()
	{
		if (bulletProp.HomingBeats > 0 && GameCtrl.currentJusticeBeat < bulletProp.Beat - bulletProp.HomingBeats)
		{
			homingX = PlayerCtrl.playerX;
		}
		Vector3 localPosition = base.transform.localPosition;
		localPosition.z = (bulletProp.PositionBeat - GameCtrl.currentBeat) * GameCtrl.hiSpeed * bulletProp.SpeedRate + GameCtrl.fieldOffset;
		float far = Mathf.Clamp01((localPosition.z - GameCtrl.fieldOffset) / KANGEKI.FIELD_SPACE_MAXZ);
		localPosition.x = (bulletProp.EndX + homingX + (bulletProp.StartX - bulletProp.EndX) * far) * GameCtrl.currentFieldScaleX;
		base.transform.localPosition = localPosition;
	}

	/// <summary>
	/// A bullet skipped by a warp is not judged. The Invincible option and the time right after a
	/// hit turn a hit into a graze.
	/// </summary>
	private void Judge()
	{
		isProcessed = true;
		if (bulletProp.IsWarped)
		{
			return;
		}
		float distance = Mathf.Abs(PlayerCtrl.playerX - bulletProp.EndX - homingX);
		if (distance <= hitArea * bulletProp.Size && !GameCtrl.options.Invincible && !Scorer.IsInvincible())
		{
			scorer.OnDamage(bulletProp.SpriteLevel + 1);
		}
		else if (distance <= grazeArea * bulletProp.Size)
		{
			scorer.OnGraze(bulletProp.EndX + homingX);
		}
		else
		{
			scorer.OnDodge(bulletProp.EndX + homingX);
		}
	}

	public override void DestroyNote()
	{
		isReleased = true;
		base.gameObject.SetActive(false);
	}

	public override void Revive()
	{
		base.gameObject.SetActive(true);
		isProcessed = false;
		isReleased = false;
		homingX = 0f;
	}

	public override void InitPosition()
	{
		SetTransform();
	}
}
