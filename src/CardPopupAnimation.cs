/*
 * Moves one card between screen positions for CardPopup. SetCard takes a CardUI from the pool and
 * places it, optionally right over the card the popup was opened from. InitialAnimation slides the
 * card into place, and FinalAnimation slides it off, returns the CardUI to the pool and destroys
 * this object. AnimateTo and Wobble share animationCoroutine, so starting either stops the one
 * that is running. Rects are handled in screen space and converted to local position and scale;
 * with outer false the card's front face, not its frame, is fitted to the target.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class CardPopupAnimation : UIAnimation
	{
		/// <summary>
		/// The side the card enters from or leaves to. Left enters from the right and leaves to the
		/// left, and Right does the opposite. PreviousScreen starts where the card was placed and
		/// leaves without sliding.
		/// </summary>
		public enum LoadDirection
		{
			PreviousScreen,
			Left,
			Right
		}
		public CardOrientationControl cardOrientationControl { get; private set; }

		CardUI cardUI;
		RectTransform cardRT; // the card is a child of the popup, parent...

		public CardPopupParticles cardPopupParticles; 


		RectTransform originalCardUIRT; // this is the original rect transform that the animation should start from
		protected RectTransform rt
		{
			get { return transform as RectTransform; }
		}
		/// <summary>
		/// Per-axis ratio of the card rect to its front face. A 220 by 300 card with a 200 by 280
		/// face gives (1.1, about 1.07); multiplying by it maps a face size to the full card size.
		/// </summary>
		Vector3 innerCardScale
		{
			get
			{
				Vector2 size = cardRT.sizeDelta;

				return new Vector3(size.x / cardUI.frontFace.sizeDelta.x, cardRT.sizeDelta.y / cardUI.frontFace.sizeDelta.y, 1f);
			}
		}

		/// <summary>
		/// The face's position relative to the card, used to shift between the face centre and the
		/// card centre.
		/// </summary>
		Vector3 innerCardOffset
		{
			get
			{
				return cardUI.frontFace.localPosition;
			}
		}

		protected override RectTransform movingRT
		{
			get
			{
				return cardRT;
			}
		}

		/// <summary>
		/// The pooled CardUI is first reset to the origin at unit scale under the popup transform,
		/// or under this object. When the popup was opened from an on-screen card, its local
		/// position and scale are then set to cover that card's screen rect, so the animation
		/// starts exactly on it.
		/// </summary>
		public CardUI SetCard(CardPopup.InitializationData initData, Transform cardPopupTransform = null)
		{
			Card card = initData.card;


			cardUI = OnDemandSingletonMonoBehaviour<CardUIPrefabPool>.Instance.GetCardUI(card.config.CardUIId);

			cardRT = cardUI.transform as RectTransform;

			cardRT.localPosition = Vector2.zero;
			cardRT.localScale = Vector2.one;
			cardRT.SetParent(cardPopupTransform ?? rt, false);

			CardUI originalCardUI = initData.cardUI;

			if (originalCardUI != null) // this is the animation in, it should first be animated exactly to the card
			{
				originalCardUIRT = originalCardUI.transform as RectTransform;
				Vector3 pos, scale;
				cardRT.InverseTransformRect(originalCardUIRT.InScreenSpaceRect(), out pos, out scale);
				cardRT.localPosition = pos;
				cardRT.localScale = scale;
			}

			cardRT.SetSiblingIndex(0); // move card to back, so that it does not interfere with particles
			cardUI.gameObject.SetActive(true);

			// The hit box, raycasts and drag handler are all switched off so the card inside the
			// popup cannot be tapped or dragged.
			cardUI.hitBox.SetActive(false);
			cardUI.levelBarVisible = false;

			cardUI.SetCardData(card, card.config);

			cardUI.LoadHighResolutionImage();  // distance fields

			// Disable raycasting
			CanvasGroup canvasGroup = cardUI.canvasGroup;

			if (canvasGroup != null)
				canvasGroup.blocksRaycasts = false;

			// disable drag handler, it interfers with ...
			DeckBuilderCardDragHandler dragHandler = cardUI.gameObject.GetComponent<DeckBuilderCardDragHandler>();

			if (dragHandler != null)
				dragHandler.enabled = false;

			// Removed again in FinalAnimationCoroutine or CardPopup.Pop before the CardUI goes
			// back to the pool.
			cardOrientationControl = cardUI.GetOrAddComponent<CardOrientationControl>();

			return this.cardUI;
		}

		public void InitialAnimation(AnimationCurve animationCurve, LoadDirection direction)
		{
			Vector3 initialPosition;
			Vector3 initialScale;
			// Works out the local position and scale that reproduce the card's current screen
			// rect; the offsets below are then added in local units.
			cardRT.InverseTransformRect(cardRT.InScreenSpaceRect(), out initialPosition, out initialScale);

			switch (direction)
			{
				case LoadDirection.PreviousScreen:
					cardRT.localPosition = initialPosition;
					cardRT.localScale = initialScale;
					break;
				case LoadDirection.Left:
					// Starts 1800 units to the right, so the card slides in from the right.
					initialPosition.x += 1800f;
					cardRT.localPosition = initialPosition;
					cardRT.localScale = initialScale;
					break;
				case LoadDirection.Right:
					initialPosition.x -= 1800f;
					cardRT.localPosition = initialPosition;
					cardRT.localScale = initialScale;
					break;
			}

			StartCoroutine(InitialAnimationCoroutine(animationCurve));
		}

		IEnumerator InitialAnimationCoroutine(AnimationCurve animationCurve)
		{
			yield return null;
			yield return null; // wait 2 frames so that all prefabpool caching is done

			cardUI.levelBar.AnimateLevelBar(true, 0.2f, 0.5f);
			// true keeps the world position, so the card does not jump when it moves under this
			// object.
			cardRT.transform.SetParent(rt, true);

			yield return AnimateBack(TimeInterpolation(animationCurve));

			// The level bar is marked visible only after the move has finished.
			cardUI.levelBarVisible = true;
		}

		public YieldInstruction FinalAnimation(LoadDirection direction)
		{
			return StartCoroutine(FinalAnimationCoroutine(direction));
		}

		/// <summary>
		/// After the slide and one more frame, the CardUI goes back to the pool and this object is
		/// destroyed, so the instance must not be used once this has started.
		/// </summary>
		public IEnumerator FinalAnimationCoroutine(LoadDirection direction)
		{
			System.Func<float> interpolationFunc = TimeInterpolation(0.2f);
			switch (direction)
			{
				case LoadDirection.PreviousScreen:
					// nothing
					break;
				case LoadDirection.Left:

					Rect rect = rt.InScreenSpaceRect();
					// These offsets are in screen units, unlike the local offsets used in
					// InitialAnimation.
					rect.position += new Vector2(-900, 0f);
					yield return AnimateTo(rect, Quaternion.identity, interpolationFunc);
					break;
				case LoadDirection.Right:

					Rect rect2 = rt.InScreenSpaceRect();
					rect2.position += new Vector2(+1900, 0f); // +1900, to avoid problem with following card's metallic title panel
					yield return AnimateTo(rect2, Quaternion.identity, interpolationFunc);
					break;
			}

			yield return null;

			Destroy(cardOrientationControl);
			cardOrientationControl = null;

			OnDemandSingletonMonoBehaviour<CardUIPrefabPool>.Instance.Reclaim(cardUI);

			Destroy(gameObject); // destroy this popup animatin
		}

		public Rect InScreenSpaceCardRect(bool outer = true)
		{
			Rect rect = rt.InScreenSpaceRect();

			if (outer == false) // reduce outer rect: frame is not all of the card
			{
				Vector2 itemSize = Vector2.Scale(rect.size, innerCardScale.Inverse());
				// scaleV converts local units to screen units. A rect 400 units wide drawn 800
				// pixels wide gives x = 2, which scales the face offset into screen space.
				Vector2 scaleV = new Vector2(rect.size.x / rt.sizeDelta.x, rect.size.y / rt.sizeDelta.y);
				Vector2 offset = Vector2.Scale(innerCardOffset, scaleV);
				Vector2 itemPos = rect.center + offset;

				rect = new Rect()
				{
					size = itemSize,
					center = itemPos
				};
			}

			return rect;
		}

		/// <summary>
		/// Both overloads stop the running animation first, so only one coroutine drives the card
		/// at a time.
		/// </summary>
		public Coroutine AnimateTo(RectTransform target, Quaternion finalRotation, System.Func<float> interpolation, bool outer = true)
		{
			if (animationCoroutine != null)
				StopCoroutine(animationCoroutine);

			return animationCoroutine = StartCoroutine(AnimateCoroutine(target.InScreenSpaceRect(), finalRotation, interpolation, outer));
		}
		public Coroutine AnimateTo(Rect target, Quaternion finalRotation, System.Func<float> interpolation, bool outer = true)
		{
			if (animationCoroutine != null)
				StopCoroutine(animationCoroutine);

			return animationCoroutine = StartCoroutine(AnimateCoroutine(target, finalRotation, interpolation, outer));
		}

		IEnumerator AnimateCoroutine(Rect targetRect, Quaternion finalRotation, System.Func<float> interpolation, bool outer)
		{
			Vector3 targetPos;
			Vector3 targetScale;

			GetPositionAndScaleInScreenRect(targetRect, out targetPos, out targetScale); // goal for the actual card size

			if (outer == false) // else, correct by respecting rotation and offset
			{
				targetScale = Vector3.Scale(innerCardScale, targetScale);
				// The face offset is turned with the card's final rotation and subtracted, so the
				// face centre, not the card centre, lands on the target.
				Vector2 offsetRotated = finalRotation * (-innerCardOffset);
				targetPos += Vector3.Scale(offsetRotated, targetScale);
			}

			return AnimateCoroutine(targetPos, targetScale, finalRotation, interpolation, null);
		}

		/// <summary>
		/// Speeds, in radians per second, of the tilt around x and around y.
		/// </summary>
		public Vector2 woobleSpeed = new Vector2(3f, 1.5f);

		public Coroutine Wobble()
		{
			if (animationCoroutine != null)
				StopCoroutine(animationCoroutine);

			return animationCoroutine = StartCoroutine(WobbleCoroutine());
		}

		IEnumerator WobbleCoroutine()
		{
			float initialTime = Time.time;

			// Runs until another AnimateTo or Wobble replaces animationCoroutine or the object is
			// destroyed.
			while (true)
			{
				float time = Time.time - initialTime;

				// The tilt reaches at most 8 degrees about x and 40 degrees about y.
				var rotation = Quaternion.Euler(8f * new Vector3(Mathf.Sin(time * woobleSpeed.x), 5f * Mathf.Sin(time * woobleSpeed.y), 0f));

				// Moving halfway toward the target each frame smooths the start from the card's
				// current rotation.
				movingRT.localRotation = Quaternion.Lerp(movingRT.localRotation, rotation, 0.5f);

				yield return null;
			}
		}
	}
}
