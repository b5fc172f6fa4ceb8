/*
 * Copies named values into the global constants an Expression uses. UpdateConstants sets only the
 * constants present in the named values, and the others keep whatever value they last held.
 * OverrideConstants also resets absent ones to 0, so a value set for an earlier expression is not
 * reused.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
	using System.Collections.Generic;

	public static class PowerTools
	{
		public static void UpdateConstants(Expression expression, Dictionary<string, object> namedValues)
		{
			string[] usedConstants = expression.usedConstants;
			if (usedConstants == null)
			{
				return;
			}
			for (int i = 0; i < usedConstants.Length; i++)
			{
				string constantName = usedConstants[i];
				object value;
				if (namedValues.TryGetValue(constantName, out value))
				{
					float floatValue = NamedValues.GetNamedValueValue<float>(namedValues, constantName, 0f);
					try
					{
						Expression.SetGlobalConstant(constantName, floatValue);
					}
					catch (System.FormatException)
					{
						// A FormatException from setting the constant is rethrown with the
						// constant's name and raw value in the message.
						throw new System.FormatException("Can not parse named value " + constantName + "=" + value + " into float.");
					}
				}
			}
		}

		public static void OverrideConstants(Expression expression, Dictionary<string, object> namedValues)
		{
			string[] usedConstants = expression.usedConstants;
			if (usedConstants == null)
			{
				return;
			}
			for (int i = 0; i < usedConstants.Length; i++)
			{
				string constantName = usedConstants[i];
				object value;
				if (namedValues.TryGetValue(constantName, out value))
				{
					float floatValue = NamedValues.GetNamedValueValue<float>(namedValues, constantName, 0f);
					try
					{
						Expression.SetGlobalConstant(constantName, floatValue);
					}
					catch (System.FormatException)
					{
						throw new System.FormatException("Can not parse named value " + constantName + "=" + value + " into float.");
					}
					continue;
				}

				// Example: with used constants A and B and only A named, as 3, A becomes 3 and B
				// becomes 0.
				Expression.SetGlobalConstant(constantName, 0f);
			}
		}
	}
}
