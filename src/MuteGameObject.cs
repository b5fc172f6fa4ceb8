/*
 * While it exists, adds a sound filter that passes only events posted on its own game object and
 * rejects all others, including positional ones checked with a null object.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class MuteGameObject : MonoBehaviour
    {
        void Awake()
        {
            DragonFireSound.soundFilterer += Filter;
        }

        void OnDestroy()
        {
            DragonFireSound.soundFilterer -= Filter;
        }

        private bool Filter(string eventName, GameObject gameObject)
        {
            if(gameObject == this.gameObject)
            {
                return true;
            }
            return false;
        }
    }
}
