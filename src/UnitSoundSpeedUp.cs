/*
 * An asset, created from the DragonFire asset menu, that holds a single speed-up curve, with a
 * tooltip that marks its area bounds.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [CreateAssetMenu(menuName = "DragonFire/" + "UnitSoundSpeedUp", fileName = "UnitSoundSpeedUp")]
    public class UnitSoundSpeedUp : SingletonScriptableObject<UnitSoundSpeedUp>
    {
        [Tooltip("25 left area bound, 50 the center, 75 right area bound")]
        public AnimationCurve speedUpCurve;
    }
}
