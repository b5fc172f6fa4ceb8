/*
 * Shows one message in either the left or the right slot, chosen by IsLeftSide. It hides the other
 * slot and initializes only the visible one with the message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class PhoneUIMessageGroup : MonoBehaviour
    {
        public PhoneUIMessageSingle leftMessage;
        public PhoneUIMessageSingle rightMessage;

        public void Init(IngameMessageThread messageThread, IngameMessage message)
        {
            if( message.IsLeftSide() )
            {
                leftMessage.gameObject.SetActive( true );
                rightMessage.gameObject.SetActive( false );
                leftMessage.Init( message );
            }
            else
            {
                leftMessage.gameObject.SetActive( false );
                rightMessage.gameObject.SetActive( true );
                rightMessage.Init( message );
            }
            
        }
    }
}
