using System;

namespace TMPro
{
	/// <summary>
	/// Enum containing the possible Tag Units
	/// </summary>
	public enum TagUnits
	{
		Pixels,
		FontUnits,
		Percentage
	}
}
