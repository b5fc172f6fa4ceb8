// Stand-in for the engine's Dropdown: options and value kept, onValueChanged fired; a click opens the list cloned from the template, a click on an item picks it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Only pointer clicks open the list; Unity's Dropdown also opens on submit and closes on
	/// cancel.
	/// </summary>
	public class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField]
			private string m_Text;

			public OptionData()
			{
			}

			public OptionData(string text)
			{
				m_Text = text;
			}

			public string text { get { return m_Text; } set { m_Text = value; } }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField]
		private RectTransform m_Template;
		[SerializeField]
		private Text m_CaptionText;
		[SerializeField]
		private int m_Value;
		[SerializeField]
		private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField]
		private DropdownEvent m_OnValueChanged = new DropdownEvent();

		private GameObject list;
		private GameObject blocker;

		public RectTransform template { get { return m_Template; } set { m_Template = value; } }

		public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; } }

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }

		public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0)
				{
					return;
				}
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		protected override void Start()
		{
			base.Start();
			RefreshShownValue();
		}

		private void RefreshShownValue()
		{
			if (m_CaptionText != null)
			{
				m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text : "";
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable() || list != null || m_Template == null)
			{
				return;
			}
			list = Instantiate(m_Template.gameObject, transform, false);
			list.name = "Dropdown List";
			list.SetActive(true);
			Canvas listCanvas = list.GetComponent<Canvas>();
			if (listCanvas == null)
			{
				listCanvas = list.AddComponent<Canvas>();
			}
			listCanvas.overrideSorting = true;
			listCanvas.sortingOrder = 30000;
			if (list.GetComponent<GraphicRaycaster>() == null)
			{
				list.AddComponent<GraphicRaycaster>();
			}
			Toggle item = list.GetComponentInChildren<Toggle>();
			if (item != null)
			{
				for (int i = 0; i < m_Options.Count; i++)
				{
					int index = i;
					Toggle copy = Instantiate(item, item.transform.parent, false);
					copy.name = "Item " + i + ": " + m_Options[i].text;
					Text label = copy.GetComponentInChildren<Text>();
					if (label != null)
					{
						label.text = m_Options[i].text;
					}
					copy.group = null;
					copy.isOn = i == m_Value;
					copy.onValueChanged.AddListener(on => SelectItem(index));
				}
				item.gameObject.SetActive(false);
			}
			Canvas parentCanvas = GetComponentInParent<Canvas>();
			if (parentCanvas != null)
			{
				blocker = CreateBlocker(parentCanvas.rootCanvas);
			}
		}

		private void SelectItem(int index)
		{
			if (list != null)
			{
				value = index;
				Hide();
			}
		}

		private void Hide()
		{
			if (list != null)
			{
				// The list goes at once; Unity briefly fades it out first.
				Destroy(list);
				list = null;
			}
			if (blocker != null)
			{
				DestroyBlocker(blocker);
				blocker = null;
			}
		}

		protected virtual GameObject CreateBlocker(Canvas rootCanvas)
		{
			GameObject go = new GameObject("Blocker");
			RectTransform rt = go.AddComponent<RectTransform>();
			rt.SetParent(rootCanvas.transform, false);
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			Canvas canvas = go.AddComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingOrder = 29999;
			go.AddComponent<GraphicRaycaster>();
			go.AddComponent<Image>().color = Color.clear;
			go.AddComponent<Button>().onClick.AddListener(Hide);
			return go;
		}

		protected virtual void DestroyBlocker(GameObject blocker)
		{
			Destroy(blocker);
		}
	}
}
