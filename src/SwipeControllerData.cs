/*
 * Inspector values for a SwipeController's scale and offset curves, easing time and spacing.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class SwipeControllerData : MonoBehaviour
    {
        public AnimationCurve zoomCurve;
        public AnimationCurve offsetCurve;
        public float smoothTime = 1f;
        public float spacing = 2f;
    }
}
