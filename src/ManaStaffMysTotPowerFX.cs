using UnityEngine;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// The mana staff's lightning. Its battery sits on a bone behind the hero's portrait, so the
    /// lightning beam is moved there by hand once the effect is spawned.
    /// </summary>
    public class ManaStaffMysTotPowerFX : MonoBehaviour
    {
        public Transform lightningBeam;

        public void MoveLightningBeamToBattery(Vector3 batteryPosition)
        {
            Transform beam = lightningBeam != null ? lightningBeam : transform;
            beam.position = batteryPosition;
        }
    }
}
