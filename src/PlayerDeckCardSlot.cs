/*
 * Deck slot that shows an empty-slot image when it holds no card and parents its card UI under a
 * container object. It is shown or hidden by switching only that container.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class PlayerDeckCardSlot : CardSlot
    {
        protected override Transform containerParent
        {
            get
            {
                return container.transform;
            }
        }

        public string currentTheme
        {
            get
            {
                return card.config.theme;
            }
        }

        public Image emptySlotImage;
        public WiggleAnimationController wiggleController;

        public GameObject container;
        
        public override void SetCardUI(Card card, CardConfig config)
        {
            base.SetCardUI(card, config);
            // After the base class assigns the card, UpdateSlot brings the empty image into line.
            UpdateSlot();
        }

        public override void UpdateSlot()
        {
            emptySlotImage.enabled = isEmpty;
            // When the slot is empty and card UI exists, that UI is only hidden and the base
            // update is skipped; otherwise the base refresh runs.
            if (isEmpty && cardUI != null)
                cardUI.gameObject.SetActive(!isEmpty);
            else
                base.UpdateSlot();
        }

        public override void Activate(bool on)
        {
            // Toggles only the container; this object itself stays active.
            container.SetActive(on);
        }
    }
}
