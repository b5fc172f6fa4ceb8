/*
 * Base for card stat definitions. Each has a name, display settings taken from the stats settings
 * when an entry exists for that name, and a factory for its runtime CardStat. Subclasses decide in
 * Evaluate how a stat is computed for a card. Equality and hashing depend on the name alone.
 */
using System;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public abstract class CardStatConfig
    {
        public enum ValueType
        {
            CurrentValue,
            UpgradeValue
        }

        [Flags]
        public enum FormatType
        {
            Absolute = 1 << 0,
            Percentage = 1 << 1,
            Range = 1 << 2,
            Min = 1 << 3,
            Max = 1 << 4,
            Int = 1 << 5,
            Float1 = 1 << 6,
            Float2 = 1 << 7,
            Float3 = 1 << 8,
            /// <summary>
            /// Absolute with zero decimals.
            /// </summary>
            Default = Absolute | Int
        }

        #region CardVariables

        public readonly string name; 
        public string icon;
        public FormatType format = FormatType.Default;
        public string units
        {
            get
            {
                if (_units == null)
                {
                    // With no units from the settings, names ending in "Time" in any letter case
                    // get "s", so "CooldownTime" gives "s"; other names get none. The result is
                    // cached.
                    if (name.EndsWith("Time", StringComparison.CurrentCultureIgnoreCase))
                    {
                        _units = "s";
                    }
                    else
                    {
                        _units = string.Empty;
                    }
                }

                return _units;
            }

            protected set
            {
                _units = value;
            }
        }
        public string description;

        protected static Func<CardStatConfig, CardStat> CreateStatDelegate = (config) => { return new CardStat(config); };
        /// <summary>
        /// Each config starts with the shared factory that makes a plain CardStat; this instance
        /// field can be replaced per config.
        /// </summary>
        public Func<CardStatConfig, CardStat> CreateStat = CreateStatDelegate;

        public static bool cheats
        {
            get
            {
                // Requires a debug build or a cheat-enabled build, together with the player
                // preference set above 0.
                return (UnityEngine.Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
                    && UnityEngine.PlayerPrefs.GetInt("CARD_VARIABLES_CHEAT") > 0;
            }
        }

        private string _units = null;
        #endregion

        public CardStatConfig(string name, bool isRange)
        {
            this.name = name;
            this.isRange = isRange;

            StatsSetting stat = Singleton<StatsSettings>.Instance[name];
            if (stat != null)
            {
                icon = stat.Icon;
                // The localization key from the settings becomes description, which title and
                // visible both read.
                description = stat.OASISKey;
                units = stat.Units;
                format = stat.format;
            }
        }

        #region Value display

        /// <summary>
        /// Do the value have var, var or varXXX format.
        /// </summary>
        public bool isRange { get; private set; }

        private bool? _visible = null;
        public bool visible
        {
            // An explicitly set value wins; otherwise a stat is visible only when it has a
            // description key.
            get { return _visible == null ? !string.IsNullOrEmpty(description) : _visible.Value; }
            set { _visible = value; }
        }

        public string title
        {
            get
            {
                string title = null;

                if (!string.IsNullOrEmpty(description))
                {
                    // Falls back to the raw name when there is no key or the lookup returns an
                    // empty string.
                    title = LocalizationManager.Instance.GetText(description);
                }

                if (string.IsNullOrEmpty(title))
                {
                    title = name;
                }

                return title;
            }
        }

        #endregion

        public override int GetHashCode()
        {
            // Hash and Equals use only the name, so two configs with the same name count as one in
            // sets and dictionary keys.
            return name.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            CardStatConfig other = obj as CardStatConfig;
            return other != null && name.Equals(other.name);
        }

        public abstract bool Evaluate(Card cardConfig, bool current, Dictionary<string, object> namedValues, CardStat cardStat, CardStats cardStats);
    }
}
