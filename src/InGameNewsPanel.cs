/*
 * Holds a reference to a Transform exposed as this panel's container.
 */
using UnityEngine;

namespace PrivoTro.DragonFire {
    public class InGameNewsPanel : MonoBehaviour {
        public Transform container;
    }
}
