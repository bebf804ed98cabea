using System.IO;
using System.Linq;
using Stubs;
using TMPro;
using UnityEngine;
using Xunit;

public class SelectTests
{
	// The song list shows every chart under the music folder; choosing one shows its headers and the
	// no-record view; starting it hands that chart to GameScene; the editor button opens EditScene.
	[Fact]
	public void ListShowsChartsAndHandsChosenOneOn()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		User.Chart(data, "second", "Second Song", new[] { 240 }, new int[0]);
		Run.Start(data);
		Assert.Equal(new[] { "First Song", "Second Song" }, Engine.Objects.Where(g => g.name == "MusicItem(Clone)")
			.Select(g => g.GetComponents<UnityEngine.Component>().OfType<TMP_Text>().Single().text));
		Run.Find<SelectorCtrl>().SelectMusic(1);
		Assert.Equal(("Second Song", "Artist second", "7", "120"), (User.Text<SelectorCtrl>("scrollTMPTitle", "textMeshPro"), User.Text<SelectorCtrl>("scrollTMPArtist", "textMeshPro"), User.Text<SelectorCtrl>("textLevel"), User.Text<SelectorCtrl>("textMinBpm")));
		Assert.True(((UnityEngine.GameObject)User.Get(Run.Find<SelectorCtrl>(), "frontBestRecordCover")).activeSelf);
		Run.Find<SelectorCtrl>().StartGame();
		Engine.Step(120);
		Assert.Equal(("GameScene", "Second Song"), (Engine.ActiveScene, GameCtrl.beatmap.Headers["TITLE"]));
		Assert.Null(GameCtrl.bestRecord);
		Run.NoErrors();

		Run.Start(data);
		Run.Find<SelectorCtrl>().OpenEditor();
		Engine.Step(120);
		Assert.Equal("EditScene", Engine.ActiveScene);
		Run.NoErrors();
	}

	// A chart that is no JSON, a chart whose BPM is no number, a record that is no JSON and a card without a key are
	// reported on the error panel and left out; the rest is listed, a card's values are brought into range, and a good
	// chart previews its own music and starts. With no chart at all, starting does nothing.
	[Fact]
	public void BrokenFilesReportedAndSkipped()
	{
		string data = Run.NewData();
		Run.Start(data);
		Run.Find<SelectorCtrl>().StartGame();
		Engine.Step(120);
		Assert.Equal("SelectScene", Engine.ActiveScene);

		string good = User.FirstSong(data);
		Directory.CreateDirectory(data + "/Music/bad");
		File.WriteAllText(data + "/Music/bad/broken.kngk", "{ \"title\": ");
		File.WriteAllText(data + "/Music/bad/fast.kngk", File.ReadAllText(good).Replace("\"bpm\":\"120\"", "\"bpm\":\"fast\""));
		File.WriteAllText(good.Replace(".kngk", ".krc"), "not a record");
		string card = "name=Seven\natk=5000\nattribute=7\ntype=0\nrarity=N\nskillMain=0\nskillMainValue=0\nskillSub=0\nskillSubValue=0\njewelBonus=0\ntexture=\n";
		File.WriteAllText(KANGEKI.cardDirectory + "/seven.ini", card);
		File.WriteAllText(KANGEKI.cardDirectory + "/nokey.ini", "name=No Key\n");
		Run.Start(data);
		string errors = User.Text<SelectorCtrl>("errorLog2");
		Assert.All(new[] { "broken.kngk", "fast.kngk", "first.krc", "nokey.ini" }, f => Assert.Contains(f, errors));
		Assert.Equal("First Song", Engine.Objects.Single(g => g.name == "MusicItem(Clone)").GetComponents<Component>().OfType<TMP_Text>().Single().text);
		CardData seven = Engine.Objects.SelectMany(g => g.GetComponents<CardListCtrl>()).Single(c => c.cardProp != null).cardProp;
		Assert.Equal(("Seven", 999, CardData.ORANGE), (seven.name, seven.atk, seven.attribute));
		Assert.Equal("first.wav", Path.GetFileName((string)User.Get(Run.Find<SelectorCtrl>(), "previewPath")));
		Run.Find<SelectorCtrl>().StartGame();
		Engine.Step(120);
		Assert.Equal(("GameScene", "First Song"), (Engine.ActiveScene, GameCtrl.beatmap.Headers["TITLE"]));
		Run.NoErrors();
	}

	// The details of the chosen chart are what its chart holds: objects by kind, the combo (a long note's
	// head and half-beat ticks), events, length and boss; each bar is its share of the largest among the charts.
	[Fact]
	public void DetailsShowWhatTheChartHolds()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		User.Chart(data, "all", "All Kinds", new int[0], new int[0], null, (ui, field) =>
		{
			ui.SetBossName("Big Cat");
			ui.SetBossLv(42);
			EditorTests.Place();
			EditorTests.Key(KeyCode.F3);
			foreach (var (button, x, y) in new[] { ("btnFlick", 1100, 700), ("btnDonut", 900, 300) })
			{
				Engine.Objects.First(g => g.name == button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
				EditorTests.Click(x, y);
			}
		});
		Run.Start(data);
		Run.Find<SelectorCtrl>().SelectMusic(0);
		string[] fields = { "textMaxcombo", "textMacaron", "textMacalong", "textPudding", "textFlick", "textTapioca", "textLaser", "textEvents", "textAudioLength", "textBossName", "textBossLv" };
		Assert.Equal(new[] { "10", "2", "1", "1", "1", "1", "1", "1", "0:03", "Big Cat", "LV.42" }, fields.Select(f => User.Text<SelectorCtrl>(f)));
		Run.Find<SelectorCtrl>().SelectMusic(1);
		Assert.Equal(0.5f, ((UnityEngine.UI.Image)User.Get(Run.Find<SelectorCtrl>(), "stickMaxcombo")).fillAmount);
		Run.NoErrors();
	}

	// The statistics page shows the profile's totals after a play (its 40 exp count as a started 120 for the yen),
	// and the version.
	[Fact]
	public void StatisticsShowTotalsAfterPlay()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		User.Play(data, 0, KeyCode.Space);
		User.Back();
		string[] fields = { "textTotalTrack", "textTotalBMS", "textTotalKangeki", "textTotalMiss", "textTotalGP", "textTotalYen", "textVersion" };
		Assert.Equal(new[] { "1", "1", "5", "0", "40", "100", "1.0" }, fields.Select(f => User.Text<SelectorCtrl>(f)));
		Assert.NotEqual("0:00:00", User.Text<SelectorCtrl>("textTotalTimePlay"));
		Run.NoErrors();
	}
}
