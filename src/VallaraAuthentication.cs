/*
 * Stores an authentication ticket with the Unity Time.time second at which it was set, and
 * compares its age with two limits: over 4800 seconds it counts as expired, over 6000 as due for
 * renewal.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class VallaraAuthentication
	{
		private const uint VALIDITY_DURATION = 4800;
		private const uint RENEWAL_DURATION = 6000;

		[SerializeField]
		private string authenticationTicket;
		[SerializeField]
		private uint ticketTimeStamp;

        public VallaraAuthentication()
        {
        }

        public void SetAuthenticationTicket(string ticket)
		{
			authenticationTicket = ticket;
			ticketTimeStamp = (uint)Time.time;
		}

		public string GetAuthenticationTicket()
		{
			return authenticationTicket;
		}

		public uint GetTicketAge()
		{
			// Ages are whole seconds. For example, a ticket stamped at 100 has age 4801 at time
			// 4901, so it is expired.
			return (uint)Time.time - ticketTimeStamp;
		}

		public void InvalidateTicket()
		{
			ticketTimeStamp = 0;
			authenticationTicket = string.Empty;
		}

		public bool IsExpired()
		{
			return GetTicketAge() > VALIDITY_DURATION;
		}

		public bool HasToRenew()
		{
			return GetTicketAge() > RENEWAL_DURATION;
		}
	}
}
