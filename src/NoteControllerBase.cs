using UnityEngine;

/// <summary>
/// Base of every note in the play field. GameCtrl keeps the notes in its lists and gives each its
/// NoteState after instantiating it; InputCtrl and GameCtrl drive them through these members.
/// </summary>
public abstract class NoteControllerBase : MonoBehaviour
{
	public NoteState noteProp;

	/// <summary>
	/// Set once GameCtrl has switched the note on for play; a note that later leaves the field
	/// keeps it, so it is not switched on again.
	/// </summary>
	public bool isActive;

	/// <summary>
	/// The note is taken: its head is judged (a hold note keeps running until its end).
	/// </summary>
	public bool isProcessed;

	/// <summary>
	/// A press has hit the note, so InputCtrl passes it over.
	/// </summary>
	public bool hitted;

	/// <summary>
	/// The note has left the field through DestroyNote.
	/// </summary>
	public bool isReleased;

	/// <summary>
	/// Readies the note for play: nothing judged, nothing taken.
	/// </summary>
	public virtual void Init(Scorer score)
	{
		noteProp.IsRemoved = false;
		isProcessed = false;
		hitted = false;
		isReleased = false;
	}

	/// <summary>
	/// A press on the note's button inside the Hit width.
	/// </summary>
	public virtual void Hit()
	{
		hitted = true;
		DestroyNote();
	}

	/// <summary>
	/// Judges the note by the simulated press offset GameCtrl put in SimulatedOffset, once that moment
	/// has come. EX notes are always Knockout, as a real press on them is.
	/// </summary>
	public virtual void Simulate()
	{
		if (!noteProp.IsRemoved && noteProp.StartSec + noteProp.SimulatedOffset <= GameCtrl.currentJusticeSec)
		{
			JudgeType judgeType = noteProp.IsEx ? JudgeType.Knockout : Judger.GetJudgeType(Mathf.Abs(noteProp.SimulatedOffset));
			Scorer scorer = GameObject.Find("Scorer").GetComponent<Scorer>();
			scorer.UpdateJudgeSlider(noteProp.SimulatedOffset);
			scorer.AggregateJudgeTime(noteProp.SimulatedOffset);
			scorer.OnHit(judgeType, base.transform.position, noteProp.Kind, noteProp.IsEx, noteProp.Track, noteProp.Rotation, noteProp.SimulatedOffset);
			DestroyNote();
		}
	}

	public virtual void SetActive(bool b)
	{
		isActive = b;
		base.gameObject.SetActive(b);
	}

	/// <summary>
	/// Takes the note out of play: it counts as judged and is hidden until Revive.
	/// </summary>
	public virtual void DestroyNote()
	{
		noteProp.IsRemoved = true;
		isReleased = true;
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Brings a note back after the play time was moved before it.
	/// </summary>
	public virtual void Revive()
	{
		base.gameObject.SetActive(true);
		noteProp.IsRemoved = false;
		isReleased = false;
		isProcessed = false;
		hitted = false;
	}

	/// <summary>
	/// Puts the note back at the origin of its parent; its own Update places it from there.
	/// </summary>
	public virtual void InitPosition()
	{
		base.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Lets go of a note that was taken, so it waits to be taken again.
	/// </summary>
	public virtual void CancelAttract()
	{
		isProcessed = false;
	}

	public virtual bool IsAttracting()
	{
		return isProcessed;
	}
}
