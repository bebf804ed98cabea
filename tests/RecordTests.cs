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
