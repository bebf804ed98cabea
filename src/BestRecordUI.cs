/*
 * Fills a Unity record screen for one stage from bestRecord in two parts. The first is the
 * aggregate best scores, play and win totals and trophy counters. The second is a per-play panel
 * with raw counts, derived percentages and three charts drawn through recordGraph. The two parts
 * share bestRecord, which is assigned from outside, and current, the page being shown.
 * WriteBestRecord and WriteBestRecordNull reset current to 0 but never draw the per-play panel, so
 * WriteRecord or WriteRecordNull is a separate call. PreviousRecord and NextRecord then move
 * current one step and redraw through WriteRecord.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Newtonsoft.Json;
using static StageSettings;
using System.Linq;

public class BestRecordUI : MonoBehaviour
{
    /// <summary>
    /// WriteRecord erases each of its three charts before drawing a new one, and WriteRecordNull
    /// only erases them.
    /// </summary>
    [SerializeField] public RecordGraph recordGraph;

    [SerializeField] public TextMeshProUGUI tmpTitle;

    /// <summary>
    /// Each aggregate row receives a display string and a count through RecordContent.Write; the
    /// Null path passes "-" with a count of 0.
    /// </summary>
    [SerializeField] private RecordContent rcTScore;
    [SerializeField] private RecordContent rcBScore;
    [SerializeField] private RecordContent rcPScore;
    [SerializeField] private RecordContent rcPRate;
    [SerializeField] private RecordContent rcOD;

    /// <summary>
    /// Aggregate play, win and lose totals, written with thousands separators by WriteBestRecord.
    /// </summary>
    [SerializeField] private TextMeshProUGUI tmpPlay;
    [SerializeField] private TextMeshProUGUI tmpWin;
    [SerializeField] private TextMeshProUGUI tmpLose;

    /// <summary>
    /// Trophy counters, each read from bestRecord.trophyCount at the slot that TrophyIndex gives
    /// for one IdConstants value.
    /// </summary>
    [SerializeField] private TextMeshProUGUI tmpAllKangeki;
    [SerializeField] private TextMeshProUGUI tmpAllGeki;
    [SerializeField] private TextMeshProUGUI tmpFullCombo;
    [SerializeField] private TextMeshProUGUI tmpFullPudding;
    [SerializeField] private TextMeshProUGUI tmpNoDamage;
    [SerializeField] private TextMeshProUGUI tmpHard;
    [SerializeField] private TextMeshProUGUI tmpEXHard;
    [SerializeField] private TextMeshProUGUI tmpHazard;
    [SerializeField] private TextMeshProUGUI tmpFlareI;
    [SerializeField] private TextMeshProUGUI tmpFlareV;
    [SerializeField] private TextMeshProUGUI tmpFlareIX;
    [SerializeField] private TextMeshProUGUI tmpFlareEX;
    [SerializeField] private TextMeshProUGUI tmpEmblem;
    [SerializeField] private TextMeshProUGUI tmpAbsolute;
    [SerializeField] private TextMeshProUGUI tmpCatastrophe;

    /// <summary>
    /// Per-play fields, filled by WriteRecord from one JRecord and set to "-" or empty by
    /// WriteRecordNull.
    /// </summary>
    [SerializeField] private TextMeshProUGUI tmpPlayCount;
    [SerializeField] private TextMeshProUGUI tmpDate;
    [SerializeField] private TextMeshProUGUI tmpKok;
    [SerializeField] private TextMeshProUGUI tmpKangeki;
    [SerializeField] private TextMeshProUGUI tmpGeki;
    [SerializeField] private TextMeshProUGUI tmpHit;
    [SerializeField] private TextMeshProUGUI tmpMiss;
    [SerializeField] private TextMeshProUGUI tmpPudding;
    [SerializeField] private TextMeshProUGUI tmpDodge;
    [SerializeField] private TextMeshProUGUI tmpGraze;
    [SerializeField] private TextMeshProUGUI tmpDamage;
    [SerializeField] private TextMeshProUGUI tmpMaxCombo;
    [SerializeField] private TextMeshProUGUI tmpTotalCombo;
    [SerializeField] private TextMeshProUGUI tmpTotalPudding;
    [SerializeField] private TextMeshProUGUI tmpTotalTapioca;
    [SerializeField] private TextMeshProUGUI tmpPerKok;
    [SerializeField] private TextMeshProUGUI tmpPerKangeki;
    [SerializeField] private TextMeshProUGUI tmpPerGeki;
    [SerializeField] private TextMeshProUGUI tmpPerHit;
    [SerializeField] private TextMeshProUGUI tmpPerMiss;
    [SerializeField] private TextMeshProUGUI tmpPerPudding;
    [SerializeField] private TextMeshProUGUI tmpPerDodge;
    [SerializeField] private TextMeshProUGUI tmpPerGraze;
    [SerializeField] private TextMeshProUGUI tmpPerDamage;

    [SerializeField] private TextMeshProUGUI tmpTScore;
    [SerializeField] private TextMeshProUGUI tmpBScore;
    [SerializeField] private TextMeshProUGUI tmpBScoreLeft;
    [SerializeField] private TextMeshProUGUI tmpBScoreCenter;
    [SerializeField] private TextMeshProUGUI tmpBScoreRight;
    [SerializeField] private TextMeshProUGUI tmpPScore;
    [SerializeField] private TextMeshProUGUI tmpPMaxScore;
    [SerializeField] private TextMeshProUGUI tmpPScoreRate;
    [SerializeField] private TextMeshProUGUI tmpOD;

    [SerializeField] private TextMeshProUGUI tmpDefeatCat;
    [SerializeField] private TextMeshProUGUI tmpDefeatBoss;
    [SerializeField] private TextMeshProUGUI tmpDamageCat;
    [SerializeField] private TextMeshProUGUI tmpDamageBoss;

    [SerializeField] private TextMeshProUGUI tmpJewel;
    [SerializeField] private TextMeshProUGUI tmpMoney;
    [SerializeField] private TextMeshProUGUI tmpRed1;
    [SerializeField] private TextMeshProUGUI tmpRed2;
    [SerializeField] private TextMeshProUGUI tmpGreen1;
    [SerializeField] private TextMeshProUGUI tmpGreen2;
    [SerializeField] private TextMeshProUGUI tmpBlue1;
    [SerializeField] private TextMeshProUGUI tmpBlue2;
    [SerializeField] private TextMeshProUGUI tmpSide1;
    [SerializeField] private TextMeshProUGUI tmpSide2;
    [SerializeField] private TextMeshProUGUI tmpMenu1;
    [SerializeField] private TextMeshProUGUI tmpMenu2;
    [SerializeField] private TextMeshProUGUI tmpLever;
    [SerializeField] private TextMeshProUGUI tmpJust;
    [SerializeField] private TextMeshProUGUI tmpFast;
    [SerializeField] private TextMeshProUGUI tmpLate;
    [SerializeField] private TextMeshProUGUI tmpAverage;
    [SerializeField] private TextMeshProUGUI tmpMacaron;
    [SerializeField] private TextMeshProUGUI tmpMacaronHold;
    [SerializeField] private TextMeshProUGUI tmpSide;
    [SerializeField] private TextMeshProUGUI tmpSideHold;
    [SerializeField] private TextMeshProUGUI tmpFlick;

    /// <summary>
    /// Page offset counted back from the newest play, so 0 means the last element of
    /// bestRecord.records. The paging methods keep it in [0, records.Length - 1].
    /// </summary>
    private int current;

    /// <summary>
    /// Must be set before WriteBestRecord or WriteRecord runs, since both read its members
    /// directly.
    /// </summary>
    public BestRecord bestRecord;

    public void PreviousRecord()
    {
        // Page 0, the newest play, is shown first, so "previous" walks toward older plays. The
        // null-conditional makes the comparison false when bestRecord or records is null, so
        // nothing is written and only the log fires.
        if (current + 1 < bestRecord?.records?.Length)
        {
            // Example: with 3 records and current at 1, the test 2 < 3 passes and current becomes
            // 2, which shows records[0], the oldest play.
            current++;
            WriteRecord(current);
        }
        else
        {
            Debug.Log("This is first record.");
        }
    }

    public void NextRecord()
    {
        // Moves toward newer plays and stops at 0, the newest, so current never goes negative.
        if (current > 0)
        {
            current--;
            WriteRecord(current);
        }
        else
        {
            Debug.Log("This is last record.");
        }

    }

    #region Write
    public void WriteBestRecord()
    {
        // Returns paging to the newest play, but the per-play panel keeps whatever it showed until
        // WriteRecord is called.
        current = 0;

        // "N0" formats with thousands separators under the current culture, for example 1234567
        // becomes 1,234,567.
        rcTScore.Write(bestRecord.tScore.ToString("N0"), bestRecord.tScoreCount);
        rcBScore.Write(bestRecord.bScore.ToString("N0"), bestRecord.bScoreCount);
        rcPScore.Write(bestRecord.pScore.ToString("N0"), bestRecord.pScoreCount);
        // pScoreRate and OverdriveScore are stored as hundredths of a percent, so 9876 becomes
        // "98.76%".
        rcPRate.Write((bestRecord.pScoreRate / 100f).ToString("0.00") + "%", bestRecord.pScoreRateCount);
        rcOD.Write((bestRecord.OverdriveScore / 100f).ToString("0.00") + "%", bestRecord.odCount);

        tmpPlay.text = bestRecord.playCount.ToString("N0");
        tmpWin.text = bestRecord.winCount.ToString("N0");
        tmpLose.text = bestRecord.loseCount.ToString("N0");

        // An index that falls outside trophyCount throws here and stops the remaining writes.
        tmpAllKangeki.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id12)].ToString("N0");
        tmpAllGeki.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id11)].ToString("N0");
        tmpFullCombo.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id10)].ToString("N0");
        tmpFullPudding.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id20)].ToString("N0");

        tmpNoDamage.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id30)].ToString("N0");
        tmpHard.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id100)].ToString("N0");
        tmpEXHard.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id101)].ToString("N0");
        tmpHazard.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id102)].ToString("N0");

        tmpFlareI.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id201)].ToString("N0");
        tmpFlareV.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id205)].ToString("N0");
        tmpFlareIX.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id209)].ToString("N0");
        tmpFlareEX.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id220)].ToString("N0");

        tmpEmblem.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id300)].ToString("N0");
        tmpAbsolute.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id301)].ToString("N0");
        tmpCatastrophe.text = bestRecord.trophyCount[TrophyIndex(IdConstants.Id302)].ToString("N0");
    }

    public void WriteBestRecordNull()
    {
        current = 0;

        // With no best record, every aggregate row shows a dash and a count of 0.
        rcTScore.Write("-", 0);
        rcBScore.Write("-", 0);
        rcPScore.Write("-", 0);
        rcPRate.Write("-", 0);
        rcOD.Write("-", 0);

        tmpPlay.text = "-";
        tmpWin.text = "-";
        tmpLose.text = "-";

        tmpAllKangeki.text = "-";
        tmpAllGeki.text = "-";
        tmpFullCombo.text = "-";
        tmpFullPudding.text = "-";

        tmpNoDamage.text = "-";
        tmpHard.text = "-";
        tmpEXHard.text = "-";
        tmpHazard.text = "-";

        tmpFlareI.text = "-";
        tmpFlareV.text = "-";
        tmpFlareIX.text = "-";
        tmpFlareEX.text = "-";

        tmpEmblem.text = "-";
        tmpAbsolute.text = "-";
        tmpCatastrophe.text = "-";
    }

    /// <summary>
    /// index must be within bestRecord.records; the paging methods keep current in [0,
    /// records.Length - 1]. Page 0 is the newest play: CreateRecord appends each play last.
    /// </summary>
    public void WriteRecord(int index)
    {
        // Reverses the page index so page 0 is the newest. With 5 records, index 0 reads
        // records[4] and index 4 reads records[0].
        JRecord record = bestRecord.records[bestRecord.records.Length - 1 - index];

        // Picks an ordinal suffix. A tens digit of 1 always gives "th", so 11, 12, 13 and 112 all
        // end in "th". Otherwise the last digit decides: 21 gives "st", 22 "nd", 23 "rd", and 24
        // "th".
        var p = record.playCount % 100 / 10 == 1 ? "th" : record.playCount % 10 == 1 ? "st" : record.playCount % 10 == 2 ? "nd" : record.playCount % 10 == 3 ? "rd" : "th";
        // For example, a playCount of 21 yields "21st play."
        tmpPlayCount.text = string.Format("{0}{1}", record.playCount, p + " play.");
        tmpDate.text = record.date;

        // Set to true, so every chara ? value : "-" below shows the value.
        bool chara = true;

        // The Kok column is filled from pkangeki.
        tmpKok.text = chara ? record.pkangeki.ToString("0") : "-";
        tmpKangeki.text = record.kangeki.ToString("0");
        tmpGeki.text = record.geki.ToString("0");
        tmpHit.text = record.hit.ToString("0");
        tmpMiss.text = record.miss.ToString("0");
        tmpPudding.text = record.pudding.ToString("0");
        tmpDodge.text = record.dodge.ToString("0");
        tmpGraze.text = record.graze.ToString("0");
        tmpDamage.text = record.damage.ToString("0");

        tmpMaxCombo.text = record.maxCombo.ToString("0");
        tmpTotalCombo.text = record.totalCombo.ToString("0");
        tmpTotalPudding.text = record.totalPudding.ToString("0");
        tmpTotalTapioca.text = record.totalTapioca.ToString("0");

        // The five judgment percentages share totalCombo as denominator. The guard keeps a zero
        // total from producing NaN or Infinity in the float division. Example: kangeki 450 of 500
        // gives "90.00%".
        if (record.totalCombo > 0)
        {
            tmpPerKok.text = chara ? (100f * record.pkangeki / record.totalCombo).ToString("0.00") + "%" : "-";
            tmpPerKangeki.text = (100f * record.kangeki / record.totalCombo).ToString("0.00") + "%";
            tmpPerGeki.text = (100f * record.geki / record.totalCombo).ToString("0.00") + "%";
            tmpPerHit.text = (100f * record.hit / record.totalCombo).ToString("0.00") + "%";
            tmpPerMiss.text = (100f * record.miss / record.totalCombo).ToString("0.00") + "%";
        }
        else
        {
            tmpPerKok.text = "0.00%";
            tmpPerKangeki.text = "0.00%";
            tmpPerGeki.text = "0.00%";
            tmpPerHit.text = "0.00%";
            tmpPerMiss.text = "0.00%";
        }

        // Same guard for pudding over totalPudding: 30 of 40 gives "75.00%", and 0 total shows
        // "0.00%".
        tmpPerPudding.text = record.totalPudding > 0 ? (100f * record.pudding / record.totalPudding).ToString("0.00") + "%" : "0.00%";

        // Dodge, graze and damage are shares of totalTapioca, with the same zero guard as above.
        if (record.totalTapioca > 0)
        {
            tmpPerDodge.text = (100f * record.dodge / record.totalTapioca).ToString("0.00") + "%";
            tmpPerGraze.text = (100f * record.graze / record.totalTapioca).ToString("0.00") + "%";
            tmpPerDamage.text = (100f * record.damage / record.totalTapioca).ToString("0.00") + "%";
        }
        else
        {
            tmpPerDodge.text = "0.00%";
            tmpPerGraze.text = "0.00%";
            tmpPerDamage.text = "0.00%";
        }
        tmpTScore.text = record.tScore.ToString("N0");
        tmpBScore.text = record.bScore.ToString("N0");
        tmpBScoreLeft.text = record.bScoreLeft.ToString("N0");
        tmpBScoreCenter.text = record.bScoreCenter.ToString("N0");
        tmpBScoreRight.text = record.bScoreRight.ToString("N0");
        tmpPScore.text = chara ? record.pScore.ToString("N0") : "-";
        tmpPMaxScore.text = chara ? record.pScoreMax.ToString("N0") : "-";
        // With pScoreMax at 0 the rate is shown as "0.00%" instead of dividing.
        if (record.pScoreMax > 0)
        {
            // Example: pScore 750000 over pScoreMax 1000000 gives "75.00%".
            tmpPScoreRate.text = chara ? (100f * record.pScore / (float)record.pScoreMax).ToString("0.00") + "%" : "-";
        }
        else
        {
            tmpPScoreRate.text = "0.00%";
        }
        // od is stored in hundredths of a percent, like the aggregate OverdriveScore.
        tmpOD.text = (record.od / 100f).ToString("0.00") + "%";

        tmpDefeatCat.text = record.defeatCat.ToString("0");
        tmpDefeatBoss.text = record.defeatBoss.ToString("0");
        tmpDamageCat.text = record.damageCat.ToString("N0");
        tmpDamageBoss.text = record.damageBoss.ToString("N0");

        tmpJewel.text = record.jewel.ToString("0");
        tmpMoney.text = record.money.ToString("0");
        tmpRed1.text = record.red1.ToString("0");
        tmpRed2.text = record.red2.ToString("0");
        tmpGreen1.text = record.green1.ToString("0");
        tmpGreen2.text = record.green2.ToString("0");
        tmpBlue1.text = record.blue1.ToString("0");
        tmpBlue2.text = record.blue2.ToString("0");
        tmpSide1.text = record.side1.ToString("0");
        tmpSide2.text = record.side2.ToString("0");
        tmpMenu1.text = record.menu1.ToString("0");
        tmpMenu2.text = record.menu2.ToString("0");
        // lever and average keep two decimals, while the other counts are whole numbers.
        tmpLever.text = record.lever.ToString("0.00");
        tmpJust.text = record.just.ToString("0");
        tmpFast.text = record.fast.ToString("0");
        tmpLate.text = record.late.ToString("0");
        tmpAverage.text = record.average.ToString("0.00");
        // These five values are fractions scaled by 100, so 0.875 becomes "87.50%".
        tmpMacaron.text = (record.macaron * 100f).ToString("0.00") + "%";
        tmpMacaronHold.text = (record.macaronHold * 100f).ToString("0.00") + "%";
        tmpSide.text = (record.side * 100f).ToString("0.00") + "%";
        tmpSideHold.text = (record.sideHold * 100f).ToString("0.00") + "%";
        tmpFlick.text = (record.flick * 100f).ToString("0.00") + "%";

        //グラフ
        var l = new List<ScoreBreakdown>();
        // Builds exactly 100 bars. Each of the six musicbar arrays needs at least 100 entries, or
        // indexing throws before any chart is drawn.
        for (int i = 0; i < 100; i++)
        {
            l.Add(new ScoreBreakdown(
                record.musicbarPKangeki[i], record.musicbarKangeki[i], record.musicbarGeki[i],
                record.musicbarHit[i], record.musicbarMiss[i], record.musicbarDamage[i]
                ));
        }


        // judgeGraphCounts is read as 13 bins, indexes 0 to 12, running from Nega6 through Just at
        // index 6 to Posi6. Fewer than 13 entries throws here.
        var judgeCountDic = new Dictionary<JudgeKind, int>()
        {
            {JudgeKind.Nega6,record.judgeGraphCounts[0]},
            {JudgeKind.Nega5,record.judgeGraphCounts[1]},
            {JudgeKind.Nega4,record.judgeGraphCounts[2]},
            {JudgeKind.Nega3,record.judgeGraphCounts[3]},
            {JudgeKind.Nega2,record.judgeGraphCounts[4]},
            {JudgeKind.Nega1,record.judgeGraphCounts[5]},
            {JudgeKind.Just,record.judgeGraphCounts[6]},
            {JudgeKind.Posi1,record.judgeGraphCounts[7]},
            {JudgeKind.Posi2,record.judgeGraphCounts[8]},
            {JudgeKind.Posi3,record.judgeGraphCounts[9]},
            {JudgeKind.Posi4,record.judgeGraphCounts[10]},
            {JudgeKind.Posi5,record.judgeGraphCounts[11]},
            {JudgeKind.Posi6,record.judgeGraphCounts[12]},
            
        };
        // Each chart is erased before it is redrawn so paging does not stack one play's graph on
        // top of the last, or keep it when this play has no timing counts.
        recordGraph.EraseMusicbar();
        recordGraph.DrawMusicbar(l);
        recordGraph.EraseLifeChart();
        // ToList copies the points array into the List form that DrawLifeChart takes.
        recordGraph.DrawLifeChart(record.lifeChartPoints.ToList());
        recordGraph.EraseJudgeTimeGraph();
        // The judgment histogram is drawn together with the record's average, the same value shown
        // in tmpAverage.
        recordGraph.DrawJudgeTimeGraph(judgeCountDic, record.average);
    }

    /// <summary>
    /// Clears the per-play panel and its three graphs when there is no record to show.
    /// </summary>
    public void WriteRecordNull()
    {
        // Non-percentage fields get a dash, matching the "-" used by the aggregate Null path.
        tmpPlayCount.text = "-";
        tmpDate.text = "-";

        tmpKok.text = "-";
        tmpKangeki.text = "-";
        tmpGeki.text = "-";
        tmpHit.text = "-";
        tmpMiss.text = "-";
        tmpPudding.text = "-";
        tmpDodge.text = "-";
        tmpGraze.text = "-";
        tmpDamage.text = "-";

        tmpMaxCombo.text = "-";
        tmpTotalCombo.text = "-";
        tmpTotalPudding.text = "-";
        tmpTotalTapioca.text = "-";

        // Percentage fields are blanked to empty text instead of a dash, so no stray "%" column is
        // left.
        tmpPerKok.text = "";
        tmpPerKangeki.text = "";
        tmpPerGeki.text = "";
        tmpPerHit.text = "";
        tmpPerMiss.text = "";
        tmpPerPudding.text = "";
        tmpPerDodge.text = "";
        tmpPerGraze.text = "";
        tmpPerDamage.text = "";

        // Score fields reset to a dash, including the three bScore parts.
        tmpTScore.text = "-";
        tmpBScore.text = "-";
        tmpBScoreLeft.text = "-";
        tmpBScoreCenter.text = "-";
        tmpBScoreRight.text = "-";
        tmpPMaxScore.text = "-";
        tmpPScoreRate.text = "-";
        tmpPScore.text = "-";
        tmpOD.text = "-";

        tmpDefeatCat.text = "-";
        tmpDefeatBoss.text = "-";
        tmpDamageCat.text = "-";
        tmpDamageBoss.text = "-";

        // Item and input counters are reset to a dash as well.
        tmpJewel.text = "-";
        tmpMoney.text = "-";
        tmpRed1.text = "-";
        tmpRed2.text = "-";
        tmpGreen1.text = "-";
        tmpGreen2.text = "-";
        tmpBlue1.text = "-";
        tmpBlue2.text = "-";
        tmpSide1.text = "-";
        tmpSide2.text = "-";
        tmpMenu1.text = "-";
        tmpMenu2.text = "-";
        tmpLever.text = "-";
        tmpJust.text = "-";
        tmpFast.text = "-";
        tmpLate.text = "-";
        tmpAverage.text = "-";
        tmpMacaron.text = "-";
        tmpMacaronHold.text = "-";
        tmpSide.text = "-";
        tmpSideHold.text = "-";
        tmpFlick.text = "-";

        // Only erasing here, with no draw afterwards, leaves the three chart areas empty.
        recordGraph.EraseMusicbar();
        recordGraph.EraseLifeChart();
        recordGraph.EraseJudgeTimeGraph();
    }
    #endregion

}
