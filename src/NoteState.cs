using System.Linq;
using OPS.Obfuscator.Attribute;
using UnityEngine;

/// <summary>
/// Per-note runtime state. The constructor sets neutral defaults: multipliers 1, offsets 0, flags
/// false.
/// </summary>
[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class NoteState
{
	public float Position;

	public float Rotation;

	public float Height;

	public float Angle;

	public float Alpha;

	public float Scale;

	public float Progress;

	public int Kind;

	public float Delay;

	public int Phase;

	public float Timer;

	public float Multiplier;

	public float Amplitude;

	public float Spread;

	public int Hits;

	public int Level;

	public float Opacity;

	public float Shift;

	public float Gain;

	public bool IsEnabled;

	public bool IsVisible;

	public bool IsActive;

	public bool IsLocked;

	public bool IsReady;

	public int Repeat;

	public int Step;

	public bool IsFinished;

	public bool IsMirrored;

	public bool IsPaused;

	public NoteKind Track;

	/// <summary>
	/// The initializer runs for each instance, so every NoteState gets its own 24-entry array, all
	/// false.
	/// </summary>
	public bool[] KeyStates = Enumerable.ToArray(Enumerable.Repeat(false, 24));

	public bool IsMarked;

	public bool IsSelected;

	public Snote Note;

	/// <summary>
	/// Rotation, Angle, Alpha and Scale are not set here and start at 0f, so Alpha is 0 until
	/// assigned. Note starts null.
	/// </summary>
	public NoteState(float position, float height, int kind, NoteKind track, bool isEnabled = false)
	{
		Position = position;
		Height = height;
		Progress = 0f;
		Delay = 0f;
		Phase = 0;
		Timer = 0f;
		Kind = kind;
		Track = track;
		IsEnabled = isEnabled;
		Multiplier = 1f;
		Amplitude = 1f;
		Spread = 0f;
		Hits = 0;
		Level = 1;
		Opacity = 1f;
		Shift = 0f;
		Gain = 1f;
		IsVisible = false;
		IsActive = false;
		IsLocked = false;
		IsReady = false;
		Repeat = 1;
		Step = 0;
		IsFinished = false;
		IsMirrored = false;
		IsPaused = false;
		IsMarked = false;
		IsSelected = false;
	}
}
