/// <summary>
/// One tempo or scroll change of a chart: from Beat on, the chart runs at Bpm and scrolls at Scroll
/// times the normal speed.
/// </summary>
public class BpmChange
{
	public float Beat;

	public float Bpm;

	public float Scroll;

	public BpmChange(float beat, float bpm, float scroll)
	{
		Beat = beat;
		Bpm = bpm;
		Scroll = scroll;
	}
}
