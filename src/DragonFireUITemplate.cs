/*
 * Components placed on template prefabs that hold references to their Image, Button, Toggle and
 * DragonFireText children. The matching DragonFireUIItem subclass finds them with one GetComponent
 * call on the spawned instance. The items null-check these fields before writing to them, so a
 * template may leave any of them unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
    /// <summary>
    /// Empty base type that DragonFireUIItem.referenceTemplate is typed against.
    /// </summary>
    public class DragonFireUITemplate : MonoBehaviour {
    }

    public class DragonFireBannerTemplate : DragonFireUITemplate {
        public Image backgroundImage;
        public DragonFireText text;
    }

    public class DragonFireButtonTemplate : DragonFireUITemplate {
        public Button button;
        public Image image;
        public Image iconImage;
        public DragonFireText text;
        public DragonFireText text2;
    }

    public class DragonFirePopupTemplate : DragonFireUITemplate {
        public DragonFireText title;
        public Image image;
        public DragonFireText description;
        public Button closeButton;
    }

    public class DragonFireProgressBarTemplate : DragonFireUITemplate {
        public Image backgroundImage;
        public Image progressImage;
        public Image borderImage;
        public DragonFireText text;
    }

    public class DragonFireTitleTemplate : DragonFireUITemplate {
        public DragonFireText text;
    }

    public class DragonFireToggleButtonTemplate : DragonFireUITemplate {
        public Toggle toggle;
        public DragonFireText text;
        public Image backgroundImage;
        public Image checkmarkImage;
    }
}
