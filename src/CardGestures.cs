/*
 * Turns pointer presses on hand cards into long-press, drag, leave-hand, re-enter-hand and
 * release-on-field events, which it raises through the static delegates of the generic base.
 * PointerDown records the start position and starts a coroutine on the owning HandDeck. That
 * coroutine calls GesturesUpdate each frame while the pointer is held, and GesturesUpdate steps a
 * small state machine over the dragging, longPressing and draggingOntoGamefield flags. A follower
 * point chases the pointer at a capped speed, and its lag measures pointer speed, which decides
 * whether a drag may hop to another card. SetOwner and SetHandRect must run before the first
 * press, because the coroutine host, the canvas camera and the hand area all come from them.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class CardGestures : Gestures<IngameCardDrag>
	{
		private HandDeck owner;

		/// <summary>
		/// Pixel values sized for a 1000-pixel-wide screen; SetHandRect rescales them to the real
		/// width.
		/// </summary>
		private float dragThreshold = 20f;

		/// <summary>
		/// Trails the pointer at up to pointerSpeed pixels per second and never lags more than
		/// pointerMaxDist behind; its lag is stored in pointerFollowerDist.
		/// </summary>
		private Vector2 pointerFollowerPos = Vector2.zero;

		private float pointerSpeed = 200f;

		private float pointerMaxDist = 40f;

		private float pointerThresholdForSwiping = 1f;

		private IngameCardDrag currentlyOnCard;

		private Vector2 pointerPosOrigin;

		/// <summary>
		/// Starts at the press position and is only ever lowered, to the lowest pointer y seen
		/// during this press.
		/// </summary>
		private Vector2 pointerPosOriginForPlayOntoField;

		private bool draggingOntoGamefield;

		private RectTransform handRect;

		public static bool snapToOverrideSpawnPosition = true;

		/// <summary>
		/// When set, a release outside the hand counts as played only if a raycast from the pointer
		/// hits this collider.
		/// </summary>
		public static Collider overrideSpawnTarget;

		private float pointerFollowerDist;

		private bool swipeHasStarted;

		private Camera canvasCameraRef;

		private bool swiping
		{
			get
			{
				// True while the follower lags by more than the swipe threshold and sits no more
				// than that threshold above the pointer, so a fast downward movement does not
				// count as a swipe.
				return this.pointerFollowerDist > this.pointerThresholdForSwiping && this.pointerFollowerPos.y < this.GetPointerPos().y + this.pointerThresholdForSwiping;
			}
		}

		public void SetHandRect(RectTransform rect)
		{
			this.handRect = rect;
			// Example: on a 2000-pixel-wide screen the factor is 2, so dragThreshold becomes 40,
			// pointerSpeed 400 and pointerMaxDist 80.
			this.dragThreshold *= (float)Screen.width / 1000f;
			this.pointerSpeed *= (float)Screen.width / 1000f;
			this.pointerMaxDist *= (float)Screen.width / 1000f;
			this.pointerThresholdForSwiping *= (float)Screen.width / 1000f;
		}

		public override void CancelInput()
		{
			// The public flag is true only for the duration of the PointerUp call below, so
			// callback code that reads it can tell a cancel from a real release.
			this.canceledInput = true;
			if (this.currentGestureUpdater != null)
			{
				this.owner.StopCoroutine(this.currentGestureUpdater);
			}
			// PointerUp never reads its argument, so null is enough here.
			this.PointerUp(null);
			this.canceledInput = false;
		}

		public override void PointerDown(IngameCardDrag card)
		{
			this.draggingOntoGamefield = false;
			this.longPressTimer = 0f;
			this.swipeHasStarted = false;
			this.currentlyOnCard = card;
			this.currentlySelectedItem = card;
			this.pointerDown = true;
			this.pointerPosOrigin = this.GetPointerPos();
			this.pointerFollowerPos = this.pointerPosOrigin;
			this.pointerPosOriginForPlayOntoField = this.pointerPosOrigin;
			if (this.currentGestureUpdater != null)
			{
				this.owner.StopCoroutine(this.currentGestureUpdater);
			}
			// Stopping any earlier updater first ensures that only one per-frame loop runs for a
			// press.
			this.currentGestureUpdater = this.owner.StartCoroutine(this.GesturesUpdater());
		}

		public override void PointerUp(IngameCardDrag card)
		{
			if (this.dragging)
			{
				this.OnEndDrag();
				// The card lands on the field only if the drag left the hand area and, when an
				// override target is set, the pointer is over that target; otherwise it returns to
				// the hand.
				if (this.draggingOntoGamefield && this.DraggingOntoOverrideGameFieldCheck())
				{
					Gestures<IngameCardDrag>.ReleaseOnFieldCallbacks(this.currentlySelectedItem);
				}
				else
				{
					Gestures<IngameCardDrag>.ReEnterHandCallbacks(this.currentlySelectedItem);
				}
			}
			if (this.longPressing)
			{
				this.OnEndLongPress();
				this.longPressTimer = 0f;
			}
			// Clearing pointerDown ends the GesturesUpdater loop on its next check.
			this.currentlySelectedItem = null;
			this.pointerDown = false;
		}

		public override void PointerEnter(IngameCardDrag card)
		{
			// While the pointer is held, entering another card records it as the card under the
			// pointer. During a long press, the press moves to that card: the old long press ends
			// and a new one starts on the new card.
			if (this.pointerDown && this.currentlySelectedItem != card)
			{
				this.currentlyOnCard = card;
				if (this.longPressing)
				{
					this.OnEndLongPress();
					this.currentlySelectedItem = card;
					Gestures<IngameCardDrag>.LongPressStartCallbacks(this.currentlySelectedItem);
				}
			}
		}

		private void OnEndDrag()
		{
			Gestures<IngameCardDrag>.DragEndCallbacks(this.currentlySelectedItem);
			this.dragging = false;
		}

		private void OnEndLongPress()
		{
			Gestures<IngameCardDrag>.LongPressEndCallbacks(this.currentlySelectedItem);
		}

		protected override void GesturesUpdate()
		{
			// The follower is moved first so that the swiping check later in this frame uses fresh
			// values.
			this.UpdateSwiping();
			Vector2 pointerPos = this.GetPointerPos();
			if (this.pointerDown)
			{
				// At most one branch of this chain runs per frame. Moving past dragThreshold
				// before a long press starts a drag. Otherwise unscaled time builds up, so a
				// paused timescale does not stop it, until the long-press threshold is reached.
				if (!this.longPressing && !this.dragging && this.DraggingOverDragThresholdCheck())
				{
					this.dragging = true;
					Gestures<IngameCardDrag>.DragStartCallbacks(this.currentlySelectedItem);
				}
				else if (!this.dragging && !this.longPressing)
				{
					this.longPressTimer += Time.unscaledDeltaTime;
					if (this.longPressTimer >= this.longPressThreshold)
					{
						this.dragging = false;
						Gestures<IngameCardDrag>.LongPressStartCallbacks(this.currentlySelectedItem);
					}
				}
				else if (this.longPressing && this.DraggingOntoGameFieldCheck())
				{
					this.OnEndLongPress();
					this.longPressTimer = 0f;
					this.dragging = true;
					Gestures<IngameCardDrag>.DragStartCallbacks(this.currentlySelectedItem);
				}
				else if (!this.draggingOntoGamefield && this.dragging && this.DraggingOntoGameFieldCheck())
				{
					this.draggingOntoGamefield = true;
					Gestures<IngameCardDrag>.LeaveHandCallbacks(this.currentlySelectedItem);
				}
				else if (this.draggingOntoGamefield && this.dragging && !this.DraggingOntoGameFieldCheck())
				{
					this.draggingOntoGamefield = false;
					this.swipeHasStarted = false;
					Gestures<IngameCardDrag>.ReEnterHandCallbacks(this.currentlySelectedItem);
				}
				if (pointerPos.y < this.pointerPosOriginForPlayOntoField.y)
				{
					this.pointerPosOriginForPlayOntoField = pointerPos;
				}
				// While dragging slowly inside the hand, with no swipe, the drag moves to the card
				// now under the pointer: the drag ends on the old card and starts on the new one.
				if (this.pointerDown && this.dragging && !this.longPressing && !this.draggingOntoGamefield && !this.swipeHasStarted && !this.swiping && this.currentlyOnCard != this.currentlySelectedItem)
				{
					Gestures<IngameCardDrag>.DragEndCallbacks(this.currentlySelectedItem);
					this.currentlySelectedItem = this.currentlyOnCard;
					Gestures<IngameCardDrag>.DragStartCallbacks(this.currentlySelectedItem);
				}
			}
		}

		private void UpdateSwiping()
		{
			if (this.pointerDown)
			{
				// Example: at 200 px/s and a 0.016 s frame, the follower moves at most 3.2 px this
				// frame.
				float maxDistanceDelta = this.pointerSpeed * Time.unscaledDeltaTime;
				Vector2 pointerPos = this.GetPointerPos();
				this.pointerFollowerPos = Vector2.MoveTowards(this.pointerFollowerPos, pointerPos, maxDistanceDelta);
				float followerDistance = Vector2.Distance(this.pointerFollowerPos, pointerPos);
				if (followerDistance > this.pointerMaxDist)
				{
					// If the lag is too large, the follower is pulled to exactly pointerMaxDist
					// behind the pointer along the line between them, and a swipe is marked as
					// started.
					this.pointerFollowerPos = pointerPos - (Vector2)Vector3.Normalize(pointerPos - this.pointerFollowerPos) * this.pointerMaxDist;
					if (!this.swipeHasStarted)
					{
						this.swipeHasStarted = true;
					}
				}
				followerDistance = Vector2.Distance(this.pointerFollowerPos, pointerPos);
				// The swipe flag clears only once the follower has fully caught up with the
				// pointer.
				if (followerDistance == 0f)
				{
					this.swipeHasStarted = false;
				}
				this.pointerFollowerDist = followerDistance;
			}
			else
			{
				this.pointerFollowerDist = 0f;
			}
		}

		private bool DraggingOverDragThresholdCheck()
		{
			Vector2 pointerPos = this.GetPointerPos();
			// Measured from the press origin, not from the last frame, so slow creeping still
			// counts as a drag.
			return Vector2.Distance(pointerPos, this.pointerPosOrigin) > this.dragThreshold;
		}

		private bool DraggingTowardsGameFieldCheck()
		{
			Vector2 pointerPos = this.GetPointerPos();
			return pointerPos.y > this.pointerPosOriginForPlayOntoField.y + (float)Screen.height / 50f;
		}

		private bool DraggingOntoGameFieldCheck()
		{
			Vector2 pointerPos = this.GetPointerPos();
			if (this.canvasCameraRef == null)
			{
				// The camera of the owner's parent Canvas is looked up once and cached;
				// RectangleContainsScreenPoint needs it for camera-space canvases.
				this.canvasCameraRef = this.owner.GetComponentInParent<Canvas>().worldCamera;
			}
			if (this.draggingOntoGamefield)
			{
				// Once on the field, the hand rect is tested at a point 8% of screen height above
				// the pointer (about 86 px on a 1080-pixel-high screen), so leaving and
				// re-entering use different edges and the state does not flicker.
				pointerPos.y += 0.08f * (float)Screen.height;
			}
			return !RectTransformUtility.RectangleContainsScreenPoint(this.handRect, pointerPos, this.canvasCameraRef);
		}

		private bool DraggingOntoOverrideGameFieldCheck()
		{
			Vector2 pointerPos = this.GetPointerPos();
			if (CardGestures.overrideSpawnTarget != null)
			{
				// The ray reaches 100 units from the main camera, hits only the target's layer and
				// includes triggers. On a miss the hit collider is null, so the method returns
				// false.
				int layerMask = 1 << CardGestures.overrideSpawnTarget.gameObject.layer;
				RaycastHit raycastHit;
				Ray ray = Camera.main.ScreenPointToRay(pointerPos);
				Physics.Raycast(ray, out raycastHit, 100f, layerMask, QueryTriggerInteraction.Collide);
				if (raycastHit.collider == CardGestures.overrideSpawnTarget)
				{
					return true;
				}
				return false;
			}
			else
			{
				// With no override target, any release outside the hand counts as on the field.
				return true;
			}
		}

		private Vector2 GetPointerPos()
		{
			// Screen pixels with the origin at bottom-left; the z value is dropped.
			return Input.mousePosition;
		}

		public void SetOwner(HandDeck handDeck)
		{
			this.owner = handDeck;
		}
	}
}
