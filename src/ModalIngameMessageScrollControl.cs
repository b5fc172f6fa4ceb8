/*
 * Animates a modal message list so its visible container grows to fit new content and stays
 * scrolled to the newest entry. Each frame the container height eases toward the content height
 * plus padding, capped at the height the container had on Awake. The scroll position is pulled
 * toward the bottom at the same time. Once HideModalIngamePopup has been broadcast and growth has
 * settled, manual vertical scrolling is enabled and the automatic updates stop for good.
 */
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    [RequireComponent(typeof(ScrollRect))]
    public class ModalIngameMessageScrollControl : MonoBehaviour
    {
        public float growSpeed = 20f;
        public float scrollSpeed = 10f;
        public RectTransform sizedContainer;
        public float sizedContainerPadding;

        private ScrollRect scroller;
        private bool autoUpdateScroll;
        private bool enableScrollingAfterFinalLerp;
        private float originalHeight;

        private void Awake()
        {
            scroller = GetComponent<ScrollRect>();
            scroller.vertical = false;

            autoUpdateScroll = true;
            // The starting height is stored as the cap before the container is collapsed to zero.
            originalHeight = sizedContainer.rect.height;
            sizedContainer.SetSize(new Vector2(sizedContainer.rect.width, 0.0f));
        }

        private void OnEnable()
        {
            Messenger.AddListener("HideModalIngamePopup", EnableScrolling);    
        }

        private void OnDisable()
        {
            Messenger.RemoveListener("HideModalIngamePopup", EnableScrolling);
        }

        private void EnableScrolling()
        {
            enableScrollingAfterFinalLerp = true;
        }

        private void Update()
        {
            if (autoUpdateScroll && scroller != null)
            {
                float targetSize = scroller.content.rect.height + sizedContainerPadding;
                // The easing factor is growSpeed times the frame time. Example: 20 × 0.016 = 0.32,
                // so from 0 toward 300 the height becomes 96, kept under a 400 cap.
                float currentLerp = Mathf.Lerp(sizedContainer.rect.height, targetSize, growSpeed * Time.unscaledDeltaTime);
                float heightToApply = Mathf.Min(originalHeight, currentLerp);

                // The container only grows; a smaller target is ignored. Each growth step snaps
                // the view to the bottom, where normalized position 0 is.
                if (heightToApply - sizedContainer.rect.height > 0.01f)
                {
                    sizedContainer.SetSize(new Vector2(sizedContainer.rect.width, heightToApply));
                    scroller.verticalNormalizedPosition = 0f;
                }

                if (scroller.verticalNormalizedPosition > 0.01f)
                {
                    scroller.verticalNormalizedPosition = Mathf.Lerp(scroller.verticalNormalizedPosition, 0f, scrollSpeed * Time.unscaledDeltaTime);
                }
                else if (enableScrollingAfterFinalLerp)
                {
                    // Scrolling is handed to the player once the cap is reached or the eased
                    // height is within 0.01 of the target.
                    if ((originalHeight - heightToApply < 0.01f) || (targetSize - currentLerp < 0.01f))
                    {
                        scroller.vertical = true;
                        autoUpdateScroll = false;
                    }
                }
            }
        }
    }
}
