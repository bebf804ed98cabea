// The rules, branches and error paths that the editor's jobs rest on.
using System.IO;
using System.Linq;
using Stubs;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests drive the editor through the stub engine as a player would, with keys, clicks and
/// drags stepped frame by frame, and then check the Field's state, the log, or the chart JSON that
/// a save writes.
/// </summary>
public class EditorToolsTests
{
	// A file that is not a chart is refused, and the field it emptied holds none of the art rail drawn before.
	[Fact]
	public void QuickSaveBeforeASaveAndOpeningANonChartAreRefused()
	{
		// NewData makes a fresh folder with a unique name, so the search for *.kngk files below
		// can only find files that this test wrote.
		string data = Run.NewData();
		Run.Start(data, "EditScene");
		EditorTests.Key(KeyCode.F2);
		Run.Find<EditUI>().OnClickArt(0);
		EditorTests.Key(KeyCode.Space);
		EditorTests.Click(1100, 540);
		EditorTests.Click(1100, 720);
		// No path has been chosen yet, so a quick save must log exactly one failure and write no
		// file.
		EditorTests.Ctrl(KeyCode.S);
		Assert.Equal(1, EditorTests.Logged("Failed to save."));
		Assert.Empty(Directory.GetFiles(data, "*.kngk", SearchOption.AllDirectories));
		int failed = 0;
		// Plain text and well-formed JSON that is not a chart must both be refused.
		foreach (string text in new[] { "not a chart", "{\"x\":1}" })
		{
			File.WriteAllText(data + "/a.kngk", text);
			Engine.Choose(data + "/a.kngk");
			Run.Find<Field>().LoadKngkButton();
			Engine.Step(1);
			// Pre-incrementing makes the expected count 1 on the first pass and 2 on the second,
			// so each refused file adds exactly one log entry.
			Assert.Equal(++failed, EditorTests.Logged("LFailed to load {0}."));
			Assert.Equal("", Run.Find<Field>().currentKngkPath);
		}
		Engine.Choose(data + "/b.kngk");
		Run.Find<Field>().SaveKngkButton();
		// The rail points clicked in before the failed loads must be gone, so every saved art lane
		// is empty.
		Assert.All(JsonUtility.FromJson<EditData0400>(File.ReadAllText(data + "/b.kngk")).artLanes, a => Assert.Empty(a.points));
		Run.NoErrors();
	}

	[Fact]
	public void NewChartHas301BarsTheDefaultEventsAndAFullWidthField()
	{
		var (data, chart) = EditorTests.BmsChart();
		Field field = Run.Find<Field>();
		field.NewScore();
		Assert.Empty(field.notes);
		// Sorting the belongs codes makes the check ignore the order of the events list.
		Assert.Equal(new[] { 510, 520 }, field.events.Select(e => e.belongs).OrderBy(b => b));
		Engine.Choose(chart);
		field.SaveKngkButton();
		var saved = JsonUtility.FromJson<EditData0400>(File.ReadAllText(chart));
		Assert.Equal(301, saved.barDurations.Length);
		// The field's sides keep their width from the start on.
		Assert.All(saved.left, p => Assert.Equal(Field.MIN_FIELD_X, p.x));
		Assert.All(saved.right, p => Assert.Equal(Field.MAX_FIELD_X, p.x));
		Run.NoErrors();
	}

	[Fact]
	public void ChartsOlderThan400OpenWithThe400Reader()
	{
		var (data, chart) = EditorTests.BmsChart();
		// Changing only the version prefix turns the saved chart into an older one, so loading it
		// must still yield the same seven notes.
		File.WriteAllText(chart, File.ReadAllText(chart).Replace("{\"version\":400,", "{\"version\":303,"));
		Run.Find<Field>().NewScore();
		Engine.Choose(chart);
		Run.Find<Field>().LoadKngkButton();
		Assert.Equal(7, Run.Find<Field>().notes.Count);
		Assert.Equal(chart, Run.Find<Field>().currentKngkPath);
		Run.NoErrors();
	}

	[Fact]
	public void RightClickDeletesEveryKindAndUndoBringsItBack()
	{
		Run.Start(Run.NewData(), "EditScene");
		EditorTests.Place();
		EditorTests.Click(960, 800, KeyCode.Mouse1);
		EditorTests.Key(KeyCode.F3);
		EditorTests.Click(1000, 800, KeyCode.Mouse1);
		Run.Find<EditUI>().OnClickItem(0);
		EditorTests.Click(800, 600, KeyCode.Mouse1);
		EditorTests.Key(KeyCode.F1);
		EditorTests.Click(1100, 540, KeyCode.Mouse1);
		EditorTests.Key(KeyCode.A);
		EditorTests.Key(KeyCode.Tab);
		foreach (float y in new[] { 540f, 720f, 360f })
			EditorTests.Click(960, y, KeyCode.Mouse1);
		Assert.Equal(EditorTests.Empty, EditorTests.Held());
		// One undo for each right-click delete: the four single deletes plus the three in the loop
		// make seven.
		for (int i = 0; i < 7; i++)
			EditorTests.Ctrl(KeyCode.Z);
		Assert.Equal(EditorTests.Placed, EditorTests.Held());
		Run.NoErrors();
	}

	[Fact]
	public void DefaultEventMovedAfterALoadOrANewChartMovesBackOnUndo()
	{
		var (data, chart) = EditorTests.BmsChart();
		Field field = Run.Find<Field>();
		EditorTests.Key(KeyCode.F2);
		Run.Find<EditUI>().OnClickEvent(4);
		// Both ways of resetting the field, loading a chart and starting a new one, must leave the
		// default 510 event movable and undoable.
		foreach (System.Action clear in new System.Action[] { () => { Engine.Choose(chart); field.LoadKngkButton(); }, field.NewScore })
		{
			clear();
			EditorTests.Click(960, 720);
			Assert.Equal(144, field.events.Single(e => e.belongs == Edit.BelongsCodes.BelongsCode510).z);
			EditorTests.Ctrl(KeyCode.Z);
			Assert.Equal(384, field.events.Single(e => e.belongs == Edit.BelongsCodes.BelongsCode510).z);
		}
		Run.NoErrors();
	}

	[Fact]
	public void ReopenedLaserKeepsItsYAndLevel()
	{
		string data = Run.NewData(), chart = data + "/a.kngk";
		Run.Start(data, "EditScene");
		EditorTests.Place();
		Engine.Choose(chart);
		Run.Find<Field>().SaveKngkButton();
		// Replace changes every occurrence, so both saved lasers are rewritten from y 1 and level
		// 1 to y 2 and level 3. The reload must read these values rather than defaults.
		File.WriteAllText(chart, File.ReadAllText(chart).Replace("\"y\":1,\"upperX\"", "\"y\":2,\"upperX\"").Replace("\"level\":1,\"curve\"", "\"level\":3,\"curve\""));
		Engine.Choose(chart);
		Run.Find<Field>().LoadKngkButton();
		EditorTests.Ctrl(KeyCode.S);
		JLaser0400[] lasers = JsonUtility.FromJson<EditData0400>(File.ReadAllText(chart)).lasers;
		Assert.Equal(new[] { (2, 3), (2, 3) }, lasers.Select(l => (l.y, l.level)));
		Run.NoErrors();
	}

	/// <summary>
	/// Presses at the start point, waits two frames, then moves in 20 equal steps and releases. For
	/// example, 960,800 to 960,900 moves 5 px a frame. The extra frames let the press and the
	/// release each land on their own frame.
	/// </summary>
	internal static void Drag(float x0, float y0, float x1, float y1)
	{
		Engine.MousePosition = new Vector3(x0, y0, 0);
		Engine.Step(1);
		Engine.Hold(KeyCode.Mouse0);
		Engine.Step(2);
		for (int i = 1; i <= 20; i++)
		{
			// At i = 20 the position is exactly x1,y1, so the drag always ends on the target.
			Engine.MousePosition = new Vector3(x0 + (x1 - x0) * i / 20, y0 + (y1 - y0) * i / 20, 0);
			Engine.Step(1);
		}
		Engine.Release(KeyCode.Mouse0);
		Engine.Step(2);
	}

	// A laser 144-336 (a half width of 24): with the grid at 12, a box over z 96-132 takes none of it, one over z 96-180
	// its first point.
	[Fact]
	public void LaserBoxSelectsThePointsWithinIt()
	{
		Run.Start(Run.NewData(), "EditScene");
		EditorTests.Key(KeyCode.F3);
		EditorTests.Key(KeyCode.Space);
		EditUI ui = Run.Find<EditUI>();
		ui.OnClickItem(6);
		EditorTests.Click(1000, 800);
		EditorTests.Key(KeyCode.Space);
		EditorTests.Click(1500, 300, KeyCode.Mouse1);
		((TMP_Dropdown)User.Get(ui, "ddGridZ")).value = 2;
		ui.OnChangeGridZ();
		// Single asserts that the setup placed exactly one laser.
		var points = ((System.Collections.Generic.List<EditLaser>)User.Get(Run.Find<Field>(), "lasers")).Single().Lasers;
		foreach (var (y, selected) in new[] { (666f, new[] { false, false }), (850f, new[] { true, false }) })
		{
			Drag(1300, 555, 1400, y);
			Assert.Equal(selected, points.Select(p => p.IsSelected));
		}
		Run.NoErrors();
	}

	// Bars 0-1 chosen by a range drag get 96 + 24 ticks from the bar-length menu; the field's end follows.
	[Fact]
	public void BarLengthIsAppliedToTheRangeAndSaved()
	{
		string data = Run.NewData();
		Run.Start(data, "EditScene");
		EditorTests.Key(KeyCode.F4);
		Drag(960, 540, 960, 1040);
		EditDropDown menu = Run.Find<EditDropDown>();
		menu.ChangeBarLengthToggle2();
		menu.ChangeBarLengthToggle5();
		menu.ApplyBarLength();
		Engine.Choose(data + "/a.kngk");
		Run.Find<Field>().SaveKngkButton();
		var saved = JsonUtility.FromJson<EditData0400>(File.ReadAllText(data + "/a.kngk"));
		// The first two bars get 96 + 24 = 120 ticks, and the third keeps the default 192.
		Assert.Equal(new[] { 120, 120, 192 }, saved.barDurations.Take(3));
		// Each of the two shortened bars loses 192 - 120 = 72 ticks, so the end moves from 301 *
		// 192 = 57792 back by 144, to 57648.
		Assert.Equal(301 * 192 - 144, saved.left.Last().z);
		Run.NoErrors();
	}

	[Fact]
	public void DraggedObjectsMoveBackOnUndoAndAgainOnRedo()
	{
		Run.Start(Run.NewData(), "EditScene");
		EditorTests.Place();
		Drag(960, 800, 960, 900);
		EditorTests.Key(KeyCode.F3);
		Drag(1000, 800, 1100, 900);
		Run.Find<EditUI>().OnClickItem(0);
		Drag(800, 600, 700, 500);
		EditorTests.Key(KeyCode.F1);
		Drag(1100, 540, 1200, 600);
		EditorTests.Key(KeyCode.A);
		EditorTests.Key(KeyCode.Tab);
		Drag(960, 360, 960, 270);
		// The rail's last points sit at 57791 and 57792, which is 301 * 192, the end of the
		// default field.
		const string moved = "notes 0-192 96 144 | rail 0/0 96/64 57791/0 57792/0 | items 96/-68 | lasers 192/36 336/12"
			+ " | events 500:192=150 510:384=100 520:192=100";
		Assert.Equal(moved, EditorTests.Held());
		// Five drags were made, so five undos return every object to its placed position, and five
		// redos replay the moves.
		for (int i = 0; i < 5; i++)
			EditorTests.Ctrl(KeyCode.Z);
		Assert.Equal(EditorTests.Placed, EditorTests.Held());
		for (int i = 0; i < 5; i++)
			EditorTests.Ctrl(KeyCode.Y);
		Assert.Equal(moved, EditorTests.Held());
		Run.NoErrors();
	}
}
