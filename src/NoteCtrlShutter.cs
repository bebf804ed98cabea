/*
 * Acts on the field at its start time and then removes itself. Kind 38 closes the field and Kind
 * 39 opens it, for a duration of EndSec minus StartSec.
 */
using UnityEngine;

public class NoteCtrlShutter : NoteControllerBase
{
	private GameCtrl mGameCtrl;

	private void Start()
	{
		// This requires a scene object named "GameCtrl" that carries a GameCtrl component.
		mGameCtrl = GameObject.Find("GameCtrl").GetComponent<GameCtrl>();
	}

	private void Update()
	{
		if (noteProp.StartSec <= GameCtrl.currentJusticeSec)
		{
			float time = noteProp.EndSec - noteProp.StartSec;
			if (noteProp.Kind == 38)
			{
				mGameCtrl.CloseField(time);
			}
			else if (noteProp.Kind == 39)
			{
				mGameCtrl.OpenField(time);
			}
			DestroyNote();
		}
	}
}
