/*
 * Tech-tree effect that raises one of a card's character stats by an amount computed once, in the
 * constructor, from the card config's base values. The JSON property name picks the stat. A "Per"
 * suffix turns a MaxHealth or Damage bonus from flat points into a percentage of the base. Speed,
 * AttackSpeed, Range, KnockbackPower and ChargedPowerRegenRate are always percentages. ApplyTo
 * adds the precomputed amount to the card, and the display strings show either that amount or the
 * configured value.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire.TechTreeSystem
{
	public class TechSlotPropertyModifier : TechSlotEffect
	{
		public Property property;
		public float propertyValue;

    /// <summary>
    /// Set by CalculateAddedValue during construction and read by addedValue and ApplyTo, so it
    /// reflects the card config passed to the constructor.
    /// </summary>
    private float precomputedFinalValue = 0f;
    /// <summary>
    /// The raw JSON name, kept with any Per suffix; the type, title key and default description key
    /// all depend on it.
    /// </summary>
    private string propertyName;
    private string descriptionKey;
		
		public TechSlotPropertyModifier(TechSlotConfig config, fsData data, CardConfig cardConfig)
      : base (config, data, cardConfig)
		{
      var asDictionary = data.AsDictionary;
      propertyName = JSONUtils.ParseString("property", asDictionary, "None");
      // For "DamagePer" the suffix is removed and "Damage" is parsed into the enum. Enum.Parse
      // throws if the remainder names no Property.
      if (propertyName.EndsWith("Per"))
      {
        this.property = (Property) Enum.Parse(typeof(Property), propertyName.Replace("Per", string.Empty));
      }
      else
      {
        this.property = JSONUtils.ParseEnum("property", asDictionary, Property.None);
      }
      this.propertyValue = JSONUtils.ParseFloat("value", asDictionary);
      this.descriptionKey = JSONUtils.ParseString("CustomDescription", asDictionary, "DF_TECHTREE_STICKER_" + propertyName.ToUpper() + "_DESC");
      CalculateAddedValue(cardConfig);
    }
		
    public override Color color
    {
      get
      {
        switch (property)
        {
          case Property.MaxHealth:
            return this.RedColor;
          case Property.Damage:
          case Property.AttackSpeed:
          case Property.Range:
            return this.YellowColor;
          case Property.Speed:
            return this.GreenColor;
          case Property.KnockbackPower: 
          case Property.ChargedPowerRegenRate:
            return this.BlueColor;
          default:
            return this.BlueColor;
        } 
      }
    }

    public override string effectName
    {
      get
      {
        return this.property == Property.MaxHealth ? "Health" : this.property.ToString();
      }
    }

    /// <summary>
    /// Controls how addedValue is shown. MaxHealth and Damage always display as flat numbers,
    /// because their added value has already been converted to points.
    /// </summary>
    private ValueType displayType
    {
      get
      {
        switch (this.property)
        {
          case Property.MaxHealth:
          case Property.Damage:
            return ValueType.Absolute;
          case Property.Speed:
          case Property.AttackSpeed:
          case Property.Range:
          case Property.KnockbackPower:
          case Property.ChargedPowerRegenRate:
            return ValueType.Percentage;
          default:
            return ValueType.Absolute;
        }
      }
    }
    
    /// <summary>
    /// Controls how the amount is computed and how originalValue reads. Unlike displayType, it
    /// honours a Per suffix on MaxHealth and Damage.
    /// </summary>
    private ValueType type
    {
      get
      {   
        switch (this.property)
        {
          case Property.MaxHealth:
          case Property.Damage:
            return this.propertyName.EndsWith("Per") ? ValueType.Percentage : ValueType.Absolute;
          case Property.Speed:
          case Property.AttackSpeed:
          case Property.Range:
          case Property.KnockbackPower:
          case Property.ChargedPowerRegenRate:
            return ValueType.Percentage;
          default:
            return ValueType.Absolute;
        }
      }
    }
		
		/// <summary>
		/// MaxHealth and Damage show the computed point bonus, while the other stats show the
		/// configured percentage. The value is rounded up before formatting, so a configured 2.1
		/// percent shows as "3%".
		/// </summary>
		public override string addedValue
		{
			get
			{
        var value = 0f;
        switch (property)
        {
          case Property.MaxHealth:
          case Property.Damage:
            value = this.precomputedFinalValue;
            break;
          case Property.Speed: 
          case Property.AttackSpeed:
          case Property.Range:
          case Property.KnockbackPower: 
          case Property.ChargedPowerRegenRate:
            value = this.propertyValue;
            break;
          default:
            value = this.propertyValue;
            break;
        }
        return FormatValue(Mathf.CeilToInt(value), displayType);
			}
		}
		
		public override string originalValue
		{
			get
			{
				if (type == ValueType.Percentage)
				{
					return this.propertyValue + "%";
				}
				return "+" + this.propertyValue;
			}
		}

    public override string TitleKey
    {
      get
      {
        return "DF_TECHTREE_STICKER_" + propertyName.ToUpper();
      }
    }

    public override string DescriptionKey
    {
      get
      {
        return descriptionKey;
      }
    }
    
    public enum Property
    {
      None,
      MaxHealth,
      Damage,
      Speed,
      AttackSpeed,
      Range,
      KnockbackPower,
      ChargedPowerRegenRate
    }

    /// <summary>
    /// Stores and returns the bonus. An absolute MaxHealth or Damage value is rounded with a floor
    /// of 1, so 0.3 becomes 1. A percentage is applied to the base maximum truncated to int and
    /// rounded up, so 10 percent of 155 gives 16. The other stats use base value times percent over
    /// 100, without rounding.
    /// </summary>
    private float CalculateAddedValue(CardConfig cardConfig)
    {
      var playerConfig = cardConfig;
      

      var result = 0f;
      switch (this.property)
      {
        case Property.MaxHealth:
          if (this.type == ValueType.Absolute)
          {
            result = Mathf.Round(Mathf.Max(this.propertyValue, 1));
          }
          else
          {
            var percent = this.propertyValue / 100;
            result = Mathf.CeilToInt(percent * (int)playerConfig.CharacterConfig.baseHealth.max);
          }
          break;
        case Property.Damage:
          if (this.type == ValueType.Absolute)
          {
            result = Mathf.Round(Mathf.Max(this.propertyValue, 1));
          }
          else
          {
            var percent = this.propertyValue / 100;
            result = Mathf.CeilToInt(percent * (int)playerConfig.CharacterConfig.baseDamage.max);
          }
          break;
        case Property.Speed:
          result = playerConfig.CharacterConfig.baseMaxVelocity * (this.propertyValue / 100);
          break;
        case Property.AttackSpeed:
          result = (float)playerConfig.CharacterConfig.baseTimeInBetweenAttacks * (this.propertyValue / 100);
          break;
        case Property.Range:
          result = (float)playerConfig.CharacterConfig.baseAttackRange * (this.propertyValue / 100);
          break;
        case Property.KnockbackPower:
          result = (float)playerConfig.CharacterConfig.baseKnockbackImpulse.max * (this.propertyValue / 100);
          break;
        case Property.ChargedPowerRegenRate:
          result = (float) playerConfig.CharacterConfig.baseChargedPowerRegenRate * (this.propertyValue / 100);
          break;
        default:
          result = 0f;
          break;
      }
      return this.precomputedFinalValue = result;
    }

    /// <summary>
    /// Health, damage and knockback rise through Add on their stat objects, with health and damage
    /// cast to int first. AttackSpeed subtracts from the time between attacks, so a positive amount
    /// shortens it, and None changes nothing.
    /// </summary>
    public override void ApplyTo(Card card)
    {
      switch (this.property)
      {
        case Property.MaxHealth:
          card.characterConfig.health.Add((int)this.precomputedFinalValue);
          break;
        case Property.Damage:
          card.characterConfig.damage.Add((int)this.precomputedFinalValue);
          break;
        case Property.Speed:
          card.characterConfig.MaxVelocity += this.precomputedFinalValue;
          break;
        case Property.AttackSpeed:
          card.characterConfig.timeInBetweenAttacks -= this.precomputedFinalValue;
          break;
        case Property.Range:
          card.characterConfig.attackRange += this.precomputedFinalValue;
          break;
        case Property.KnockbackPower:
          card.characterConfig.knockbackImpulse.Add(precomputedFinalValue);
          break;
        case Property.ChargedPowerRegenRate:
          card.characterConfig.ChargedPowerRegenRate += precomputedFinalValue;
          break;
      }
    }
  }
}
