using UnityEngine;
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
	/// <summary>
	/// Selects the caster unit.
	/// 
	/// Inputs: Nothing, CasterId named value.
	/// Outputs: a Selectable.Type.Position selection of the caster unit position (note: position not unitId).
	/// </summary>
	public class CasterPositionSelector : Selector
	{
		public CasterPositionSelector(fsData data) : base(data) {}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			// If CasterId is missing it becomes -1. The selection is then cleared and left empty,
			// unless some unit has that id.
			int casterId = NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.CasterId, -1);
			Unit unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.GetAnyCharacter(casterId);

			input.Clear(Selectable.Type.Position);

			if (unit != null)
			{
				// Uses the transform position, not unit.position.
				Vector3 unitPos = unit.transform.position;
				Selectable newSelectable = new Selectable(unitPos);
				input.Add(newSelectable);
			}
		}
	}
}
