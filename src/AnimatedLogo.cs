/*
 * Records when the logo animation finishes: an animation event calls LogoAnimationEnd, which sets
 * a static flag and broadcasts the LogoAnimationEnd message.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class AnimatedLogo : MonoBehaviour
    {
        // set from animation events 
        public static bool animationDone { get; private set; }

        void Start()
        {
            // The flag is static, so each new logo's Start clears it before its animation can set
            // it again.
            animationDone = false;
        }

        public void LogoAnimationEnd()
        {
            animationDone = true;
            Messenger.Broadcast("LogoAnimationEnd");
        }
    }
}
