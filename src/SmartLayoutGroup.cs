/*
 * Switches between a normal view (extendedContent) and an overflow view (stretchedContent),
 * depending on whether the LayoutGroup's preferred width or height fits in this RectTransform. The
 * layout system calls SetLayoutHorizontal and SetLayoutVertical. Only the one matching mode acts:
 * it compares sizes and calls SelectView, which applies the switch one frame later through a
 * coroutine. Because of that delay, overflowBasedOnVisuals, which reads which objects are active,
 * can lag behind the overflow field.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    [RequireComponent(typeof (LayoutGroup))]
    public class SmartLayoutGroup : MonoBehaviour, ILayoutController
    {

        public enum FitMode
        {
            Horizontal,
            Vertical
        }

        public RectTransform stretchedContent;
        public RectTransform extendedContent;

        public FitMode mode;

        // setup from editor
        public bool overflow;

        /// <summary>
        /// With neither content assigned, this reports overflow.
        /// </summary>
        public bool overflowBasedOnVisuals {
            get {
                if (stretchedContent != null) {
                    return stretchedContent.gameObject.activeSelf;
                } else if (extendedContent != null) {
                    return !extendedContent.gameObject.activeSelf;
                } else {
                    return true;
                }
            }
        }

		Coroutine coroutine;

		RectTransform rectTransform {
			get {
				return this.transform as RectTransform;
			}
		}

		LayoutGroup _layoutGroup;
		LayoutGroup layoutGroup {
			get {
				return _layoutGroup ?? (_layoutGroup = GetComponent<LayoutGroup>());
			}
		}

        Vector2 contentSize;
        /// <summary>
        /// The preferred size that triggered the overflow view; reset to 0 whenever the normal view
        /// is chosen.
        /// </summary>
        float overflowPreferedSize;

        /// <summary>
        /// Runs on every enable, so each enable starts from the normal view.
        /// </summary>
        public void Init()
        {
            overflow = false;
            if (!gameObject.activeSelf) {
                gameObject.SetActive(true);
            }
            SelectView(overflow);
			LayoutRebuilder.MarkLayoutForRebuild (rectTransform);
        }

        public void OnEnable()
        {
            Init();
        }

        public void OnDisable()
        {
        }

        public void SetLayoutHorizontal()
        {
			if (mode == FitMode.Horizontal) {
				var containerSize = this.rectTransform.rect.size;
				var preferedSize = layoutGroup.preferredWidth;
				var isOverflow = containerSize.x < preferedSize;

				// Any change in container size returns to the normal view. Overflow is entered
				// only on a pass where the size is unchanged and the preferred size exceeds it: at
				// 300 wide with a preferred 360, a second pass at 300 records 360 and switches.
				if (containerSize != contentSize) {
					SelectView (false);
				} else if (overflowBasedOnVisuals && this.rectTransform.rect.size.x > overflowPreferedSize) // if the container grew past the size that caused the overflow, leave overflow
				{
					SelectView (false);
				} else if (isOverflow != overflowBasedOnVisuals) {
					if (isOverflow) {
						overflowPreferedSize = preferedSize;
						SelectView (true);
					}
				}
				contentSize = containerSize;
			}
        }

        public void SetLayoutVertical()
        {
			// Same rules as the horizontal pass, applied to heights.
			if (mode == FitMode.Vertical) {
				var containerSize = rectTransform.rect.size;
				var preferedSize = layoutGroup.preferredHeight;
				var isOverflow = containerSize.y < preferedSize;

				if (containerSize != contentSize) {
					SelectView (false);
				} else if (overflowBasedOnVisuals && rectTransform.rect.size.y > overflowPreferedSize) // if the container grew past the size that caused the overflow, leave overflow
				{
					SelectView (false);
				} else if (isOverflow != overflowBasedOnVisuals) {
					if (isOverflow) {
						overflowPreferedSize = preferedSize;
						SelectView (true);
					}
				}
				contentSize = containerSize;
			}
        }

		void SelectView(bool overflow) {
			if (!overflow) {
				overflowPreferedSize = 0f;
			}

			this.overflow = overflow;
			// Stopping the pending switch means only the latest choice is applied.
			if (this.coroutine != null) {
				this.StopCoroutine(this.coroutine);
			}

			this.coroutine = this.StartCoroutine(this.SelectViewDeferred());
		}

		IEnumerator SelectViewDeferred() {
			yield return null;

	        if (this.stretchedContent != null)
	        {
	            this.stretchedContent.gameObject.SetActive(overflow);
	        }

	        if (this.extendedContent != null)
	        {
	            this.extendedContent.gameObject.SetActive(!overflow);
	        }

			this.coroutine = null;
	    }
    }
}
