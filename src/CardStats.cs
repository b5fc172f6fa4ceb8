/*
 * A name-keyed collection of a card's CardStat objects, with queries over change and visibility.
 * Update delegates recalculation to the card's config variables, passing this collection to be
 * refreshed in place.
 */
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire
{
	public class CardStats : Dictionary<string, CardStat>
	{
		public CardStats() : base()
		{
		}
		
		public bool hasChangedStats()
		{
			foreach (var kvp in this)
			{
				if (kvp.Value.HasChanged)
					return true;
			}
			
			return false;
		}
		
		public bool hasVisibleStats()
		{
			var numVisibleStats = 0;
			
			foreach (var value in this)
			{
				var cardStat = value.Value;
				
				// Stats listed as basic are excluded, so only visible extra stats make this true.
				var isBasic = CardStatConfigs.BasicStats.Contains(cardStat.config.name);
				
				if (!isBasic && cardStat.config.visible)
					numVisibleStats++;
			}
			
			return numVisibleStats > 0;
		}
		
		public void Update(Card card)
		{
			card.config.variables.UpdateUpgradeStats(card, this);
		}
		
		public CardStat GetEffectStat(Card card, PrivoTro.DragonFire.TechTreeSystem.TechSlotEffect effect)
		{
			var statName = effect.effectName;
			var upgradeStatName = "";
			
			// The effect name may be a config key whose config carries a different stat name;
			// otherwise the effect name is used directly.
			CardStatConfig config;
			if(card.config.variables.configs.TryGetValue(statName, out config))
			{
				upgradeStatName = config.name;
			}
			else
			{
				upgradeStatName = statName;
			}
			
			CardStat upgradeStat;
			// When no stat has that name, the result is null.
			TryGetValue(upgradeStatName, out upgradeStat);
			
			return upgradeStat;
		}
	}
}
