using OPS.Obfuscator.Attribute;

/// <summary>
/// Plain record for one note as read from a chart, with no validation of any field.
/// </summary>
[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class NoteSpec
{
	public float Position;

	public float Length;

	public float Speed;

	public float Offset;

	public float Scale;

	public int Count;

	public int Group;

	public int Index;

	public bool IsHold;

	public bool IsFlick;

	public NoteType Lane;

	public NoteSpec(float position, float offset, bool isHold, bool isFlick, int index, NoteType lane, int group = 0, float scale = 0f)
	{
		Position = position;
		Index = index;
		Offset = offset;
		Scale = scale;
		// Count always starts at 1. Length and Speed are not set here, so they stay 0 until
		// assigned.
		Count = 1;
		Group = group;
		IsHold = isHold;
		IsFlick = isFlick;
		Lane = lane;
	}
}
