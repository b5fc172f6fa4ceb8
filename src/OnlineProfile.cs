/*
 * Plain record of a player profile: id, display name, source platform and how far name resolution
 * has got.
 */
using System;

namespace PrivoTro.DragonFire
{
	public class OnlineProfile
	{
		public enum Status
		{
			NotResolved,
			Resolving,
			Resolved,
			Failed
		}
				
		public enum Type
		{
			UPlay,
			GameCenter,
			GooglePlay,
			Facebook
		}
				
		public	string	profileId;
		public	string	name;
		public	Type	profileType;
		public	Status	status;
	}
}
