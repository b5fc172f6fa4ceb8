/*
 * Picks the first entry in mediaQueries whose width and height bounds contain this object's
 * RectTransform rect, and runs that entry's UnityEvent whenever the chosen index changes. Unity's
 * layout pass calls SetLayoutHorizontal to re-check the match. OnEnable, also reachable from the
 * context menu, resets active to -1 so the current match fires again. The event runs from a
 * coroutine, one frame later in play mode, and a newer change stops a pending run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

namespace PrivoTro.DragonFire
{
	[ExecuteInEditMode]
	public class MediaQuery : MonoBehaviour, ILayoutController
	{
		[System.Serializable]
		public class Media
		{
			public string name;
			public int minWidth = 0;
			public int maxWidth = int.MaxValue;
			public int minHeigth = 0;
			public int maxHeigth = int.MaxValue;
			public UnityEvent action = null;

			public bool Valid (RectTransform rt)
			{
				Rect rect = rt.rect;
				// Both bounds are inclusive, so an entry with minWidth 0 and maxWidth 600 matches
				// a width of exactly 600.
				if (rect.width >= minWidth && rect.width <= maxWidth && rect.height >= minHeigth && rect.height <= maxHeigth) {
					return true;
				}
				return false;
			}
		}

		public Media[] mediaQueries = null;
		public int active = -1;

		Coroutine coroutine;

		[System.NonSerialized]
		RectTransform m_Rect;

		RectTransform rectTransform {
			get {
				if (m_Rect == null) {
					m_Rect = GetComponent<RectTransform> ();
				}
				return m_Rect;
			}
		}

		[ContextMenu ("Rerun media query")]
		public void OnEnable ()
		{
			active = -1;
			SetLayoutHorizontal ();
		}

		public void SetLayoutHorizontal ()
		{


			int newActive = -1;
			// The first matching entry wins, so earlier entries take priority when ranges overlap.
			for (int i = 0; mediaQueries != null && i < mediaQueries.Length; ++i) {
				Media m = mediaQueries [i];

				if (m != null && m.Valid (rectTransform)) {
					newActive = i;
					break;
				}
			}

			// When nothing matches, active keeps its previous index and no event runs.
			if (newActive >= 0) {
				if (active != newActive) {
					active = newActive;
					if (coroutine != null)
					    StopCoroutine (coroutine);
					coroutine=StartCoroutine (RunEvents ());
				}
			}
		}

		public void SetLayoutVertical ()
		{

		}

		IEnumerator RunEvents(){
			// Outside play mode there is no wait, so the event runs during the StartCoroutine call
			// itself.
			if (Application.isPlaying)
		yield return null;
			if (mediaQueries != null && active >= 0 && active < mediaQueries.Length) {
				Media m = mediaQueries [active];
				Debug.Log("Media Query Activated [" + active +"] "+ m.name);
				if (m != null){
					m.action.Invoke ();
				}
			}
			coroutine = null;
		}
	}
}
