/*
 * Bundles the settings for one play session: sound volumes, timing values, display and randomizing
 * flags, auto-play switches, a selected gauge and three sets of sound clip names. Field
 * initializers build twelve preset gauges and the normal and clap clip sets before the constructor
 * body runs, and that body then assigns the defaults, derives Speed and Tempo from its single
 * argument and builds a default Gauge. SetGauge replaces Gauge with the default or a preset chosen
 * by index. MakeEnableText turns the active options into a multi-line summary, and ToJudgeScale
 * parses a judge name into the JudgeScale enum. ClipSet holds clip name strings that can be read
 * or replaced through fixed string keys.
 */
using System;
using OPS.Obfuscator.Attribute;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plain holder of public fields with no validation. Callers can write any value into any field at
/// any time, and only the three methods below read them back.
/// </summary>
[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class PlayOptions
{
	/// <summary>
	/// Speed takes the argument unchanged and Tempo is 120 times it, so bpm 1.5 gives Speed 1.5 and
	/// Tempo 180. No other default depends on the argument.
	/// </summary>
	public PlayOptions(float bpm)
	{
		// These seventeen names match ClipSet's own parameter defaults one for one, so this set
		// starts out equal to new ClipSet(). It is still a separate object, so editing it does not
		// change the other sets.
		this.DefaultClips = new PlayOptions.ClipSet("Macaron-2", "MacaronGeki-2", "MacaronEX-2", "Hold-1", "Macaron-2", "Side-2", "SideEX-2", "Side-2", "SideEX-2", "FlickLeft-2", "FlickRight-2", "Pudding-2", "Dodge-2", "Graze-2", "Damage-2", "Laser-1", "Tick-1");
		this.BaseOffset = 0;
		this.BoostMultiplier = 1;
		this.NoteVolume = 0.5f;
		this.HoldVolume = 0.7f;
		this.FlickVolume = 1f;
		this.LeftVolume = 0.9f;
		this.RightVolume = 0.9f;
		this.PuddingVolume = 0.9f;
		this.DodgeVolume = 0.9f;
		this.DamageVolume = 0.9f;
		this.LaserVolume = 0.9f;
		this.TickVolume = 0.9f;
		this.ClapVolume = 0.9f;
		this.Pitch = 1f;
		this.ScrollDistance = 43f;
		this.Delay = 0f;
		// The two window bounds are asymmetric and carry their own signs: the positive side is 4.7
		// and the negative side is -2.3.
		this.JudgeWindowPositive = 4.7f;
		this.JudgeWindowNegative = -2.3f;
		// Both values are fixed here. Changing Speed later does not update Tempo.
		this.Speed = bpm;
		this.Tempo = bpm * 120f;
		this.ShowNotes = true;
		this.Mirror = false;
		this.Cross = false;
		this.RandomMacaron = false;
		this.RandomSide = false;
		this.RandomFlick = false;
		this.RandomPudding = false;
		this.RandomPuddingType = false;
		this.RandomTapioca = false;
		this.RandomTapiocaType = false;
		this.RandomLaneColor = false;
		this.ColorfulMacaron = false;
		this.RandomRotation = false;
		this.RandomScale = false;
		this.RandomSpeed = false;
		this.AllEx = false;
		this.AllNotEx = false;
		this.AllPush = 0f;
		this.NoteScale = 1f;
		// An integer where 0 means off. MakeEnableText reports it only when it is non-zero,
		// negatives included.
		this.AllHorming = 0;
		this.AllHormingCritical = false;
		this.ShowJudge = false;
		this.ShowCombo = true;
		this.ShowScore = true;
		this.ShowLane = true;
		this.ShowBeat = true;
		this.RealMacaron = false;
		this.DistinguishSide = false;
		this.Background = PlayOptions.BackgroundTone.Dark;
		this.Tone = PlayOptions.ColorTone.Bright;
		// The default judge is Tsubaki, while ToJudgeScale falls back to Tsumugi for an unknown
		// name. A fresh object and a failed parse therefore disagree.
		this.Judge = PlayOptions.JudgeScale.Tsubaki;
		this.Flow = PlayOptions.Direction.Center;
		this.Control = PlayOptions.ControlMode.Center;
		this.Anchor = PlayOptions.ViewAnchor.Default;
		this.HitScale = 1f;
		this.Shade = PlayOptions.NoteTone.Bright;
		this.Opacity = 0.75f;
		// All five auto switches start true, so MakeEnableText on a fresh object prints the single
		// line "Auto all" instead of five separate lines.
		this.AutoMacaron = true;
		this.AutoSide = true;
		this.AutoFlick = true;
		this.AutoPudding = true;
		this.Invincible = true;
		this.HideHud = false;
		this.Hidden = false;
		this.ShowCounter = true;
		this.ShowProgress = true;
		this.ShowBar = true;
		this.ShowTitle = true;
		this.ShowLaneLine = true;
		this.ShowFlare = true;
		this.ShowEffect = true;
		this.ShowSpin = true;
		this.ShowShadow = true;
		this.ShowCheer = true;
		this.HalfTime = false;
		this.StartCombo = 0;
		this.Applause = PlayOptions.ApplauseMode.Default;
		// Same arguments as the index 0 branch of SetGauge. Keep the two calls in step, or a reset
		// gauge will differ from the starting one.
		this.Gauge = new StageSettings("Default", false, 0, 10000, 10000, 1f, 0, 0, 0, 0, 0);
	}

	/// <summary>
	/// Picks the current gauge by index: 0 is a freshly built default, and 1 to 12 follow the
	/// preset fields in their declared order from HardGauge to QuarterGauge.
	/// </summary>
	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	public void SetGauge(int index)
	{
		// Index 0 builds a new default object on every call, so any change made to the previous
		// default gauge is discarded.
		if (index == 0)
		{
			this.Gauge = new StageSettings("Default", false, 0, 10000, 10000, 1f, 0, 0, 0, 0, 0);
			return;
		}
		if (index == 1)
		{
			// Presets are taken straight from the fields declared below. Reassigning one of those
			// fields before this call changes what the index selects.
			this.Gauge = this.HardGauge;
			return;
		}
		if (index == 2)
		{
			this.Gauge = this.ExHardGauge;
			return;
		}
		if (index == 3)
		{
			this.Gauge = this.HazardGauge;
			return;
		}
		if (index == 4)
		{
			this.Gauge = this.ExHazardGauge;
			return;
		}
		if (index == 5)
		{
			this.Gauge = this.FlareIGauge;
			return;
		}
		if (index == 6)
		{
			this.Gauge = this.FlareVGauge;
			return;
		}
		if (index == 7)
		{
			this.Gauge = this.FlareIXGauge;
			return;
		}
		if (index == 8)
		{
			this.Gauge = this.FlareEXGauge;
			return;
		}
		if (index == 9)
		{
			this.Gauge = this.EmblemGauge;
			return;
		}
		if (index == 10)
		{
			this.Gauge = this.AbsoluteGauge;
			return;
		}
		if (index == 11)
		{
			this.Gauge = this.CatastropheGauge;
			return;
		}
		// Index 12 is the last one handled. Any other index, including negatives and 13 or more,
		// leaves Gauge as it was and raises no error.
		if (index == 12)
		{
			this.Gauge = this.QuarterGauge;
		}
	}

	/// <summary>
	/// Builds a newline-separated report that starts with a header line and appends one line per
	/// active option in a fixed order. Values that are off, at their neutral value or not checked
	/// here add nothing. Display flags such as ShowCombo and the volumes never appear.
	/// </summary>
	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	public string MakeEnableText()
	{
		string text = "Enabled options";
		// Only multipliers above 1 are listed. The default of 1, zero and negative values print
		// nothing, and 3 gives the line "Boost ×3".
		if (this.BoostMultiplier > 1)
		{
			text = text + "\nBoost ×" + this.BoostMultiplier.ToString("0");
		}
		// The default gauge is built with a 0 in the slot this reads, so only a preset gauge adds
		// its title; this assumes Id reads that slot.
		if (this.Gauge.Id > 0)
		{
			text = text + "\n" + this.Gauge.Title;
		}
		// The five switches collapse into one "Auto all" line only when every one of them is true.
		// If even one is false, each true switch gets its own line instead, so Invincible alone
		// prints "Invincible".
		if (this.AutoMacaron && this.AutoSide && this.AutoFlick && this.AutoPudding && this.Invincible)
		{
			text += "\nAuto all";
		}
		else
		{
			if (this.AutoMacaron)
			{
				text += "\nAuto macaron";
			}
			if (this.AutoSide)
			{
				text += "\nAuto side";
			}
			if (this.AutoFlick)
			{
				text += "\nAuto flick";
			}
			if (this.AutoPudding)
			{
				text += "\nAuto pudding";
			}
			if (this.Invincible)
			{
				text += "\nInvincible";
			}
		}
		// This flag is read from the static player data rather than from this object, so the text
		// can change between calls even when no field here has changed.
		if (UserdataCtrl.playerProp.Zombie)
		{
			text += "\nZombie";
		}
		if (this.DistinguishSide)
		{
			text += "\nDistinguish side";
		}
		// An exact float comparison. Pitch is printed as a percentage by multiplying by 100 and
		// using the default ToString, so 1.25 gives "Pitch 125%".
		if (this.Pitch != 1f)
		{
			text = text + "\nPitch " + (this.Pitch * 100f).ToString() + "%";
		}
		if (this.Mirror)
		{
			text += "\nMirror";
		}
		if (this.Cross)
		{
			text += "\nCross";
		}
		if (this.ColorfulMacaron)
		{
			text += "\nColorful macaron";
		}
		if (this.RandomMacaron)
		{
			text += "\nRandom macaron";
		}
		if (this.RandomSide)
		{
			text += "\nRandom side";
		}
		if (this.RandomFlick)
		{
			text += "\nRandom flick";
		}
		if (this.RandomPudding)
		{
			text += "\nRandom pudding";
		}
		if (this.RandomPuddingType)
		{
			text += "\nRandom pudding type";
		}
		if (this.RandomTapioca)
		{
			text += "\nRandom tapioca";
		}
		if (this.RandomTapiocaType)
		{
			text += "\nRandom tapioca type";
		}
		if (this.RandomLaneColor)
		{
			text += "\nRandom lane color";
		}
		if (this.RandomRotation)
		{
			text += "\nRandom rotation";
		}
		if (this.RandomScale)
		{
			text += "\nRandom scale";
		}
		if (this.RandomSpeed)
		{
			text += "\nRandom speed";
		}
		if (this.AllEx)
		{
			text += "\nAll EX";
		}
		if (this.AllNotEx)
		{
			text += "\nAll NOT EX";
		}
		// The value is multiplied by 100 and floored before printing, so 0.456 shows as 45. Zero
		// and negative values print nothing.
		if (this.AllPush > 0f)
		{
			text = text + "\nAll push " + Mathf.FloorToInt(this.AllPush * 100f).ToString("D");
		}
		// Non-zero values of either sign are listed with format "0", so -2 prints "All horming
		// -2".
		if (this.AllHorming != 0)
		{
			text = text + "\nAll horming " + this.AllHorming.ToString("0");
		}
		if (this.AllHormingCritical)
		{
			text += "\nAll Horming critical";
		}
		if (this.RealMacaron)
		{
			text += "\nReal macaron";
		}
		return text;
	}

	/// <summary>
	/// Matches the name case-insensitively by upper-casing it first, and accepts the spellings
	/// TSUMUGI/TUMUGI and TSUBAKI/TUBAKI. For example, "kaede" becomes KAEDE and returns Kaede.
	/// </summary>
	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	public static PlayOptions.JudgeScale ToJudgeScale(string str)
	{
		// ToUpper is an instance call, so a null argument throws NullReferenceException here, and
		// the string is upper-cased using the current culture.
		string text = str.ToUpper();
		if (text != null)
		{
			if (text == "KAEDE")
			{
				return PlayOptions.JudgeScale.Kaede;
			}
			if (text == "TSUMUGI" || text == "TUMUGI")
			{
				return PlayOptions.JudgeScale.Tsumugi;
			}
			if (text == "TSUBAKI" || text == "TUBAKI")
			{
				return PlayOptions.JudgeScale.Tsubaki;
			}
			if (text == "NONE")
			{
				return PlayOptions.JudgeScale.None;
			}
		}
		// Any unmatched name, the empty string included, returns Tsumugi rather than failing.
		return PlayOptions.JudgeScale.Tsumugi;
	}

	public int BaseOffset;

	/// <summary>
	/// An integer multiplier whose default is 1. MakeEnableText reports it only above 1.
	/// </summary>
	public int BoostMultiplier;

	public float NoteVolume;

	public float HoldVolume;

	public float FlickVolume;

	public float LeftVolume;

	public float RightVolume;

	public float PuddingVolume;

	public float DodgeVolume;

	public float DamageVolume;

	public float LaserVolume;

	public float TickVolume;

	public float ClapVolume;

	/// <summary>
	/// A factor where 1 is neutral, and MakeEnableText lists any other value as a percentage.
	/// </summary>
	public float Pitch;

	public float ScrollDistance;

	public float Delay;

	public float JudgeWindowPositive;

	public float JudgeWindowNegative;

	public float Speed;

	/// <summary>
	/// Set once in the constructor as 120 times the argument, for example 1.5 gives 180.
	/// </summary>
	public float Tempo;

	public bool ShowNotes;

	public bool Mirror;

	public bool Cross;

	public bool RandomMacaron;

	public bool RandomSide;

	public bool RandomFlick;

	public bool RandomPudding;

	public bool RandomPuddingType;

	public bool RandomTapioca;

	public bool RandomTapiocaType;

	public bool RandomLaneColor;

	public bool ColorfulMacaron;

	public bool RandomRotation;

	public bool RandomScale;

	public bool RandomSpeed;

	public bool AllEx;

	public bool AllNotEx;

	/// <summary>
	/// A float whose default is 0. MakeEnableText reports it only when it is above zero, and then
	/// as a floored value times 100.
	/// </summary>
	public float AllPush;

	public float NoteScale;

	public int AllHorming;

	public bool AllHormingCritical;

	public bool ShowJudge;

	public bool ShowCombo;

	public bool ShowScore;

	public bool ShowLane;

	public bool ShowBeat;

	public bool RealMacaron;

	public bool DistinguishSide;

	public PlayOptions.BackgroundTone Background;

	public PlayOptions.ColorTone Tone;

	public PlayOptions.JudgeScale Judge;

	public PlayOptions.Direction Flow;

	public PlayOptions.ControlMode Control;

	public PlayOptions.ViewAnchor Anchor;

	public float HitScale;

	public PlayOptions.NoteTone Shade;

	public bool AutoMacaron;

	public bool AutoSide;

	public bool AutoFlick;

	public bool AutoPudding;

	public bool Invincible;

	public bool HideHud;

	/// <summary>
	/// The constructor starts this at 0, and no method here reads it.
	/// </summary>
	public int StartCombo;

	public bool Hidden;

	public bool ShowCounter;

	public bool ShowProgress;

	public bool ShowBar;

	public bool ShowTitle;

	public bool ShowLaneLine;

	public bool ShowFlare;

	public bool ShowEffect;

	public bool ShowSpin;

	public bool ShowShadow;

	public bool ShowCheer;

	public bool HalfTime;

	public PlayOptions.ApplauseMode Applause;

	public float Opacity;

	/// <summary>
	/// The gauge currently in effect. The constructor builds a default one and only SetGauge
	/// replaces it, or a caller writing the field directly.
	/// </summary>
	public StageSettings Gauge;

	/// <summary>
	/// One of twelve preset gauges that SetGauge selects by indices 1 to 12 in declaration order.
	/// Each preset passes true as its second argument and its own IdConstants value as its third,
	/// where the default gauge passes false and 0. Each preset also has a title that MakeEnableText
	/// prints when it is the current gauge.
	/// </summary>
	public StageSettings HardGauge = new StageSettings("HARD", true, StageSettings.IdConstants.Id100, 10000, 10000, 0.2f, 16, 16, 0, -500, -960);

	public StageSettings ExHardGauge = new StageSettings("EX HARD", true, StageSettings.IdConstants.Id101, 10000, 10000, 0.2f, 16, 16, 0, -1000, -1920);

	public StageSettings HazardGauge = new StageSettings("HAZARD", true, StageSettings.IdConstants.Id102, 10000, 10000, 0f, 0, 0, 0, 0, -10000);

	public StageSettings ExHazardGauge = new StageSettings("EX HAZARD", true, StageSettings.IdConstants.Id103, 10000, 10000, 0f, 0, 0, 0, -10000, -10000);

	public StageSettings FlareIGauge = new StageSettings("FLARE I", true, StageSettings.IdConstants.Id201, 10000, 10000, 0f, 0, 0, -10, -50, -150);

	public StageSettings FlareVGauge = new StageSettings("FLARE V", true, StageSettings.IdConstants.Id205, 10000, 10000, 0f, 0, 0, -75, -800, -1600);

	public StageSettings FlareIXGauge = new StageSettings("FLARE IX", true, StageSettings.IdConstants.Id209, 10000, 10000, 0f, 0, 0, -200, -1000, -3000);

	public StageSettings FlareEXGauge = new StageSettings("FLARE EX", true, StageSettings.IdConstants.Id220, 10000, 10000, 0f, 0, -100, -200, -1000, -3000);

	public StageSettings EmblemGauge = new StageSettings("EMBLEM", true, StageSettings.IdConstants.Id300, 15000, 15000, 0f, 0, 0, -100, -100, -100);

	public StageSettings AbsoluteGauge = new StageSettings("ABSOLUTE", true, StageSettings.IdConstants.Id301, 5000, 5000, 0f, 0, 0, -100, -100, -100);

	public StageSettings CatastropheGauge = new StageSettings("CATASTROPHE", true, StageSettings.IdConstants.Id302, 1000, 1000, 0f, 0, 0, -100, -100, -100);

	public StageSettings QuarterGauge = new StageSettings("QUARTER", true, StageSettings.IdConstants.Id400, 10000, 10000, 1f, 25, 25, 0, 0, 0);

	/// <summary>
	/// Assigned in the constructor rather than here, with the same names as ClipSet's parameter
	/// defaults.
	/// </summary>
	public PlayOptions.ClipSet DefaultClips;

	/// <summary>
	/// Unlike the default set, left and right side sounds and the two flick directions use separate
	/// names, hold end has its own clip, and dodge and graze share "Dodge-1".
	/// </summary>
	public PlayOptions.ClipSet NormalClips = new PlayOptions.ClipSet("Macaron-1", "Macaron-1", "MacaronEX-1", "Hold-1", "HoldEnd-1", "Left-1", "LeftEX-1", "Right-1", "RightEX-1", "Flick-1", "Flick-1", "Pudding-1", "Dodge-1", "Dodge-1", "Damage-1", "Laser-1", "Tick-1");

	/// <summary>
	/// Most note and side keys map to "Clap-2" or "Clap-3", while hold, pudding, dodge, graze,
	/// damage, laser and tick keep the same names as the default set.
	/// </summary>
	public PlayOptions.ClipSet ClapClips = new PlayOptions.ClipSet("Clap-2", "Clap-2", "Clap-2", "Hold-1", "Clap-2", "Clap-3", "Clap-3", "Clap-3", "Clap-3", "Clap-2", "Clap-2", "Pudding-2", "Dodge-2", "Dodge-2", "Damage-2", "Laser-1", "Tick-1");

	/// <summary>
	/// Members take implicit values by position, starting at 0 with Black, so inserting a member
	/// shifts the values of all later ones for any code that stores them as numbers. The
	/// constructor default is Dark.
	/// </summary>
	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public enum BackgroundTone
	{
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Black,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Dark,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Gray,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		White,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Stelth
	}

	/// <summary>
	/// The constructor default is Bright. Member values follow declaration order, so Gray is 4.
	/// </summary>
	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public enum ColorTone
	{
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Vivid,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Bright,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Pale,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		None,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Gray
	}

	/// <summary>
	/// The declared order is Kaede, Tsubaki, Tsumugi, None, with values 0 to 3. This order is not
	/// the one in which ToJudgeScale checks names, so reordering the members changes their numbers
	/// without changing parsing.
	/// </summary>
	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public enum JudgeScale
	{
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Kaede,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Tsubaki,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Tsumugi,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		None
	}

	/// <summary>
	/// Five positions from MoreUp to MoreDown plus None, which sits last. The constructor default
	/// is Center.
	/// </summary>
	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public enum Direction
	{
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		MoreUp,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Up,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Center,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Down,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		MoreDown,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		None
	}

	/// <summary>
	/// The constructor default is Center, which is the second member, with value 1.
	/// </summary>
	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public enum ControlMode
	{
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Mouse,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Center,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Lane
	}

	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public enum ViewAnchor
	{
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Default,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Player,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Center,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Lane
	}

	/// <summary>
	/// Two members. The constructor starts with Default.
	/// </summary>
	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public enum ApplauseMode
	{
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Default,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Clap
	}

	/// <summary>
	/// Default is the last member, with value 4. The constructor selects Bright.
	/// </summary>
	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public enum NoteTone
	{
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Vivid,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Bright,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		Pale,
		[NotObfuscatedCause("Because of the 'Obfuscate enum values' setting.")]
		[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		None,
		Default
	}

	/// <summary>
	/// Seventeen clip names, each reachable by a string key through GetClipName and SetClip. The
	/// keys are exact and case-sensitive, and the EX forms are spelled "MacaronEX", "LeftEX" and
	/// "RightEX" even though the fields use "Ex".
	/// </summary>
	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public class ClipSet
	{
		/// <summary>
		/// The parameters are positional in the order macaron through tick, which differs from the
		/// field declaration order below, where Laser comes before Graze and Damage. Callers such
		/// as the sets above pass every argument by position, so the argument order must follow
		/// this parameter list.
		/// </summary>
		public ClipSet(string macaron = "Macaron-2", string macaronG = "MacaronGeki-2", string macaronEX = "MacaronEX-2", string hold = "Hold-1", string holdE = "Macaron-2", string left = "Side-2", string leftEX = "SideEX-2", string right = "Side-2", string rightEX = "SideEX-2", string flickLeft = "FlickLeft-2", string flickRight = "FlickRight-2", string pudding = "Pudding-2", string dodge = "Dodge-2", string graze = "Graze-2", string damage = "Damage-2", string laster = "Laser-1", string tick = "Tick-1")
		{
			this.Macaron = macaron;
			this.MacaronGeki = macaronG;
			this.MacaronEx = macaronEX;
			this.Hold = hold;
			this.HoldEnd = holdE;
			this.Left = left;
			this.LeftEx = leftEX;
			this.Right = right;
			this.RightEx = rightEX;
			this.FlickLeft = flickLeft;
			this.FlickRight = flickRight;
			this.Pudding = pudding;
			this.Dodge = dodge;
			this.Graze = graze;
			this.Damage = damage;
			this.Laser = laster;
			this.Tick = tick;
		}

		[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
		public string GetClipName(string target)
		{
			// A null or unknown key matches no case and falls through to the empty-string return,
			// so a misspelled key yields "" rather than an exception.
			switch (target)
			{
			case "Macaron":
				return this.Macaron;
			case "MacaronGeki":
				return this.MacaronGeki;
			case "MacaronEX":
				return this.MacaronEx;
			case "Hold":
				return this.Hold;
			case "HoldEnd":
				return this.HoldEnd;
			case "Left":
				return this.Left;
			case "LeftEX":
				return this.LeftEx;
			case "Right":
				return this.Right;
			case "RightEX":
				return this.RightEx;
			case "FlickLeft":
				return this.FlickLeft;
			case "FlickRight":
				return this.FlickRight;
			case "Pudding":
				return this.Pudding;
			case "Dodge":
				return this.Dodge;
			case "Graze":
				return this.Graze;
			case "Damage":
				return this.Damage;
			case "Laser":
				return this.Laser;
			case "Tick":
				return this.Tick;
			}
			return "";
		}

		[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
		public void SetClip(string target, string value)
		{
			switch (target)
			{
			case "Macaron":
				this.Macaron = value;
				return;
			case "MacaronGeki":
				this.MacaronGeki = value;
				return;
			case "MacaronEX":
				this.MacaronEx = value;
				return;
			case "Hold":
				this.Hold = value;
				return;
			case "HoldEnd":
				this.HoldEnd = value;
				return;
			case "Left":
				this.Left = value;
				return;
			case "LeftEX":
				this.LeftEx = value;
				return;
			case "Right":
				this.Right = value;
				return;
			case "RightEX":
				this.RightEx = value;
				return;
			case "FlickLeft":
				this.FlickLeft = value;
				return;
			case "FlickRight":
				this.FlickRight = value;
				return;
			case "Pudding":
				this.Pudding = value;
				return;
			case "Dodge":
				this.Dodge = value;
				return;
			case "Graze":
				this.Graze = value;
				return;
			case "Damage":
				this.Damage = value;
				return;
			case "Laser":
				this.Laser = value;
				return;
			case "Tick":
				this.Tick = value;
				return;
			}
		}

		public string Macaron;

		public string MacaronGeki;

		public string MacaronEx;

		public string Hold;

		public string HoldEnd;

		public string Left;

		public string LeftEx;

		public string Right;

		public string RightEx;

		public string FlickLeft;

		public string FlickRight;

		public string Pudding;

		public string Dodge;

		/// <summary>
		/// Declared before Graze, although the constructor takes graze before laster. Assignment is
		/// by name in the constructor, so the field order itself has no effect.
		/// </summary>
		public string Laser;

		public string Graze;

		public string Damage;

		public string Tick;
	}
}
