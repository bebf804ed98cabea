/*
 * Plays one count-in tick once play is under way and the justice beat reaches this note's
 * position. It then destroys its game object.
 */
using UnityEngine;

public class NoteCtrlStartCount : NoteControllerBase
{
	public Scorer scorer;

	public void Init(Scorer target)
	{
		scorer = target;
	}

	private void Update()
	{
		if (GameCtrl.phase == GameCtrl.GamePhase.Play && noteProp.Position <= GameCtrl.currentJusticeBeat)
		{
			scorer.PlayTick();
			Object.Destroy(base.gameObject);
		}
	}
}
