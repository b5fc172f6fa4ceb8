/*
 * Runtime value of one card stat, held as min/max pairs in three states: current, upgrade preview
 * and previous. For current values, Set saves the old value as previous before updating, which
 * lets LerpFromPrevious animate between the two and HasChanged report a change. Format renders
 * either the current values or the difference to the upgrade. FormatRange and FormatValue choose
 * min, max or a range and round according to the decimal flags in the format.
 */
using System;
using System.Text;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class CardStat
    {
        public CardStatConfig config { get; private set; }

        public CardStat(CardStatConfig config)
        {
            this.config = config;
        }

        /// <summary>
        /// In Set, min is index 0 and max is any other index; a stat that is not a range shows only
        /// min.
        /// </summary>
        protected float statusCurrentMin;
        protected float statusCurrentMax;
        protected float statusUpgradeMin;
        protected float statusUpgradeMax;
        protected float statusPreviousMin;
        protected float statusPreviousMax;

        public float previousMin
        {
            get { return statusPreviousMin; }
        }

        public float previousMax
        {
            get { return statusPreviousMax; }
        }

        public float currentMin
        {
            get { return statusCurrentMin; }
        }

        public float currentMax
        {
            get { return statusCurrentMax; }
        }

        public virtual bool HasChanged
        {
            get
            {
                // True after a current Set changed min or max; setting the same value again makes
                // previous equal current and clears it.
                if (statusPreviousMin != statusCurrentMin || statusPreviousMax != statusCurrentMax)
                    return true;

                return false;
            }
        }

        public virtual bool HasUpgrade
        {
            get
            {
                // Any difference between the upgrade preview and the current values counts as an
                // upgrade.
                if (statusUpgradeMin != statusCurrentMin || statusUpgradeMax != statusCurrentMax)
                    return true;

                return false;
            }
        }

        public bool hasRange
        {
            get { return config.isRange && currentMin != currentMax; }
        }

        public Sprite icon
        {
            get
            {
                // A failing sprite lookup is logged as a warning and yields null instead of
                // throwing.
                try
                {
                    return ThemeUtil.GetSpriteAsset(config.icon);
                }
                catch
                {
                    Debug.LogWarning("Missing icon " + config.icon + " for stat " + config.name);
                }

                return null;
            }
        }

        public virtual string LerpFromPrevious(float t, CardStatConfig.FormatType format, Card card = null)
        {
            StringBuilder result = new StringBuilder();

            // t = 0 shows the previous value and t = 1 the current one; going from 10 to 20, t =
            // 0.5 gives 15. Unlike Format, no units are appended here.
            float min = Mathf.Lerp(statusPreviousMin, statusCurrentMin, t);
            float max = Mathf.Lerp(statusPreviousMax, statusCurrentMax, t);

            FormatRange(result, min, max, format, false, card);

            return result.ToString();
        }

        protected virtual void FormatRange(StringBuilder result, float min, float max, CardStatConfig.FormatType formatType, bool addUpgradeSign = false, Card card = null)
        {
            // The plus sign is added only to non-negative differences; negative ones keep their
            // own minus sign.
            if (addUpgradeSign && min >= 0f)
            {
                result.Append("+");
            }

            // Checks run in order: single value, then the Max flag, then the Min flag. So a format
            // with both flags shows max, and one with neither shows "min - max".
            if (!config.isRange || min == max)
            {
                FormatValue(result, min, formatType);
            }
            else if ((formatType & CardStatConfig.FormatType.Max) == CardStatConfig.FormatType.Max)
            {
                FormatValue(result, max, formatType);
            }
            else if ((formatType & CardStatConfig.FormatType.Min) == CardStatConfig.FormatType.Min)
            {
                FormatValue(result, min, formatType);
            }
            else
            {
                FormatValue(result, min, formatType);
                result.Append(" - ");
                FormatValue(result, max, formatType);
            }
        }

        public string Format(CardStatConfig.ValueType current, Card card = null)
        {
            return Format(current, config.format, card);
        }

        public virtual string Format(CardStatConfig.ValueType current, CardStatConfig.FormatType formatType, Card card = null)
        {
            StringBuilder outPut = new StringBuilder();

            if (current == CardStatConfig.ValueType.CurrentValue)
            {
                FormatRange(outPut, statusCurrentMin, statusCurrentMax, formatType, false, card);
                outPut.Append(config.units);
            }
            else
            {
                // Shows the difference to the upgrade; current 10 and upgrade 12 give "+2".
                FormatRange(outPut, statusUpgradeMin - statusCurrentMin, statusUpgradeMax - statusCurrentMax, formatType, true, card);
                outPut.Append(config.units);
            }

            return outPut.ToString();
        }

        void FormatValue(StringBuilder sb, float value, CardStatConfig.FormatType formatType)
        {
            int decimals = Decimals(formatType);
            if ((formatType & CardStatConfig.FormatType.Percentage) == CardStatConfig.FormatType.Percentage)
            {
                // Percentages are scaled by 100 before rounding, so 0.3 with Int gives 30%.
                sb.AppendFormat("{0}%", Math.Round(value * 100, Decimals(formatType)));
            }
            else // Absolute value
            {
                // Absolute values are rounded, then printed in the general format.
                sb.AppendFormat("{0}", Math.Round(value, decimals).ToString("G"));
            }
        }

        int Decimals(CardStatConfig.FormatType formatType)
        {
            // The lowest precision flag set wins, checked as Int, then Float1, Float2 and Float3.
            // No flag means 0 decimals, as with Default.
            if ((formatType & CardStatConfig.FormatType.Int) == CardStatConfig.FormatType.Int)
            {
                return 0;
            }
            if ((formatType & CardStatConfig.FormatType.Float1) == CardStatConfig.FormatType.Float1)
            {
                return 1;
            }
            if ((formatType & CardStatConfig.FormatType.Float2) == CardStatConfig.FormatType.Float2)
            {
                return 2;
            }
            if ((formatType & CardStatConfig.FormatType.Float3) == CardStatConfig.FormatType.Float3)
            {
                return 3;
            }
            return 0;
        }

        public bool Set(float value, bool current, int index)
        {
            if (current)
            {
                if (index == 0)
                {
                    // Previous is overwritten on every current Set, even when the value is
                    // unchanged; the return value is whatever SetStruct reports.
                    statusPreviousMin = statusCurrentMin;
                    return SetPropertyUtility.SetStruct(ref statusCurrentMin, value);
                }
                else
                {
                    statusPreviousMax = statusCurrentMax;
                    return SetPropertyUtility.SetStruct(ref statusCurrentMax, value);
                }
            }
            else
            {
                if (index == 0)
                {
                    // Upgrade values never touch previous.
                    return SetPropertyUtility.SetStruct(ref statusUpgradeMin, value);
                }
                else
                {
                    return SetPropertyUtility.SetStruct(ref statusUpgradeMax, value);
                }
            }
        }
    }
}
