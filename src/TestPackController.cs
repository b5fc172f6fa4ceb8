/*
 * Plays the spine card reveal animation on start. It reads the reveal animation's length and hands
 * the real cards to the bone controller. A coroutine then swaps in the cards partway through the
 * animation and feeds them progress until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [RequireComponent(typeof(CardPackBoneController))]
    public class TestPackController : MonoBehaviour
    {
        public SkeletonAnimation skeletonAnimation;
        public CardFlipController[] realCards;

        /// <summary>
        /// Maps each pack animation step to its spine animation name; only the reveal entry is used
        /// here.
        /// </summary>
        private static readonly Dictionary<PackOpeningController.Animation, string> animations = new Dictionary<PackOpeningController.Animation, string>()
        {
            { PackOpeningController.Animation.Show, "Part1" },
            { PackOpeningController.Animation.Open, "Part2" },
            { PackOpeningController.Animation.Move, "Part3" },
            { PackOpeningController.Animation.RevealCards, "Part4" }
        };

        private Coroutine coroutine;

        private float revealAnimationDutation;
        private float currentLerpTime;

        private CardPackBoneController boneController;

        private void Start()
        {
            revealAnimationDutation = skeletonAnimation.Skeleton.Data.FindAnimation(animations[PackOpeningController.Animation.RevealCards]).Duration;
            boneController = GetComponent<CardPackBoneController>();
            boneController.Init(realCards);

            Animate();
        }

        [ContextMenu("Animate")]
        public void Animate()
        {
            boneController.Reset();
            ChangeAnimation(animations[PackOpeningController.Animation.RevealCards]);
            // Stopping the running coroutine lets Animate run again from the context menu without
            // two copies updating the cards.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            coroutine = StartCoroutine(MoveCardsToSwiper());
        }

        private IEnumerator MoveCardsToSwiper()
        {
            // The reveal is split by replaceSpinePercentage: with a 2 s animation and 0.6, the
            // cards are swapped after 1.2 s and then updated for 0.8 s.
            float firstPartDuration = revealAnimationDutation * boneController.replaceSpinePercentage;
            float secondPartDuration = revealAnimationDutation - firstPartDuration;
            yield return new WaitForSeconds(firstPartDuration);
            boneController.ReplaceSpineCards();

            currentLerpTime = 0f;

            while (currentLerpTime < secondPartDuration)
            {
                // The divisor equals secondPartDuration, so prog runs from 0 toward 1 over the
                // second part.
                float prog = currentLerpTime / (revealAnimationDutation * (1f - boneController.replaceSpinePercentage));
                boneController.UpdateCards(prog);

                yield return null;
                currentLerpTime += Time.deltaTime;
            }
            boneController.Reset();
        }

        private void ChangeAnimation(string animName, float playTime = 0)
        {
            skeletonAnimation.AnimationName = animName;
            skeletonAnimation.Reset();
            // Setting track 0's time lets the animation start partway through; the default of 0
            // plays it from the start.
            skeletonAnimation.state.GetCurrent(0).Time = playTime;
        }
    }
}
