/*
 * String helpers that split camelCase or PascalCase words at case boundaries and join them back by
 * removing spaces.
 */
using System;
using System.Text.RegularExpressions;

namespace PrivoTro.DragonFire
{
	public static class SplitCamelCaseExtension
	{
		/// <summary>
		/// Matches empty positions between a lowercase and an uppercase letter, or before an
		/// uppercase letter that is followed by a lowercase one. For example, "HTTPServerError"
		/// becomes "HTTP Server Error".
		/// </summary>
		private static readonly Regex CamelCaseRE = new Regex("(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])");

		public static string SplitCamelCase(this string str)
		{
			return CamelCaseRE.Replace(str, " ");
		}

		public static string[] SplitCamelCaseIntoArray(this string str)
		{
			return CamelCaseRE.Split(str);
		}

		public static string CombineToOneWord(this string str) {
			return str.Replace(" ", String.Empty);
		}
	}
}
