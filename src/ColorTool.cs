using System.Globalization;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Colours from and to hex: 0xRRGGBB / "RRGGBB" (opaque) and 0xAARRGGBB / "AARRGGBB".
	/// </summary>
	public static class ColorTool
	{
		/// <summary> With opaque, only the low 24 bits (RRGGBB) are read and alpha is 1; else the value is AARRGGBB.</summary>
		public static Color ColorFromHex(uint hex, bool opaque = true)
		{
			byte a = opaque ? (byte)255 : (byte)(hex >> 24);
			return new Color32((byte)(hex >> 16), (byte)(hex >> 8), (byte)hex, a);
		}

		/// <summary> Reads "RRGGBB" (opaque) or "AARRGGBB", with or without a leading '#'.</summary>
		public static Color ColorFromHex(string hex)
		{
			hex = hex.TrimStart('#');
			uint value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return ColorFromHex(value, hex.Length <= 6);
		}

		/// <summary> "AARRGGBB" with alpha, else "RRGGBB" (as rich text colour tags take it).</summary>
		public static string ColorToHex(Color color, bool alpha)
		{
			Color32 c = color;
			string rgb = c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
			return alpha ? c.a.ToString("X2") + rgb : rgb;
		}
	}
}
