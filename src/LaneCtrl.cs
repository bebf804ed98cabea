using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One drawn segment of a rail. While playing it slides sideways by the relative x of the rail
/// point in force, and the notes riding it (parentLane) add the same shift.
/// </summary>
public class LaneCtrl : MonoBehaviour
{
	public List<NoteSpec> laneProps;

	public GameObject laneObject;

	/// <summary>
	/// The segment holds every point of its rail, so it runs through the whole chart.
	/// </summary>
	public bool isAll;

	/// <summary>
	/// Justice seconds of the segment's first point.
	/// </summary>
	public float timing;

	/// <summary>
	/// Index of the segment point in force; play time moved back before the segment resets it.
	/// </summary>
	public int wave;

	public float currentRelativeX;

	/// <summary>
	/// The caller reuses its list for the next segment, so the points are copied here.
	/// </summary>
	public void Init()
	{
		laneProps = new List<NoteSpec>(laneProps);
		isAll = laneProps.Count == GameCtrl.beatmap.Lanes[laneProps[0].Index].Count;
		timing = Chart.ToSec(laneProps[0].Position, GameCtrl.beatmap.JusticeBpmChanges);
		wave = 0;
		currentRelativeX = laneProps[0].RelativeX;
	}

	private void Update()
	{
		// A LaneCtrl that carries no segment (one added to a note) has nothing to follow.
		if (laneProps == null || laneProps.Count == 0)
		{
			return;
		}
		while (wave < laneProps.Count - 1 && laneProps[wave + 1].Position <= GameCtrl.currentJusticeBeat)
		{
			wave++;
		}
		currentRelativeX = laneProps[wave].RelativeX;
		Vector3 localPosition = laneObject.transform.localPosition;
		localPosition.x = currentRelativeX;
		laneObject.transform.localPosition = localPosition;
	}
}
