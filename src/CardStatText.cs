/*
 * A CardStat whose text output can be replaced by caller-supplied delegates, falling back to the
 * CardStat formatting whenever the matching delegate is null.
 */
using System;
using System.Text;

namespace PrivoTro.DragonFire
{
	public class CardStatText : CardStat
	{
		public FormatDelegate format;
		public FormatRangeDelegate formatRange;
		
		public CardStatText(CardStatConfig config) : base(config)
		{
		}
		
		public override string Format(CardStatConfig.ValueType current, CardStatConfig.FormatType formatType, Card card = null)
		{
			if (format != null)
			{
				return format(current, formatType, card);
			}
			
			return base.Format(current, formatType, card);
		}
		
		protected override void FormatRange(StringBuilder result, float min, float max, CardStatConfig.FormatType formatType, bool addUpgradeSign = false, Card card = null)
		{
			if (formatRange != null)
			{
				// The range delegate receives neither formatType nor addUpgradeSign, so it must
				// produce its text without them.
				formatRange(result, min, max, card);
			}
			else
			{
				base.FormatRange(result, min, max, formatType, addUpgradeSign, card);
			}
		}
		
		public delegate string FormatDelegate(CardStatConfig.ValueType current, CardStatConfig.FormatType formatType, Card card);
		public delegate void FormatRangeDelegate(StringBuilder result, float min, float max, Card card);
	}
}
