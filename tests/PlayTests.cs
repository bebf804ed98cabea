using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PlayTests
{
	static BestRecord Krc(string chart) => JsonUtility.FromJson<BestRecord>(File.ReadAllText(chart.Replace(".kngk", ".krc")));

	// Autoplay from the song list to the result screen and back; the play is counted and rewarded, but an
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
		User.Back();
		Assert.Equal("SelectScene", Engine.ActiveScene);
		Assert.True(UserdataCtrl.playerProp.Jewel > 0 && UserdataCtrl.playerProp.Money > 0);
		Assert.Equal(1, Krc(chart).playCount);
		Assert.Null(Krc(chart).records);
		Assert.Equal("1", User.Text<BestRecordUI>("tmpPlay"));
		Run.NoErrors();
	}

	// With the autoplay options off, and the record pages: the notes whose key is pressed on time are
	// judged, the others pass unhit and count as misses; each play keeps its record, and the pages show each one with
	// its judge counts, note rates and timing graph (the second play hit nothing, so its graph is empty); the pages
	// open on the newest play and Previous goes to the older one.
	[Fact]
	public void KeysJudgedAndEachPlayKeptInRecordPages()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.AutoOff(data);
		User.Play(data, 0, KeyCode.LeftShift, (181, KeyCode.P), (211, KeyCode.P), (301, KeyCode.LeftShift));
		Assert.Equal(("3", "2", ""), (User.Text<ResultCtrl>("vKangeki"), User.Text<ResultCtrl>("vMiss"), User.Text<ResultCtrl>("textPermitted")));
		User.Back();
		User.Play(data, 0, KeyCode.LeftShift);
		User.Back();
		Assert.Equal(("2", "D"), (User.Text<BestRecordUI>("tmpPlay"), User.Text<SelectorCtrl>("brTRank", "rankTechnical")));
		var pages = Run.Find<BestRecordUI>();
		string[] Page() => new[] { "tmpPlayCount", "tmpKangeki", "tmpMiss", "tmpSide" }.Select(f => User.Text<BestRecordUI>(f)).Append(User.Text<RecordGraph>("vFast")).ToArray();
		Assert.Equal(new[] { "2nd play.", "0", "5", "0.00%", "" }, Page());
		pages.PreviousRecord();
		Assert.Equal(new[] { "1st play.", "3", "2", "60.00%", "3" }, Page());
		pages.NextRecord();
		Assert.Equal(new[] { "2nd play.", "0", "5", "0.00%", "" }, Page());
		Run.NoErrors();
	}

	// Holding Escape leaves the play for the song list and keeps no record of it; the gauge chosen in the user data
	// (kept as its id) is the one played and is saved back as that id.
	[Fact]
	public void EscapeWritesNoRecordAndKeepsGauge()
	{
		string data = Run.NewData();
		string chart = User.FirstSong(data);
		User.Edit(data, true, "SaveBestRecord");
		User.Edit(data, StageSettings.IdConstants.Id205, "Option Gauge");
		User.AutoOff(data);
		User.Start(data, 0);
		Assert.Equal(StageSettings.IdConstants.Id205, GameCtrl.options.Gauge.Id);
		User.Press(KeyCode.LeftShift, 200);
		Engine.Hold(KeyCode.Escape);
		Engine.Step(90);
		Engine.Release(KeyCode.Escape);
		Engine.Step(120);
		Assert.Equal("SelectScene", Engine.ActiveScene);
		Assert.False(File.Exists(chart.Replace(".kngk", ".krc")));
		Assert.Equal(StageSettings.IdConstants.Id205, (int)JObject.Parse(File.ReadAllText(Path.Combine(data, "userdata")))["Option Gauge"]);
		Run.NoErrors();
	}

	// Two puddings placed in the editor (item mode, a click on the field for each), 8 apart (x -4 at 1.5 s, x 4 at 2 s):
	// each is caught once, by the autoplay, then by the player that the mouse moves under it (Mouse control, no auto).
	[Fact]
	public void PuddingsCaughtByAutoplayAndByMouse()
	{
		string data = Run.NewData();
		User.Chart(data, "pudding", "Pudding Song", new int[0], new int[0], null, (ui, field) =>
		{
			EditorTests.Key(KeyCode.Space);
			EditorTests.Key(KeyCode.F3);
			ui.OnClickItem(0);
			EditorTests.Click(664, 718);
			EditorTests.Click(1256, 895);
		});
		User.Play(data, 0, KeyCode.Space);
		Assert.Equal(("2", "/ 2"), (User.Text<ResultCtrl>("vPudding"), User.Text<ResultCtrl>("vMaxPudding")));
		User.AutoOff(data);
		User.Edit(data, (int)PlayOptions.ControlMode.Mouse, "Option PlayerControl");
		Run.Start(data);
		Engine.MousePosition = new Vector3(960, 540, 0);
		Run.Find<SelectorCtrl>().SelectMusic(0);
		Run.Find<SelectorCtrl>().StartGame();
		Engine.Step(120);
		User.Press(KeyCode.LeftShift, 130);
		Engine.MousePosition = new Vector3(940, 540, 0);
		Engine.Step(30);
		Engine.MousePosition = new Vector3(980, 540, 0);
		Engine.Step(1300);
		Assert.Equal(("2", "/ 2"), (User.Text<ResultCtrl>("vPudding"), User.Text<ResultCtrl>("vMaxPudding")));
		Run.NoErrors();
	}

	// Under a count gauge (CATASTROPHE: 1000, 100 a miss) twelve puddings, none caught, lose the play at the tenth.
	[Fact]
	public void MissedPuddingsLoseCountGauge()
	{
		string data = Run.NewData();
		User.Chart(data, "pudding", "Pudding Song", new int[0], new int[0], null, (ui, field) =>
		{
			EditorTests.Key(KeyCode.Space);
			EditorTests.Key(KeyCode.F3);
			ui.OnClickItem(0);
			foreach (int x in new[] { 300, 1500, 1700 })
				foreach (int y in new[] { 360, 540, 720, 900 })
					EditorTests.Click(x, y);
		});
		User.Edit(data, StageSettings.IdConstants.Id302, "Option Gauge");
		User.AutoOff(data);
		User.Start(data, 0);
		User.Press(KeyCode.LeftShift, 300);
		Assert.Equal((GameCtrl.GamePhase.Lose, 0f), (GameCtrl.phase, Scorer.playerHp));
		Run.NoErrors();
	}

	// With the zombie option, a play that lost its gauge (twelve puddings missed after the notes) plays on: the boss
	// felled by a 9999-attack card, it ends in the lose sequence and the result has no win bonus.
	[Fact]
	public void ZombiePlayThatFellsTheBossEndsAsALoss()
	{
		string data = Run.NewData();
		User.Chart(data, "pudding", "Pudding Song", new[] { 192, 288, 384 }, new[] { 240, 336 }, null, (ui, field) =>
		{
			EditorTests.Key(KeyCode.Space);
			EditorTests.Key(KeyCode.F3);
			ui.OnClickItem(0);
			Engine.Wheel(2);
			Engine.Step(10);
			foreach (int x in new[] { 100, 300, 1700, 1850 })
				foreach (int y in new[] { 360, 540, 720 })
					EditorTests.Click(x, y);
		});
		User.Edit(data, StageSettings.IdConstants.Id302, "Option Gauge");
		User.Edit(data, false, "Option AutoPudding");
		User.Edit(data, true, "Zombie");
		Run.Start(data);
		var editor = Run.Find<CardEditor>();
		((TMP_InputField)User.Get(editor, "ifAtk")).text = "9999";
		editor.TextEndAtk();
		((TMP_InputField)User.Get(editor, "ifFilename")).text = "ace";
		editor.ExportIni();
		Engine.Step(120);
		CardListCtrl card = Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<CardListCtrl>()).Single(c => c.cardProp != null);
		((DeckingCard[])User.Get(Run.Find<SelectorCtrl>(), "deckingCards"))[1].OnDrop(new PointerEventData(null) { pointerDrag = card.gameObject });
		User.NewProcess();
		User.Play(data, 0, KeyCode.Space);
		Assert.True(GameCtrl.isODTime && Scorer.isZombie);
		Assert.Equal((GameCtrl.GamePhase.Lose, "0"), (GameCtrl.phase, User.Text<ResultCtrl>("vJewelRun")));
		Run.NoErrors();
	}

	// The judge windows are the ones of the user's judge scale: under the wide Kaede, 45 ms off is still Kangeki
	// (Geki under the default scale).
	[Fact]
	public void JudgeWindowsFollowJudgeScale()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		User.Edit(data, (int)PlayOptions.JudgeScale.Kaede, "Option JudgeScale");
		User.Start(data, 0);
		Assert.Equal(JudgeType.Kangeki, Judger.GetJudgeType(0.045f));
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
