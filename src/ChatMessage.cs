/*
 * Shows a chat message's sender, short time and text, and keeps retrying the sender name while it
 * is empty.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	public class ChatMessage : MonoBehaviour
	{
		public DragonFireText playerName;
		public DragonFireText dateText;
		public DragonFireText message;

        private TeamMember member;
        private uint previousTick;

		public void Init(TeamChatMessage message)
		{
            member = message.from;
			// A null or empty name becomes an empty string, which Update then keeps trying to
			// replace.
			playerName.Text = !string.IsNullOrEmpty(message.from.name) ? message.from.name : string.Empty;
			dateText.Text = message.time.ToShortTimeString();
			this.message.Text = message.message;
		}

        void Update()
        {
            if (string.IsNullOrEmpty(playerName.Text))
            {
                // The cast to uint lets the retry run at most once per whole second of fixed time,
                // copying member.name whenever the shown name is empty.
                var currentTick = (uint)Time.fixedTime;
                if (currentTick != previousTick)
                {
                    playerName.Text = member.name;
                    previousTick = currentTick;
                }
            }
        }
	}
}
