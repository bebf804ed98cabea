/*
 * Holds the results and settings of a play as plain public int, float, bool, array and string
 * fields, with no methods or logic of its own. The [Serializable] attribute and public fields let
 * Unity's serializer and Json.NET, which writes public fields by default, save and load it. Each
 * field name becomes the stored key, so renaming a field leaves old saved data unmatched for it.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class JRecord
{
	public int playCount;

	public int pkangeki;

	public int kangeki;

	public int geki;

	public int hit;

	public int miss;

	public int pudding;

	public int dodge;

	public int graze;

	public int damage;

	public int maxCombo;

	public int totalCombo;

	public int totalPudding;

	public int totalTapioca;

	public int tScore;

	public int bScore;

	public int bScoreLeft;

	public int bScoreCenter;

	public int bScoreRight;

	public int pScore;

	public int pScoreRate;

	public int pScoreMax;

	public int od;

	public int defeatCat;

	public int defeatBoss;

	public int damageCat;

	public int damageBoss;

	public int jewel;

	public int money;

	public int red1;

	public int red2;

	public int green1;

	public int green2;

	public int blue1;

	public int blue2;

	public int side1;

	public int side2;

	public int menu1;

	public int menu2;

	public int menu3;

	public int menu4;

	public float lever;

	public int just;

	public int fast;

	public int late;

	public float average;

	public float macaron;

	public float macaronHold;

	public float side;

	public float sideHold;

	public float flick;

	/// <summary>
	/// Arrays stay null rather than empty until assigned, so readers should check for null before
	/// indexing.
	/// </summary>
	public int[] judgeGraphCounts;

	public int[] musicbarPKangeki;

	public int[] musicbarKangeki;

	public int[] musicbarGeki;

	public int[] musicbarHit;

	public int[] musicbarMiss;

	public int[] musicbarDamage;

	public float[] lifeChartPoints;

	/// <summary>
	/// Each entry is a JRecordCard filled by Create, so the record holds copied values instead of a
	/// CardData reference.
	/// </summary>
	public JRecordCard[] cards;

	public int gpBoost;

	public float pitch;

	public float hiSpeed;

	public bool mirror;

	public bool cross;

	public bool rMacaron;

	public bool rSide;

	public bool rFlick;

	public bool rPudding;

	public bool rPuddingLevel;

	public bool rTapioca;

	public bool rTapiLevel;

	public bool rColor;

	public bool colorfulMacaron;

	public bool rRotation;

	public bool rScale;

	public bool rSpeed;

	public bool allEX;

	public bool allNotEX;

	public float allPush;

	public float randomIn3Lane;

	public int allHorming;

	public bool allHormingZero;

	public bool autoMacaron;

	public bool autoSide;

	public bool autoFlick;

	public bool autoPudding;

	public bool invincible;

	public bool pscore;

	public int gauge;

	/// <summary>
	/// Both strings are stored exactly as assigned and are not parsed or checked here.
	/// </summary>
	public string date;

	public string version;
}
