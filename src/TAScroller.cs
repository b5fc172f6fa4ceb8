/*
 * Sets a scroll rect's lock state and optionally its normalized position along one axis. The
 * target comes from scrollTargetPos unless a scroll target resolves to a RectTransform, in which
 * case the scroll rect computes the item's position. A positive duration tweens there and holds
 * the step until the tween completes; otherwise it jumps. Finally Disable turns the component off,
 * and Unlock turns it back on.
 */
using DG.Tweening;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Lock the scrolling of the object so that its at the position specified.
	/// </summary>
	public class TAScroller : TABehaviour<TutorialScrollerDef>
	{
	}

	[System.Serializable]
	public class TutorialScrollerDef : TutorialDef
	{
		public enum ScrollDirection { 
			Horizontal,
			Vertical,
		}

		public enum LockModify { 
			None,
			Unlock,
			Lock,
			Disable,
		}


		public OverlayElement scroller;
		public OverlayElement scrollTarget;
		public float scrollTargetPos;
		public ScrollDirection scrollDirection;
		public LockModify lockScrolling;
		public float scrollDuration;
		public bool doScroll = true;
		/// <summary>
		/// Set by the tween's completion callback and polled by the exit requirement through
		/// hasEnded.
		/// </summary>
		public bool scrollEnded;

		override protected void ActivateInstantly()
		{
			var scrollRect = scroller.GetObject().GetComponentInChildren<ScrollRect>();

			// The same value fills both axes; for example 0.5 gives (0.5, 0.5), and only the
			// scrolled axis's component is used.
			var targetPos = new UnityEngine.Vector2(scrollTargetPos, scrollTargetPos);

			if (scrollTarget != null) {
				var targetTr = scrollTarget.GetObject() != null ? scrollTarget.GetObject().GetComponent<UnityEngine.RectTransform>() : null;
				if (targetTr != null) {
					targetPos = scrollRect.GetScrollPositionForItem(targetTr, scrollRect.GetComponent<UnityEngine.RectTransform>().RootCanvas());
				}
			}

			if (scrollDirection == ScrollDirection.Horizontal) {
				scrollRect.horizontal = AllowScrolling(lockScrolling, scrollRect.horizontal);
				if (doScroll) {
					if (scrollDuration > 0) {
						DOTween.To(() => {
							return scrollRect.horizontalNormalizedPosition;
						}, (x) => {
							scrollRect.horizontalNormalizedPosition = x;
						}, targetPos.x, scrollDuration).OnComplete(()=> { scrollEnded = true; } );
						var tweenFinishedRequirement = new DelegateRequirement(hasEnded);
						exitRequirements.Add(tweenFinishedRequirement);
					} else {
						scrollRect.horizontalNormalizedPosition = targetPos.x;
					}
				}
			} else if (scrollDirection == ScrollDirection.Vertical) {
				scrollRect.vertical = AllowScrolling(lockScrolling, scrollRect.vertical);
				if (doScroll) {
					if (scrollDuration > 0) {
						DOTween.To(() => {
							return scrollRect.verticalNormalizedPosition;
						}, (y) => {
							scrollRect.verticalNormalizedPosition = y;
						}, targetPos.y, scrollDuration).OnComplete(()=> { scrollEnded = true; } );
						var tweenFinishedRequirement = new DelegateRequirement(hasEnded);
						exitRequirements.Add(tweenFinishedRequirement);
					} else {
						scrollRect.verticalNormalizedPosition = targetPos.y;
					}
				}
			}

			if (lockScrolling == LockModify.Disable) {
				scrollRect.enabled = false;
			} else if (!scrollRect.enabled && lockScrolling == LockModify.Unlock) {
				scrollRect.enabled = true;
			}
		}

		private bool hasEnded()
		{
			return scrollEnded;
		}

		/// <summary>
		/// Lock forces the axis off and Unlock on. None and Disable keep the current flag; Disable
		/// instead acts on the whole component at the end of activation.
		/// </summary>
		bool AllowScrolling(LockModify lockScrollingHorizontal, bool defaultValue)
		{
			switch (lockScrollingHorizontal) {
				case LockModify.Lock:
					return false;
				case LockModify.Unlock:
					return true;
				default:
					return defaultValue;
			}
		}
	}
}
