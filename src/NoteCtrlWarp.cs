using UnityEngine;

/// <summary>
/// Applies a timed warp at its start time. Revive reactivates the note and reverses that warp by
/// the same amount.
/// </summary>
public class NoteCtrlWarp : NoteControllerBase
{
	private GameCtrl mGameCtrl;

	private float _initialTime;

	private float currentTime;

	private void Start()
	{
		mGameCtrl = GameObject.Find("GameCtrl").GetComponent<GameCtrl>();
		// The warp amount is the note's own duration, and it is kept so Revive can restore it.
		currentTime = noteProp.EndSec - noteProp.StartSec;
		_initialTime = currentTime;
	}

	private void Update()
	{
		if (noteProp.StartSec <= GameCtrl.currentJusticeSec)
		{
			mGameCtrl.Warp(currentTime);
			DestroyNote();
		}
	}

	public override void Revive()
	{
		base.gameObject.SetActive(value: true);
		noteProp.IsRemoved = false;
		currentTime = _initialTime;
		// The negated amount undoes the warp applied when the note fired.
		mGameCtrl.Warp(currentTime * -1f);
	}
}
