/*
 * Binds one scroll-list row to either a team chat message or a card request, showing the matching
 * child view and hiding the other. Any other data hides both.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class ChatEntry : ScrollListEntry
	{
		public ChatMessage chatMessage;
        public DonateMessage donateMessage;
        public TeamChatMessage message;
        
		public override void Init(object data)
		{
            if(data is TeamChatMessage)
            {
                message = (TeamChatMessage)data;
                // Only member messages show the chat view. NewMember and MemberRemoved rows end up
                // with both views hidden, since their switch cases do nothing.
                chatMessage.gameObject.SetActive(message.messageType == TeamChatMessage.Type.MemberMessage);
                donateMessage.gameObject.SetActive(false);

                switch(message.messageType)
                {
                    case TeamChatMessage.Type.MemberMessage:
                        chatMessage.Init(message);
                        break;
                    case TeamChatMessage.Type.NewMember:
                        break; 
                    case TeamChatMessage.Type.MemberRemoved:
                        break; 
                }
            } 
            else if(data is TeamItemRequest)
            {
                chatMessage.gameObject.SetActive(false);
                donateMessage.gameObject.SetActive(true);
                
                // The request row is filled by DonateMessage.Init, which sets the progress, the
                // card image and the donate button.
                donateMessage.Init((TeamItemRequest)data);
            }
            else
            {
                chatMessage.gameObject.SetActive(false);
                donateMessage.gameObject.SetActive(false);
            }
		}
	}
}
