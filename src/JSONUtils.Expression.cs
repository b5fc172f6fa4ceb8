using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire
{
	public static partial class JSONUtils
	{
		/// <summary>
		/// Builds an Expression from the member's text (a number is taken as its text), or from
		/// defaultValue when the member is missing.
		/// </summary>
		public static Expression ParseExpression(string key, Dictionary<string, fsData> dict, string defaultValue)
		{
			return new Expression(ParseString(key, dict, defaultValue));
		}
	}
}
