using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Draws the tutorial's highlight notes over the screen, each kept at its target's viewport
	/// position, with a background that catches taps beside them. A highlight given a menu state
	/// shows only while that state is topmost.
	/// </summary>
	public class TutorialOverlayHighlightManager : SingletonMonoBehaviour<TutorialOverlayHighlightManager>
	{
		/// <summary>
		/// Called when the player taps the background of a shown highlight.
		/// </summary>
		public static Action OnHighlightBackgroundClick;

		public TutorialHighlight highlightTemplate;
		public GameObject background;

		private class Highlight
		{
			public string id;
			public string activeInMenu;
			public HighlightElement element;
			public TutorialHighlight view;
		}

		private List<Highlight> highlights = new List<Highlight>();

		public bool isTutorialOverlayHighlightActive
		{
			get { return highlights.Exists(h => h.view.gameObject.activeSelf); }
		}

		public void AddHighlight(string id, HighlightElement element, string activeInMenu)
		{
			Highlight highlight = new Highlight();
			highlight.id = id;
			highlight.activeInMenu = activeInMenu;
			highlight.element = element;
			highlight.view = Instantiate(highlightTemplate);
			highlight.view.transform.SetParent(transform, false);
			highlight.view.SetContent(element);
			highlights.Add(highlight);
			UpdateHighlights();
		}

		public void RemoveHighlightsWithId(string id)
		{
			foreach (Highlight highlight in highlights.FindAll(h => h.id == id))
			{
				Destroy(highlight.view.gameObject);
				highlights.Remove(highlight);
			}
			UpdateHighlights();
		}

		/// <summary>
		/// The background's button calls this.
		/// </summary>
		public void BackgroundClicked()
		{
			if (OnHighlightBackgroundClick != null)
			{
				OnHighlightBackgroundClick();
			}
		}

		private void Update()
		{
			UpdateHighlights();
		}

		private void UpdateHighlights()
		{
			bool anyShown = false;
			foreach (Highlight highlight in highlights)
			{
				bool show = highlight.activeInMenu == null || (MenuManager.instance != null && MenuManager.instance.GetTopmostId() == highlight.activeInMenu);
				highlight.view.gameObject.SetActive(show);
				if (show)
				{
					RectTransform rt = (RectTransform)highlight.view.transform;
					Vector3 position = highlight.element.GetViewportPosition();
					rt.anchorMin = position;
					rt.anchorMax = position;
					anyShown = true;
				}
			}
			background.SetActive(anyShown);
		}
	}
}
