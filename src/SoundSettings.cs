/*
 * An asset, created from the DragonFire asset menu, that holds two sound curves and a
 * UIListenerDistance that defaults to 80.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    [CreateAssetMenu(menuName = "DragonFire/" + "SoundSettings", fileName = "SoundSettings")]
    public class SoundSettings : SingletonScriptableObject<SoundSettings>
    {
        [Tooltip("25 left area bound, 50 the center, 75 right area bound")]
        public AnimationCurve unitVolumeOnField;

        public AnimationCurve unitSpeedUpCurve;

        public float UIListenerDistance = 80;
    }
}
