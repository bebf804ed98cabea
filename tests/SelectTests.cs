using System.Linq;
using Stubs;
using TMPro;
using Xunit;

public class SelectTests
{
	// Issue 5: the song list shows every chart under the music folder; choosing one shows its headers and the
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
}
