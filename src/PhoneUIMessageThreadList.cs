/*
 * Lists the player's message threads, ordered so the thread with the latest received message comes
 * first. It reuses a pool of thread objects in the same way as the message group list. The list is
 * rebuilt on Init and whenever the "OnIngameMessageDisplayed" event fires. The listener for that
 * event is added in Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class PhoneUIMessageThreadList : MonoBehaviour
    {
        public PhoneUIMessageThread messageThreadPrefab;

        public RectTransform container;

        private void Awake()
        {
            Messenger<IngameMessage>.AddListener("OnIngameMessageDisplayed", OnDisplayIngameMessage);

            container.GetComponentsInChildren( phoneUIMessageGroup );

        }

		public void OnDestroy()
        {
            Messenger<IngameMessage>.RemoveListener("OnIngameMessageDisplayed", OnDisplayIngameMessage);
        }
		
        private void OnDisplayIngameMessage(IngameMessage arg1)
        {
            Populate();
        }

        private List<PhoneUIMessageThread> phoneUIMessageGroup = new List<PhoneUIMessageThread>();

        public void Init()
        {
            Populate();
        }

        void Populate()
        {
            var threads = ClientMetaGame.MetaPlayer.ingameMessages.messageThreads;
            // Threads with a null value are skipped. Each thread's sort key is the time of its
            // newest received message; a thread with no received message uses the default value of
            // the time type.
            var enumerable = threads.Where(entry => entry.Value != null).OrderByDescending(entry => entry.Value.messages.Where(message => message.received ).OrderByDescending( message => message.time ).Select( s => s.time ).FirstOrDefault( ) );
            var inGameMessageCount = enumerable.Count();
            // The pool grows to match the thread count, and the extra pooled objects are hidden
            // below.
            for( int i = phoneUIMessageGroup.Count ; i < inGameMessageCount ; i++ )
            {
                var newPhoneUIMessageGroup = Instantiate( messageThreadPrefab );
                newPhoneUIMessageGroup.transform.SetParent( container, false );
                phoneUIMessageGroup.Add( newPhoneUIMessageGroup );
            }

            for( int i = inGameMessageCount ; i < phoneUIMessageGroup.Count ; i++ )
            {
                var inGameMessageThreadObj = phoneUIMessageGroup[ i ];
                inGameMessageThreadObj.gameObject.SetActive( false );
            }

            int count = 0;
            // The query is evaluated again here, so it gives the same threads as the count only if
            // the data did not change in between.
            foreach( var thread in enumerable )
            {
                var inGameMessageThread = thread.Value;

                var inGameMessageThreadObj = phoneUIMessageGroup[ count ];
                inGameMessageThreadObj.gameObject.SetActive( true );
                inGameMessageThreadObj.Init( inGameMessageThread );

                count++;
            }
        }
    }
}
