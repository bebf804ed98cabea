using System.IO;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

public class RecordTests
{
	static string Krc(string chart) => chart.Replace(".kngk", ".krc");

	static void Back()
	{
		Run.Find<GameCtrl>().ToSelectScene();
		Engine.Step(120);
	}

	// Issue 8: a chart played twice keeps two records; its record pages page between them, each with its own
	// judge counts, note rates and timing graph (the second play hit nothing, so its timing graph is empty).
	[Fact]
	public void RecordPagesShowEachPlay()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.AutoOff(data);
		User.Play(data, 0, KeyCode.LeftShift, (181, KeyCode.P), (211, KeyCode.P), (301, KeyCode.LeftShift));
		Back();
		User.Play(data, 0, KeyCode.LeftShift);
		Back();
		Assert.Equal(("2", "D"), (User.Text<BestRecordUI>("tmpPlay"), User.Text<SelectorCtrl>("brTRank", "rankTechnical")));
		var pages = Run.Find<BestRecordUI>();
		string[] Page() => new[] { "tmpPlayCount", "tmpKangeki", "tmpMiss", "tmpSide" }.Select(f => User.Text<BestRecordUI>(f)).Append(User.Text<RecordGraph>("vFast")).ToArray();
		Assert.Equal(new[] { "1st play.", "3", "2", "60.00%", "3" }, Page());
		pages.PreviousRecord();
		Assert.Equal(new[] { "2nd play.", "0", "5", "0.00%", "" }, Page());
		pages.NextRecord();
		Assert.Equal(new[] { "1st play.", "3", "2", "60.00%", "3" }, Page());
		Run.NoErrors();
	}

	// A chart keeps at most KANGEKI.RECORD_MAX_NUM records: a new play drops the oldest.
	[Fact]
	public void RecordsCappedAtMaxNumber()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.AutoOff(data);
		User.Play(data, 0, KeyCode.LeftShift, (181, KeyCode.P));
		Back();
		var best = JsonUtility.FromJson<BestRecord>(File.ReadAllText(Krc(chart)));
		best.records = Enumerable.Range(1, KANGEKI.RECORD_MAX_NUM).Select(i => JsonUtility.FromJson<JRecord>(JsonUtility.ToJson(best.records[0]))).ToArray();
		for (int i = 0; i < best.records.Length; i++) best.records[i].playCount = i + 1;
		best.permittedCount = KANGEKI.RECORD_MAX_NUM;
		File.WriteAllText(Krc(chart), JsonUtility.ToJson(best));
		User.Play(data, 0, KeyCode.LeftShift);
		Back();
		best = JsonUtility.FromJson<BestRecord>(File.ReadAllText(Krc(chart)));
		Assert.Equal(KANGEKI.RECORD_MAX_NUM, best.records.Length);
		Assert.Equal((2, KANGEKI.RECORD_MAX_NUM + 1), (best.records[0].playCount, best.records[^1].playCount));
		Run.NoErrors();
	}

	// The best record's P-rate and overdrive are kept x100 and shown as percents.
	[Fact]
	public void BestRecordShownAtItsScale()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		var best = new BestRecord();
		best.CreateBestRecord();
		best.pScoreRate = 9550;
		best.OverdriveScore = 12345;
		File.WriteAllText(Krc(chart), JsonUtility.ToJson(best));
		Run.Start(data);
		Assert.Equal(("95.50%", "123.45%"), (User.Text<BestRecordUI>("rcPRate", "tmpValue"), User.Text<BestRecordUI>("rcOD", "tmpValue")));
		Run.NoErrors();
	}
}
