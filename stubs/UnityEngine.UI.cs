// Stand-in for Unity UI (UnityEngine.UI): plain state; a button runs what is wired to its onClick.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Material materialValue;
		public Color color { get; set; } = Color.white;
		public Material material { get => materialValue ??= new Material(); set => materialValue = value; }
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Button : UIBehaviour
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : UIBehaviour
	{
		public bool isOn { get; set; } = true;
	}

	// The scene's range is not known: a value is clamped once code has set the range. A value that changes
	// runs what the scene wired to onValueChanged.
	public class Slider : UIBehaviour
	{
		float v, min, max = 1f;
		bool ranged;
		public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();
		public float minValue { get => min; set { min = value; ranged = true; } }
		public float maxValue { get => max; set { max = value; ranged = true; } }
		public float value
		{
			get => v;
			set
			{
				float old = v;
				v = ranged ? Mathf.Clamp(value, min, max) : value;
				if (v != old) onValueChanged.Invoke(v);
			}
		}
	}

	// A dropdown whose options the scene table did not give keeps any value.
	public class Dropdown : UIBehaviour
	{
		public class OptionData
		{
			public string text { get; set; }
			public OptionData(string text) { this.text = text; }
		}
		int v;
		public List<OptionData> options { get; set; } = new List<OptionData>();
		public int value { get => v; set => v = options.Count > 0 ? Mathf.Clamp(value, 0, options.Count - 1) : value; }
	}

	public class ScrollRect : UIBehaviour { }

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, PreferredSize }
		public FitMode horizontalFit { get; set; }
		public void SetLayoutHorizontal() { }
	}
}
