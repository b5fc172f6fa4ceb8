/*
 * Lets the player drag a shown in-game message upward and decides on release whether to dismiss it
 * or slide it back. OnPointerDown arms a drag, records the resting height once and stops any
 * return tween. OnDrag moves the message and updates three flags: swiping, draggedToBorder and
 * clicking. OnPointerUp reads those flags, then Cleanup resets them for the next gesture.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire
{
	[RequireComponent(typeof(IngameMessageView))]
	public class SwipeAwayMessage : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
	{
		IngameMessageView _view;
		IngameMessageView view
		{
			get
			{
				if (_view == null)
				{
					_view = GetComponent<IngameMessageView>();
				}

				return _view;
			}
		}

		RectTransform rt;

		/// <summary>
		/// Nullable so that the resting height is captured only on the first press and is not
		/// overwritten by a press made mid-drag or mid-return.
		/// </summary>
		float? _yOrigin;
		float yOrigin
		{
			get
			{
				return _yOrigin ?? 0;
			}
		}

		bool dragging;
		Tweener currentTween;
		bool swiping, draggedToBorder, clicking;
		[Range(0.1f, 3)]
		public float swipeThreshold = 2f;
		public RectTransform clickableArea;
		Canvas rootCanvas;
		float scaleFactor = 1;

		private void Start()
		{
			rt = GetComponent<RectTransform>();
			rootCanvas = rt.RootCanvas();
			// Converts screen-pixel deltas into local units: with a canvas scale of 2 and a parent
			// y-scale of 1, a 10 px drag moves the message 5 units.
			scaleFactor = rootCanvas.scaleFactor * transform.parent.localScale.y;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (view.shown && dragging)
			{
				Vector3 currentPos = rt.localPosition;
				currentPos.y += eventData.delta.y / scaleFactor;
				// Clamps the position so the message can only move up from its resting height,
				// never below it.
				currentPos.y = Mathf.Max(yOrigin, currentPos.y);
				rt.localPosition = currentPos;

				// Only the latest drag event counts, so a slow drag that ends with one fast upward
				// flick (more than 2 px per event by default) still dismisses.
				swiping = eventData.delta.y > swipeThreshold;
				// True while the pointer is within the top 2% of the root canvas pixel rect.
				draggedToBorder = eventData.ScreenPoint(rootCanvas).y > 0.98f * rootCanvas.pixelRect.yMax;

				// Moving past the EventSystem drag threshold cancels the tap, so a drag that
				// starts on the clickable area does not also count as a click.
				if ((eventData.position - eventData.pressPosition).magnitude > EventSystem.current.pixelDragThreshold)
				{
					clicking = false;
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (view.shown)
			{
				dragging = true;
				_yOrigin = _yOrigin ?? rt.localPosition.y;
				// Stops a return tween that is still running, so it does not fight the new drag.
				currentTween.Kill();
				currentTween = null;

				if (eventData.pointerPressRaycast.gameObject == clickableArea.gameObject)
				{
					clicking = true;
				}
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (!dragging || !view.shown)
			{
				return;
			}

			float distFromOrigin = Mathf.Abs(rt.localPosition.y - yOrigin);

			if (swiping || draggedToBorder || clicking)
			{
				view.Dismiss();
			}
			else if (distFromOrigin > 0)
			{
				// Return time grows with distance: a message 150 units above its origin takes 0.3
				// s to slide back.
				float animTime = 0.002f * distFromOrigin;
				currentTween = rt.DOLocalMoveY(yOrigin, animTime);
			}

			Cleanup();
		}
		private void Cleanup()
		{
			swiping = false;
			draggedToBorder = false;
			dragging = false;
			clicking = false;
		}
	}
}
