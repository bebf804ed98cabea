// What a user does around a play, for the tests: a chart made and saved in the editor, the user data file
// edited by hand, a chart played from the song list, the screen read.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Stubs;
using TMPro;
using UnityEngine;

static class User
{
	// A chart saved by the editor's own save: the headers typed in, single notes on the left (lane 0) and then the
	// right wall (lane 25) where a click in note mode puts them, tempo changes entered in the event console, other
	// edits; a silent WAV beside it. 48 ticks a beat, 120 BPM: z 192 is 2 s.
	public static string Chart(string data, string name, string title, int[] left, int[] right, (int z, int bpm)[] tempos = null, System.Action<EditUI, Field> edit = null)
	{
		NewProcess();
		Run.Start(data, "EditScene");
		var ui = Run.Find<EditUI>();
		var field = Run.Find<Field>();
		ui.inputTitle.text = title;
		ui.inputArtist.text = "Artist " + name;
		ui.inputLv.text = "7";
		ui.inputBPM.text = "120";
		foreach (int z in left) Call(field, "CreateSingleNote", z);
		ui.OnClickRail(101);
		foreach (int z in right) Call(field, "CreateSingleNote", z);
		var console = Run.Find<ConsoleCtrl>();
		edit?.Invoke(ui, field);
		foreach (var (z, bpm) in tempos ?? new (int, int)[0])
		{
			console.EventOpen((global::Edit.Event)Call(field, "InsertEventNote", z, 100, global::Edit.BelongsCodes.BelongsCode500), true);
			var value = (Concon)Get(console, "conEventValue");
			value.input.text = bpm.ToString();
			value.TextEnd();
			console.EventApply();
		}
		string path = Path.Combine(data, "Music", name, name + ".kngk");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		Engine.Choose(path);
		field.SaveKngkButton();
		Run.Wav(Path.ChangeExtension(path, ".wav"), 6);
		return path;
	}

	// What a new start of the program begins with, where statics outlive a test: no editor session, no message
	// fading, a blank profile and the default keys.
	static readonly Dictionary<KANGEKI.ButtonId, KeyCode> keys = new Dictionary<KANGEKI.ButtonId, KeyCode>(InputCtrl.keys);

	public static void NewProcess()
	{
		Field.editSession = null;
		SelectLogger.tweening = false;
		UserdataCtrl.playerProp = new PlayerProfile();
		foreach (var k in keys) InputCtrl.keys[k.Key] = k.Value;
	}

	// The first song of every play test: side notes at 2, 2.5, 3, 3.5 and 4 s after the music starts.
	public static string FirstSong(string data) => Chart(data, "first", "First Song", new[] { 192, 288, 384 }, new[] { 240, 336 });

	public static object Call(object o, string method, params object[] args) =>
		o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(o, args);

	public static object Get(object o, string field) =>
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);

	// A key of the user data file edited by hand, as a user turns "SaveBestRecord" or the "Option Auto…" keys.
	public static void Edit(string data, JToken value, params string[] keys)
	{
		string file = Path.Combine(data, "userdata");
		var json = JObject.Parse(File.ReadAllText(file));
		foreach (string key in keys) json[key] = value;
		File.WriteAllText(file, json.ToString());
	}

	public static void AutoOff(string data) => Edit(data, false, "Option AutoMacaron", "Option AutoSide", "Option AutoFlick", "Option AutoPudding");

	public static void Press(KeyCode key, int frames = 1)
	{
		Engine.Key(key);
		Engine.Step(frames);
	}

	// From the start: the song at `index` of the song list, started; GameScene is ready for the start key.
	public static void Start(string data, int index)
	{
		Run.Start(data);
		Run.Find<SelectorCtrl>().SelectMusic(index);
		Run.Find<SelectorCtrl>().StartGame();
		Engine.Step(120);
	}

	// The play of the song at `index`, started with `start`; each press is a key and its frame after the start
	// key (the music starts 61 frames after it, so z 192 at 120 BPM is frame 181). It runs to the result screen.
	public static void Play(string data, int index, KeyCode start, params (int frame, KeyCode key)[] presses)
	{
		Start(data, index);
		Press(start);
		int now = 1;
		foreach (var (frame, key) in presses)
		{
			Engine.Step(frame - now - 1);
			Press(key);
			now = frame;
		}
		Engine.Step(1400 - now);
	}

	// The result screen's back button: to the song list.
	public static void Back()
	{
		Run.Find<GameCtrl>().ToSelectScene();
		Engine.Step(120);
	}

	// The text a field of the scene's T shows, following the path of fields (e.g. a rank panel's text).
	public static string Text<T>(params string[] path) where T : Component
	{
		object o = Run.Find<T>();
		foreach (string field in path) o = Get(o, field);
		return ((TMP_Text)o).text;
	}
}
