/*
 * Points the inherited canvasGroup, rt and root fields at the slot's cardContainer, which needs a
 * CanvasGroup and a CardUpgradeSlot on this object.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class HideCardUpgradeSlotIfInvisible : AutoHideIfInvisible
    {
        CardUpgradeSlot cardSlot;

        protected override void Start()
        {
            cardSlot = GetComponent<CardUpgradeSlot>();
            canvasGroup = cardSlot.cardContainer.GetComponent<CanvasGroup>();
            rt = cardSlot.cardContainer.GetComponent<RectTransform>();
            root = rt.RootCanvas();
        }

    }
}
