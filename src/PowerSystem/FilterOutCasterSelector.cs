using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
	/// <summary>
	/// Examples:
	/// 	1)
	/// 		{
	///				"type": "filteroutcaster"
	/// 		}
	///			Removes caster from list of possible units.
	/// </summary>
	public class FilterOutCasterSelector : Selector
	{
		/// <summary>
		/// Initializes new instance of the FilterOutCasterSelector.
		/// </summary>
		/// <param name="config">Serialized configuration data of selector.</param>
		public FilterOutCasterSelector(fsData config) : base(config)
		{
		}

		/// <summary>
		/// Transform the selection based on logic.
		/// </summary>
		/// <param name="namedValues">Named values.</param>
		/// <param name="input">Input.</param>
		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			// Selections that are not units pass through unchanged.
			if (input.type != Selectable.Type.Unit)
			{
				return;
			}
			// Falls back to -1 when no caster id is given. Then only a unit with that id would be
			// removed.
			int unitId = NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.CasterId, -1);
			for (int i = 0; i < input.Count; i++)
			{
				if (input[i].unitId == unitId)
				{
					input.RemoveAt(i);
					// Only the first matching unit is removed. Stopping here also avoids walking
					// the list after RemoveAt shifted it.
					break;
				}
			}
		}
	}
}
