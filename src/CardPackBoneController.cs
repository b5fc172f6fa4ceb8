/*
 * Moves cards between a Spine pack-opening animation and the UI cards. Awake gathers the child
 * bones under two root bones, and Init hides the override bones that have no matching card.
 * ReplaceSpineCards clones each card's background at its follow bone, records start and target
 * scales, and collapses every override bone. UpdateCards(prog) then blends each clone from its
 * bone's pose to the real card's pose, and Reset restores the bone modes and destroys the clones.
 * Init must run before ReplaceSpineCards and UpdateCards, and Reset undoes ReplaceSpineCards.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class CardPackBoneController : MonoBehaviour
	{
		public SkeletonUtilityBone allCardsBoneFollow;
		public SkeletonUtilityBone allCardsBoneOverride;

		public AnimationCurve scaleLerpCurve;
		public AnimationCurve positionLerpCurve; 
		public float replaceSpinePercentage;

		private CardFlipController[] realCards;
		private SkeletonUtilityBone[] cardBonesFollow;
		private SkeletonUtilityBone[] cardBonesOverride;
		/// <summary>
		/// These three lists run in parallel: entry i belongs to realCards[i] and
		/// cardBonesFollow[i].
		/// </summary>
		private List<GameObject> spineCardReplacements = new List<GameObject>();
		private List<Vector3> spineCardOrigScale = new List<Vector3>();
		private List<Vector3> spineCardTargetScale = new List<Vector3>();

		private void Awake()
		{
			// GetComponentsInChildren also returns the root's own bone, so it is filtered out to
			// leave only per-card bones.
			cardBonesFollow =
				allCardsBoneFollow.GetComponentsInChildren<SkeletonUtilityBone>()
					.Filter(bone => bone != allCardsBoneFollow)
					.ToArray();
			cardBonesOverride =
				allCardsBoneOverride.GetComponentsInChildren<SkeletonUtilityBone>()
					.Filter(bone => bone != allCardsBoneOverride)
					.ToArray();
		}

		public void Init(CardFlipController[] realCards)
		{
			this.realCards = realCards;

			// With 3 real cards and 5 override bones, bones 3 and 4 are scaled to zero so the
			// unused spine cards vanish.
			for (int i = this.realCards.Length; i < cardBonesOverride.Length; i++)
			{
				SkeletonUtilityBone bone = cardBonesOverride[i];

				bone.mode = SkeletonUtilityBone.Mode.Override;
				bone.scale = true;
				bone.transform.localScale = Vector3.zero;
			}
		}

		public void ReplaceSpineCards()
		{
			for (int i = 0; i < cardBonesFollow.Length; i++)
			{
				SkeletonUtilityBone bone = cardBonesFollow[i];
				//For cards which have a regular UI representation, replace the spine 'card back' with a transparent gameObject copy.
				//This way the props (shadow and symbol) follow the bones, while the card bg overlay doesn't.
				if (i < realCards.Length)
				{
					GameObject spineCard = Instantiate(realCards[i].background);

					spineCard.transform.SetParent(transform, false);
					spineCard.transform.position = bone.transform.position;
					// The start scale matches the spine card's bone size; the target scale matches
					// the real card's parent, which the swipe zoom scales.
					var origScale = Vector3.Scale(spineCard.transform.localScale,bone.transform.localScale);
					var targetScale = Vector3.Scale(spineCard.transform.localScale, realCards[i].transform.parent.localScale);
					spineCard.transform.localScale = origScale;

					// First sibling renders behind the rest of this controller's children.
					spineCard.transform.SetAsFirstSibling();
				
					spineCardReplacements.Add(spineCard);
					spineCardOrigScale.Add(spineCard.transform.localScale);
					spineCardTargetScale.Add(targetScale);
				}		
			}

			for (int i = 0; i < cardBonesOverride.Length; i++)
			{
				SkeletonUtilityBone bone = cardBonesOverride[i];

				//No position update as that would cause issues while tween is happening.
				bone.mode = SkeletonUtilityBone.Mode.Override;
				bone.scale = true;
				bone.transform.localScale = Vector3.zero;
			}

			//Update the cards once
			UpdateCards(0);
		}

		public void UpdateCards(float prog)
		{
			// Both values are clamped to 0..1. Rotation and scale follow the scale curve and
			// position follows the position curve, so at 1 a clone has identity rotation, target
			// scale and the real card's position.
			float lerpScaleVal = Mathf.Clamp01(scaleLerpCurve.Evaluate(prog));
			float lerpPosVal = Mathf.Clamp01(positionLerpCurve.Evaluate(prog));

			for (int i = 0; i < spineCardReplacements.Count; i++)
			{
				// The clone index also indexes realCards and cardBonesFollow, which holds because
				// clones were only made where both exist.
				CardFlipController card = realCards[i];
				SkeletonUtilityBone bone = cardBonesFollow[i];
				var spineCard = spineCardReplacements[i];

			    spineCard.transform.localRotation = Quaternion.Lerp(bone.transform.localRotation, Quaternion.identity,
					lerpScaleVal);
				spineCard.transform.localScale = Vector3.Lerp(spineCardOrigScale[i], spineCardTargetScale[i], lerpScaleVal);
				spineCard.transform.position = Vector3.Lerp(bone.transform.position,
					card.background.transform.position, lerpPosVal);
			}
		}

		/// <summary>
		/// Follow bones get Follow mode with all channels on, and override bones keep Override mode
		/// with every channel off.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < cardBonesFollow.Length; i++)
			{
				SkeletonUtilityBone bone = cardBonesFollow[i];

				bone.mode = SkeletonUtilityBone.Mode.Follow;
				bone.position = true;
				bone.scale = true;
				bone.rotation = true;
			}

			for (int i = 0; i < cardBonesOverride.Length; i++)
			{
				SkeletonUtilityBone bone = cardBonesOverride[i];

				bone.mode = SkeletonUtilityBone.Mode.Override;
				bone.position = false;
				bone.scale = false;
				bone.rotation = false;
			}

			for (int i = 0; i < spineCardReplacements.Count; i++)
			{
				if (spineCardReplacements[i] != null)
				{
					Destroy(spineCardReplacements[i].gameObject);
				}
			}
			
			// Emptying the lists lets the next ReplaceSpineCards build its indices from 0 again.
			spineCardReplacements.Clear();
			spineCardOrigScale.Clear();
			spineCardTargetScale.Clear();
		}
	}
}
