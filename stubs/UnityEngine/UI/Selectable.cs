// Stand-in for the engine's Selectable, Button, Slider, InputField and ScrollRect: values kept, callbacks fired, clicks honoured only when active and interactable; a touched input field takes its text from the on-screen keyboard.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField]
		private bool m_Interactable = true;
		[SerializeField]
		private Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (group.enabled && !group.interactable)
					{
						return false;
					}
				}
			}
			return true;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>
		/// The pointer button is ignored in this stub; Unity's Button answers only the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
			{
				m_OnClick.Invoke();
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		private float m_MinValue;
		[SerializeField]
		private float m_MaxValue = 1f;
		[SerializeField]
		protected float m_Value;
		[SerializeField]
		private SliderEvent m_OnValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }

		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

		public virtual float value { get { return m_Value; } set { Set(value); } }

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		private void Set(float input)
		{
			float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value != clamped)
			{
				m_Value = clamped;
				m_OnValueChanged.Invoke(clamped);
			}
		}
	}

	/// <summary>
	/// A touch opens the on-screen keyboard with the field's text; the text typed there comes into
	/// the field, and its confirmation ends the edit.
	/// </summary>
	public class InputField : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		protected string m_Text = "";
		[SerializeField]
		private int m_CharacterLimit;
		[SerializeField]
		private SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField]
		private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
				{
					value = value.Substring(0, m_CharacterLimit);
				}
				if (m_Text != value)
				{
					m_Text = value;
					m_OnValueChanged.Invoke(value);
				}
			}
		}

		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); text = m_Text; } }

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

		private TouchScreenKeyboard keyboard;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
			{
				keyboard = TouchScreenKeyboard.Open(m_Text);
			}
		}

		private void LateUpdate()
		{
			if (keyboard != null)
			{
				text = keyboard.text;
				if (keyboard.done)
				{
					keyboard = null;
					m_OnEndEdit.Invoke(m_Text);
				}
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		private float horizontalPosition;
		private float verticalPosition = 1f;

		[field: SerializeField]
		public RectTransform content { get; set; }

		[field: SerializeField]
		public RectTransform viewport { get; set; }

		[field: SerializeField]
		public bool horizontal { get; set; } = true;

		[field: SerializeField]
		public bool vertical { get; set; } = true;

		public Vector2 velocity { get; set; }

		/// <summary>
		/// Only stored in this stub; Unity derives these from the content and viewport bounds, and
		/// setting them scrolls the content.
		/// </summary>
		public float horizontalNormalizedPosition { get { return horizontalPosition; } set { horizontalPosition = value; } }

		public float verticalNormalizedPosition { get { return verticalPosition; } set { verticalPosition = value; } }

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalPosition, verticalPosition); }
			set { horizontalPosition = value.x; verticalPosition = value.y; }
		}
	}
}
