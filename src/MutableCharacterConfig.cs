/*
 * Holds a character's changeable stats, which Reset copies from the readonly base values of a
 * CharacterConfig. The fields stay unset until Reset runs.
 */
using System.Collections.Generic;

namespace PrivoTro.DragonFire {
public class MutableCharacterConfig {
	public RandomIntValue health;
	public RandomIntValue healthLoss;
	public float attackRange { get; set; }
	
	public RandomFloatValue knockbackImpulse;
	
	public float MaxVelocity { get; set; }
	public float timeInBetweenAttacks { get; set; }
	public float ChargedPowerRegenRate { get; set; }
	public RandomIntValue damage;
	
	public float AOERadius;
	public HashSet<string> Tags { get; private set; }

	public void Reset(CharacterConfig config) {
		attackRange = config.baseAttackRange;
		MaxVelocity = config.baseMaxVelocity;
		timeInBetweenAttacks = config.baseTimeInBetweenAttacks;
		ChargedPowerRegenRate = config.baseChargedPowerRegenRate;
		
		// Each min-max range becomes a new random value, so calling Reset again discards any
		// changes made since the last call.
		health = new RandomIntValue(config.baseHealth.min, config.baseHealth.max);
		healthLoss = new RandomIntValue(config.baseHealthLoss.min, config.baseHealthLoss.max);
		damage = new RandomIntValue(config.baseDamage.min, config.baseDamage.max);
		AOERadius = config.baseAOERadius;
		
		knockbackImpulse = new RandomFloatValue(config.baseKnockbackImpulse.min, config.baseKnockbackImpulse.max);
	}
}
}
