/*
 * Adds a glow highlight under id on the element's RectTransform, scaled by scaleBy, or removes the
 * highlight with that id when enable is false.
 */
using UnityEngine;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialGlowHighlightAddDef : TutorialDef
	{
		public string id;
		public OverlayElement element;
		public bool enable = true;
		public Vector3 scaleBy = Vector3.one;

		protected override void ActivateInstantly()
		{
			// An enabled step with an empty id does nothing.
			if (enable &&
				!string.IsNullOrEmpty(id)
			   )
			{
				SingletonMonoBehaviour<TutorialGlowHighlightManager>.Instance.AddHighlight(id, element.GetObject().GetComponent<RectTransform>(), scaleBy);
			}
			else if (!enable)
			{
				SingletonMonoBehaviour<TutorialGlowHighlightManager>.Instance.RemoveHighlight(id);
			}
		}
	}
}
