using System;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A card a level needs loaded; notRequired cards appear only later, so the level can start
	/// before their assets arrive.
	/// </summary>
	[Serializable]
	public struct CardRequirementInfo
	{
		public int cardId;
		public bool isBoss;
		public bool notRequired;
	}
}
