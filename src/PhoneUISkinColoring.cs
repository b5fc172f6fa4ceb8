/*
 * Tints the hand image, and the detail image when it is set, with the player's skin color once in
 * Awake; later changes are not applied.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class PhoneUISkinColoring : MonoBehaviour
    {
        public Image hand;
        public Image handDetail;

        void Awake()
        {
            hand.color = ClientMetaGame.MetaPlayer.skinColor;
            if( handDetail != null ) handDetail.color = ClientMetaGame.MetaPlayer.skinColor;
        }
    }
}
