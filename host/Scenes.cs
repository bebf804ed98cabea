// The scene table: for each scene the root objects and components its scene file would hold, named as the code
// finds them, and the array lengths the jobs need. Everything else a scene file would link is filled by the
// stand-in (Stubs.Engine): the scene's one instance of a component type, else a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		Engine.Scenes["SelectScene"] = SelectScene;
		Engine.Scenes["GameScene"] = GameScene;
		Engine.Scenes["EditScene"] = EditScene;
	}

	static T Root<T>(string name = null) where T : Component => new GameObject(name ?? typeof(T).Name).AddComponent<T>();

	// A prefab, or a part of the scene that the code reaches only through a field.
	static GameObject Prefab<T>(string name) where T : Component => Engine.Prefab(name, typeof(T));
	static T Part<T>(string name) where T : Component => Prefab<T>(name).GetComponent<T>();

	static void Roots(params Type[] types)
	{
		foreach (Type t in types) new GameObject(t.Name).AddComponent(t);
	}

	static void Sizes(Component c, int length, params string[] fields)
	{
		foreach (string f in fields) Engine.Size(c, f, length);
	}

	// A dropdown of the scene with its option labels.
	static Dropdown Options(string name, params string[] labels)
	{
		var dd = Part<Dropdown>(name);
		dd.options = labels.Select(l => new Dropdown.OptionData(l)).ToList();
		return dd;
	}

	// The profile card: one material per title grade and font, nine intimacy stars.
	static void PlayerCard()
	{
		var card = Root<PlayerCard>();
		Sizes(card, KANGEKI.TITLE_GRADE_COLORCODES.Length, "titleGradeMaterials", "titleFontMaterials");
		Sizes(card, 9, "intimacyStars");
	}

	// The record page's timing graph: one bar and value per judge kind.
	static void TimingGraph() => Sizes(Root<RecordGraph>(), 13, "judgeTimeBars", "vJudgeTimeValues");

	static void SelectScene()
	{
		var selector = Root<SelectorCtrl>();
		Roots(typeof(KANGEKI), typeof(UserdataCtrl), typeof(Setting), typeof(SelectLogger), typeof(KeyConfig), typeof(InputCtrl),
			typeof(LeverLimitSetting), typeof(NotesSoundManager), typeof(HoverMessageCtrl), typeof(TrophyCtrl), typeof(BestRecordUI),
			typeof(SceneCtrl), typeof(FontCtrl), typeof(AuthorityCtrl), typeof(Capture));
		TimingGraph();
		Sizes(Root<SampleManager>(), 1, "jackets", "profiles", "rivals", "cards");
		PlayerCard();
		Engine.Set(selector, "deckingCards", Enumerable.Range(0, 3).Select(i => Root<DeckingCard>("DeckingCard" + i)).ToArray());
		Engine.Set(selector, "musicList", Engine.Prefab("MusicItem", typeof(MusicProp), typeof(Button), typeof(TMPro.TextMeshProUGUI)));
		Engine.Set(selector, "cardList", Prefab<CardListCtrl>("CardItem"));
		// The play options' dropdowns whose labels the code reads, and the clips panel's cue toggles, named by their cue.
		Engine.Set(selector, "gaugeDD", Options("gaugeDD", "Default", "HARD", "EX HARD", "HAZARD", "EX HAZARD", "FLARE I", "FLARE V", "FLARE IX",
			"FLARE EX", "EMBLEM", "ABSOLUTE", "CATASTROPHE", "QUARTER"));
		Engine.Set(selector, "pitchDD", Options("pitchDD", "50%", "75%", "100%", "125%", "150%"));
		Engine.Set(selector, "clipTempleteDD", Options("clipTempleteDD", "Default", "Normal", "Clap"));
		var cues = new GameObject("clipToggleParent");
		foreach (string cue in new[] { "Macaron", "MacaronGeki", "MacaronEX", "Hold", "HoldEnd", "Left", "LeftEX", "Right", "RightEX", "FlickLeft",
			"FlickRight", "Pudding", "Dodge", "Graze", "Damage", "Laser", "Tick" })
			Root<ChooseClipToggle>(cue).transform.parent = cues.transform;
		Engine.Set(selector, "clipToggleParent", cues);
		// The card editor's dropdowns: the labels are what CardEditor reads back.
		var editor = Root<CardEditor>();
		string[] attack = { "アタック", "ボスアタック", "先制アタック", "追撃アタック", "トラストアタック", "グレイズアタック", "背水アタック", "スラッシュ" };
		string[] boost = { "ブースト", "ボスブースト", "ブーストオール", "ボスブーストオール", "トラストブースト", "グレイズブースト", "背水ブースト" };
		string[] guard = { "ガード", "ボスガード", "バリア", "イージス", "ヒール" };
		Engine.Set(editor, "ddAttr", Options("ddAttr", "レッド", "ブルー", "イエロー", "オレンジ"));
		Engine.Set(editor, "ddType", Options("ddType", "アタック", "ブースト", "ガード"));
		Engine.Set(editor, "ddRarity", Options("ddRarity", "N", "R", "SR", "SR+", "SSR"));
		foreach (string side in new[] { "Main", "Sub" })
		{
			Engine.Set(editor, "ddAttack" + side, Options("ddAttack" + side, attack));
			Engine.Set(editor, "ddBoost" + side, Options("ddBoost" + side, boost));
			Engine.Set(editor, "ddGuard" + side, Options("ddGuard" + side, guard));
		}
	}

	static void GameScene()
	{
		var game = Root<GameCtrl>();
		var scorer = Root<Scorer>();
		Roots(typeof(KANGEKI), typeof(UserdataCtrl), typeof(UICtrl), typeof(ReadyCtrl), typeof(ResultCtrl), typeof(ResultPanelCtrl),
			typeof(InputCtrl), typeof(BossCtrl), typeof(BackgroundCtrl), typeof(NoteSoundCtrl), typeof(NotesSoundManager),
			typeof(TrophyCtrl), typeof(Capture));
		TimingGraph();
		PlayerCard();
		Sizes(Root<PlayerCtrl>(), 3, "faceAnime");
		Root<Camera>("Main Camera").gameObject.tag = "MainCamera";
		// The lanes and art lanes GameCtrl finds by name, and the ground with the field's bar lines.
		for (int i = 0; i < 26; i++) Root<LaneCtrl>("Lane" + i);
		for (int i = 0; i < 9; i++) new GameObject("ArtLane" + i);
		var ground = Root<FieldCtrl>("ground");
		Engine.Set(game, "ground", ground.gameObject);
		Engine.Set(ground, "prefabWhiteBarline", Prefab<BarLineCtrl>("WhiteBarline"));
		Engine.Set(ground, "prefabBlackBarline", Prefab<BarLineCtrl>("BlackBarline"));
		// The note prefabs with their controllers.
		var prefabs = Root<PrefabManager>();
		foreach (string n in new[] { "prefabNoteMacaron", "prefabNoteSide" })
			Engine.Set(prefabs, n, Engine.Prefab(n, typeof(Snote), typeof(NoteCtrlSingle)));
		foreach (string n in new[] { "prefabNoteMacalong", "prefabNoteSideLong" })
			Engine.Set(prefabs, n, Engine.Prefab(n, typeof(Snote), typeof(NoteCtrlLong)));
		foreach (string n in new[] { "prefabFlickLeft", "prefabFlickLeftEx", "prefabFlickRight", "prefabFlickRightEx" })
			Engine.Set(prefabs, n, Prefab<NoteCtrlFlick>(n));
		Engine.Set(game, "prefabPudding", Prefab<NoteCtrlPudding>("Pudding"));
		Engine.Set(game, "prefabDonut", Prefab<NoteCtrlBullet>("Donut"));
		Engine.Set(game, "prefabLaser", Prefab<NoteCtrlLaser>("Laser"));
		Engine.Set(game, "prefabNoteStartCount", Prefab<NoteCtrlStartCount>("StartCount"));
		Engine.Set(scorer, "laneBomb", Prefab<BombCtrl>("LaneBomb"));
		// The pudding bomb is a part of the scene: it starts with it and takes its particle systems' modules.
		Engine.Set(scorer, "puddingBomb", Root<BombPuddingCtrl>("PuddingBomb"));
		Sizes(scorer, 5, "flickRightBomb", "flickLeftBomb", "judgeTexts");
	}

	static void EditScene()
	{
		var field = Root<Field>();
		field.gameObject.AddComponent<AudioSource>();
		// A second source, so that no other AudioSource field takes the field's sound-effect source as the scene's only one.
		Root<AudioSource>("Audio");
		var ui = Root<EditUI>();
		var sc = Root<EditSC>();
		var preview = Root<SimplePreview>();
		var console = Root<ConsoleCtrl>();
		// The editor camera, which EditorCamera moves: above the field, looking down (screen up = +z).
		var eye = Root<Camera>("Editor Eye");
		eye.gameObject.tag = "MainCamera";
		eye.gameObject.AddComponent<EditorCamera>();
		eye.transform.position = new Vector3(0, 250, 96);
		eye.transform.rotation = Quaternion.Euler(90, 0, 0);
		// The ground under the field, with its collider (what the laser mode's clicks hit).
		var ground = new GameObject("EditGround");
		Mesh plane = ground.AddComponent<MeshFilter>().mesh;
		plane.SetVertices(new List<Vector3> { new Vector3(-400, -1, -1000), new Vector3(-400, -1, 1e6f), new Vector3(400, -1, 1e6f), new Vector3(400, -1, -1000) });
		plane.SetTriangles(new[] { 0, 1, 2, 0, 2, 3 }, 0);
		ground.AddComponent<MeshCollider>();
		Roots(typeof(KANGEKI), typeof(UserdataCtrl), typeof(Setting), typeof(EditLogger), typeof(ParamText),
			typeof(TraceCtrl), typeof(ScreenLock), typeof(SpriteManager), typeof(Target), typeof(HoverMessageCtrl), typeof(EditDropDown),
			typeof(Capture), typeof(EventSystem));
		// EditUI's four mode panels; the field uses the rail and item ones.
		var modes = new[] { "fieldModeCtrl", "artModeCtrl", "itemModeCtrl", "eventModeCtrl" }.Select(n => Root<FieldModeCtrl>(n)).ToArray();
		int[] buttons = { 26, 9, 7, 7 };
		for (int i = 0; i < 4; i++) { Engine.Set(ui, modes[i].name, modes[i]); Engine.Size(modes[i], "buttons", buttons[i]); }
		Engine.Set(field, "fieldModeCtrl", modes[0]);
		Engine.Set(field, "itemModeCtrl", modes[2]);
		Engine.Size(ui, "tabPanels", 4);
		// The editor's switches, as its scene file holds them: off.
		foreach (string n in new[] { "switchInsert", "switch3Rails", "switchBothSide", "switchFieldGard", "switchRailInvisible",
			"switchEX", "switchIgnoreBPM", "switchIgnoreSSpeed", "switchPrehorming", "switchAutoLoad", "switchLimitX" })
		{
			var t = Part<Toggle>(n);
			t.isOn = false;
			Engine.Set(ui, n, t);
		}
		int distance = 12;
		foreach (string con in new[] { "conDistance", "conSideDistance" })
		{
			var c = Part<Concon>(con);
			c.value = distance;
			distance = 20;
			Engine.Set(ui, con, c);
		}
		// A widget's value box, its end of edit (a person leaving the box) wired to the widget as the scene wires it.
		TMPro.TMP_InputField Box(Component widget, UnityEngine.Events.UnityAction end)
		{
			var box = Part<TMPro.TMP_InputField>("input");
			box.transform.SetParent(widget.transform, false);
			box.onEndEdit.AddListener(text => end());
			return box;
		}
		// The audio offset in seconds (a 4-beat first bar down to 24 BPM, as a BMS import sets it), its slider
		// wired to it as well.
		var offset = Part<ConconOffset>("conAudioOffset");
		(offset.min, offset.max, offset.minLimit, offset.maxLimit) = (-10f, 10f, -10f, 10f);
		offset.input = Box(offset, offset.TextEnd);
		offset.slider = offset.gameObject.AddComponent<Slider>();
		offset.slider.onValueChanged.AddListener(v => offset.SliderFloatChange());
		Engine.Set(ui, "conAudioOffset", offset);
		var eventValue = Part<Concon>("conEventValue");
		eventValue.input = Box(eventValue, eventValue.TextEnd);
		Engine.Set(console, "conEventValue", eventValue);
		// EditSC's buttons, as the scene wires them (the keys press them).
		void Wire(string button, UnityEngine.Events.UnityAction handler)
		{
			var b = Part<Button>(button);
			b.onClick.AddListener(handler);
			Engine.Set(sc, button, b);
		}
		Wire("btnHumbarger", ui.ToggleFileMenu);
		Wire("btnUndo", field.Undo);
		Wire("btnRedo", field.Redo);
		Wire("btnFieldGard", ui.ToggleFieldGard);
		Wire("btnInvisible", ui.ToggleRailInvisible);
		Wire("btnLeft", () => ui.OnClickRail(100));
		Wire("btnRight", () => ui.OnClickRail(101));
		for (int i = 0; i < 24; i++) { int rail = i; Wire("btnRailMode" + i, () => ui.OnClickRail(rail)); }
		Wire("btn3Rail", ui.Toggle3Rails);
		Wire("btnBothSide", ui.ToggleBothSide);
		for (int i = 0; i < 9; i++) { int art = i; Wire("btnArtMode" + i, () => ui.OnClickArt(art)); }
		string[] items = { "btnPudding", "btnFlick", "btnDonut", "btnCrepe", "btnCastella", "", "btnLaser" };
		for (int i = 0; i < items.Length; i++) { int item = i; if (items[i] != "") Wire(items[i], () => ui.OnClickItem(item)); }
		Wire("btnItemEX", ui.ToggleEX);
		Wire("btnItemIgnoreBPM", ui.ToggleIgnoreBPM);
		Wire("btnItemIgnoreSSpeed", ui.ToggleIgnoreSSpeed);
		Wire("btnSPreviewStart", ui.StartPreview);
		Wire("btnSPreviewStop", preview.Stop);
		Wire("btnSPreviewPause", preview.Pause);
		Wire("btnSPreviewRestart", preview.Restart);
		Wire("btnTestPlay", ui.TestPlay);
		Wire("btnShortcut", console.ShortcutOpen);
		Wire("btnShortcutClose", console.ShortcutClose);
	}
}
