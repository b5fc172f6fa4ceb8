/*
 * Base class for tech-tree slot effects. It stores the slot config, while each subclass reads its
 * own fields from the JSON given to the constructor. Subclasses also supply the display colour,
 * effect name and localisation keys, and change a Card in ApplyTo.
 */
using FullSerializer;
using UnityEngine;

namespace PrivoTro.DragonFire.TechTreeSystem
{
  public abstract class TechSlotEffect
	{
		protected TechSlotConfig config;

    public TechSlotEffect(TechSlotConfig config, fsData json, CardConfig cardConfig)
    {
      this.config = config;
    }

    public abstract Color color { get; }
    public abstract string effectName { get; }
    public abstract string TitleKey { get; }
    public abstract string DescriptionKey { get; }
		
		public abstract string originalValue { get; }
		public abstract string addedValue { get; }
		public abstract void ApplyTo(Card card);

		/// <summary>
		/// Zero gives null, so a zero bonus shows nothing. A value of 5 gives "5%" for Percentage
		/// and "+5" for Absolute.
		/// </summary>
		protected string FormatValue(float value, ValueType type)
		{
			if (value == 0)
			{
				return null;
			}
			if (type == ValueType.Percentage)
			{
				return value + "%";
			}
			return "+" + value;
		}

    protected enum ValueType
    {
      Absolute,
      Percentage
    }

    /// <summary>
    /// Each colour property builds its Color from a fixed hex value on every read.
    /// </summary>
    protected Color RedColor
    {
      get
      {
        return ColorTool.ColorFromHex(0xFF5E4D, true);
      }
    }

    protected Color GreenColor
    {
      get
      {
        return ColorTool.ColorFromHex(0x8FBE00, true);
      }
    }

    protected Color BlueColor
    {
      get
      {
        return ColorTool.ColorFromHex(0x4B78B7, true);
      }
    }

    protected Color YellowColor
    {
      get
      {
        return ColorTool.ColorFromHex(0xEFB13A, true);
      }
    }
  }
}
