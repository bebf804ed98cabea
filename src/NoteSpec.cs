using OPS.Obfuscator.Attribute;

/// <summary>
/// Plain record for one note as read from a chart, with no validation of any field.
/// </summary>
[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class NoteSpec
{
	public float Position;

	public float PlayBeat;

	public float Sec;

	public float Offset;

	public float RelativeX;

	public int Count;

	public int Y;

	public int Index;

	public bool IsHold;

	public bool IsGuarded;

	public NoteType LaneType;

	public NoteSpec(float position, float offset, bool isHold, bool isGuarded, int index, NoteType laneType, int y = 0, float relativeX = 0f)
	{
		Position = position;
		Index = index;
		Offset = offset;
		RelativeX = relativeX;
		// Count always starts at 1. PlayBeat and Sec are not set here, so they stay 0 until
		// assigned.
		Count = 1;
		Y = y;
		IsHold = isHold;
		IsGuarded = isGuarded;
		LaneType = laneType;
	}
}
