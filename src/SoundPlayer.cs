/*
 * Posts the sound event named by the string on this component's own GameObject, passing null for
 * both remaining arguments.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class SoundPlayer : MonoBehaviour
    {
        public void PlaySoundEvent(string soundEvent)
        {
            DragonFireSound.PostEvent(soundEvent, gameObject, null, null);
        }
    }
}
