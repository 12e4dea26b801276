// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): the widgets keep
// their values; a Button's onClick is invoked by the host when the player taps it. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		[SerializeField] List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_calls.Add(call); }
		public void RemoveAllListeners() { m_calls.Clear(); }
		public void Invoke() { foreach (UnityAction call in m_calls.ToArray()) call(); }
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		[SerializeField] List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
		public void Invoke(T0 arg) { foreach (UnityAction<T0> call in m_calls.ToArray()) call(arg); }
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }

		void OnEnable() { current = this; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		[SerializeField] Color m_color = Color.white;
		[SerializeField] bool m_raycastTarget = true;
		public Color color { get { return m_color; } set { m_color = value; } }
		public bool raycastTarget { get { return m_raycastTarget; } set { m_raycastTarget = value; } }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_sprite;
		[SerializeField] float m_fillAmount = 1f;
		public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }
		public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
		public float alphaHitTestMinimumThreshold { get; set; }
	}

	public class Text : Graphic
	{
		[SerializeField] string m_text = "";
		public string text { get { return m_text; } set { m_text = value ?? ""; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_interactable = true;
		public bool interactable { get { return m_interactable; } set { m_interactable = value; } }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_onClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick => m_onClick;
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_value;
		[SerializeField] SliderEvent m_onValueChanged = new SliderEvent();

		public SliderEvent onValueChanged => m_onValueChanged;

		public float value
		{
			get { return m_value; }
			set
			{
				// The range is fixed at 0 to 1 in this stub; Unity's Slider clamps to its minValue
				// and maxValue and can round to whole numbers.
				float v = Mathf.Clamp01(value);
				if (v != m_value)
				{
					m_value = v;
					m_onValueChanged.Invoke(v);
				}
			}
		}
	}

	/// <summary>verticalNormalizedPosition 1 shows the top of its content, 0 the bottom; the content moves with it.</summary>
	public class ScrollRect : UIBehaviour
	{
		[SerializeField] RectTransform m_content;
		[SerializeField] bool m_vertical = true;
		[SerializeField] float m_position = 1f;

		public RectTransform content { get { return m_content; } set { m_content = value; } }
		public bool vertical { get { return m_vertical; } set { m_vertical = value; } }

		public float verticalNormalizedPosition
		{
			get { return m_position; }
			set
			{
				m_position = value;
				if (m_content != null)
				{
					float range = Math.Max(0, m_content.sizeDelta.y - ((RectTransform)transform).sizeDelta.y);
					m_content.anchoredPosition = new Vector2(m_content.anchoredPosition.x, (1 - value) * range);
				}
			}
		}
	}

	public class InputField : Selectable
	{
		[SerializeField] string m_text = "";
		[SerializeField] Text m_textComponent;
		[SerializeField] Graphic m_placeholder;

		/// <summary>
		/// Setting text raises no event here, while Unity's InputField invokes onValueChanged.
		/// </summary>
		public string text { get { return m_text; } set { m_text = value ?? ""; if (m_textComponent != null) m_textComponent.text = m_text; } }
		public Text textComponent { get { return m_textComponent; } set { m_textComponent = value; } }
		public Graphic placeholder { get { return m_placeholder; } set { m_placeholder = value; } }
	}
}
