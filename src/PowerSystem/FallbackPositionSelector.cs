namespace PrivoTro.DragonFire.PowerSystem
{
	using UnityEngine;
	using System.Collections.Generic;
	using FullSerializer;

	/// <summary>
	/// If the previous selector right before this one in the chain didn't find anything use a certain position, otherwise just forward results
	/// Inputs: an empty unit selection together with a caster unit or a position by the name "CastPosition"
	/// Outputs: a position that is either just in front of the caster, or the given position
	/// </summary>
	public class FallbackPositionSelector : Selector
	{
		public FallbackPositionSelector(fsData data) : base(data) {}

		/// <summary>
		/// A non-empty input is forwarded unchanged. An empty input gets at most one position.
		/// </summary>
		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			if (input.Count == 0)
			{
				Unit casterUnit = GetCasterUnit(namedValues);
				if (casterUnit != null)
				{
					// Example: a local-team caster facing a target straight along +x gets (2,0,0)
					// plus (1.5,0,0), which is 3.5 units ahead.
					Vector3 offset = GetOffset(casterUnit);

					// The default of Vector3.one is never applied. The offset only changes when a
					// target exists.
					Vector3 targetOffset = Vector3.one;

					if (casterUnit.target.unit != null)
					{
						targetOffset = casterUnit.target.unit.position - casterUnit.position;
						// Only the direction to the target counts. It is scaled to a fixed length
						// of 1.5 whatever the distance.
						targetOffset = Vector3.Normalize(targetOffset) * 1.5f;
						offset += targetOffset;
					}

					Vector3 position = casterUnit.transform.position + offset;
					input.Add(new Selectable(position));
				}
				else
				{
					// Caster not available locally, rely on CastPosition
					object namedCastPosition;
					bool found = namedValues.TryGetValue(NamedValues.CastPosition, out namedCastPosition);
					if (found)
					{
						// CastPosition must be stored as a Vector3, otherwise the cast throws.
						// With neither a caster nor CastPosition, the output stays empty.
						input.Add(new Selectable((Vector3)namedCastPosition));
					}
				}
			}
		}

		/// <summary>
		/// Gets the local version of the caster, if available
		/// </summary>
		private Unit GetCasterUnit(Dictionary<string, object> namedValues)
		{
			int casterId = NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.CasterId, -1);
			if (casterId == -1)
			{
				return null;
			}

			BattleLogic battleLogic = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic;
			Unit casterUnit = battleLogic.GetCharacter(casterId);
			return casterUnit;
		}

		/// <summary>
		/// Gets the offset where to spawn the unit from the caster's unit position
		/// </summary>
		/// <returns>The offset.</returns>
		private Vector3 GetOffset(Unit unit)
		{
			// Units on the local team spawn 2 units toward +x. Other units spawn toward -x.
			Vector3 offset = new Vector3(2f, 0f, 0f);

			if (unit.team != SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.LocalTeam)
			{
				offset *= -1f; // invert the x axis offset if on the enemy team
			}

			return offset;
		}
	}
}
