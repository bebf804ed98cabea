/*
 * Lists the kinds of event a chart can hold.
 */
using UnityEngine;

public enum ChartEvent
{
	/// <summary>
	/// Value zero, so this is the default.
	/// </summary>
	Unsupported,
	SingleNote,
	LongNote,
	barChange,
	DirectBpmChange,
	IndexBpmChange,
	Bgm,
	Warp,
	Close,
	Open,
}
