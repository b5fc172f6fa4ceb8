using System;

namespace TMPro
{
	/// <summary>
	/// Enum containing the possible Tag Types
	/// </summary>
	public enum TagType
	{
		None = 0x0,
		NumericalValue = 0x1,
		StringValue = 0x2,
		ColorValue = 0x4
	}
}
