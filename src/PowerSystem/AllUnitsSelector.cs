/*
 * Fills the selection with every unit in logic.units that is non-null, alive, between the left and
 * right camera bounds and targetable, and reports itself as an area effect whose radius is the
 * battle area's width.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
	using UnityEngine;
	using FullSerializer;
	using System.Collections.Generic;

	public class AllUnitsSelector : Selector, IPowerAreaOfEffect, ISelectorWithRadius
	{
		public AllUnitsSelector(fsData config) : base(config) {}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			input.Clear(Selectable.Type.Unit);

			foreach (KeyValuePair<int, Unit> entry in logic.units)
			{
				if (entry.Value != null && entry.Value.alive && entry.Value.isBetweenLeftAndRightCameraBounds && entry.Value.canBeTargeted)
				{
					input.Add(new Selectable(entry.Key, entry.Value.position));
				}
			}
		}

		public float GetRadius()
		{		
			Vector3 xOne = SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.battleAreaRightBound.position;
			Vector3 xTwo = SingletonMonoBehaviour<BattleField>.Instance.battleAreaBounds.battleAreaLeftBound.position;
			// Only the x axis counts: with the right bound at x=8 and the left at x=-8, the radius
			// is 16.
			return xOne.x - xTwo.x;
		}

		public bool IsAOE()
		{
			return true;
		}
	}
}
