/*
 * Loads per-stat display settings from JSON through Unity's JsonUtility into a singleton lookup
 * keyed by stat name. ParseJSON deserializes the text into the JSON.StatsSettings wrapper, whose
 * StatSettings list holds StatsSetting entries, and stores each entry under its StatName. A later
 * entry with the same name overwrites an earlier one, and repeated calls add to the table rather
 * than replacing it. StatsSetting.format turns the display type and decimal count into
 * CardStatConfig.FormatType flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrivoTro.DragonFire.JSON;

namespace PrivoTro.DragonFire
{
	// Singleton class for configuring the statistics.
	public class StatsSettings : Singleton<StatsSettings>
	{

		//--------------------------------------------------------------------------------------------
		// Private data members
		//--------------------------------------------------------------------------------------------
		private Dictionary<string, PrivoTro.DragonFire.StatsSetting>	dict = new Dictionary<string, PrivoTro.DragonFire.StatsSetting>();


		//--------------------------------------------------------------------------------------------
		// Public indexer
		//--------------------------------------------------------------------------------------------
		public PrivoTro.DragonFire.StatsSetting this[string statId]
		{
			get
			{
				PrivoTro.DragonFire.StatsSetting s = null;
				// An unknown stat id returns null rather than throwing; a null id makes
				// TryGetValue throw ArgumentNullException.
				if(dict.TryGetValue(statId, out s))
					return s;
				return null;
			}
			// The setter is private, so entries can only be added through ParseJSON.
			private set
			{
				dict[statId] = value;
			}
		}


		//--------------------------------------------------------------------------------------------
		// Constructors
		//--------------------------------------------------------------------------------------------
		public StatsSettings()
		{
		}


		//--------------------------------------------------------------------------------------------
		// Public methods
		//--------------------------------------------------------------------------------------------
		public void ParseJSON(string json)
		{
			PrivoTro.DragonFire.JSON.StatsSettings settings = JsonUtility.FromJson<PrivoTro.DragonFire.JSON.StatsSettings>(json);
			foreach(StatsSetting item in settings.StatSettings)
				this[item.StatName] = item;
		}	
	}

	//--------------------------------------------------------------------------------------------
	// Classes for parsing the Json file
	//--------------------------------------------------------------------------------------------

	// Helper class for storing information for each stat, that can be displayed in the UI.
	[Serializable]
	public class StatsSetting
	{
		public enum DisplayType
		{
            Absolute,
            Percentage
        }

        public string StatName = "Heal";
        public string OASISKey = "DF_STAT_POWER_HEALAMOUNT";
        public int Decimals = 0;
        public DisplayType Display = DisplayType.Absolute;
        public string Units;
        public string Icon = "StatsPowerMoreHealIcon";

        public CardStatConfig.FormatType format
        {
            get
            {
                // Absolute casts to FormatType value 1 and Percentage to value 2. A Decimals value
                // of 1, 2 or 3 ORs in the matching float flag, and any other value adds none.
                // Example: Percentage with 2 decimals gives 2 | Float2.
                CardStatConfig.FormatType f = (CardStatConfig.FormatType)((Display == DisplayType.Absolute) ? 1 : 2);
				if(Decimals == 1)	f |= CardStatConfig.FormatType.Float1;
				if(Decimals == 2)	f |= CardStatConfig.FormatType.Float2;
				if(Decimals == 3)	f |= CardStatConfig.FormatType.Float3;
				return f;
            }
        }
	}

}

namespace PrivoTro.DragonFire.JSON
{
	[Serializable]
	public class StatsSettings
	{
		/// <summary>
		/// JsonUtility matches fields by name, so this field's name must equal the array key in the
		/// JSON text.
		/// </summary>
		public List<PrivoTro.DragonFire.StatsSetting> StatSettings = new List<PrivoTro.DragonFire.StatsSetting>();
	}
}
