/*
 * Reads mana tuning from a JSON object into MemInt and MemFloat wrapper values. Either constructor
 * parses the data immediately, so the properties are set once construction finishes. Missing keys
 * default to 0, except MaxRegenMana, which falls back to RegenMana, and ManaAcceleration, which
 * defaults to 100.
 */
using FullSerializer;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
	public class ManaConfig
	{
		public MemInt StartingMana { get; private set; }
		public MemInt MaxMana { get; private set; }
		public MemFloat RegenMana { get; private set; }
		public MemFloat2 MaxRegenMana { get; private set; }
		public MemFloat3 ManaAcceleration { get; private set; }
		public MemFloat2 MaxManaIncreaseSpeed { get; private set; }
		public MemInt2 StartingMaxMana { get; private set; }

		public ManaConfig(string json)
		{
			FromJSON(json);
		}

		public ManaConfig(fsData json)
		{
			FromJSON(json);
		}

		private void FromJSON(string json)
		{
			FromJSON(fsJsonParser.Parse(json));
		}

		private void FromJSON(fsData json)
		{
			Dictionary<string, fsData> dict = json.AsDictionary;

			StartingMana = (MemInt)JSONUtils.ParseInt("StartingMana", dict, 0);
			MaxMana = (MemInt)JSONUtils.ParseInt("MaxMana", dict, 0);
			StartingMaxMana = (MemInt2)JSONUtils.ParseInt("StartingMaxMana", dict, 0);
			// RegenMana must be parsed before MaxRegenMana, because it supplies that value's
			// default.
			RegenMana = (MemFloat)JSONUtils.ParseFloat("RegenMana", dict, 0f);
			MaxRegenMana = (MemFloat2)JSONUtils.ParseFloat("MaxRegenMana", dict, (float)RegenMana);
			// The JSON key is "ManaRegenIncrease", not the property name.
			ManaAcceleration = (MemFloat3)JSONUtils.ParseFloat("ManaRegenIncrease", dict, 100f);
			MaxManaIncreaseSpeed = (MemFloat2)JSONUtils.ParseFloat("MaxManaIncreaseSpeed", dict, 0f);
		}
	}
}
