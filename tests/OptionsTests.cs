using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsTests
{
	static JObject Userdata(string data) => JObject.Parse(File.ReadAllText(Path.Combine(data, "userdata")));

	// Autoplay off, speed 8 and the HAZARD gauge set in the options panel are saved, shown after a restart
	// and used by the next play: with no key pressed the first note is missed and HAZARD ends the play.
	[Fact]
	public void PanelOptionsSavedShownAndPlayed()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		User.NewProcess();
		Run.Start(data);
		var selector = Run.Find<SelectorCtrl>();
		selector.ChangeAutoMacaron(false);
		selector.ChangeAutoSide(false);
		selector.ChangeAutoFlick(false);
		selector.ChangeAutoPudding(false);
		selector.ChangeSpeed(8);
		selector.ChangeGauge(3);
		Assert.Equal((false, 8f, 102), ((bool)Userdata(data)["Option AutoMacaron"], (float)Userdata(data)["Option HiSpeed"], (int)Userdata(data)["Option Gauge"]));

		User.NewProcess();
		Run.Start(data);
		selector = Run.Find<SelectorCtrl>();
		Assert.Equal((false, "8.0", 3), (((Toggle)User.Get(selector, "toggleAutoMacaron")).isOn, User.Text<SelectorCtrl>("textHiSpeed"), ((Dropdown)User.Get(selector, "gaugeDD")).value));
		selector.StartGame();
		Engine.Step(120);
		User.Press(KeyCode.S, 1400);
		Assert.Equal((8f, "HAZARD", 0, 1), (GameCtrl.hiSpeed, GameCtrl.options.Gauge.Title, Scorer.judgeCounts[JudgeType.Kangeki], Scorer.judgeCounts[JudgeType.Miss]));
		Run.NoErrors();
	}

	// The Clap clip set, and a clip chosen for the hold cue, show in the clip texts; the play's note
	// sounds are those clips of NotesSoundManager.
	[Fact]
	public void ChosenClipsShownAndPlayed()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		User.NewProcess();
		Run.Start(data);
		var selector = Run.Find<SelectorCtrl>();
		selector.ChangeClipTemplete(2);
		selector.ChooseClipTarget(3);
		selector.ChooseClip("Hold-2");
		Assert.Equal(("Clap-2", "Clap-3", "Hold-2", "Hold"), (User.Text<SelectorCtrl>("tmpClipMacaron"), User.Text<SelectorCtrl>("tmpClipLeft"),
			User.Text<SelectorCtrl>("tmpClipHold"), User.Text<SelectorCtrl>("currentClipTarget")));
		selector.StartGame();
		Engine.Step(120);
		var sounds = Run.Find<NoteSoundCtrl>();
		Assert.Equal(("clap_2", "clap_3", "hold_2"), (((AudioClip)User.Get(sounds, "clipMacaron")).name, ((AudioClip)User.Get(sounds, "clipLeftSide")).name,
			((AudioSource)User.Get(sounds, "audioSourceHold")).clip.name));
		Run.NoErrors();
	}

	// A name and title entered in the profile editor show on the player card, are saved and shown after
	// a restart. A new player's intimacy gauge is empty.
	[Fact]
	public void ProfileEditedShownOnCard()
	{
		string data = Run.NewData();
		User.NewProcess();
		Run.Start(data);
		Run.Find<SelectorCtrl>().ChangePlayerName("Kaede");
		Run.Find<SelectorCtrl>().ChangePlayerTitle("Macaron master");
		Assert.Equal(("Kaede", "Macaron master"), (User.Text<PlayerCard>("scrollTMPName", "textMeshPro"), User.Text<PlayerCard>("scrollTMPTitle", "textMeshPro")));
		User.NewProcess();
		Run.Start(data);
		Assert.Equal(("Kaede", "Macaron master", "Kaede"), (User.Text<PlayerCard>("scrollTMPName", "textMeshPro"), User.Text<PlayerCard>("scrollTMPTitle", "textMeshPro"),
			((TMPro.TMP_InputField)User.Get(Run.Find<SelectorCtrl>(), "ifPlayerName")).text));
		Assert.Equal("Kaede", (string)Userdata(data)["Name"]);
		Assert.Equal(0f, ((Image)User.Get(Run.Find<PlayerCard>(), "intimacyGauge")).fillAmount);
		Run.NoErrors();
	}

	// Sorted by level, charts of levels 3, 12 and 7 stand in level order, the arrow reverses it, and the
	// chosen chart stays chosen.
	[Fact]
	public void SortByLevelBothWays()
	{
		string data = Run.NewData();
		foreach (var (name, level) in new[] { ("a", "3"), ("b", "12"), ("c", "7") })
			User.Chart(data, name, name.ToUpper(), new[] { 192 }, new int[0], edit: (ui, field) => ui.inputLv.text = level);
		User.NewProcess();
		Run.Start(data);
		var selector = Run.Find<SelectorCtrl>();
		string[] List() => ((GameObject)User.Get(selector, "musicListContent")).transform.Cast<Transform>().Select(t => t.GetComponent<MusicProp>().title).ToArray();
		selector.SelectMusic(1);
		selector.ChangeMainSort(3);
		Assert.Equal(new[] { "A", "C", "B" }, List());
		selector.ReverseMainSort();
		Assert.Equal(new[] { "B", "C", "A" }, List());
		Assert.Equal("B", User.Text<SelectorCtrl>("scrollTMPTitle", "textMeshPro"));
		Run.NoErrors();
	}

	// Choosing a chart plays its music on the preview source from the chart's preview position (its preview
	// event at beat 12, 4 s into the music); choosing it again does not restart it; starting the play stops it.
	[Fact]
	public void PreviewPlaysFromPreviewPosition()
	{
		string data = Run.NewData();
		User.FirstSong(data);
		User.Chart(data, "second", "Second Song", new[] { 240 }, new int[0], edit: (ui, field) => field.events.First(e => e.belongs == Edit.BelongsCodes.BelongsCode520).z = 576);
		User.NewProcess();
		Run.Start(data);
		var selector = Run.Find<SelectorCtrl>();
		var preview = (AudioSource)User.Get(selector, "previewSource");
		selector.SelectMusic(1);
		Engine.Step(30);
		Assert.Equal("second.wav", Path.GetFileName((string)User.Get(selector, "previewPath")));
		selector.SelectMusic(1);
		Engine.Step(30);
		Assert.InRange(preview.time, 4.9f, 5.1f);
		selector.StartGame();
		Assert.Equal(0f, preview.time);
		Run.NoErrors();
	}
}
