using System;
using System.Collections.Generic;
using System.Globalization;
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Reads members of a parsed JSON object. Every reader returns its default when the object is
	/// null, the key is missing, its value is null or it cannot be read as the wanted kind. Numbers,
	/// booleans and strings convert into one another where the text allows ("12", 12 and 12.0 all
	/// read as the int 12).
	/// </summary>
	public static class JSONUtils
	{
		public static bool ContainsNotNull(string key, Dictionary<string, fsData> dict)
		{
			return Get(key, dict) != null;
		}

		public static int ParseInt(string key, Dictionary<string, fsData> dict, int defaultValue = 0)
		{
			return (int)LongOf(Get(key, dict), defaultValue);
		}

		public static long ParseLong(string key, Dictionary<string, fsData> dict, long defaultValue = 0)
		{
			return LongOf(Get(key, dict), defaultValue);
		}

		public static float ParseFloat(string key, Dictionary<string, fsData> dict, float defaultValue = 0f)
		{
			double value;
			return ToNumber(Get(key, dict), out value) ? (float)value : defaultValue;
		}

		public static double ParseDouble(string key, Dictionary<string, fsData> dict, double defaultValue = 0)
		{
			double value;
			return ToNumber(Get(key, dict), out value) ? value : defaultValue;
		}

		public static bool ParseBool(string key, Dictionary<string, fsData> dict, bool defaultValue = false)
		{
			return BoolOf(Get(key, dict), defaultValue);
		}

		/// <summary>
		/// A number or boolean gives its JSON text.
		/// </summary>
		public static string ParseString(string key, Dictionary<string, fsData> dict, string defaultValue = null)
		{
			return StringOf(Get(key, dict), defaultValue);
		}

		/// <summary>
		/// Reads the member's name, in any case, or its number.
		/// </summary>
		public static T ParseEnum<T>(string key, Dictionary<string, fsData> dict, T defaultValue) where T : struct, Enum
		{
			fsData data = Get(key, dict);
			T result;
			if (data != null && data.IsString && Enum.TryParse(data.AsString, true, out result))
			{
				return result;
			}
			if (data != null && data.IsInt64)
			{
				return (T)Enum.ToObject(typeof(T), data.AsInt64);
			}
			return defaultValue;
		}

		public static List<fsData> ParseArray(string key, Dictionary<string, fsData> dict, List<fsData> defaultValue = null)
		{
			fsData data = Get(key, dict);
			return data != null && data.IsList ? data.AsList : defaultValue;
		}

		public static Dictionary<string, fsData> ParseObject(string key, Dictionary<string, fsData> dict, Dictionary<string, fsData> defaultValue = null)
		{
			fsData data = Get(key, dict);
			return data != null && data.IsDictionary ? data.AsDictionary : defaultValue;
		}

		/// <summary>
		/// Reads an array whose elements convert to T (string, int, long, float, double or bool).
		/// </summary>
		public static T[] ToArray<T>(string key, Dictionary<string, fsData> dict, T[] defaultValue = null)
		{
			List<T> list = ToList<T>(key, dict, null);
			return list != null ? list.ToArray() : defaultValue;
		}

		public static string[] ToArray(string key, Dictionary<string, fsData> dict)
		{
			return ToArray<string>(key, dict, new string[0]);
		}

		public static List<T> ToList<T>(string key, Dictionary<string, fsData> dict, List<T> defaultValue = null)
		{
			List<fsData> items = ParseArray(key, dict);
			if (items == null)
			{
				return defaultValue;
			}
			List<T> list = new List<T>(items.Count);
			foreach (fsData item in items)
			{
				list.Add(ReadAs<T>(item));
			}
			return list;
		}

		/// <summary>
		/// Reads an object {"x": .., "y": .., "z": ..}; a missing component keeps the default's.
		/// </summary>
		public static Vector3 ParseVector3(string key, Dictionary<string, fsData> dict, Vector3 defaultValue)
		{
			Dictionary<string, fsData> v = ParseObject(key, dict);
			if (v == null)
			{
				return defaultValue;
			}
			return new Vector3(ParseFloat("x", v, defaultValue.x), ParseFloat("y", v, defaultValue.y), ParseFloat("z", v, defaultValue.z));
		}

		/// <summary>
		/// Reads an object {"r": .., "g": .., "b": .., "a": ..} with components from 0 to 1; alpha
		/// defaults to 1 and the other components to 0.
		/// </summary>
		public static Color ParseColor(string key, Dictionary<string, fsData> dict, Color defaultValue = default(Color))
		{
			Dictionary<string, fsData> c = ParseObject(key, dict);
			if (c == null)
			{
				return defaultValue;
			}
			return new Color(ParseFloat("r", c), ParseFloat("g", c), ParseFloat("b", c), ParseFloat("a", c, 1f));
		}

		/// <summary>
		/// Reads seconds since 1970-01-01 as a UTC time; null when the value is missing.
		/// </summary>
		public static DateTime? ParseDateTimeEpoch(string key, Dictionary<string, fsData> dict)
		{
			double seconds;
			if (!ToNumber(Get(key, dict), out seconds))
			{
				return null;
			}
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
		}

		private static fsData Get(string key, Dictionary<string, fsData> dict)
		{
			fsData data;
			if (dict == null || !dict.TryGetValue(key, out data) || data == null || data.IsNull)
			{
				return null;
			}
			return data;
		}

		private static bool ToNumber(fsData data, out double value)
		{
			value = 0;
			if (data == null)
			{
				return false;
			}
			switch (data.Type)
			{
				case fsDataType.Int64:
					value = data.AsInt64;
					return true;
				case fsDataType.Double:
					value = data.AsDouble;
					return true;
				case fsDataType.Boolean:
					value = data.AsBool ? 1 : 0;
					return true;
				case fsDataType.String:
					return double.TryParse(data.AsString, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
				default:
					return false;
			}
		}

		private static string StringOf(fsData data, string defaultValue)
		{
			if (data == null || data.IsDictionary || data.IsList)
			{
				return defaultValue;
			}
			return data.IsString ? data.AsString : data.ToString();
		}

		private static bool BoolOf(fsData data, bool defaultValue)
		{
			bool parsed;
			if (data != null && data.Type == fsDataType.Boolean)
			{
				return data.AsBool;
			}
			if (data != null && data.IsString && bool.TryParse(data.AsString.Trim(), out parsed))
			{
				return parsed;
			}
			double value;
			return ToNumber(data, out value) ? value != 0 : defaultValue;
		}

		private static long LongOf(fsData data, long defaultValue)
		{
			long exact;
			if (data != null && data.IsInt64)
			{
				return data.AsInt64;
			}
			if (data != null && data.IsString && long.TryParse(data.AsString, NumberStyles.Integer, CultureInfo.InvariantCulture, out exact))
			{
				return exact;
			}
			double value;
			return ToNumber(data, out value) ? (long)value : defaultValue;
		}

		private static T ReadAs<T>(fsData item)
		{
			if (item != null && item.IsNull)
			{
				item = null;
			}
			Type type = typeof(T);
			double number;
			object value;
			if (type == typeof(string)) value = StringOf(item, null);
			else if (type == typeof(bool)) value = BoolOf(item, false);
			else if (type == typeof(long)) value = LongOf(item, 0);
			else if (type == typeof(int)) value = (int)LongOf(item, 0);
			else if (type == typeof(float)) value = ToNumber(item, out number) ? (float)number : 0f;
			else if (type == typeof(double)) value = ToNumber(item, out number) ? number : 0d;
			else throw new NotSupportedException("JSONUtils cannot read array elements as " + type);
			return (T)value;
		}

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
