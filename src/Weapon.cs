/*
 * Parses a weapon and its optional special power from JSON, with a default for each missing value,
 * and supports shallow cloning along the chain GearConfig, Weapon, SpecialPower.
 */
using FullSerializer;
using System.Collections.Generic;

namespace PrivoTro.DragonFire {
  public class Weapon {
    public class SpecialPower
    {

        public enum ActivationType {
          Drag,
          Tap
        }
      public SpecialPower(Dictionary<string, fsData> config) {
        // Defaults are a mana cost of 3, a charged power regeneration of 0.1 wrapped in a
        // RevertablePropertyFloat, and activation by Drag.
        manaCost = JSONUtils.ParseFloat("ManaCost", config, 3);
        chargedPowerRegenRate = new RevertablePropertyFloat(JSONUtils.ParseFloat("ChargedPowerRegen", config, 0.1f));
        activationType = JSONUtils.ParseEnum("Type", config, ActivationType.Drag);

        fsData targetingJson;
        // Without Targeting the field stays null.
        if (config.TryGetValue("Targeting", out targetingJson))
        {
            targeting = new Targeting(targetingJson);
        }
      }

        /// <summary>
        /// Gives the clone its own regeneration rate object, while targeting stays shared.
        /// </summary>
        internal SpecialPower ShallowClone()
        {
            var clone = (SpecialPower) MemberwiseClone();
            clone.chargedPowerRegenRate = chargedPowerRegenRate.ShallowClone();
            return clone;
        }

        public float manaCost;
        public Targeting targeting;
        public RevertablePropertyFloat chargedPowerRegenRate;
        public ActivationType activationType;

    }
        

    public Weapon(Dictionary<string, fsData> config, int weaponId) {
      id = weaponId;
      activationCost = JSONUtils.ParseInt("ActivationCost", config, 1);
      knockbackImpulse = new RandomFloatValue(JSONUtils.ParseString("KnockbackImpulse", config, knockbackImpulse.value.ToString()));
      knockbackAngleDeg = JSONUtils.ParseFloat("KnockbackAngleDeg", config, 45);
      // Damage and knockback are read as strings and passed to the random value types, and damage
      // defaults to "1".
      damage = new RandomIntValue(JSONUtils.ParseString("Damage", config, "1"));
      attackRange = JSONUtils.ParseFloat("AttackRange", config, 2);
      timeInBetweenAttacks = JSONUtils.ParseFloat("TimeInBetweenAttacks", config, 5.0f);
      animationName = JSONUtils.ParseString("AnimationName", config, null);

      if (config.ContainsKey("Projectile")) {
        projectileConfig = new ProjectileConfig(config["Projectile"]);
      }
      else {
        projectileConfig = null;
      }

      // Without SpecialPower the field stays null, which ShallowClone checks before copying.
      if (config.ContainsKey("SpecialPower")) {
        specialPower = new SpecialPower(config["SpecialPower"].AsDictionary);
      }
    }

    public bool hasProjectile
    {
      get
      {
        // A projectile config alone is not enough, since it also needs a non-empty assetId.
        return projectileConfig != null && projectileConfig.assetId != null && projectileConfig.assetId.Length > 0;
      }
    }

    internal Weapon ShallowClone()
    {
        // projectileConfig and any other reference members stay shared with the original, and only
        // the special power is copied.
        Weapon clone = (Weapon)this.MemberwiseClone();
        if (specialPower != null)
        {
            clone.specialPower = specialPower.ShallowClone();
        }
        return clone;
    }

    public int activationCost;
    public ProjectileConfig projectileConfig;
    public RandomFloatValue knockbackImpulse;
    public float knockbackAngleDeg;
    public float timeInBetweenAttacks;
    public float attackRange;
    public RandomIntValue damage;
    public string animationName; // Animation played when attacking
    public int id;
    public SpecialPower specialPower;
  }
}
