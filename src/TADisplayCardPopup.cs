/*
 * Tutorial action that shows a card popup flying from a scene object toward a spot left of the
 * screen centre. It stays active until the menu system is idle and back on a BattleMenuState. The
 * start point is the object's position, or a named Spine bone on a unit, converted to viewport
 * space and then scaled to the topmost canvas size.
 */
using System;
using UnityEngine;
using PrivoTro.DragonFire;
using Spine;

namespace PrivoTro.DragonFire
{
	public class TADisplayCardPopup : TABehaviour<TutorialDisplayCardPopupDef>
	{
	}

	[Serializable]
	public class TutorialDisplayCardPopupDef : TutorialDef
	{
		public OverlayElement showFrom;
		public string boneToShowFrom;
		public int cardToShow;
		public Vector2 offset;
		public float scale;

		private Vector3 fromPosition;
		private GameObject cardPopup;

		protected override void ActivateInstantly()
		{
			GameObject objectToShowFrom = showFrom.GetObject();
			Vector3 objectToShowFromPosition = objectToShowFrom.transform.position;

			// A bone is used only for unit targets with a non-empty bone name; if FindBone returns
			// null, the transform position is kept.
			if (showFrom.type == OverlayElement.Type.Unit && !String.IsNullOrEmpty(boneToShowFrom))
			{
				CharacterAnimationHandler animationHandler = objectToShowFrom.GetComponent<CharacterAnimationHandler>();
				Bone bone = animationHandler.skeletonAnimation.skeleton.FindBone(boneToShowFrom);
				if (bone != null)
				{
					objectToShowFromPosition = bone.GetWorldPosition(animationHandler.skeletonAnimation.transform);
				}
			}

			// The card is leveled from the level's sticker amount and the spawner config's sticker
			// amount for this card id.
			Card card = TutorialSpawnUnitDef.GetLeveledCard(cardToShow, SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.Level.GetStickerAmount(), TutorialSpawnUnitDef.GetStickerAmountFromSpawnerConfig(cardToShow));

			fromPosition = SingletonMonoBehaviour<BattleField>.Instance.battleCamera.WorldToViewportPoint(objectToShowFromPosition);
			// Viewport coordinates run from 0 to 1, so scaling by the canvas rect size gives
			// canvas units; the z from the viewport point becomes zero through the Vector2 result.
			fromPosition = Vector2.Scale(fromPosition, MenuManager.instance.GetTopmostState().canvas.GetComponent<RectTransform>().rect.size);

			ShowSimpleCardPopup(card, fromPosition);

			DelegateRequirement requirement = new DelegateRequirement(IsPopupReady);
			exitRequirements.Add(requirement);
		}

		private void ShowSimpleCardPopup(Card card, Vector3 fromPosition)
		{
			var rectFromState = new Rect(this.fromPosition.x, this.fromPosition.y, 1f, 1f);
			// Moving the centre onto the former corner makes the given point the rect's centre
			// rather than its bottom-left.
			rectFromState.center = rectFromState.position;

			Vector2 toPos = new Vector2(0.5f, 0.5f);
			// The target centre is (0.3, 0.55) of the canvas, for example 300, 550 on a 1000 by
			// 1000 canvas. Its size is the card inner rect size times scale.
			toPos.x += -0.2f;
			toPos.y += 0.05f;
			Vector2 canvasPos = Vector2.Scale(toPos, MenuManager.instance.GetTopmostState().canvas.GetComponent<RectTransform>().rect.size);
			var rectTo = new Rect(canvasPos, SingletonScriptableObject<CardUISize>.Instance.innerRect.size * scale);
			rectTo.center = rectTo.position;

			CardPopupUtility.ShowSimpleCardPopup(MenuManager.instance.GetTopmostState(), card, rectFromState, rectTo, true, true,
				"DF_TAP_TO_CONTINUE");
		}

		private bool IsPopupReady()
		{
			if (MenuManager.instance.isBusy)
			{
				return false;
			}

			return MenuManager.instance.GetTopmostState() is BattleMenuState;
		}
	}
}
