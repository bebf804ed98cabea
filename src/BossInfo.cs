using UnityEngine;

/// <summary>
/// The boss of a chart. Its HP and the HP of each cat before it grow with the boss level and with
/// the weighted note count of their part of the chart, so a full deck of average cards defeats
/// several cats and then the boss on an all-Kangeki play.
/// </summary>
public class BossInfo
{
	public string name;

	public int level;

	public int attr;

	/// <summary>
	/// Justice seconds at which the boss appears; notes before it fight the cats.
	/// </summary>
	public float AppearSec;

	public float bossHp;

	public BossInfo(string name, int level, int attr, float appearSec)
	{
		this.name = name;
		this.level = level;
		this.attr = attr;
		AppearSec = appearSec;
	}

	/// <summary>
	/// HP of the cat that comes after the given number of defeated cats; each one is half the
	/// first cat's HP tougher than the one before.
	/// </summary>
	public float CatHP(int notes, int defeated)
	{
		return Mathf.Max(1, notes) * (level + 99) * 0.5f * (1f + defeated * 0.5f);
	}

	public void SetBossHP(int notes)
	{
		bossHp = Mathf.Max(1, notes) * (level + 99) * 5f;
	}
}
