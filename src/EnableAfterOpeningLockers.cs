/*
 * Keeps its object hidden until the "LockersToOpenChanged" message has arrived three times, then
 * shows it. The listener stays registered while the object is inactive, so counting continues.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class EnableAfterOpeningLockers : MonoBehaviour
    {
        int lockersToOpen = 3;

        void Awake()
        {
            Messenger.AddListener("LockersToOpenChanged", OnLockerOpened);
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            Messenger.RemoveListener("LockersToOpenChanged", OnLockerOpened);
        }

        void OnLockerOpened()
        {
            lockersToOpen--;
            if(lockersToOpen <= 0)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
