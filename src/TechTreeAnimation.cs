/*
 * Plays a flip animation that turns the card popup over to reveal the tech tree, or turns it back
 * again. The live tree is first rendered into a sprite, and an image showing that sprite is
 * animated together with the card popup. Both animations read one shared progress value, and each
 * frame shows whichever side faces the camera. The animationIn field flips at the end of every
 * run, so calls without an argument alternate between opening and closing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using System;
using System.Collections.Generic;

using PrivoTro.DragonFire;



namespace PrivoTro.DragonFire {

public class TechTreeAnimation : MonoBehaviour {

	[Header("UI")]

	public RectTransform menu;
	public RectTransform techTreeContainer;
	public RectTransform techTree;
	public LayoutGroup horizontalGroup;

	[Header("Card animation")]

	public Image techTreeImage;
	public float cardFlipDuration;
	public AnimationCurve cardAnimationCurve;

	TechTreeHandler handler;
	Animator animator;

	Sprite techTreeSprite;

	Vector3 initialCardScale;
	Vector3 initialCardPosition;

	/// <summary>
	/// Read by the coroutine to choose the direction; it is inverted after each completed run.
	/// </summary>
	bool animationIn = true;
	bool firstTime = true;

	Rect initialCardRect;
	Rect initialTechTreeRect;

	void Awake() {
		handler = GetComponent<TechTreeHandler>();
		animator = GetComponent<Animator>();
	}

	Vector3 cameraPosition {
		get {
			if (handler.canvas.worldCamera != null) {
				return handler.canvas.worldCamera.transform.position;
			} else {
				// Without a world camera this is a point 10 units along +z from the canvas, for
				// example z = 10 for a canvas at z = 0.
				return handler.canvas.transform.position - new Vector3(0, 0, -10);
			}
		}
	}

	CardPopup cardPopup {
		get {
			return handler.cardPopup;
		}
	}

	CardPopupAnimation cardPopupAnimation {
		get {
			return handler.cardUI.GetComponentInParent<CardPopupAnimation>();
		}
	}

	[ContextMenu("Animate")]
	public void AnimateCardFlip () {
		AnimateCardFlip(animationIn);
	}

	public void AnimateCardFlip(bool animationIn) {
		StartCoroutine(AnimateCardFlipImp(animationIn));
	}
	
	/// <summary>
	/// Destroys the previous texture and sprite before rendering a new one, so repeated flips don't
	/// keep old textures alive; the menu is hidden during the render so it isn't captured in the
	/// sprite.
	/// </summary>
	void TechTree2Sprite() {
		if (techTreeSprite != null) {
			Destroy(techTreeSprite.texture);
			Destroy(techTreeSprite);
		}
		menu.gameObject.SetActive (false);
		techTreeContainer.gameObject.SetActive (true);
		techTreeSprite = RenderUtils.RenderToSpriteInplace (techTree);
		menu.gameObject.SetActive (true);
	}

	public IEnumerator AnimateCardFlipImp (bool mode) {
	
		handler.InitializeCamera();
		
		// HACK! Layout not generated before a frame is rendered!

		if (firstTime) {
			// On the first run the canvas is enabled and the layout is rebuilt at once, so the
			// first render sees a laid-out tree.
			handler.canvas.enabled = true;
			firstTime = false;
			LayoutRebuilder.ForceRebuildLayoutImmediate(horizontalGroup.transform as RectTransform);
		}

		// Raycasts stay disabled for the whole animation, so clicks can't reach the tree until the
		// open path turns them back on.
		handler.graphicRaycaster.enabled = false;
		handler.canvas.enabled = false;

		TechTree2Sprite();

		techTreeImage.sprite = techTreeSprite;
		techTreeContainer.gameObject.SetActive(false);
		techTreeImage.gameObject.SetActive(true);

		handler.canvas.enabled = true;

		if (animationIn) {
			Messenger.Broadcast("TechTreeOpenAnimation");
		} else {
			Messenger.Broadcast("TechTreeCloseAnimation");
		}

		animator.SetBool("In", animationIn);

		// Do some math
		var techTreeImageRT = techTreeImage.transform as RectTransform;
		var cardRT = handler.cardUI.transform as RectTransform;
		
		Rect techtreeRect = techTree.InScreenSpaceRect();
		// Both rects are taken in screen space so the tree image and the card can target each
		// other's rects.
		Rect innerCardRect = cardPopupAnimation.InScreenSpaceCardRect().Rotate();
		
		Quaternion cardRotation = Quaternion.Euler(180, 0, 90);
		Quaternion techTreeRotation = Quaternion.Euler(0, 180, -90);
		
		float prog = 0;

		// Both animations get this closure, so updating prog in the loop below moves them in step.
		Func<float> interpolation = () => {
			return prog;
		};

		if (animationIn) {
			techTreeImageRT.sizeDelta = techtreeRect.size;
			techTreeImageRT.position = techTree.transform.position;

			Vector3 initialTechTreePosition, initialTechTreeScale;

			// Finds the local position and scale at which the full-size tree image covers the card
			// rect, so the opening flip starts exactly over the card.
			techTreeImageRT.InverseTransformRect(innerCardRect, out initialTechTreePosition, out initialTechTreeScale);

			techTreeImageRT.localRotation = techTreeRotation;
			techTreeImageRT.localScale = initialTechTreeScale;
			techTreeImageRT.localPosition = initialTechTreePosition;

			techTreeImageRT.GetOrAddComponent<UIAnimation>().AnimateTo(techtreeRect, Quaternion.identity, interpolation, null);

			cardPopupAnimation.AnimateTo(techtreeRect.Rotate(), cardRotation, interpolation, false);
		} else {
			techTreeImageRT.GetOrAddComponent<UIAnimation>().AnimateTo(innerCardRect, techTreeRotation, interpolation, null);
			cardPopupAnimation.AnimateBack(interpolation);
		}

		float i = 0;
		// The progress comes from the curve at the elapsed fraction: with a duration of 0.5 and
		// frames of 0.1 seconds, the loop runs about five frames.
		while (i < cardFlipDuration) {
			i += Time.deltaTime;
			prog = cardAnimationCurve.Evaluate(i/cardFlipDuration);
			
			// Flip between techTree and card depending on Z so that
			// we do not show the backside of of the square.
			var direction = techTreeImageRT.rotation * Vector3.forward;
			// With an unrotated parent, the starting rotation of (0, 180, -90) points the image's
			// forward axis at -z, so the dot product is -1 and the card is shown; at the identity
			// rotation it is 1 and the tree image is shown.
			bool forward = Vector3.Dot(direction, Vector3.forward) < 0;

			techTreeImage.enabled = !forward;
			if (cardRT.gameObject.activeInHierarchy != forward) {
				cardRT.gameObject.SetActive(forward);
			}
			yield return null;
		}
	 
	
		techTreeImage.gameObject.SetActive(false);
		// Opening hands control back to the live tree with input enabled; closing turns the tree
		// canvas off.
		if (animationIn) {
			techTreeContainer.gameObject.SetActive(true);
			handler.canvas.enabled = true;
			handler.graphicRaycaster.enabled = true;

			Messenger.Broadcast("TechTreeOpened");
		} else {
			handler.canvas.enabled = false;
			handler.graphicRaycaster.enabled = false;
			Messenger.Broadcast("TechTreeClosed");
		}
		animationIn = !animationIn;
	}
}

}
