/// <summary>
/// One tapioca bullet, or one point of a laser. The loader fills it in chart units (ticks, percent
/// values, x in ticks); Chart then converts beats by 48, rates by 100 and x values by
/// NoteWidthUnit. A laser point's Next values are the start values of the point after it.
/// </summary>
public class BulletNote
{
	/// <summary>
	/// Chart position: ticks from the loader, beats after Chart.
	/// </summary>
	public float Beat;

	/// <summary>
	/// Justice seconds of Beat.
	/// </summary>
	public float Time;

	/// <summary>
	/// Justice seconds at which a laser segment ends.
	/// </summary>
	public float NextTime;

	/// <summary>
	/// Upper x, where the bullet or beam starts.
	/// </summary>
	public float StartX;

	/// <summary>
	/// Lower x, where the bullet or beam meets the player.
	/// </summary>
	public float EndX;

	public float Size;

	public float Angle;

	public float HomingBeats;

	/// <summary>
	/// How far the upper x moves (ExtraUpperX).
	/// </summary>
	public float Width;

	public int SpriteLevel;

	public int SpriteKind;

	public float SpeedRate;

	/// <summary>
	/// Speed change (ExtraSpeed).
	/// </summary>
	public float AccelRate;

	/// <summary>
	/// Beats over which the upper x moves.
	/// </summary>
	public float AimBeats;

	/// <summary>
	/// Beats after Beat at which the speed change begins.
	/// </summary>
	public float WaitBeats;

	/// <summary>
	/// Beats after Beat at which the upper x starts to move.
	/// </summary>
	public float MoveStartBeat;

	public float Power;

	/// <summary>
	/// Play (scroll) beat of Beat.
	/// </summary>
	public float PositionBeat;

	public float NextStartX;

	public float NextEndX;

	public float NextSize;

	public bool IsEx;

	/// <summary>
	/// -1 on the last point of a laser, 0 on the others.
	/// </summary>
	public int NextIndex;

	public float WarpId;

	public bool IsWarped;

	public BulletNote(float z, float speed, float upperX, float x, int type, int horming, float size, int lv, bool ex)
	{
		Beat = z;
		SpeedRate = speed;
		StartX = upperX;
		EndX = x;
		SpriteKind = type;
		HomingBeats = horming;
		Size = size;
		SpriteLevel = lv;
		IsEx = ex;
		Power = 1f;
	}

	/// <summary>
	/// Shifts the whole bullet sideways by a number of ticks.
	/// </summary>
	public void RandomX(int ticks)
	{
		StartX += ticks;
		EndX += ticks;
	}

	/// <summary>
	/// Takes an extra upper x or speed of the chart item into the fields Chart converts.
	/// ExtraRandomX is applied through RandomX.
	/// </summary>
	public void FixExtraParam(JExtraParam extra)
	{
		if (extra.type == Edit.ExtraParamType.ExtraUpperX)
		{
			Width = extra.value;
			MoveStartBeat = extra.begin;
			AimBeats = extra.duration;
		}
		else if (extra.type == Edit.ExtraParamType.ExtraSpeed)
		{
			AccelRate = extra.value;
			WaitBeats = extra.begin;
		}
	}
}
