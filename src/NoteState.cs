/*
 * Holds the mutable state of one placed note: beat position and end, timing in beats and seconds,
 * lane geometry, display scales, combo counts, and flags for placement and visibility. The
 * constructor stores position, end beat, kind, track and the EX flag, and resets the rest to
 * neutral values such as scales of 1, Level 1 and ComboCount 1.
 */
using System.Linq;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class NoteState
{
	public float Position;

	public float StartPlayBeat;

	public float EndBeat;

	public float EndPlayBeat;

	public float StartSec;

	public float EndSec;

	public float SimulatedOffset;

	public int Kind;

	public float X;

	public int Y;

	public float RelativeX;

	public float WidthScale;

	public float HeightScale;

	public float Rotation;

	public int PuddingType;

	public int Level;

	public float Speed;

	public float UpperX;

	public float Size;

	public bool IsEx;

	public bool HasLeftNeighbour;

	public bool HasRightNeighbour;

	public bool IgnoreBpm;

	public bool IgnoreScrollSpeed;

	public int ComboCount;

	public int BossComboCount;

	public bool IsWarped;

	public bool IsShown;

	public bool IsRemoved;

	public NoteKind Track;

	/// <summary>
	/// The field initializer runs for each instance, so every note gets its own 24-entry array, all
	/// false; valid indices are 0 to 23.
	/// </summary>
	public bool[] OpenLanes = Enumerable.ToArray(Enumerable.Repeat(false, 24));

	public bool IsPlaced;

	public bool IsDuplicate;

	public Snote Note;

	/// <summary>
	/// StartPlayBeat, EndPlayBeat, StartSec and EndSec are not set here and start at 0f, so
	/// StartSec is 0 until assigned. Note starts null.
	/// </summary>
	public NoteState(float position, float endBeat, int kind, NoteKind track, bool isEx = false)
	{
		Position = position;
		EndBeat = endBeat;
		SimulatedOffset = 0f;
		X = 0f;
		Y = 0;
		RelativeX = 0f;
		Kind = kind;
		Track = track;
		IsEx = isEx;
		WidthScale = 1f;
		HeightScale = 1f;
		Rotation = 0f;
		PuddingType = 0;
		Level = 1;
		Speed = 1f;
		UpperX = 0f;
		Size = 1f;
		HasLeftNeighbour = false;
		HasRightNeighbour = false;
		IgnoreBpm = false;
		IgnoreScrollSpeed = false;
		ComboCount = 1;
		BossComboCount = 0;
		IsWarped = false;
		IsShown = false;
		IsRemoved = false;
		IsPlaced = false;
		IsDuplicate = false;
	}
}
