/*
 * Forwards pointer input on a level node to the LevelSlot on its parent object. A click tells
 * MapManager and broadcasts the slot. A press broadcasts a pressed flag and calls the slot's press
 * handler. A release calls its release handler and broadcasts the unpressed flag only when the
 * base class saw no click.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class ClickableNode : PassEventsBehaviour
    {
        private LevelSlot _levelSlot;
        private LevelSlot levelSlot
        {
            get
            {
                // The parent's LevelSlot is fetched once and then cached.
                if (_levelSlot == null)
                {
                    var parent = transform.parent;
                    _levelSlot = parent.gameObject.GetComponent<LevelSlot>();
                }
                return _levelSlot;
            }
        }

        public override void OnClicked()
        {
            base.OnClicked();
            MapManager.Instance.OnLevelSlotClicked(levelSlot);
            Messenger<LevelSlot>.Broadcast("OnLevelNodeClicked", levelSlot);
        }

        public override void OnPointerDown()
        {
            base.OnPointerDown();
            Messenger<LevelSlot, bool>.Broadcast("OnLevelNodePressed", levelSlot, true);
            levelSlot.OnLevelPressed();
        }

        public override void OnPointerUp()
        {
            base.OnPointerUp();
            if (!clicked)
            {
                Messenger<LevelSlot, bool>.Broadcast("OnLevelNodePressed", levelSlot, false);
            }
            levelSlot.OnLevelReleased();
        }
    }
}
