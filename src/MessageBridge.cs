using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// For Daedalus UI, as buttons like Okay from Yes/NoPopup are not able to get access to messages
    /// </summary>
    public class MessageBridge : MonoBehaviour
    {
        /// <summary>
        /// Lets an inspector button event send a message with no arguments.
        /// </summary>
        public void Broadcast(string message)
        {
            Messenger.Broadcast(message);
        }
    }
}
