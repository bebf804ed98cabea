// Stand-in for Unity UI (UnityEngine.UI): plain state; setting a value raises its onValueChanged as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Material materialValue;
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get => materialValue ??= new Material(); set => materialValue = value; }
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : UIBehaviour { }

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent clicked = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool on = true;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
	}

	// The scene's range is not known: a value is clamped once code has set the range.
	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float v, min, max = 1f;
		bool ranged;
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue { get => min; set { min = value; ranged = true; } }
		public float maxValue { get => max; set { max = value; ranged = true; } }
		public float value
		{
			get => v;
			set
			{
				float n = ranged ? Mathf.Clamp(value, min, max) : value;
				if (n == v) return;
				v = n;
				onValueChanged.Invoke(n);
			}
		}
	}

	// A dropdown whose options the scene table did not give keeps any value.
	public class Dropdown : Selectable
	{
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		[Serializable]
		public class OptionData
		{
			public string text { get; set; }
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		int v;
		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options { get; set; } = new List<OptionData>();
		public int value
		{
			get => v;
			set
			{
				int n = options.Count > 0 ? Mathf.Clamp(value, 0, options.Count - 1) : value;
				if (n == v) return;
				v = n;
				onValueChanged.Invoke(n);
			}
		}
	}

	public class ScrollRect : UIBehaviour { }

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit { get; set; }
		public void SetLayoutHorizontal() { }
	}

	public abstract class BaseMeshEffect : UIBehaviour { }
}
