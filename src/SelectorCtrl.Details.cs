/*
 * Fills a chart's MusicProp from its loaded chart and shows those details, with bars scaled
 * against every chart in musicProps. It also writes the front best-record panel and the profile's
 * statistics page. SetDetails has to have run for the listed charts before ShowDetails, because
 * each bar divides by the largest value found across musicProps. Counts are kept as strings for
 * the text fields and parsed back with KANGEKI.PInt for the bars. Only intMaxCombo and audioLength
 * are kept as numbers.
 */
using System.Linq;
using UnityEngine;


public partial class SelectorCtrl
{
    /// <summary>
    /// What the chart's loader counts: its boss, its objects (a long note counts its head and each
    /// half-beat tick toward the combo, as in play), its events and its length.
    /// </summary>
    private void SetDetails(MusicProp prop, KNGKLoader chart)
    {
        prop.bossName = chart.bossName;
        prop.bossLv = chart.bossLv;
        prop.bossAttr = chart.bossAttr;
        // Each note adds the whole half-beats between its Position and EndBeat, plus one. A note
        // from beat 4 to beat 6 gives 2 × 2 + 1 = 5, one ending at 5.3 gives floor(2.6) + 1 = 3,
        // and one whose EndBeat equals its Position gives 1. Each flick then adds one more.
        prop.intMaxCombo = chart.noteProps.Sum(n => Mathf.FloorToInt((n.EndBeat - n.Position) * 2f) + 1) + chart.flickProps.Count;
        // The integer is kept alongside the string so the combo bar can compare charts without
        // parsing text.
        prop.maxCombo = prop.intMaxCombo.ToString("0");
        prop.macaron = chart.noteProps.Count(n => n.Track == NoteKind.Single).ToString();
        prop.macalong = chart.noteProps.Count(n => n.Track == NoteKind.Long).ToString();
        prop.pudding = chart.puddingProps.Count.ToString();
        prop.flick = chart.flickProps.Count.ToString();
        prop.bullet = chart.bulletProps.Count.ToString();
        // A laser's last point ends it (NextIndex -1).
        prop.laser = chart.laserProps.Count(l => l.NextIndex == -1).ToString();
        prop.events = chart.eventCount.ToString();
        prop.audioOffset = chart.audioOffset;
        // This is the seconds at the chart's last beat under its justice BPM changes, not the
        // length of the audio file.
        prop.audioLength = Chart.ToSec(chart.maxBeat, chart.bpmJusticeChanges);
    }

    /// <summary>
    /// The chart's details; each bar is its share of the largest value among the listed charts.
    /// </summary>
    private void ShowDetails(MusicProp prop)
    {
        textMaxcombo.text = prop.maxCombo;
        textMacaron.text = prop.macaron;
        textMacalong.text = prop.macalong;
        textPudding.text = prop.pudding;
        textFlick.text = prop.flick;
        textTapioca.text = prop.bullet;
        textLaser.text = prop.laser;
        textEvents.text = prop.events;
        // The seconds are truncated before splitting, so 125.7 shows as "2:05".
        textAudioLength.text = $"{(int)prop.audioLength / 60}:{(int)prop.audioLength % 60:00}";
        // The boss as GameScene's UICtrl.SetBossProp shows it.
        textBossName.text = prop.bossName;
        textBossLv.text = "LV." + prop.bossLv.ToString("0");
        rivalAttrIcon.sprite = GetAttributeIcon(prop.bossAttr);

        // Each bar's fill is this chart's value over the largest value among all charts. A chart
        // with 100 against a largest value of 400 fills a quarter of its bar.
        stickDuration.fillAmount = Stick(prop, p => p.audioLength);
        stickBPM.fillAmount = Stick(prop, p => p.maxBpm);
        stickMaxcombo.fillAmount = Stick(prop, p => p.intMaxCombo);
        stickMacaron.fillAmount = Stick(prop, p => KANGEKI.PInt(p.macaron));
        stickMacalong.fillAmount = Stick(prop, p => KANGEKI.PInt(p.macalong));
        stickPudding.fillAmount = Stick(prop, p => KANGEKI.PInt(p.pudding));
        stickFlick.fillAmount = Stick(prop, p => KANGEKI.PInt(p.flick));
        stickTapioca.fillAmount = Stick(prop, p => KANGEKI.PInt(p.bullet));
        stickLaser.fillAmount = Stick(prop, p => KANGEKI.PInt(p.laser));
        stickEvent.fillAmount = Stick(prop, p => KANGEKI.PInt(p.events));
    }

    private float Stick(MusicProp prop, System.Func<MusicProp, float> value)
    {
        // Max runs over every listed chart on each call. So one ShowDetails scans the list once
        // per bar, and the text counts are parsed again each time.
        float max = musicProps.Max(value);
        // When every chart has zero of something, the bar is left empty instead of dividing by
        // zero.
        return max > 0f ? value(prop) / max : 0f;
    }

    /// <summary>
    /// The front record panel, as BestRecordUI.WriteBestRecord / WriteBestRecordNull write theirs.
    /// </summary>
    private void WriteFrontRecord(BestRecord record)
    {
        // With no record, each value shows "-" with a count of 0.
        if (record == null)
        {
            rcTScore.Write("-", 0);
            rcBScore.Write("-", 0);
            rcPRate.Write("-", 0);
            rcOD.Write("-", 0);
            brPlay.text = "-";
            brDate.text = "-";
            return;
        }
        rcTScore.Write(record.tScore.ToString("N0"), record.tScoreCount);
        rcBScore.Write(record.bScore.ToString("N0"), record.bScoreCount);
        // The rate is held in hundredths of a percent, so 9876 is written as "98.76%".
        rcPRate.Write((record.pScoreRate / 100f).ToString("0.00") + "%", record.pScoreRateCount);
        rcOD.Write((record.OverdriveScore / 100f).ToString("0.00") + "%", record.odCount);
        brPlay.text = record.playCount.ToString("N0");
        brDate.text = record.playDate;
    }

    /// <summary>
    /// The statistics page: the profile's totals (named as UserdataCtrl's save keys), the charts
    /// and cards found, and the version.
    /// </summary>
    private void ShowStatistics()
    {
        PlayerProfile p = UserdataCtrl.playerProp;
        textTotalMoney.text = p.Money.ToString("N0");
        textTotalJewel.text = p.Jewel.ToString("N0");
        textTotalIntimacy.text = p.Intimacy.ToString("N0");
        textTotalBMS.text = musicProps.Count.ToString("N0");
        textTotalCard.text = cards.Count.ToString("N0");
        textTotalTrack.text = p.Track.ToString("N0");
        textTotalGP.text = p.TotalGP.ToString("N0");
        textTotalYen.text = p.TotalYen().ToString("N0");
        // The play times are in seconds.
        textTotalTimeEdit.text = Hours(p.PlayTimeInEdit);
        textTotalTimeSelect.text = Hours(p.PlayTimeInSelect);
        textTotalTimePlay.text = Hours(p.PlayTimeInMain);
        textTotalTimeAll.text = Hours(p.PlayTimeInEdit + p.PlayTimeInSelect + p.PlayTimeInMain);
        textTotalRed1.text = p.Counters.Red1.ToString("N0");
        textTotalRed2.text = p.Counters.Red2.ToString("N0");
        textTotalGreen1.text = p.Counters.Green1.ToString("N0");
        textTotalGreen2.text = p.Counters.Green2.ToString("N0");
        textTotalBlue1.text = p.Counters.Blue1.ToString("N0");
        textTotalBlue2.text = p.Counters.Blue2.ToString("N0");
        textTotalSide1.text = p.Counters.Side1.ToString("N0");
        textTotalSide2.text = p.Counters.Side2.ToString("N0");
        textTotalLever.text = p.Counters.Lever.ToString("N0");
        textTotalPKangeki.text = p.Counters.PKangeki.ToString("N0");
        textTotalKangeki.text = p.Counters.Kangeki.ToString("N0");
        textTotalGeki.text = p.Counters.Geki.ToString("N0");
        textTotalHit.text = p.Counters.Hit.ToString("N0");
        textTotalMiss.text = p.Counters.Miss.ToString("N0");
        textTotalPudding.text = p.Counters.Pudding.ToString("N0");
        textTotalDodge.text = p.Counters.Dodge.ToString("N0");
        textTotalGraze.text = p.Counters.Graze.ToString("N0");
        textTotalDamage.text = p.Counters.Damage.ToString("N0");
        textTotalMacaron.text = p.Counters.Macaron.ToString("N0");
        textTotalDefeat.text = p.Counters.Defeat.ToString("N0");
        textTotalPScore.text = p.Counters.PScore.ToString("N0");
        textVersion.text = Application.version;
    }

    /// <summary>
    /// 3725 seconds gives 1 hour, (3725 / 60) % 60 = 2 minutes and 5 seconds, shown as "1:02:05".
    /// Hours are not wrapped, so 360000 seconds shows "100:00:00".
    /// </summary>
    private static string Hours(int seconds) => $"{seconds / 3600}:{seconds / 60 % 60:00}:{seconds % 60:00}";
}
