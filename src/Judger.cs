/*
 * Maps a timing offset to a judge grade and finds the notes in a lane nearest the current beat.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Judger : MonoBehaviour{
	public static Dictionary< JudgeType, float> JudgeWidth = GameCtrl.JudgeWidths(PlayOptions.JudgeScale.Tsubaki);
	/// <summary>
	/// Windows are tested tightest first, so dSec must be an absolute offset; a negative value
	/// would always return Knockout.
	/// </summary>
	public static JudgeType GetJudgeType(float dSec){
		if(dSec <= JudgeWidth[JudgeType.Knockout]){
			return JudgeType.Knockout;
		}
		if(dSec <= JudgeWidth[JudgeType.Kangeki]){
			return JudgeType.Kangeki;
		}
		if(dSec <= JudgeWidth[JudgeType.Geki]){
			return JudgeType.Geki;
		}
		if(dSec <= JudgeWidth[JudgeType.Hit]){
			return JudgeType.Hit;
		}
		return JudgeType.Miss;
	}
	/// <summary>
	/// Distance is measured in beats, and ties go to the earlier note in existingNotes because
	/// OrderBy is stable. Returns null when the lane has no notes.
	/// </summary>
	private NoteControllerBase GetNearestNoteInLane(int lane){
		IEnumerable<NoteControllerBase> enumerable = from x in GameCtrl.existingNotes
			where x.noteProp.Kind == lane
			select x;
		if(enumerable.Any()){
			return enumerable.OrderBy((NoteControllerBase x) => Mathf.Abs(x.noteProp.Position - GameCtrl.currentBeat)).First();
		}
		return null;
	}
	/// <summary>
	/// Works the same way, but searches only processed notes.
	/// </summary>
	private NoteControllerBase GetProcessedNoteInLane(int lane){
		IEnumerable<NoteControllerBase> enumerable = from x in GameCtrl.existingNotes
			where x.noteProp.Kind == lane && x.isProcessed
			select x;
		if(enumerable.Any()){
			return enumerable.OrderBy((NoteControllerBase x) => Mathf.Abs(x.noteProp.Position - GameCtrl.currentBeat)).First();
		}
		return null;
	}
}
