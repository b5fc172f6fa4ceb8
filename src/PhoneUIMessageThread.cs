using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// List entry summarising a thread by its latest received message.
    /// </summary>
    public class PhoneUIMessageThread : MonoBehaviour
    {
        private IngameMessageThread inGameMessageThread;

        public DragonFireText threadName;
        public DragonFireText dateText;
        public DragonFireText messageText;

        public Image actorIcon;
        public Image alertIcon;
	    
	    public void Init( IngameMessageThread inGameMessageThread )
	    {
		    // A null thread or one with no received messages hides the entry and leaves its
		    // previous content in place.
		    if( inGameMessageThread == null )
		    {
			    gameObject.SetActive( false );
			    return;
		    }

		    var messages = inGameMessageThread.messages.Where( message => message.received );
		    var messagesAttached = messages.FirstOrDefault() != null;

		    if( messagesAttached == false )
		    {
			    gameObject.SetActive( false );
			    return;
		    }

		    // The latest received message supplies the preview text, the time, the unread marker
		    // and the avatar.
		    var lastMessages = messages.OrderBy( message => message.time ).Last();

		    DateTime dateTime = lastMessages.time;
		    if( dateTime.Date == DateTime.Today )
		    {
			    // Messages from today show only the time of day.
			    dateText.Text = string.Format( "{0:HH:mm:ss}" , dateTime );
		    }
		    else if( dateTime.AddDays( 1 ) == DateTime.Today )
		    {
			    dateText.Text = "Yesterday";
		    }
		    else
		    {
			    // Older messages use the current culture's short date.
			    dateText.Text = string.Format( "{0:d}" , dateTime );
		    }

		    threadName.Text = inGameMessageThread.threadTitle;
		    // The marker reflects only whether the latest message has been read.
		    alertIcon.enabled = !lastMessages.hasBeenRead;
		    messageText.Text = lastMessages.message;
		    this.inGameMessageThread = inGameMessageThread;

		    if (string.IsNullOrEmpty(lastMessages.actorId) == false)
		    {
			    Sprite actorSprite = PhoneUIMessageAvatars.Instance[lastMessages.actorId];
			    actorIcon.sprite = actorSprite;
		    }
		    else
		    {
			    Debug.LogError( "Missing actorId" );
		    }
	    }

        public void OnPointerClick(PointerEventData eventData)
        {
            Select();
        }

        public void Select()
        {
            // Does nothing until Init has accepted a thread.
            if( inGameMessageThread != null )
            {
                Messenger<IngameMessageThread>.Broadcast("PhoneUIOpenMessageThread", inGameMessageThread);
            }
        }
    }
}
