// The start: does Unity's part. Builds the first scene from the scene table (Scenes.cs), then runs frames while it
// reads the script: what a person does, one action a line.
//   dotnet run --project host -- --data DIR [--scene NAME] [--script FILE]
// Script lines (each action is followed by one frame; screen X Y in pixels of 1920x1080, 0 0 = bottom left):
//   wait N                  N frames (1/60 s each)
//   key K / hold K / release K   press and release / hold / let go a key (KeyCode name or digit; Mouse0..Mouse6 too)
//   wheel N                 roll the mouse wheel N notches (up > 0, down < 0)
//   mouse X Y               move the pointer (between `hold Mouse0` and `release Mouse0`: a drag)
//   click N [X Y]           mouse button N (0 left, 1 right, 2 middle), at X Y: the pointer rests there a frame first
//   click NAME              the onClick of the active Button on the object NAME
//   call Type.Method [ARGS] what a button, slider, toggle or dropdown is wired to ("quoted" for spaces); NAME.Method:
//                           on the active object NAME (one row of a panel)
//   type NAME "TEXT"        type TEXT into the active input field on the object NAME and leave it (its end of edit)
//   pick NAME N             choose option N of the active dropdown (or TMP dropdown) on the object NAME
//                           (NAME may be PARENT/NAME: the object NAME under the object PARENT)
//   drag FROM TO            drag the active object FROM and drop it on the active object TO
//   choose PATH             the answer (under the data folder) of the next file dialog
//   look                    print the text of every active text element and the choice of every dropdown and toggle
//   # ...                   a comment
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Stubs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	static int Main(string[] args)
	{
		string data = null, scene = "SelectScene", script = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data") data = args[i + 1];
			else if (args[i] == "--scene") scene = args[i + 1];
			else if (args[i] == "--script") script = args[i + 1];
			else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
		}
		if (data is null) { Console.Error.WriteLine("usage: Host --data DIR [--scene NAME] [--script FILE]"); return 2; }
		Directory.CreateDirectory(data);
		Engine.DataPath = Path.GetFullPath(data);
		Scenes.Register();
		Engine.LoadScene(scene);
		Engine.Step(1);
		foreach (string line in script is null ? new string[0] : File.ReadAllLines(script))
		{
			if (Engine.QuitRequested) break;
			string[] words = Words(line);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			try { Run(words); }
			catch (Exception e) { Console.WriteLine($"script: {line}: {e.Message}"); return 2; }
		}
		if (Engine.Errors.Count > 0) Console.WriteLine($"{Engine.Errors.Count} exception(s) in the game's code");
		return Engine.Errors.Count > 0 ? 1 : 0;
	}

	// Each action is followed by one frame, so the game sees it.
	static void Run(string[] w)
	{
		switch (w[0])
		{
			case "wait": Engine.Step(int.Parse(w[1])); return;
			case "key": Engine.Key(Key(w[1])); break;
			case "hold": Engine.Hold(Key(w[1])); break;
			case "release": Engine.Release(Key(w[1])); break;
			case "click": Click(w[1], w.Skip(2).ToArray()); break;
			case "mouse": Engine.MousePosition = Point(w[1], w[2]); break;
			case "wheel": Engine.Wheel(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
			case "call": Call(w[1], w.Skip(2).ToArray()); break;
			case "type": Type(On<TMP_InputField>(w[1]), w[2]); break;
			case "pick": Pick(w[1], int.Parse(w[2])); break;
			case "drag": Drag(On<Transform>(w[1]).gameObject, On<Transform>(w[2]).gameObject); break;
			case "choose": Engine.Choose(Path.Combine(Engine.DataPath, w[1])); return;
			case "look": Look(); return;
			default: throw new ArgumentException("unknown command " + w[0]);
		}
		Engine.Step(1);
	}

	static string[] Words(string line)
	{
		var words = new List<string>();
		string[] parts = line.Trim().Split('"');
		for (int i = 0; i < parts.Length; i++)
			if (i % 2 == 1) words.Add(parts[i]);
			else words.AddRange(parts[i].Split(' ', StringSplitOptions.RemoveEmptyEntries));
		return words.ToArray();
	}

	static KeyCode Key(string name) =>
		name.Length == 1 && char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : Enum.Parse<KeyCode>(name, true);

	static Vector3 Point(string x, string y) => new Vector3(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture), 0);

	// A mouse button by number (at X Y: moved there a frame before, as a hand does), else the button object of that name.
	static void Click(string name, string[] at)
	{
		if (at.Length == 2) { Engine.MousePosition = Point(at[0], at[1]); Engine.Step(1); }
		if (int.TryParse(name, out int n)) Engine.Key(KeyCode.Mouse0 + n);
		else On<Button>(name).onClick.Invoke();
	}

	// The components T on the active objects of that name (PARENT/NAME: those under the object PARENT).
	static IEnumerable<T> All<T>(string path) where T : Component
	{
		string[] names = path.Split('/');
		return Engine.Objects.Where(g => g.name == names[^1] && g.activeInHierarchy && (names.Length == 1 || g.transform.parent?.name == names[0]))
			.SelectMany(g => g.GetComponents<T>());
	}

	static T On<T>(string path) where T : Component =>
		All<T>(path).FirstOrDefault() ?? throw new ArgumentException($"no active {typeof(T).Name} {path}");

	// Types the text and leaves the box, which ends its edit.
	static void Type(TMP_InputField box, string text)
	{
		box.text = text;
		box.onEndEdit.Invoke(text);
	}

	static void Pick(string path, int n)
	{
		if (All<TMP_Dropdown>(path).FirstOrDefault() is TMP_Dropdown tmp) tmp.value = n;
		else On<Dropdown>(path).value = n;
	}

	// A drag and drop as the event system delivers it: drag and end-drag to the dragged object, drop to the target.
	static void Drag(GameObject from, GameObject to)
	{
		var e = new UnityEngine.EventSystems.PointerEventData(null) { pointerDrag = from };
		foreach (var h in from.GetComponents<UnityEngine.EventSystems.IDragHandler>()) h.OnDrag(e);
		foreach (var h in from.GetComponents<UnityEngine.EventSystems.IEndDragHandler>()) h.OnEndDrag(e);
		foreach (var h in to.GetComponents<UnityEngine.EventSystems.IDropHandler>()) h.OnDrop(e);
	}

	// What a button, slider, toggle or dropdown is wired to: the method on the scene's object of that type.
	static void Call(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		// A type of the game, else the active object of that name (one row of a panel).
		GameObject named = typeof(GameCtrl).Assembly.GetType(target.Substring(0, dot)) is null ? Engine.Objects.FirstOrDefault(g => g.name == target.Substring(0, dot) && g.activeInHierarchy) : null;
		Type type = typeof(GameCtrl).Assembly.GetType(target.Substring(0, dot)) ?? named?.GetComponents<MonoBehaviour>()
			.Select(c => c.GetType()).FirstOrDefault(t => t.GetMethod(target.Substring(dot + 1)) != null) ?? throw new ArgumentException("no type " + target);
		MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(x => x.Name == target.Substring(dot + 1) && x.GetParameters().Length == args.Length)
			?? throw new ArgumentException("no method " + target + " with " + args.Length + " argument(s)");
		object self = null;
		if (!m.IsStatic)
		{
			var all = (named is null ? Engine.Objects : new[] { named }).SelectMany(g => g.GetComponents<Component>()).Where(c => type.IsInstanceOfType(c)).ToList();
			self = all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault() ?? throw new ArgumentException("no " + type.Name + " in the scene");
		}
		object[] values = m.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i], true)
			: Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		try { m.Invoke(self, values); }
		catch (TargetInvocationException e) { Engine.Report(e); }
	}

	// The screen, read: the text of every active text element, the choice of every dropdown and toggle, in the order
	// of the hierarchy (a list in its order).
	static void Look()
	{
		Console.WriteLine("--- look");
		var objects = Engine.Objects.ToHashSet();
		IEnumerable<GameObject> Tree(GameObject g) => new[] { g }.Concat(g.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject)));
		foreach (GameObject g in Engine.Objects.Where(g => g.transform.parent is null).SelectMany(Tree).Where(g => objects.Contains(g) && g.activeInHierarchy))
			foreach (Component c in g.GetComponents<Component>())
			{
				string text = c is TMP_Text t ? t.text : c is TMP_InputField f ? f.text : c is TextMesh m ? m.text
					: c is Dropdown d ? $"[{d.value}] " + (d.value < d.options.Count ? d.options[d.value].text : "") : c is Toggle o ? (o.isOn ? "[x]" : "[ ]") : null;
				if (!string.IsNullOrEmpty(text)) Console.WriteLine($"{g.name}: {text}");
			}
		Console.WriteLine("---");
	}
}
