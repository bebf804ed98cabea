using UnityEngine;

/// <summary>
/// One card of the player's deck. type and attribute index the KANGEKI card colour tables. A card
/// has a main and a sub skill; the skill ids are unique over all card types. The attack values for
/// the three phases of a play are filled by SetPlusAtk.
/// </summary>
public class CardData
{
	public const int ATTACK = 0;
	public const int BOOST = 1;
	public const int GUARD = 2;

	public const int RED = 0;
	public const int BLUE = 1;
	public const int YELLOW = 2;
	public const int ORANGE = 3;

	public const int SKILL_GUARD = 0;
	public const int SKILL_GUARD_BOSS = 1;
	public const int SKILL_GUARD_BARRIOR = 2;
	public const int SKILL_GUARD_DELUSION = 3;
	public const int SKILL_HEAL = 4;
	public const int SKILL_ATTACK = 5;
	public const int SKILL_ATTACK_BOSS = 6;
	public const int SKILL_ATTACK_FIRST = 7;
	public const int SKILL_ATTACK_AFTER = 8;
	public const int SKILL_ATTACK_TRUST = 9;
	public const int SKILL_ATTACK_GRAZE = 10;
	public const int SKILL_ATTACK_SURROUND = 11;
	public const int SKILL_ATTACK_SLASH = 12;
	public const int SKILL_BOOST = 13;
	public const int SKILL_BOOST_BOSS = 14;
	public const int SKILL_BOOST_ALL = 15;
	public const int SKILL_BOOST_BOSS_ALL = 16;
	public const int SKILL_BOOST_TRUST = 17;
	public const int SKILL_BOOST_GRAZE = 18;
	public const int SKILL_BOOST_SURROUND = 19;

	static readonly string[] TypeNames = { "アタック", "ブースト", "ガード" };
	static readonly string[] AttrNames = { "レッド", "ブルー", "イエロー", "オレンジ" };
	static readonly string[] SkillNames = {
		"ガード", "ボスガード", "バリア", "イージス", "ヒール",
		"アタック", "ボスアタック", "先制アタック", "追撃アタック", "トラストアタック", "グレイズアタック", "背水アタック", "スラッシュ",
		"ブースト", "ボスブースト", "ブーストオール", "ボスブーストオール", "トラストブースト", "グレイズブースト", "背水ブースト"
	};
	static readonly string[] SkillTexts = {
		"受けるダメージを{0}%カット",
		"ボス戦で受けるダメージを{0}%カット",
		"中ダメージを{0}%カット",
		"中・大ダメージを{0}%カット",
		"回復量を{0}%アップ",
		"攻撃力を{0}%アップ",
		"ボス戦とOD中の攻撃力を{0}%アップ",
		"OD前の攻撃力を{0}%アップ",
		"OD中の攻撃力を{0}%アップ",
		"親密度に応じて攻撃力を最大{0}%アップ",
		"グレイズ数+{0}%攻撃力アップ",
		"HPが少ないほど攻撃力を{0}%アップ",
		"ボスに{0}%のスラッシュ",
		"アタックカードの攻撃力を{0}%アップ",
		"ボス戦のアタックカードの攻撃力を{0}%アップ",
		"全カードの攻撃力を{0}%アップ",
		"ボス戦の全カードの攻撃力を{0}%アップ",
		"親密度に応じて攻撃力を{0}%アップ",
		"グレイズ数に応じて攻撃力を{0}%アップ",
		"HPが少ないほど攻撃力を{0}%アップ"
	};

	public string name;

	public int atk;

	public int attribute;

	public int type;

	public int jewelBonus;

	public int skillMain;

	public int skillMainValue;

	public int skillSub;

	public int skillSubValue;

	public string rarity = "N";

	public string skillTitle = "";

	public string skillDescription = "";

	/// <summary>
	/// Folder of the card's ini file; empty for a card that was never exported.
	/// </summary>
	public string iniDirectory = "";

	public string iniPath = "";

	public string texturePath = "";

	public Texture texture;

	/// <summary>
	/// Attribute bonus against the boss, in percent points of atk.
	/// </summary>
	public float attrCoe;

	public float catAtk;

	public float bossAtk;

	public float odAtk;

	public CardData(string name, int atk, int attribute, int type)
	{
		this.name = name;
		this.atk = atk;
		this.attribute = attribute;
		this.type = type;
		skillMain = type == ATTACK ? SKILL_ATTACK : type == BOOST ? SKILL_BOOST : SKILL_GUARD;
		skillSub = SKILL_ATTACK;
		catAtk = atk;
		bossAtk = atk;
		odAtk = atk;
	}

	public string TypeText()
	{
		return TypeNames[type];
	}

	public string AttrText()
	{
		return AttrNames[attribute];
	}

	public void SetSkillTitle()
	{
		skillTitle = SkillNames[skillMain] + " / " + SkillNames[skillSub];
	}

	public void SetDescription()
	{
		skillDescription = string.Format(SkillTexts[skillMain], skillMainValue) + "\n" + string.Format(SkillTexts[skillSub], skillSubValue);
	}

	/// <summary>
	/// Brings every value into the range the card editor allows, and refreshes the texts.
	/// </summary>
	public void Validate()
	{
		atk = Mathf.Clamp(atk, 1, 999);
		attribute = Mathf.Clamp(attribute, RED, ORANGE);
		type = Mathf.Clamp(type, ATTACK, GUARD);
		jewelBonus = Mathf.Clamp(jewelBonus, 0, 9);
		skillMain = Mathf.Clamp(skillMain, 0, SkillNames.Length - 1);
		skillSub = Mathf.Clamp(skillSub, 0, SkillNames.Length - 1);
		skillMainValue = Mathf.Clamp(skillMainValue, 0, 99);
		skillSubValue = Mathf.Clamp(skillSubValue, 0, 99);
		if (string.IsNullOrEmpty(name))
			name = "Name";
		SetSkillTitle();
		SetDescription();
	}

	/// <summary>
	/// Sets the attack of each phase from the skill percentages for that phase plus attrCoe. For
	/// example, atk 100 with 20% and attrCoe 10 gives 130.
	/// </summary>
	public void SetPlusAtk(int catPercent, int bossPercent, int odPercent)
	{
		catAtk = atk * (100f + catPercent + attrCoe) / 100f;
		bossAtk = atk * (100f + bossPercent + attrCoe) / 100f;
		odAtk = atk * (100f + odPercent + attrCoe) / 100f;
	}
}
