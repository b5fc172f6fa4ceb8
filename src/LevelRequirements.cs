using System;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The cards and sound banks a scroll level needs, as written to its "_Requirements" asset.
	/// </summary>
	[Serializable]
	public class LevelRequirements
	{
		public int[] requiredCards;
		public CardRequirementInfo[] requiredCardsInfo;
		public SoundNameAndBank[] requiredSoundBanks;
	}
}
