/*
 * Drives the team chat panel. While the teams view is visible, Update asks Teams every ten seconds
 * of real time to refresh chat messages and card requests. The resulting notifications feed
 * ChatUpdated and CardRequestUpdated, which add rows to one shared scroll list. Chat rows are
 * appended by timestamp using lastMessageDate, while request rows are tracked per requester
 * profile so they can be refreshed in place or destroyed. Outgoing messages come from the
 * touch-screen keyboard and are sent once it reports done.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class TeamChat : MonoBehaviour
	{
		/// <summary>
		/// Because lastUpdate starts at zero, the first refresh fires on the first visible frame
		/// after ten seconds since startup.
		/// </summary>
		private const float UpdateInterval = 10f;

        public TeamsView teamsView;
		public ScrollList chatList;
        public InputField debugInputField;
        public GameObject chatButton;
        public GameObject requestCardsButton;
	
		private TouchScreenKeyboard keyboard;
		private bool keyboardOpened;
        private bool debugInputSend;
		
        private float lastUpdate;
        private bool requestsUpdated;
		
        private System.DateTime lastMessageDate;

        /// <summary>
        /// Keyed by requester profileId, so each member has at most one request row; the value is
        /// the row object returned by AddListEntry.
        /// </summary>
        private Dictionary<string, GameObject> activeRequets = new Dictionary<string, GameObject>();
		
        void Start()
		{
            Messenger.AddListener(string.Empty, ChatUpdated);
			Messenger.AddListener("OnTeamItemRequestsUpdated", CardRequestUpdated);
            debugInputField.gameObject.SetActive(false);
		}

		void OnDestroy()
		{
			Messenger.RemoveListener(string.Empty, ChatUpdated);
			Messenger.RemoveListener("OnTeamItemRequestsUpdated", CardRequestUpdated);
		}
		
		public void ChatUpdated()
		{
			var messages = Teams.Instance.chat.GetMessages();
			// Nothing is added while the view is hidden; those messages are appended on a later
			// visible call, because the list compares against lastMessageDate.
			if(messages.Count == 0 || !teamsView.visible)
				return;
			
			if(chatList.Count == 0) {
				// An empty list is filled in one pass, and the last element's time is taken as the
				// newest message seen.
				chatList.PopulateListEntries(messages.ConvertAll(x => (object)x));

				lastMessageDate = messages[messages.Count - 1].time;
			}
			else {
				foreach(var message in messages) {
					// Only messages newer than the remembered point are appended (all of them while none
					// is remembered, when card requests filled the list first); the point moves to each
					// message appended, so later loop items compare against that.
					if(lastMessageDate < message.time)
					{
						chatList.AddListEntry(message);
						lastMessageDate = message.time;
					}
				}
			}
		}

		public void CardRequestUpdated()
		{
            // Check that all the messages are there properly
            
            var removalList = new List<string>();
            // The player's own requests and the members' in one copy; the lists themselves stay
            // as the server gave them.
            var itemDonations = new List<TeamItemRequest>(Teams.Instance.items.localItemRequests);
            itemDonations.AddRange(Teams.Instance.items.memberItemRequests);

            // Check active messages if they have updated or are removed
            foreach (var activeMessage in activeRequets)
            {
                // A row survives if any current request has the same requester profileId.
                // Otherwise its GameObject is destroyed and its key is queued for removal.
                bool found = false;
                foreach (var itemRequest in itemDonations)
                {
                    if (itemRequest.target.profileId == activeMessage.Key)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    removalList.Add(activeMessage.Key);
                    Destroy(activeMessage.Value);
                }
            }

            // Keys are removed after the loop because a Dictionary cannot be changed while it is
            // being enumerated.
            foreach (var removal in removalList)
            {
                activeRequets.Remove(removal);
            }

            foreach (var itemDonation in itemDonations)
            {
                // Existing rows are re-initialised with the latest data. If one profile has two
                // requests in the same update, the second overwrites the first's display instead
                // of adding a row.
                if (activeRequets.ContainsKey(itemDonation.target.profileId))
                {
                    var updatedItemDonation = activeRequets[itemDonation.target.profileId].GetComponentInChildren<DonateMessage>();
                    if (updatedItemDonation != null)
                        updatedItemDonation.Init(itemDonation);
                }
                else
                {
                    activeRequets.Add(itemDonation.target.profileId, chatList.AddListEntry(itemDonation));
                }
            }
            // Marks that request data has arrived at least once; DonateCardsButton does nothing
            // until then.
            requestsUpdated = true;
		}

		void Update()
		{
            if (teamsView.visible && (lastUpdate + UpdateInterval) < Time.realtimeSinceStartup)
            {
                lastUpdate = Time.realtimeSinceStartup;
                Teams.Instance.chat.UpdateMessages();
                Teams.Instance.items.UpdateRequests();
            }
            
			// keyboardOpened is cleared after sending, so a keyboard that stays in the done state
			// is not sent a second time.
			if((keyboard != null && keyboardOpened && keyboard.done) || debugInputSend)
			{
				SendChatMessage();
				keyboardOpened = false;
                debugInputSend = false;
			}
		}
		
		public void WriteChatMessageButton()
		{
			// On platforms without a touch keyboard the button does nothing.
			if(TouchScreenKeyboard.isSupported)
			{
				keyboardOpened = true;	
				keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
			}
		}

        public void DonateCardsButton()
        {
            if (requestsUpdated)
            {
                var state = MenuManager.instance.GetTopmostState();
                // The popup is pushed only if it is not already the topmost state, so repeated
                // presses do not stack copies.
                if (state != null && state.sceneName != "RequestCardsPopup")
                {
                    state.PushChild("RequestCardsPopup", null, false);
                }
            }
        }
		
		private void SendChatMessage()
		{
			if(keyboard != null)
			{
				Teams.Instance.chat.CreateMessage(keyboard.text);
				keyboard.text = null;
			}
		}
	}
}
