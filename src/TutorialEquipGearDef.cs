/*
 * Looks up the equippable item config for itemId, casts it to GearConfig and makes it the player's
 * only active gear.
 */
using System.Collections.Generic;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
	[System.Serializable]
	public class TutorialEquipGearDef : TutorialDef
	{
		public int itemId = 0;
		
		protected override void ActivateInstantly()
		{
			var item = HeroEquippableItemConfigs.GetEquippableItemConfig((ItemId)itemId);
			var gear = new List<GearConfig>();
			gear.Add((GearConfig)(object)item);
			ClientMetaGame.MetaPlayer.SetActiveGear(gear);
		}
	}
}
