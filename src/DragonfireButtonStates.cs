/*
 * Holds four inspector references to DragonFireButton items, one per named button state, and has
 * no behaviour.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
    public class DragonfireButtonStates : MonoBehaviour {
        public DragonFireButton PositiveButtonState;
        public DragonFireButton NeutralButtonState;
        public DragonFireButton NeutralButtonWithIconState;
        public DragonFireButton NegativeButtonState;
    }
}
