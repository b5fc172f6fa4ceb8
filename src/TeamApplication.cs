namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A request of one profile to join one team, with the plea sent along.
	/// </summary>
	public class TeamApplication
	{
		public OnlineProfile profile;
		public string plea;
		public int clanId;

		public TeamApplication(string profileId, string plea, int clanId)
		{
			profile = new OnlineProfile();
			profile.profileId = profileId;
			this.plea = plea;
			this.clanId = clanId;
		}
	}
}
