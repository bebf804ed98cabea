using System.IO;
using Stubs;
using UnityEngine;
using Xunit;

public class PlayTests
{
	static BestRecord Krc(string chart) => JsonUtility.FromJson<BestRecord>(File.ReadAllText(chart.Replace(".kngk", ".krc")));

	// Issue 6: autoplay from the song list to the result screen and back; the play is counted and rewarded, but an
	// autoplayed play is "not permitted", so no record of it is kept.
	[Fact]
	public void AutoplayReachesResultAndCountsPlay()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.Play(data, 0, KeyCode.Space);
		Assert.Equal("5", User.Text<ResultCtrl>("vKangeki"));
		Assert.Equal("0", User.Text<ResultCtrl>("vMiss"));
		Assert.Equal("SSS", User.Text<ResultCtrl>("tRank", "rankTechnical"));
		Assert.Equal("This record is not permitted.", User.Text<ResultCtrl>("textPermitted"));
		Run.Find<GameCtrl>().ToSelectScene();
		Engine.Step(120);
		Assert.Equal("SelectScene", Engine.ActiveScene);
		Assert.True(UserdataCtrl.playerProp.Wins > 0 && UserdataCtrl.playerProp.Plays > 0);
		Assert.Equal(1, Krc(chart).playCount);
		Assert.Null(Krc(chart).records);
		Assert.Equal("1", User.Text<BestRecordUI>("tmpPlay"));
		Run.NoErrors();
	}

	// Issue 6 with the autoplay options off: the notes whose key is pressed on time are judged, the others pass
	// unhit and count as misses, and the record keeps them.
	[Fact]
	public void KeysJudgedAndUnhitNotesMissed()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.AutoOff(data);
		User.Play(data, 0, KeyCode.LeftShift, (181, KeyCode.P), (211, KeyCode.P), (301, KeyCode.LeftShift));
		Assert.Equal("3", User.Text<ResultCtrl>("vKangeki"));
		Assert.Equal("2", User.Text<ResultCtrl>("vMiss"));
		Assert.Equal("", User.Text<ResultCtrl>("textPermitted"));
		Run.Find<GameCtrl>().ToSelectScene();
		Engine.Step(120);
		JRecord record = Assert.Single(Krc(chart).records);
		Assert.Equal((3, 2), (record.kangeki, record.miss));
		Run.NoErrors();
	}

	// Holding Escape leaves the play for the song list and keeps no record of it.
	[Fact]
	public void EscapeWritesNoRecord()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.AutoOff(data);
		User.Start(data, 0);
		User.Press(KeyCode.LeftShift, 200);
		Engine.Hold(KeyCode.Escape);
		Engine.Step(90);
		Engine.Release(KeyCode.Escape);
		Engine.Step(120);
		Assert.Equal("SelectScene", Engine.ActiveScene);
		Assert.False(File.Exists(chart.Replace(".kngk", ".krc")));
		Run.NoErrors();
	}

	// The judge windows are the ones of the user's judge scale (Kaede wide, Tsumugi narrow).
	[Fact]
	public void JudgeWindowsFollowJudgeScale()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		foreach (var (scale, at90ms, at45ms) in new[] { (PlayOptions.JudgeScale.Kaede, JudgeType.Hit, JudgeType.Kangeki), (PlayOptions.JudgeScale.Tsumugi, JudgeType.Miss, JudgeType.Geki) })
		{
			User.Edit(data, (int)scale, "Option JudgeScale");
			User.Start(data, 0);
			Assert.Equal((at90ms, at45ms), (Judger.GetJudgeType(0.09f), Judger.GetJudgeType(0.045f)));
		}
		Run.NoErrors();
	}

	// Where the wall is guarded, GetFieldLeftWithGard gives the edge at the beat asked, not the current edge.
	[Fact]
	public void FieldLeftWithGardAtItsBeat()
	{
		string data = Run.NewData();
		User.Chart(data, "wall", "Wall", new int[0], new int[0], null, (ui, field) =>
		{
			ui.OnClickRail(100);
			if (!ui.ModeFieldGard()) ui.ToggleFieldGard();
			User.Call(field, "InsertFieldPoint", 960, -40);
		});
		User.Start(data, 0);
		var game = Run.Find<GameCtrl>();
		Assert.True(game.GetFieldLeftGard(30f));
		Assert.NotEqual(GameCtrl.currentFieldLeft, game.GetFieldLeft(30f));
		Assert.Equal(game.GetFieldLeft(30f), game.GetFieldLeftWithGard(30f));
		Assert.Equal(-96f / Chart.NoteWidthUnit, game.GetFieldLeftWithGard(10f));
		Run.NoErrors();
	}
}
