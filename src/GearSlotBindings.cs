/*
 * Inspector data that links each gear slot type to a Spine skeleton slot and attachment name, in
 * separate arrays for the up, down, left and right facings of skeletonAnimation.
 */
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire {

    public class GearSlotBindings : MonoBehaviour {

        [System.Serializable]
        public class GearSlotInfo {
            public GearDataAsset.GearSlot slotType;
            [SpineSlot("", "skeletonAnimation", false)]
            public string spineSlot;
            [SpineAttachment(false, false, true, "", "skeletonAnimation")]
            public string attachment;

        }

        public SkeletonAnimation skeletonAnimation;

        public GearSlotInfo[] slotsUp;
        public GearSlotInfo[] slotsDown;
        public GearSlotInfo[] slotsLeft;
        public GearSlotInfo[] slotsRight;

    }
}
