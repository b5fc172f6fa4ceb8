/*
 * When clicked, pushes the scene named by sceneName as a child of the phone menu state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    [RequireComponent( typeof( Button ) )]
    public class PhoneUIAppOpenScene : PhoneUIAppButton
    {
        public string sceneName;

        protected override void OnClick()
        {
            phoneUIMenuState.PushChild( sceneName );
        }
    }
}
