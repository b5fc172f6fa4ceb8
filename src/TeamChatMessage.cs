using System;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One line of the team chat. The id orders messages read from a chat bucket; messages read
	/// from the team service keep id 0.
	/// </summary>
	public class TeamChatMessage
	{
		public enum Type
		{
			MemberMessage,
			NewMember,
			MemberRemoved
		}

		public int id;
		public DateTime time;
		public TeamMember from;
		public string message;
		public Type messageType;
	}
}
