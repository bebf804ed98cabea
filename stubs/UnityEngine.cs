// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, behaviours with their messages
// and coroutines, transforms. The frame loop that drives them is Stubs.Engine (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Stubs;

namespace UnityEngine
{
	public class Object
	{
		string objName = "";
		internal bool destroyed;

		public string name
		{
			get => this is Component c && c.gameObject is not null ? c.gameObject.name : objName;
			set { if (this is Component c && c.gameObject is not null) c.gameObject.name = value; else objName = value; }
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o is not null && !o.destroyed;
		public override bool Equals(object o) => o is Object x ? this == x : o is null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;
		internal Object CloneRaw() => (Object)MemberwiseClone();

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Copy(original);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Engine.Copy(original);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if (t is not null) { t.position = position; t.rotation = rotation; }
			return copy;
		}

		public static void Destroy(Object obj) => Engine.Destroy(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go is not null) go.transform.root.gameObject.dontDestroy = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		// inert: stands for a prefab or asset (no messages); autoAdd: GetComponent adds what is missing.
		internal bool inert, autoAdd, dontDestroy;
		internal int depth;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Engine.makingInert) { }

		internal GameObject(string name, bool inert)
		{
			this.name = name;
			this.inert = inert;
			autoAdd = inert;
			// Every object gets a RectTransform here. A GameObject made with new in Unity gets a
			// plain Transform.
			var t = new RectTransform();
			t.gameObject = this;
			components.Add(t);
			Engine.Register(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		internal bool live => !inert && !destroyed;

		public void SetActive(bool value)
		{
			if (value == activeSelf) return;
			bool before = activeInHierarchy;
			activeSelf = value;
			if (before != activeInHierarchy) Engine.ActiveChanged(this, !before);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
				if (GetComponentRaw(r.requiredComponent) is null) AddComponent(r.requiredComponent);
			var c = (Component)Engine.New(type);
			c.gameObject = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		internal Component GetComponentRaw(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);

		public T GetComponent<T>()
		{
			Component c = GetComponentRaw(typeof(T));
			if (c is null && autoAdd) c = Engine.AddMissing(this, typeof(T));
			return c is T t ? t : default;
		}

		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

		// This object first, then its active children, depth first; a prefab stand-in adds T to itself.
		public T GetComponentInChildren<T>()
		{
			T found = Below<T>(this);
			return found is null && autoAdd ? GetComponent<T>() : found;
		}

		static T Below<T>(GameObject g)
		{
			// The object itself is searched even when it is inactive, and a child is entered on
			// its activeSelf alone. Unity, with includeInactive false, returns only components on
			// active objects.
			if (g.GetComponentRaw(typeof(T)) is T t) return t;
			foreach (Transform c in g.transform.children)
				if (c.gameObject.activeSelf && Below<T>(c.gameObject) is T found) return found;
			return default;
		}

		public static GameObject Find(string name) =>
			Engine.Live.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.Live.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get => enabledValue;
			set
			{
				if (value == enabledValue) return;
				enabledValue = value;
				if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, wasEnabled;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public void StopCoroutine(Coroutine routine) { if (routine is not null) routine.done = true; }

		public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal int steppedFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation
	{
		Action<AsyncOperation> handlers;
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; private set; }

		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else handlers += value; }
			remove { handlers -= value; }
		}

		internal void Finish()
		{
			if (isDone) return;
			progress = 1f;
			isDone = true;
			handlers?.Invoke(this);
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Transform parent { get => parentValue; set => SetParent(value, true); }
		internal Transform root => parentValue is null ? this : parentValue.root;

		public Vector3 position
		{
			get => parentValue is null ? localPosition : parentValue.TransformPoint(localPosition);
			set => localPosition = parentValue is null ? value : parentValue.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentValue is null ? localRotation : parentValue.rotation * localRotation;
			set => localRotation = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

		internal Vector3 lossyScale => parentValue is null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

		internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
		}

		public void SetParent(Transform parent) => SetParent(parent, true);

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == parentValue) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = gameObject.activeInHierarchy;
			parentValue?.children.Remove(this);
			parentValue = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : 0, ps.y != 0 ? scale.y / ps.y : 0, ps.z != 0 ? scale.z / ps.z : 0);
			}
			if (wasActive != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !wasActive);
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place here, while Unity also reorders root objects within
			// their scene.
			if (parentValue is null) return;
			parentValue.children.Remove(this);
			parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
		}

		public Transform GetChild(int index)
		{
			while (gameObject.autoAdd && index >= children.Count) Engine.Child(this, "Child" + children.Count);
			return children[index];
		}

		// "a/b" looks below a; on a prefab stand-in a missing child is made.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = t.children.FirstOrDefault(c => c.name == part && !c.gameObject.destroyed);
				if (next is null && t.gameObject.autoAdd) next = Engine.Child(t, part);
				if (next is null) return null;
				t = next;
			}
			return t;
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) =>
			localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

		public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, new Vector3(0, 1, 0));

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	// Every game object carries one, so UI code finds its RectTransform as Unity's UI objects do.
	public sealed class RectTransform : Transform
	{
		public enum Edge { Left, Right, Top, Bottom }
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition
		{
			get => new Vector2(localPosition.x, localPosition.y);
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
		/// <summary>
		/// With no anchors, sizeDelta is the whole size here. In Unity it adds to the span between
		/// the anchors.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.x, r.y, 0));
			fourCornersArray[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
			fourCornersArray[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
			fourCornersArray[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			Vector2 parentSize = parent is RectTransform p ? p.sizeDelta : Vector2.zero;
			bool horizontal = edge == Edge.Left || edge == Edge.Right;
			sizeDelta = horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
			float fromEdge = inset + size * (horizontal ? pivot.x : pivot.y);
			float half = (horizontal ? parentSize.x : parentSize.y) / 2f;
			float v = edge == Edge.Left || edge == Edge.Bottom ? -half + fromEdge : half - inset - size * (1f - (horizontal ? pivot.x : pivot.y));
			anchoredPosition = horizontal ? new Vector2(v, anchoredPosition.y) : new Vector2(anchoredPosition.x, v);
		}
	}

	public class ScriptableObject : Object { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type requiredComponent;
		public RequireComponent(Type requiredComponent) { this.requiredComponent = requiredComponent; }
	}

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
		public static void LogError(object message) => Console.WriteLine("Error: " + (message?.ToString() ?? "Null"));
	}

	public static class Time
	{
		public static float time => (float)Engine.clock;
		public static float deltaTime => Engine.FrameSeconds;
		public static float unscaledDeltaTime => Engine.FrameSeconds;
		/// <summary>
		/// This follows the frame clock rather than wall time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup => time;
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath => Engine.DataPath;
		/// <summary>
		/// This is a fixed string, while Unity returns the version set in the player settings.
		/// </summary>
		public static string version => "1.0";
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static bool fullScreen { get; set; } = true;
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// The size changes at once here, while Unity applies it after the current frame.
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	/// <summary>
	/// Confined is 1 here, while Unity has Locked as 1 and Confined as 2, so a stored number does
	/// not carry over.
	/// </summary>
	public enum CursorLockMode { None, Confined }

	public static class Cursor
	{
		public static CursorLockMode lockState { get; set; }
		public static bool visible { get; set; } = true;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
		public static bool anyKeyDown => down.Count > 0;
		internal static Vector3 lastPosition, moved;
		internal static float wheel;
		// The mouse axes: the pointer's movement of the frame, in pixels; the wheel: the notches rolled in the frame (up > 0).
		public static float GetAxis(string axisName) => axisName switch
		{
			"Mouse X" => moved.x,
			"Mouse Y" => moved.y,
			"Mouse ScrollWheel" => wheel,
			_ => throw new ArgumentException("Input Axis " + axisName + " is not setup."),
		};
	}

	// Unity's key numbers, so saved key settings read the same.
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
		LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
		Help = 315, Print, SysReq, Break, Menu,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
		JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17,
		JoystickButton18, JoystickButton19,
	}
}
