/*
 * Renders a thread's received messages in time order using a reusable pool of group objects. Awake
 * collects the groups already under container. Init instantiates more when there are fewer groups
 * than messages and hides the extras. It then fills groups in order and scrolls the container back
 * to the top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class PhoneUIMessageGroupList : MonoBehaviour
    {
        public PhoneUIMessageGroup messagePrefab;

        public RectTransform container;

        private void Awake()
        {
            container.GetComponentsInChildren( phoneUIMessageGroup );
        }

        private List<PhoneUIMessageGroup> phoneUIMessageGroup = new List<PhoneUIMessageGroup>();

        public void Init(IngameMessageThread inGameMessageThread)
        {
            // Null and not-yet-received messages are dropped; the query is lazy and is evaluated
            // again by Count and by the foreach.
            var messages = inGameMessageThread.messages.Where( s => s != null && s.received ).OrderBy( m => m.time );
            var messageCount = messages.Count();
            // Example: with 3 pooled groups and 5 messages, 2 are instantiated; with 5 pooled and
            // 2 messages, indices 2 to 4 are hidden below.
            for( int i = phoneUIMessageGroup.Count ; i < messageCount ; i++ )
            {
                var newPhoneUIMessageGroup = Instantiate( messagePrefab );
                newPhoneUIMessageGroup.transform.SetParent( container, false );
                phoneUIMessageGroup.Add( newPhoneUIMessageGroup );
            }

            for( int i = messageCount ; i < phoneUIMessageGroup.Count ; i++ )
            {
                var inGameMessageThreadObj = phoneUIMessageGroup[ i ];
                inGameMessageThreadObj.gameObject.SetActive( false );
            }

            int count = 0;
            foreach( var message in messages )
            {
                var inGameMessageThreadObj = phoneUIMessageGroup[ count ];
                inGameMessageThreadObj.gameObject.SetActive( true );
                inGameMessageThreadObj.Init( inGameMessageThread, message );

                count++;
            }
            
			
            // Resets only the vertical position to 0 so each opened thread starts at its
            // beginning, keeping the horizontal offset.
            container.anchoredPosition = new Vector2( container.anchoredPosition.x, 0f);
        }
    }
}
