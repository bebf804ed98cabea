using System.IO;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

public class RecordTests
{
	static string Krc(string chart) => chart.Replace(".kngk", ".krc");

	// A chart keeps at most KANGEKI.RECORD_MAX_NUM records: a new play drops the oldest.
	[Fact]
	public void RecordsCappedAtMaxNumber()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.AutoOff(data);
		User.Play(data, 0, KeyCode.LeftShift, (181, KeyCode.P));
		User.Back();
		var best = JsonUtility.FromJson<BestRecord>(File.ReadAllText(Krc(chart)));
		best.records = Enumerable.Range(1, KANGEKI.RECORD_MAX_NUM).Select(i => JsonUtility.FromJson<JRecord>(JsonUtility.ToJson(best.records[0]))).ToArray();
		for (int i = 0; i < best.records.Length; i++) best.records[i].playCount = i + 1;
		best.permittedCount = KANGEKI.RECORD_MAX_NUM;
		File.WriteAllText(Krc(chart), JsonUtility.ToJson(best));
		User.Play(data, 0, KeyCode.LeftShift);
		User.Back();
		best = JsonUtility.FromJson<BestRecord>(File.ReadAllText(Krc(chart)));
		Assert.Equal(KANGEKI.RECORD_MAX_NUM, best.records.Length);
		Assert.Equal((2, KANGEKI.RECORD_MAX_NUM + 1), (best.records[0].playCount, best.records[^1].playCount));
		Run.NoErrors();
	}

	// The best record's P-rate and overdrive are kept x100 and shown as percents, on the record page and on the front
	// panel, which shows the chosen chart's best with its play count and date, and "-" for a chart with none.
	[Fact]
	public void BestRecordShownAtItsScaleAndOnFrontPanel()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Chart(data, "second", "Second Song", new[] { 240 }, new int[0]);
		var best = new BestRecord();
		best.CreateBestRecord();
		best.tScore = 987654;
		best.bScore = 1234;
		best.pScoreRate = 9550;
		best.OverdriveScore = 12345;
		best.playCount = 3;
		best.playDate = "2024-05-06 07:08:09";
		File.WriteAllText(Krc(chart), JsonUtility.ToJson(best));
		Run.Start(data);
		Assert.Equal(("95.50%", "123.45%"), (User.Text<BestRecordUI>("rcPRate", "tmpValue"), User.Text<BestRecordUI>("rcOD", "tmpValue")));
		string[] Front() => new[] { "rcTScore", "rcBScore", "rcPRate", "rcOD" }.Select(f => User.Text<SelectorCtrl>(f, "tmpValue"))
			.Append(User.Text<SelectorCtrl>("brPlay")).Append(User.Text<SelectorCtrl>("brDate")).ToArray();
		Assert.Equal(new[] { "987,654", "1,234", "95.50%", "123.45%", "3", "2024-05-06 07:08:09" }, Front());
		Run.Find<SelectorCtrl>().SelectMusic(1);
		Assert.Equal(new[] { "-", "-", "-", "-", "-", "-" }, Front());
		Run.NoErrors();
	}
}
