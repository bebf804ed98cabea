/*
 * Holds a player's saved profile and settings: name and title, currencies, intimacy values, play
 * times, preview mixer levels, list sort keys, and nested edit options and play counters. The
 * constructor fills the fields with starting defaults and creates fresh nested objects for each
 * profile. TotalYen and TotalIntimacyExp derive totals from TotalGP alone. CalcIntimacyLv turns an
 * experience amount into IntimacyLevel and IntimacyProgress and overwrites both.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class PlayerProfile
{
	/// <summary>
	/// SelectHint is not assigned here, so it starts false like any unset bool field.
	/// </summary>
	public PlayerProfile()
	{
		PlayerName = "おなまえ";
		Title = "KANGEKI はじめました";
		TitleGrade = 0;
		TitleColor = 0;
		TitleFontMaterial = 0;
		TitleFontLightness = 0;
		BattlePoint = 0;
		Rating = 0.0m;
		Money = 0;
		Jewel = 0;
		Intimacy = 0;
		EditIntimacy = 0;
		IntimacyLevel = 0;
		IntimacyProgress = 0f;
		Track = 0;
		TotalGP = 0;
		PlayTimeInEdit = 0;
		PlayTimeInSelect = 0;
		PlayTimeInMain = 0;
		CardPathLeft = "";
		CardPathCenter = "";
		CardPathRight = "";
		Authority = 0;
		Language = "ja";
		LanguageUI = "en";
		ShowPlayerCard = true;
		SaveBestRecord = false;
		OntrollerLeverMin = 100;
		OntrollerLeverMax = 595;
		Zombie = false;
		VSyncMode = Setting.FrameRateMode.VSYNC;
		FieldOffset = 0f;
		JudgeOffset = 0f;
		PreviewBGMVolume = 30f;
		PreviewTickVolume = 100f;
		PreviewNoteVolume = 50f;
		PreviewPuddingVolume = 50f;
		PreviewJudgeOrange = 100f;
		PreviewJudgeBlue = 100f;
		PreviewPitch = 10f;
		PreviewPositionAtStop = 0;
		SortMain = 0;
		SortMainIsAsc = true;
		SortSub = 5;
		SortSubIsAsc = true;
		EditOptions = new DisplayOptions2();
		Counters = new Counters2();
	}

	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	public int TotalYen()
	{
		// Every started 120 exp counts. For example, 250 exp gives 3 * 100 = 300.
		return Mathf.CeilToInt((float)TotalGP / 120) * 100;
	}

	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	public int TotalIntimacyExp()
	{
		// TotalGP / 40 is integer division done before the cast, so the floor is already taken:
		// 250 gives 6 and then 18. Negative totals truncate toward zero, so -50 gives -3.
		return Mathf.FloorToInt((float)(TotalGP / 40)) * 3;
	}

	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	public void CalcIntimacyLv(int exp)
	{
		// exp * 10 is unchecked, so exp above int.MaxValue / 10 wraps. A result of 0 or less skips
		// the loop, which leaves required at 0, and the progress is then set to 0.
		int remaining = exp * 10;
		int required = 0;
		int level = 0;
		// Each pass charges the cost of the current level and takes whole levels off until the
		// rest no longer covers the next cost. Example: exp 10 gives 100; level 0 costs 60, which
		// leaves 40 at level 1; level 1 costs 60, so the loop stops with progress 40 / 60 and
		// IntimacyLevel 1.
		while (remaining > 0)
		{
			required = 0;
			if (level < 100)
			{
				// step starts at level / 10, and the next step is already past level, so this loop
				// runs once and adds 60 * (level / 10). With the 60 below, a level under 100 costs
				// 60 * (level / 10 + 1): 60 for level 0 and 180 for level 25.
				for (int step = Mathf.FloorToInt((float)(level / 10)); step * 10 <= level; step++)
				{
					required += 60 + (step - 1) * 60;
				}
				required += 60;
			}
			else if (level >= 100)
			{
				int tier = Mathf.FloorToInt((float)(level / 100));
				int rest = level - tier * 100;
				// From 600 up, a fixed multiplier replaces the hundreds digit: 14 for 600 to 699
				// and 800 to 899, and 21 for 700 to 799 and 900 upward. Below 600 the multiplier
				// stays level / 100, from 1 to 5.
				if (level >= 900)
				{
					tier = 21;
				}
				else if (level >= 800)
				{
					tier = 14;
				}
				else if (level >= 700)
				{
					tier = 21;
				}
				else if (level >= 600)
				{
					tier = 14;
				}
				// As above, the loop runs once, so the cost is 6 * (rest / 10 + 1) * (10 + 2 *
				// tier): level 100 costs 72 and level 650 costs 6 * 6 * 38 = 1368.
				for (int step = Mathf.FloorToInt((float)(rest / 10)); step * 10 <= rest; step++)
				{
					required += (6 + ((step - 1) * 6)) * (10 + (2 * tier));
				}
				required += 6 * (10 + (2 * tier));
			}
			// On an exact match the level is counted and the loop stops with remaining still equal
			// to required, so the progress comes out as 1.
			if (remaining - required == 0)
			{
				level++;
				break;
			}
			if (remaining - required < 0)
			{
				break;
			}
			remaining -= required;
			level++;
		}
		IntimacyProgress = required == 0 ? 0f : (float)remaining / (float)required;
		// Only the stored level is capped; the loop itself can count past 9999.
		IntimacyLevel = Mathf.Min(level, 9999);
	}

	public string PlayerName;

	public string Title;

	public int TitleGrade;

	public int TitleColor;

	public int TitleFontMaterial;

	public int TitleFontLightness;

	public int BattlePoint;

	public decimal Rating;

	public int Money;

	public int Jewel;

	public int Intimacy;

	public int EditIntimacy;

	public int IntimacyLevel;

	public float IntimacyProgress;

	public int Track;

	public int TotalGP;

	public int PlayTimeInEdit;

	public int PlayTimeInSelect;

	public int PlayTimeInMain;

	public string CardPathLeft;

	public string CardPathCenter;

	public string CardPathRight;

	public int Authority;

	public string Language;

	public string LanguageUI;

	public bool SelectHint;

	public bool ShowPlayerCard;

	public bool SaveBestRecord;

	public int OntrollerLeverMin;

	public int OntrollerLeverMax;

	public bool Zombie;

	public Setting.FrameRateMode VSyncMode;

	public float FieldOffset;

	public float JudgeOffset;

	public float PreviewBGMVolume;

	public float PreviewTickVolume;

	public float PreviewNoteVolume;

	public float PreviewPuddingVolume;

	public float PreviewJudgeOrange;

	public float PreviewJudgeBlue;

	public float PreviewPitch;

	public int PreviewPositionAtStop;

	public int SortMain;

	public bool SortMainIsAsc;

	public int SortSub;

	public bool SortSubIsAsc;

	public DisplayOptions2 EditOptions;

	public Counters2 Counters;

	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public class DisplayOptions2
	{
		public DisplayOptions2()
		{
			Volume = 1f;
			AutoLoadKngk = false;
			AutoLoadKngkPath = "Path";
			LimitX = false;
			ObjectScale = 1;
			CursorThickness = 1;
			Logging = 0;
			CameraSensitivityX = 10;
			CameraSensitivityY = 10;
			CameraSensitivityZ = 10;
			Hint = true;
			ShortcutHeader = false;
			ShortcutMain = false;
		}

		public float Volume;

		public bool AutoLoadKngk;

		public string AutoLoadKngkPath;

		public bool LimitX;

		public int ObjectScale;

		public int CursorThickness;

		public int Logging;

		public int CameraSensitivityX;

		public int CameraSensitivityY;

		public int CameraSensitivityZ;

		public bool Hint;

		public bool ShortcutHeader;

		public bool ShortcutMain;
	}

	/// <summary>
	/// Play statistics. All start at zero; Pudding is left to the default 0.
	/// </summary>
	[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
	public class Counters2
	{
		public Counters2()
		{
			Red1 = 0;
			Red2 = 0;
			Green1 = 0;
			Green2 = 0;
			Blue1 = 0;
			Blue2 = 0;
			Side1 = 0;
			Side2 = 0;
			Menu1 = 0;
			Menu2 = 0;
			Menu3 = 0;
			Menu4 = 0;
			Lever = 0f;
			PKangeki = 0;
			Kangeki = 0;
			Geki = 0;
			Hit = 0;
			Miss = 0;
			Dodge = 0;
			Graze = 0;
			Damage = 0;
			Macaron = 0;
			Defeat = 0;
			PScore = 0;
			FlyingMacaron = 0;
		}

		public int Red1;

		public int Red2;

		public int Green1;

		public int Green2;

		public int Blue1;

		public int Blue2;

		public int Side1;

		public int Side2;

		public int Menu1;

		public int Menu2;

		public int Menu3;

		public int Menu4;

		public float Lever;

		public int PKangeki;

		public int Kangeki;

		public int Geki;

		public int Hit;

		public int Miss;

		public int Pudding;

		public int Dodge;

		public int Graze;

		public int Damage;

		public int Macaron;

		public int Defeat;

		public int PScore;

		public int FlyingMacaron;
	}
}
