/*
 * Builds a snapshot of one finished play by copying values out of the static state in Scorer,
 * InputCtrl and GameCtrl.options into the fields inherited from JRecord. The constructor allocates
 * fixed-size arrays, and Create fills them in place. Create therefore depends on those arrays
 * keeping the sizes the constructor gives them. Create reads whatever the static counters hold at
 * the moment it is called.
 */
using System;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCause("Namespace: Obfuscator Free is used.")]
public class Record : JRecord
{
	public Record()
	{
		// Three slots, because Create fills exactly indices 0 to 2 from Scorer.stCardProps[0..2].
		this.cards = new JRecordCard[3];
		// One slot per timing bucket. Create stores them in order from Nega6 at index 0 through
		// Just at 6 to Posi6 at 12.
		this.judgeGraphCounts = new int[13];
		// These 100-slot arrays match the fixed loop in Create. That loop reads indices 0 to 99 of
		// Scorer.musicbarElements and Scorer.lifeChartPoints, so both must hold at least 100
		// entries.
		this.musicbarPKangeki = new int[100];
		this.musicbarKangeki = new int[100];
		this.musicbarGeki = new int[100];
		this.musicbarHit = new int[100];
		this.musicbarMiss = new int[100];
		this.musicbarDamage = new int[100];
		this.lifeChartPoints = new float[100];
	}

	/// <summary>
	/// Overwrites every captured field from the current static state and stores the caller's count
	/// as playCount. Calling it again on the same instance replaces the earlier snapshot.
	/// </summary>
	[NotObfuscatedCause("Because of the global Method obfuscation settings.")]
	public void Create(int count)
	{
		this.playCount = count;
		this.version = Application.version;
		this.pkangeki = Scorer.judgeCounts[JudgeType.Knockout];
		this.kangeki = Scorer.judgeCounts[JudgeType.Kangeki];
		this.geki = Scorer.judgeCounts[JudgeType.Geki];
		this.hit = Scorer.judgeCounts[JudgeType.Hit];
		this.miss = Scorer.judgeCounts[JudgeType.Miss];
		this.pudding = Scorer.judgeCounts[JudgeType.Pudding];
		this.dodge = Scorer.judgeCounts[JudgeType.Dodge];
		this.graze = Scorer.judgeCounts[JudgeType.Graze];
		this.damage = Scorer.judgeCounts[JudgeType.Damage];
		this.maxCombo = Scorer.maxCombo;
		this.totalCombo = Scorer.totalCombo;
		this.totalPudding = Scorer.totalPudding;
		this.totalTapioca = Scorer.totalTapioca;
		// The double scores are cast to float and floored, dropping any fraction: 1234.7 becomes
		// 1234.
		this.tScore = Mathf.FloorToInt((float)Scorer.tScore);
		this.bScore = Mathf.FloorToInt((float)Scorer.bScore);
		this.bScoreLeft = Mathf.FloorToInt((float)Scorer.bScoreLeft);
		this.bScoreCenter = Mathf.FloorToInt((float)Scorer.bScoreCenter);
		this.bScoreRight = Mathf.FloorToInt((float)Scorer.bScoreRight);
		PlayOptions instance = GameCtrl.options;
		// pScore and pScoreMax are kept only when the Hidden option is on. Otherwise both are
		// stored as 0.
		if (instance.Hidden)
		{
			this.pScore = Scorer.pScore;
			this.pScoreMax = Scorer.pMaxScore;
		}
		else
		{
			this.pScore = 0;
			this.pScoreMax = 0;
		}
		// The rate is computed whether or not Hidden is on, and a zero maximum gives 0 instead of
		// dividing by zero. With pScore 750 and a maximum of 1000, the rate is 0.75 × 10000 =
		// 7500.
		if (Scorer.pMaxScore == 0)
		{
			this.pScoreRate = 0;
		}
		else
		{
			this.pScoreRate = Mathf.FloorToInt((float)Scorer.pScore / (float)Scorer.pMaxScore * 10000f);
		}
		// Scaled by 100 and floored, so a totalOD of 1.234 is stored as 123.
		this.od = Mathf.FloorToInt(Scorer.totalOD * 100f);
		this.defeatCat = Scorer.catDefeat;
		this.defeatBoss = Scorer.bossDefeat;
		this.damageCat = Mathf.FloorToInt(Scorer.catDamage);
		this.damageBoss = Mathf.FloorToInt(Scorer.bossDamage);
		this.jewel = Scorer.jewelCount;
		this.money = Scorer.moneyCount;
		this.red1 = InputCtrl.countRed1;
		this.red2 = InputCtrl.countRed2;
		this.green1 = InputCtrl.countGreen1;
		this.green2 = InputCtrl.countGreen2;
		this.blue1 = InputCtrl.countBlue1;
		this.blue2 = InputCtrl.countBlue2;
		this.side1 = InputCtrl.countSide1;
		this.side2 = InputCtrl.countSide2;
		this.menu1 = InputCtrl.countMenu1;
		this.menu2 = InputCtrl.countMenu2;
		this.menu3 = InputCtrl.countMenu3;
		this.menu4 = InputCtrl.countMenu4;
		this.lever = InputCtrl.countLever;
		this.judgeGraphCounts[0] = Scorer.judgeTimeCount[JudgeKind.Nega6];
		this.judgeGraphCounts[1] = Scorer.judgeTimeCount[JudgeKind.Nega5];
		this.judgeGraphCounts[2] = Scorer.judgeTimeCount[JudgeKind.Nega4];
		this.judgeGraphCounts[3] = Scorer.judgeTimeCount[JudgeKind.Nega3];
		this.judgeGraphCounts[4] = Scorer.judgeTimeCount[JudgeKind.Nega2];
		this.judgeGraphCounts[5] = Scorer.judgeTimeCount[JudgeKind.Nega1];
		this.judgeGraphCounts[6] = Scorer.judgeTimeCount[JudgeKind.Just];
		this.judgeGraphCounts[7] = Scorer.judgeTimeCount[JudgeKind.Posi1];
		this.judgeGraphCounts[8] = Scorer.judgeTimeCount[JudgeKind.Posi2];
		this.judgeGraphCounts[9] = Scorer.judgeTimeCount[JudgeKind.Posi3];
		this.judgeGraphCounts[10] = Scorer.judgeTimeCount[JudgeKind.Posi4];
		this.judgeGraphCounts[11] = Scorer.judgeTimeCount[JudgeKind.Posi5];
		this.judgeGraphCounts[12] = Scorer.judgeTimeCount[JudgeKind.Posi6];
		// fast sums the six Nega buckets, the same values as judgeGraphCounts[0..5]. late sums the
		// six Posi buckets, matching indices 7 to 12. Together with just, they add up to the whole
		// graph.
		this.fast = Scorer.judgeTimeCount[JudgeKind.Nega6] + Scorer.judgeTimeCount[JudgeKind.Nega5] + Scorer.judgeTimeCount[JudgeKind.Nega4] + Scorer.judgeTimeCount[JudgeKind.Nega3] + Scorer.judgeTimeCount[JudgeKind.Nega2] + Scorer.judgeTimeCount[JudgeKind.Nega1];
		this.just = Scorer.judgeTimeCount[JudgeKind.Just];
		this.late = Scorer.judgeTimeCount[JudgeKind.Posi1] + Scorer.judgeTimeCount[JudgeKind.Posi2] + Scorer.judgeTimeCount[JudgeKind.Posi3] + Scorer.judgeTimeCount[JudgeKind.Posi4] + Scorer.judgeTimeCount[JudgeKind.Posi5] + Scorer.judgeTimeCount[JudgeKind.Posi6];
		this.average = Scorer.judgeTimeAverage;
		// Each ratio is count divided by max, such as 45 / 50 = 0.9. A max of 0 yields 0 rather
		// than NaN.
		this.macaron = ((Scorer.jtMacaronMax == 0) ? 0f : ((float)Scorer.jtMacaronCount / (float)Scorer.jtMacaronMax));
		this.macaronHold = ((Scorer.jtMacaronHoldMax == 0) ? 0f : ((float)Scorer.jtMacaronHoldCount / (float)Scorer.jtMacaronHoldMax));
		this.side = ((Scorer.jtSideMax == 0) ? 0f : ((float)Scorer.jtSideCount / (float)Scorer.jtSideMax));
		this.sideHold = ((Scorer.jtSideHoldMax == 0) ? 0f : ((float)Scorer.jtSideHoldCount / (float)Scorer.jtSideHoldMax));
		this.flick = ((Scorer.jtFlickMax == 0) ? 0f : ((float)Scorer.jtFlickCount / (float)Scorer.jtFlickMax));
		for (int i = 0; i < 100; i++)
		{
			// Each element's six parts map in order to the PKangeki, Kangeki, Geki, Hit, Miss and
			// Damage bar arrays.
			ScoreBreakdown element = Scorer.musicbarElements[i];
			this.musicbarPKangeki[i] = element.FirstPart;
			this.musicbarKangeki[i] = element.SecondPart;
			this.musicbarGeki[i] = element.ThirdPart;
			this.musicbarHit[i] = element.FourthPart;
			this.musicbarMiss[i] = element.FifthPart;
			this.musicbarDamage[i] = element.SixthPart;
			this.lifeChartPoints[i] = Scorer.lifeChartPoints[i];
		}
		// New card objects are created on every call, so repeated calls never reuse cards from an
		// earlier snapshot.
		this.cards[0] = new JRecordCard();
		this.cards[1] = new JRecordCard();
		this.cards[2] = new JRecordCard();
		this.cards[0].Create(Scorer.stCardProps[0]);
		this.cards[1].Create(Scorer.stCardProps[1]);
		this.cards[2].Create(Scorer.stCardProps[2]);
		this.gpBoost = instance.BoostMultiplier;
		this.pitch = instance.Pitch;
		this.hiSpeed = instance.Speed;
		this.mirror = instance.Mirror;
		this.cross = instance.Cross;
		this.rMacaron = instance.RandomMacaron;
		this.rSide = instance.RandomSide;
		this.rFlick = instance.RandomFlick;
		this.rPudding = instance.RandomPudding;
		this.rPuddingLevel = instance.RandomPuddingType;
		this.rTapioca = instance.RandomTapioca;
		this.rTapiLevel = instance.RandomTapiocaType;
		this.rColor = instance.RandomLaneColor;
		this.colorfulMacaron = instance.ColorfulMacaron;
		this.rRotation = instance.RandomRotation;
		this.rScale = instance.RandomScale;
		this.rSpeed = instance.RandomSpeed;
		this.allEX = instance.AllEx;
		this.allNotEX = instance.AllNotEx;
		this.allPush = instance.AllPush;
		this.randomIn3Lane = instance.NoteScale;
		this.allHorming = instance.AllHorming;
		this.allHormingZero = instance.AllHormingCritical;
		this.autoMacaron = instance.AutoMacaron;
		this.autoSide = instance.AutoSide;
		this.autoFlick = instance.AutoFlick;
		this.autoPudding = instance.AutoPudding;
		this.invincible = instance.Invincible;
		// pscore records the same Hidden flag that decided above whether pScore and pScoreMax were
		// kept.
		this.pscore = instance.Hidden;
		this.gauge = instance.Gauge.Id;
		// The local time is stored as a 24-hour string, formatted with the current culture.
		this.date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
	}
}
