/*
 * Manages a scrolling list whose rows and titles are instances of entry prefabs, parented under
 * membersObject. Scrolling stays off and the view stays reset while the list is empty, and is
 * turned on when something is added. A list state drives the loading and error indicators: adding
 * rows sets Ready, Clear sets None, and removing the last row sets Error.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	public class ScrollList : MonoBehaviour
	{

		public enum ListState
		{
			Unknown,
			None,
			Loading,
			Ready,
			Error
		}

		public GameObject membersObject;
		public DragonFireText errorTextObject;
		public GameObject loadingObject;
		public ScrollListEntry listEntryObj;
		public ScrollListEntry listTitleObj;

		private ScrollRect _scrollRect;
		private ScrollRect scrollRect
		{
			get
			{
				if (_scrollRect == null)
				{
					_scrollRect = GetComponent<ScrollRect>();
				}
				return _scrollRect;
			}
		}

		private bool scrollVertical;
		private bool scrollHorizontal;
		private ListState state = ListState.Unknown;

		public int Count
		{
			get { return membersObject.transform.childCount; }
		}

		public void Awake()
		{
			// The ScrollRect's configured axes are cached so ScrollEnabled can restore them later;
			// scrolling is then turned off until entries exist.
			scrollVertical = scrollRect.vertical;
			scrollHorizontal = scrollRect.horizontal;
			// A state set before Awake is kept rather than overwritten with None.
			if (state == ListState.Unknown)
			{
				SetState(ListState.None);
			}
			ScrollEnabled(false);
		}

		private void ScrollEnabled(bool value)
		{
			scrollRect.vertical = value && scrollVertical;
			scrollRect.horizontal = value && scrollHorizontal;

			// Disabling also resets both normalized positions to 1, so an emptied list starts back
			// at the top.
			if (value == false)
			{
				scrollRect.verticalNormalizedPosition = 1;
				scrollRect.horizontalNormalizedPosition = 1;
			}
		}

		public ListState GetState()
		{
			return state;
		}

		public void SetState(ListState listState)
		{
			state = listState;
			if (errorTextObject != null)
			{
				errorTextObject.SetActive(state == ListState.Error);
			}
			if (loadingObject != null)
			{
				loadingObject.SetActive(state == ListState.Loading);
			}
		}
		
		public void PopulateListEntries(List<object> listEntriesData)
		{
			foreach (object entryData in listEntriesData)
			{
				AddListEntry(entryData);
			}
		}

		public GameObject AddListTitle(object titleData)
		{
			// Titles and entries share membersObject as parent, so Count, RemoveAt and GetObjectAt
			// index them together.
			ScrollListEntry title = (ScrollListEntry)Instantiate(listTitleObj, membersObject.transform, false);
			title.Init(titleData);

			SetState(ListState.Ready);
			ScrollEnabled(true);

			return title.gameObject;
		}

		public GameObject AddListEntry(object entryData = null)
		{
			ScrollListEntry entry = (ScrollListEntry)Instantiate(listEntryObj, membersObject.transform, false); 
			entry.Init(entryData);

			SetState(ListState.Ready);
			ScrollEnabled(true);

			return entry.gameObject;
		}

		/// <summary>
		/// An out-of-range index removes nothing but still refreshes scrolling and state from the
		/// current count; a list emptied this way switches to Error, not None.
		/// </summary>
		public void RemoveAt(int index)
		{
			int remaining = membersObject.transform.childCount;
			if (index >= 0 && index < remaining)
			{
				Destroy(membersObject.transform.GetChild(index).gameObject);
				remaining--;
			}
			// Destroy is deferred to the end of the frame, so childCount still includes the
			// removed entry here; the remaining count is tracked separately.
			if (remaining == 0)
			{
				ScrollEnabled(false);
				SetState(ListState.Error);
			}
			else
			{
				ScrollEnabled(true);
				SetState(ListState.Ready);
			}
		}
		
		public GameObject GetObjectAt(int index)
		{
			// Looks up children of membersObject.
			if (index < membersObject.transform.childCount)
			{
				return membersObject.transform.GetChild(index).gameObject;
			}
			else
			{
				return null;
			}
		}

		public void Clear()
		{
			// Destroy is deferred, so Count still reports the old children until the frame ends;
			// the list returns to None, unlike RemoveAt's Error.
			foreach (Transform member in membersObject.transform)
			{
				Destroy(member.gameObject);
			}
			ScrollEnabled(false);
			SetState(ListState.None);
		}
		
		public void SetErrorTextKey(string locKey)
		{
			if (errorTextObject != null)
			{
				SetErrorText(LocalizationManager.Instance.GetText(locKey));
			}
		}

		public void SetErrorText(string txt)
		{
			errorTextObject.Text = txt;
		}

		public void ScrollToObj(GameObject centerTo)
		{
			// Needs a ScrollRectTool on the same object.
			ScrollRectTool scrollTool = GetComponent<ScrollRectTool>();
			scrollTool.CenterToItem(centerTo, true);
		}
	}
}
