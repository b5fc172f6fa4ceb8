/*
 * Activate posts soundEvent on this object after delay seconds. Invoke finds PlaySoundInternal by
 * its name, so renaming it breaks the call.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PlaySoundWithDelay : MonoBehaviour
    {
        public string soundEvent;
        public float delay = 2f;

        public void Activate()
        {
            Invoke("PlaySoundInternal", delay);
        }

        void PlaySoundInternal()
        {
            DragonFireSound.PostEvent(soundEvent, gameObject);
        }
    }
}
