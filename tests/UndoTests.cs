// The editor's undo, copy and order rules, done as a person does them and checked in the chart the editor saves.
using System.IO;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts EditScene on a fresh data folder, acts through keys, clicks and editor calls,
/// and checks the editor's state by saving the chart and reading it back. On screen in these tests,
/// y 540, 600, 720 and 900 come out as z 96, 96, 144 and 192.
/// </summary>
public class UndoTests
{
	/// <summary>
	/// Each call overwrites a.kngk, so calling it between edits takes a snapshot of the chart at
	/// that moment.
	/// </summary>
	static EditData0400 Saved(string data)
	{
		// Sets the path the next file choice answers with, so the save button below writes to
		// a.kngk in the test's folder.
		Engine.Choose(data + "/a.kngk");
		Run.Find<Field>().SaveKngkButton();
		return JsonUtility.FromJson<EditData0400>(File.ReadAllText(data + "/a.kngk"));
	}

	/// <summary>
	/// Left-lane points as "z/x" in saved order, so the string checks order as well as values:
	/// "0/-96 96/-80" is z 0 at x -96, then z 96 at x -80.
	/// </summary>
	static string Left(string data) => string.Join(" ", Saved(data).left.Select(p => p.z + "/" + p.x));

	// A press held long enough to select an item without the click's own action (a flick's click turns it).
	static void Hold(float x, float y)
	{
		// The mouse moves and one frame runs before the press, so the press lands at the new
		// position; the two frames after the release let the editor handle it.
		Engine.MousePosition = new Vector3(x, y, 0);
		Engine.Step(1);
		Engine.Hold(KeyCode.Mouse0);
		Engine.Step(20);
		Engine.Release(KeyCode.Mouse0);
		Engine.Step(2);
	}

	/// <summary>
	/// In these tests index 0, 1 and 2 save as item types 400, 410 and 420, on the row at y 600 (z
	/// 96).
	/// </summary>
	static void Item(int index, float x)
	{
		Run.Find<EditUI>().OnClickItem(index);
		EditorTests.Click(x, 600);
	}

	/// <summary>
	/// Q puts side points on the left rail; two undos and two redos must give back both points
	/// between the rail's own end points, and moving a point below a neighbour must reorder it.
	/// </summary>
	[Fact]
	public void SidePointsStayInZOrderOnRedoAndWhenMovedPastANeighbour()
	{
		string data = Run.NewData();
		Run.Start(data, "EditScene");
		EditorTests.Key(KeyCode.Space);
		EditorTests.Key(KeyCode.Q);
		EditorTests.Click(664, 540);
		EditorTests.Click(738, 720);
		EditorTests.Ctrl(KeyCode.Z);
		EditorTests.Ctrl(KeyCode.Z);
		EditorTests.Ctrl(KeyCode.Y);
		EditorTests.Ctrl(KeyCode.Y);
		Assert.Equal("0/-96 96/-80 144/-60 57791/-96 57792/-96", Left(data));
		EditorTests.Key(KeyCode.Space);
		EditorTests.Click(738, 720);
		EditorTests.Key(KeyCode.DownArrow);
		EditorTests.Key(KeyCode.DownArrow);
		// Two DownArrow presses take the point at z 144 down by 48 each to z 48, below the point
		// at 96, so it is listed before that point.
		Assert.Equal("0/-96 48/-60 96/-80 57791/-96 57792/-96", Left(data));
		Run.NoErrors();
	}

	[Fact]
	public void NewChartHasNoUndoOfTheOldOne()
	{
		Run.Start(Run.NewData(), "EditScene");
		EditorTests.Place();
		// NewScore clears the undo history, so only the undo logs the message and the redo brings
		// back nothing.
		Run.Find<Field>().NewScore();
		EditorTests.Ctrl(KeyCode.Z);
		EditorTests.Ctrl(KeyCode.Y);
		Assert.Equal(1, EditorTests.Logged("Cannot undo any more."));
		Assert.Equal(EditorTests.Empty, EditorTests.Held());
		Run.NoErrors();
	}

	[Fact]
	public void LaserDeletedOrCutByKeysLeavesTheChartAndComesBackOnce()
	{
		string data = Run.NewData();
		Run.Start(data, "EditScene");
		EditorTests.Key(KeyCode.F3);
		EditorTests.Key(KeyCode.Space);
		// Item 6 is the laser; the one click saves as two laser entries, which the undo below must
		// bring back together.
		Run.Find<EditUI>().OnClickItem(6);
		EditorTests.Click(1000, 800);
		EditorTests.Key(KeyCode.Space);
		EditorTests.Click(1000, 800);
		EditorTests.Ctrl(KeyCode.D);
		Assert.Empty(Saved(data).lasers);
		EditorTests.Ctrl(KeyCode.Z);
		Assert.Equal(2, Saved(data).lasers.Length);
		EditorTests.Click(1000, 800);
		EditorTests.Ctrl(KeyCode.X);
		Assert.Empty(Saved(data).lasers);
		// The mouse is still at 1000,800, so the paste returns the lasers at z 144 and 336, once
		// each and not doubled.
		EditorTests.Ctrl(KeyCode.V);
		Assert.Equal(new[] { 144, 336 }, Saved(data).lasers.Select(l => l.z));
		Run.NoErrors();
	}

	[Fact]
	public void CopiedItemsPasteInPuddingFlickAndSpeedItemModes()
	{
		string data = Run.NewData();
		Run.Start(data, "EditScene");
		EditorTests.Key(KeyCode.F3);
		EditorTests.Key(KeyCode.Space);
		for (int i = 0; i < 3; i++)
			Item(i, 800 + 100 * i);
		EditorTests.Key(KeyCode.Space);
		for (int i = 0; i < 3; i++)
		{
			Run.Find<EditUI>().OnClickItem(i);
			Hold(800 + 100 * i, 600);
			EditorTests.Ctrl(KeyCode.C);
			// Moving the mouse from y 600 to y 900 makes each paste land at z 192, 96 ticks after
			// its source at z 96.
			Engine.MousePosition = new Vector3(800 + 100 * i, 900, 0);
			Engine.Step(1);
			EditorTests.Ctrl(KeyCode.V);
		}
		Assert.Equal(new[] { (400, 96), (400, 192), (410, 96), (410, 192), (420, 96), (420, 192) },
			Saved(data).items.Select(i => (i.type, i.z)).OrderBy(i => i));
		Run.NoErrors();
	}

	[Fact]
	public void GrownChildrenGetTheParentsExtraParameters()
	{
		string data = Run.NewData();
		Run.Start(data, "EditScene");
		EditorTests.Key(KeyCode.F3);
		EditorTests.Key(KeyCode.Space);
		Item(0, 800);
		EditorTests.Key(KeyCode.Space);
		EditorTests.Click(800, 600);
		Field field = Run.Find<Field>();
		// Saved as an extra of type 110 with value 150, begin 0 and duration 48; the last argument
		// shows up as Ease on the editor objects.
		field.SetEXParams("Speed", 150, 0, 48, 1);
		field.SetItemParams("Children", "Set", 2);
		field.SetItemParams("ChildZ", "Set", 48);
		// With 2 children 48 ticks apart, the parent at z 96 grows into items at 144 and 192, each
		// with the parent's extra.
		EditorTests.Ctrl(KeyCode.G);
		JItem0400[] items = Saved(data).items;
		Assert.Equal(new[] { 96, 144, 192 }, items.Select(i => i.z).OrderBy(z => z));
		Assert.All(items, i => Assert.Equal((110, 150, 0, 48), (i.extra.Single().type, i.extra.Single().value, i.extra.Single().begin, i.extra.Single().duration)));
		// Ease is checked on the live editor objects, as the saved check covers type, value, begin
		// and duration only.
		Assert.All(Field.editObjects.OfType<Edit.Item>(), i => Assert.Equal(1, i.extra.Single().Ease));
		Run.NoErrors();
	}

	// Three puddings, two with children to grow: Ctrl+G grows the selected one only, where its preview showed the children
	// (an eased stack ends at its last child); the third's group row alone is eased as well.
	[Fact]
	public void GrowGrowsTheSelectedItemWhereItsPreviewShowsIt()
	{
		string data = Run.NewData();
		Run.Start(data, "EditScene");
		EditorTests.Key(KeyCode.F3);
		EditorTests.Key(KeyCode.Space);
		Run.Find<EditUI>().OnClickItem(0);
		foreach (float x in new[] { 800f, 1100f, 650f })
			EditorTests.Click(x, 600);
		EditorTests.Key(KeyCode.Space);
		Field field = Run.Find<Field>();
		Edit.Item Selected() => Field.editObjects.OfType<Edit.Item>().Single(i => i.IsSelected);
		EditorTests.Click(1100, 600);
		field.SetItemParams("Children", "Set", 1);
		field.SetItemParams("ChildZ", "Set", 48);
		EditorTests.Click(800, 600);
		field.SetItemParams("Children", "Set", 2);
		field.SetItemParams("ChildZ", "Set", 48);
		field.SetEasingParams("ChildEaseZ", CurveEasing.String2Ease("InQuad"));
		// Read before Ctrl+G so the preview can be compared with the grown items. With InQuad the
		// first of two children sits a quarter of the way: 96 + 96 × 0.25 = 120, and the last ends
		// at 96 + 2 × 48 = 192.
		float[] preview = Selected().Children.Select(c => c.pointCube.transform.position.z).ToArray();
		EditorTests.Ctrl(KeyCode.G);
		Assert.Equal(new[] { 120f, 192f }, preview);
		// Three puddings at 96 plus the selected one's two children; the pudding at 1100 has a
		// child set but is not selected, so nothing grows from it.
		Assert.Equal(new[] { 96, 96, 96, 120, 192 }, Saved(data).items.Select(i => i.z).OrderBy(z => z));
		EditorTests.Click(650, 600);
		field.SetItemParams("GrandChildren", "Set", 2);
		field.SetItemParams("GrandChildX", "Set", 20);
		field.SetEasingParams("GrandEaseX", CurveEasing.String2Ease("InQuad"));
		Edit.Item row = Selected();
		// The expected x values are worked out from the row's own x and child2X, so the check does
		// not depend on where the click put it.
		Assert.Equal(new[] { row.x + row.child2X / 2f, row.x + row.child2X * 2f }, row.Companions.Select(c => c.pointCube.transform.position.x));
		Run.NoErrors();
	}

	// A long note pasted (its tail is listed before its head) and its head dragged onto its tail: it becomes a single
	// note as a drawn one does, and undo puts the head back.
	[Fact]
	public void PastedLongNoteWithItsHeadDraggedOntoItsTailIsUndone()
	{
		Run.Start(Run.NewData(), "EditScene");
		EditorTests.Key(KeyCode.Space);
		// Tab with Shift held while dragging draws a long note from y 360 to y 900.
		EditorTests.Key(KeyCode.Tab);
		Engine.Hold(KeyCode.LeftShift);
		EditorToolsTests.Drag(960, 360, 960, 900);
		Engine.Release(KeyCode.LeftShift);
		EditorTests.Key(KeyCode.Space);
		EditorTests.Click(960, 360);
		EditorTests.Ctrl(KeyCode.C);
		Engine.MousePosition = new Vector3(960, 540, 0);
		Engine.Step(1);
		EditorTests.Ctrl(KeyCode.V);
		// A click on an empty spot lets the pasted note go, so the next click picks only its head.
		EditorTests.Click(1500, 100);
		EditorTests.Click(960, 540);
		EditorToolsTests.Drag(960, 540, 960, 1075);
		// The summary starts with the note list: the pasted note, its head now on its tail, shows
		// as a single note at 240.
		Assert.StartsWith("notes 48-192 240 |", EditorTests.Held());
		EditorTests.Ctrl(KeyCode.Z);
		Assert.StartsWith("notes 48-192 96 |", EditorTests.Held());
		Run.NoErrors();
	}

	// A rail point with a relative x, mirrored by Ctrl+M: undo puts back its x and its relative x.
	[Fact]
	public void MirroredRailPointComesBackWithItsRelativeX()
	{
		string data = Run.NewData();
		Run.Start(data, "EditScene");
		EditorTests.Key(KeyCode.Space);
		Run.Find<EditUI>().OnClickRail(0);
		EditorTests.Click(1100, 540);
		EditorTests.Key(KeyCode.Space);
		EditorTests.Click(1100, 540);
		Run.Find<Field>().SetPointParams("RelativeX", "Set", 10);
		EditorTests.Ctrl(KeyCode.M);
		EditorTests.Ctrl(KeyCode.Z);
		// The point at z 96 is the one clicked at y 540; undo of the mirror must restore both its
		// x and its relative x.
		var point = Saved(data).lanes[0].points.Single(p => p.z == 96);
		Assert.Equal((36, 40), (point.x, point.relativeX));
		Run.NoErrors();
	}

	// Two art rails of group 0: a point chosen and its rail added by Ctrl+A are all let go by a right click; with a point
	// chosen, Ctrl+M mirrors it and pastes nothing; a point added to the rail of the one chosen point, while the last
	// point chosen is on the other rail, is undone and redone where it stands.
	[Fact]
	public void ArtRailPointsChosenMirroredAndAddedByMouseAndKeys()
	{
		Run.Start(Run.NewData(), "EditScene");
		EditorTests.Key(KeyCode.F2);
		Run.Find<EditUI>().OnClickArt(0);
		EditorTests.Key(KeyCode.Space);
		foreach (float x in new[] { 1100f, 1300f })
		{
			EditorTests.Click(x, 540);
			EditorTests.Click(x, 720);
			EditorTests.Click(1500, 300, KeyCode.Mouse1);
		}
		EditorTests.Key(KeyCode.Space);
		// Read by reflection; Art prints each rail of group 0 as z/x, marks chosen points with *,
		// and separates rails with " | ".
		var groups = (System.Collections.Generic.List<Field.ArtRail>[])User.Get(Run.Find<Field>(), "RailGroups");
		string Art() => string.Join(" | ", groups[0].Select(r => string.Join(" ", r.Points.Select(p => p.z + "/" + p.x + (p.IsSelected ? "*" : "")))));
		EditorTests.Click(1100, 540);
		EditorTests.Ctrl(KeyCode.A);
		EditorTests.Click(1500, 300, KeyCode.Mouse1);
		// No point carries *, so the right click let go of the clicked point and the whole rail
		// Ctrl+A added.
		Assert.Equal("96/36 144/36 | 96/92 144/92", Art());
		EditorTests.Click(1100, 540);
		EditorTests.Ctrl(KeyCode.C);
		EditorTests.Click(1100, 540);
		EditorTests.Ctrl(KeyCode.M);
		// Only the chosen point is flipped, 36 to -36, and the rail gains no pasted point despite
		// the copy.
		Assert.Equal("96/-36* 144/36 | 96/92 144/92", Art());
		EditorTests.Click(1500, 300, KeyCode.Mouse1);
		EditorTests.Click(1100, 720);
		Engine.Hold(KeyCode.LeftControl);
		EditorTests.Click(1300, 540);
		EditorTests.Click(1300, 720);
		Engine.Release(KeyCode.LeftControl);
		EditorTests.Key(KeyCode.Space);
		EditorTests.Click(1100, 900);
		EditorTests.Ctrl(KeyCode.Z);
		Assert.Equal("96/-36 144/36 | 96/92 144/92", Art());
		EditorTests.Ctrl(KeyCode.Y);
		// Redo puts the point clicked at y 900 back on the first rail as 192/36, the rail of the
		// one chosen point.
		Assert.Equal("96/-36 144/36 192/36 | 96/92 144/92", Art());
		Run.NoErrors();
	}

	[Fact]
	public void EventValueChangedInTheConsoleIsUndoneAndRedone()
	{
		Run.Start(Run.NewData(), "EditScene");
		EditorTests.Key(KeyCode.F2);
		Run.Find<EditUI>().OnClickEvent(0);
		EditorTests.Key(KeyCode.Space);
		EditorTests.Click(960, 800);
		ConsoleCtrl console = Run.Find<ConsoleCtrl>();
		// The first apply commits the tempo event (BelongsCode500) at its starting value, so the
		// undo below returns it to 150 rather than removing it.
		console.EventApply();
		EditorTests.Click(960, 800);
		var value = (Concon)User.Get(console, "conEventValue");
		value.input.text = "170";
		value.TextEnd();
		console.EventApply();
		Edit.Event bpm = Run.Find<Field>().events.Single(e => e.belongs == Edit.BelongsCodes.BelongsCode500);
		Assert.Equal(170, bpm.speed);
		EditorTests.Ctrl(KeyCode.Z);
		Assert.Equal(150, bpm.speed);
		EditorTests.Ctrl(KeyCode.Y);
		Assert.Equal(170, bpm.speed);
		Run.NoErrors();
	}

	[Fact]
	public void DeleteAndUndoKeepAFlicksRotationAndIgnoreScrollSpeed()
	{
		string data = Run.NewData();
		Run.Start(data, "EditScene");
		EditorTests.Key(KeyCode.F3);
		EditorTests.Key(KeyCode.Space);
		Item(1, 900);
		// Toggled after the flick is placed and before the pudding, so only the pudding (type 400)
		// saves with ignoreSSpeed true.
		Run.Find<EditUI>().ToggleIgnoreSSpeed();
		Item(0, 800);
		EditorTests.Key(KeyCode.Space);
		Run.Find<EditUI>().OnClickItem(1);
		Hold(900, 600);
		Run.Find<Field>().SetItemParams("FlickRotation", "Set", 30);
		EditorTests.Ctrl(KeyCode.D);
		Run.Find<EditUI>().OnClickItem(0);
		// A right click in item mode deletes the pudding; the two undos must restore both items
		// with their own rotation and ignoreSSpeed.
		EditorTests.Click(800, 600, KeyCode.Mouse1);
		EditorTests.Ctrl(KeyCode.Z);
		EditorTests.Ctrl(KeyCode.Z);
		Assert.Equal(new[] { (400, 0, true), (410, 30, false) }, Saved(data).items.Select(i => (i.type, i.rotation, i.ignoreSSpeed)).OrderBy(i => i));
		Run.NoErrors();
	}
}
