/*
 * Snapshots a CardData into plain serializable fields, casting attribute, type and both skills to
 * int for storage.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class JRecordCard
{
	/// <summary>
	/// Overwrites every field from prop, and a null prop throws NullReferenceException at the first
	/// read.
	/// </summary>
	public void Create(CardData prop)
	{
		this.name = prop.name;
		this.atk = prop.atk;
		this.attribute = (int)prop.attribute;
		this.type = (int)prop.type;
		this.jewelBonus = prop.jewelBonus;
		this.mainSkill = (int)prop.skillMain;
		this.mainSkillValue = prop.skillMainValue;
		this.subSkill = (int)prop.skillSub;
		this.subSkillValue = prop.skillSubValue;
		this.rarity = prop.rarity;
	}

	public string name;

	public int atk;

	public int attribute;

	public int type;

	public int jewelBonus;

	public int mainSkill;

	public int mainSkillValue;

	public int subSkill;

	public int subSkillValue;

	public string rarity;
}
