using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Shows dollar-cent amounts in the player's store currency. The format is learned from a
	/// price the store formatted (e.g. "4,49 €" gives "{0} €" with a comma), and the rate from a
	/// product's catalog value against the store's price for it.
	/// </summary>
	public static class StoreUtil
	{
		private static string localCurrencyTemplate = "${0}";
		private static char decimalSeparator = '.';
		private static float localCentsPerDollarCent = 1f;

		public static void InitLocalCurrencyTemplate(string formattedPrice)
		{
			if (string.IsNullOrEmpty(formattedPrice))
			{
				return;
			}
			int first = -1;
			int last = -1;
			for (int i = 0; i < formattedPrice.Length; i++)
			{
				if (char.IsDigit(formattedPrice[i]))
				{
					if (first < 0)
					{
						first = i;
					}
					last = i;
				}
			}
			if (first < 0)
			{
				return;
			}
			localCurrencyTemplate = formattedPrice.Substring(0, first) + "{0}" + formattedPrice.Substring(last + 1);
			// The separator is the one before the last two digits, when there is one.
			if (last - first >= 3 && !char.IsDigit(formattedPrice[last - 2]))
			{
				decimalSeparator = formattedPrice[last - 2];
			}
		}

		/// <summary>
		/// Example: 499 dollar cents sold for 449 local cents gives a rate of 0.9.
		/// </summary>
		public static void InitCurrencyConversion(int dollarCents, int localCents)
		{
			if (dollarCents > 0 && localCents > 0)
			{
				localCentsPerDollarCent = (float)localCents / dollarCents;
			}
		}

		public static int GetInLocalCurrency(int dollarCents)
		{
			return Mathf.RoundToInt(dollarCents * localCentsPerDollarCent);
		}

		/// <summary>
		/// Example: 1234 gives "$12.34" with the default format.
		/// </summary>
		public static string FormatInLocalCurrency(int localCents)
		{
			string amount = (localCents / 100) + decimalSeparator.ToString() + (localCents % 100).ToString("00");
			return string.Format(localCurrencyTemplate, amount);
		}
	}
}
