/*
 * Tech-tree effect that adds a configured amount to a named power modifier on every card power
 * whose unique id does not contain "Implicid". The JSON property name sets the type: a name ending
 * in "Abs" is absolute and any other name is a percentage. The title key is that name with a
 * trailing Abs or Per removed and upper-cased.
 */
using System.Linq;
using System.Text.RegularExpressions;
using FullSerializer;
using PrivoTro.DragonFire.PowerSystem;
using UnityEngine;

namespace PrivoTro.DragonFire.TechTreeSystem
{
  public class TechSlotPowerValueModifier : TechSlotEffect
	{
    public MemFloat propertyValue;
    public string property;
    private string descriptionKey;

    private MemFloat precomputedFinalValue;
		
    /// <summary>
    /// Strips a trailing Abs or Per for TitleKey, so "PowerAttackBoostPer" gives
    /// DF_TECHTREE_STICKER_POWERATTACKBOOST.
    /// </summary>
    private static readonly Regex rgx = new Regex(@"(Abs|Per)$");
    private ValueType type
    {
      get
      {
        return property.EndsWith("Abs") ? ValueType.Absolute : ValueType.Percentage;
      }
    }
    
		public TechSlotPowerValueModifier(TechSlotConfig config, fsData data, CardConfig cardConfig)
      : base (config, data, cardConfig)
		{
      var asDictionary = data.AsDictionary;
      this.property = JSONUtils.ParseString("property", asDictionary, null);
      this.propertyValue = JSONUtils.ParseFloat("value", asDictionary);
      // The JSON must supply "property", because its upper-cased name builds the default
      // description key.
      this.descriptionKey = JSONUtils.ParseString("CustomDescription", asDictionary, "DF_TECHTREE_STICKER_" + this.property.ToUpper() + "_DESC");
    }

    public override Color color
    {
      get
      {
        return BlueColor;
      }
    }

    public override string TitleKey
    {
      get
      {
        return "DF_TECHTREE_STICKER_" + rgx.Replace(property, string.Empty).ToUpper();
      }
    }

    public override string DescriptionKey
    {
      get
      {
        return this.descriptionKey;
      }
    }

    public override string addedValue
    {
      get
      {
        var value = 0f;
        switch (property)
        {
          case "PowerMaxHPLossPer":
          case "PowerMaxHPGainPer":
          case "PowerPoisonAmountPer":
          case "PowerAttackDecreasePer":
          case "PowerAttackBoostPer":
          case "PowerSplashDamagePer":
            value = this.propertyValue;
            break;
          default:
            value = this.propertyValue;
            break;
        }
        // The configured value is formatted as given, so 0 shows nothing and 12 on a Per property
        // shows "12%".
        return FormatValue(value, type);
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
    
    public override string effectName
    {
      get
      {
        return property;
      }
    }
    
    public override void ApplyTo(Card card)
    {
      var powerList = (from power in card.powers where power.uniqueId.Contains("Implicid") == false select power).ToList();
      if (powerList == null)
      {
        return;
      }
      foreach (var power in powerList)
      {
        var propertyName = this.property;
        // Reads the current modifier stored under the same name, treating a missing entry as 0,
        // and writes back the sum. Several slots on one property therefore stack; two 10 percent
        // slots leave 0.2.
        var currentparameterValue = NamedValues.GetNamedValueValue(power.powerModifersNamedValues, this.effectName, 0f);
        var newPropertyValue = this.CalculateAddedValue() + currentparameterValue;
        power.powerModifersNamedValues[propertyName] = newPropertyValue;
      }
    }

    /// <summary>
    /// Percentages are stored as fractions, so 15 becomes 0.15; an Abs value is added unchanged.
    /// </summary>
    private float CalculateAddedValue()
    {
      return this.type == ValueType.Percentage ? this.propertyValue / 100 : this.propertyValue;
    }
	}
}
