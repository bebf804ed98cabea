/*
 * Holds one chart's listing data on a Unity component: display strings, BPM range, note counts
 * kept as text, boss data, audio timing, a jacket texture, a panel colour and a best record. The
 * constructor copies its arguments into the fields and then calls SetIntLevel, which turns the
 * level text into an integer so levels can be compared as numbers. maxCombo is kept twice, as
 * intMaxCombo and as its text. Some fields, such as jacket, panelColor, listContent and
 * bestRecord, are left at their defaults by the constructor.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCause("Class: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[NotObfuscatedCause("Namespace: MonoBehaviour obfuscation is deactivated - Obfuscator Free is used.")]
[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class MusicProp : MonoBehaviour
{
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public int index;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string title;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string artist;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string genre;

	/// <summary>
	/// Level text such as "13" or "13+"; SetIntLevel counts a trailing plus as half a level. After
	/// changing this, call SetIntLevel again so that intLevel stays in step.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string level;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float maxBpm;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float minBpm;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public int rank;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string scoreName;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string designer;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string bossName;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public int bossLv;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public int bossAttr;

	/// <summary>
	/// Text form of intMaxCombo, written by the constructor; changing one later does not update the
	/// other.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string maxCombo;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string macaron;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string macalong;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string pudding;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string flick;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string bullet;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string laser;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public string events;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float audioOffset;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float audioLength;

	/// <summary>
	/// Set from the constructor's index argument.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public int sort;

	/// <summary>
	/// Level times 10, plus 5 for a trailing plus, or 999999999 when the text is not an integer;
	/// see SetIntLevel.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public int intLevel;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public int intMaxCombo;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Texture jacket;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Color panelColor;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public GameObject listContent;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public BestRecord bestRecord;

	/// <summary>
	/// Every argument has a default, so new MusicProp() gives a placeholder chart at level "0" with
	/// intLevel 0. SetIntLevel reads this.level, so it has to stay after the assignment of level.
	/// </summary>
	public MusicProp(int index = 0, string title = "Music Title", string artist = "Artist", string genre = "Genre", string level = "0", float minBpm = 120f, float maxBpm = 180f, int rank = 4, string scoreName = "MASTER", string designer = "DesignerName", string bossName = "BossName", int bossLv = 1, int bossAttr = 0, int maxCombo = 0, string macaron = "0", string macalong = "0", string pudding = "0", string flick = "0", string bullet = "0", string laser = "0", string events = "0", float audioOffset = 0f, float audioLength = 0f)
	{
		sort = index;
		this.title = title;
		this.artist = artist;
		this.genre = genre;
		this.level = level;
		this.minBpm = minBpm;
		this.maxBpm = maxBpm;
		this.rank = rank;
		this.scoreName = scoreName;
		this.designer = designer;
		this.bossName = bossName;
		this.bossLv = bossLv;
		this.bossAttr = bossAttr;
		intMaxCombo = maxCombo;
		// The "0" custom format writes the integer digits with no group separators, so 1234
		// becomes "1234".
		this.maxCombo = intMaxCombo.ToString("0");
		this.macaron = macaron;
		this.macalong = macalong;
		this.pudding = pudding;
		this.flick = flick;
		this.bullet = bullet;
		this.laser = laser;
		this.events = events;
		this.audioOffset = audioOffset;
		this.audioLength = audioLength;
		SetIntLevel();
	}

	/// <summary>
	/// Derives intLevel from level; the song list calls it again when it sets a chart's level.
	/// </summary>
	public void SetIntLevel()
	{
		// A null level throws here. Only a plus at the end sets the flag, but the Replace below
		// drops every plus, so "+13" and "1+3" both parse as 13 and give 130 without the bonus.
		bool isPlus = this.level.EndsWith("+");
		int parsedLevel;
		// TryParse uses the default integer style, which accepts surrounding whitespace and a
		// leading sign, so "-3" gives -30.
		if (int.TryParse(this.level.Replace("+", ""), out parsedLevel))
		{
			// Scaling by 10 leaves room for the plus step: "13" gives 130 and "13+" gives 135,
			// which lies between 130 and 140. The multiplication is unchecked, so parsed values
			// above 214748364 wrap.
			parsedLevel *= 10;
			if (isPlus)
			{
				parsedLevel += 5;
			}
		}
		else
		{
			// Text that is not an integer, such as "?", gets this value, which is larger than the
			// result for any level up to 99999999 (999999990).
			parsedLevel = 999999999;
		}
		intLevel = parsedLevel;
	}
}
