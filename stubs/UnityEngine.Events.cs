// Stand-in for the Unity engine's events (UnityEngine.Events and UnityEngine.EventSystems): listener lists,
// event triggers and the pointer handler interfaces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase { }

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>
		/// Only listeners added at run time are kept: Unity's UnityEvent also runs the persistent
		/// calls wired in the Inspector, and this stub has none.
		/// </summary>
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current => Stubs.Engine.Live.Where(g => g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<EventSystem>()).FirstOrDefault(e => e.enabled);

		// Nothing is drawn, so the pointer is never over a UI element.
		public bool IsPointerOverGameObject() => false;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public GameObject pointerDrag { get; set; }
	}

	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler { void OnDrop(PointerEventData eventData); }

	/// <summary>
	/// Only two types, numbered from zero; in Unity's enum PointerDown and PointerUp follow
	/// PointerEnter, PointerExit and Drop, so their stored numbers differ.
	/// </summary>
	public enum EventTriggerType { PointerDown, PointerUp }

	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID;
			public Events.UnityEvent<BaseEventData> callback = new Events.UnityEvent<BaseEventData>();
		}

		public List<Entry> triggers { get; set; } = new List<Entry>();
	}
}
