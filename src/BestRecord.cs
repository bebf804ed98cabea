/*
 * Keeps a best-score summary, per-trophy counts and a capped play history. CreateBestRecord resets
 * every field and sizes trophyCount to match trophyID, so the two arrays share indices for
 * TrophyRecord and CreateRecord. After each play, CreateRecord stamps the play and, for permitted
 * plays, builds a Record. It then raises or ties each best score, tallies win or loss and
 * trophies, and appends the record to the history.
 */
using System.Linq;
using UnityEngine;

public class BestRecord : JBestRecord
{
    public string fileName;
    public System.Collections.Generic.List<Record> recordList = new System.Collections.Generic.List<Record>();

    /// <summary>
    /// Resets every count and score to zero and the date to a dash, and gives trophyCount one zero
    /// for each trophy ID.
    /// </summary>
    public void CreateBestRecord()
    {
        fileName = "";
        tScore = 0;
        bScore = 0;
        pScore = 0;
        pScoreRate = 0;
        OverdriveScore = 0;

        tScoreCount = 0;
        bScoreCount = 0;
        pScoreCount = 0;
        pScoreRateCount = 0;
        odCount = 0;

        playCount = 0;
        permittedCount = 0;
        winCount = 0;
        loseCount = 0;

        playDate = "-";
        records = null;

        trophyID = StageSettings.TrophyIDs();
        trophyCount = Enumerable.Repeat(0, trophyID.Length).ToArray();
    }

    /// <summary>
    /// Looks up the count kept for the given trophy ID through its position in trophyID, or returns
    /// -1 when the ID is not listed.
    /// </summary>
    public int TrophyRecord(int target)
    {
        if (trophyID.Any(id => id == target))
        {
            int index = System.Array.IndexOf(trophyID, target);
            return trophyCount[index];
        }
        return -1;
    }

    public void UpdateJRcord()
    {

    }

    public void CreateRecord()
    {
        playCount++;
        playDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

        // A play that Scorer does not permit still raises playCount and the date but leaves the
        // bests, tallies and history unchanged.
        if (!Scorer.permitted) return;

        permittedCount++;

        var data = new Record();
        data.Create(permittedCount);

        // A higher score replaces the best and restarts its count at 1, while an equal score adds
        // to the count only when the best is above zero, so zero never counts as a tie. E.g. best
        // 900 with count 2, then 900 gives count 3 and 950 gives 950 with count 1. The four checks
        // below follow the same rule.
        if (data.tScore > tScore)
        {
            tScore = data.tScore;
            tScoreCount = 1;
        }
        else if (data.tScore == tScore && tScore > 0)
        {
            tScoreCount++;
        }

        if (data.bScore > bScore)
        {
            bScore = data.bScore;
            bScoreCount = 1;
        }
        else if (data.bScore == bScore && bScore > 0)
        {
            bScoreCount++;
        }

        if (data.pScore > pScore)
        {
            pScore = data.pScore;
            pScoreCount = 1;
        }
        else if (data.pScore == pScore && pScore > 0)
        {
            pScoreCount++;
        }

        if (data.pScoreRate > pScoreRate)
        {
            pScoreRate = data.pScoreRate;
            pScoreRateCount = 1;
        }
        else if (data.pScoreRate == pScoreRate && pScoreRate > 0)
        {
            pScoreRateCount++;
        }

        if (data.od > OverdriveScore)
        {
            OverdriveScore = data.od;
            odCount = 1;
        }
        else if (data.od == OverdriveScore && OverdriveScore > 0)
        {
            odCount++;
        }

        if (GameCtrl.phase == GameCtrl.GamePhase.Win)
        {
            winCount++;
        }
        else if (GameCtrl.phase == GameCtrl.GamePhase.Lose)
        {
            loseCount++;
        }

        // The gauge trophy counts only on a goal, with a nonzero gauge ID that is listed in
        // trophyID and whose gaugeResult entry is true.
        if (GameCtrl.isGoal && 0 != data.gauge
            && trophyID.Any(id => id == data.gauge) && Scorer.gaugeResult[data.gauge])
        {
            var ind = System.Array.IndexOf(trophyID, data.gauge);

            trophyCount[ind]++;
        }

        // Each Scorer flag adds one to the slot found by TrophyIndex, so one play can raise
        // several of these trophies.
        if(Scorer.allPKangeki) trophyCount[StageSettings.TrophyIndex(StageSettings.IdConstants.Id13)]++;
        if(Scorer.allKangeki) trophyCount[StageSettings.TrophyIndex(StageSettings.IdConstants.Id12)]++;
        if(Scorer.allGeki) trophyCount[StageSettings.TrophyIndex(StageSettings.IdConstants.Id11)]++;
        if(Scorer.fullCombo) trophyCount[StageSettings.TrophyIndex(StageSettings.IdConstants.Id10)]++;
        if(Scorer.fullPudding) trophyCount[StageSettings.TrophyIndex(StageSettings.IdConstants.Id20)]++;
        if(Scorer.noDamage) trophyCount[StageSettings.TrophyIndex(StageSettings.IdConstants.Id30)]++;

        Debug.Log($"isNull[{records == null}]");

        // The history is created on the first permitted play and otherwise grows by one, with the
        // new record always placed last.
        if (records == null)
        {
            records = new JRecord[1];
            records[0] = data;
        }
        else
        {
            System.Array.Resize(ref records, records.Length + 1);
            records[records.Length - 1] = data;
        }
        // Keeps at most RECORD_MAX_NUM plays by dropping the oldest.
        if (records.Length > KANGEKI.RECORD_MAX_NUM) records = records.Skip(1).ToArray();

    }
}
