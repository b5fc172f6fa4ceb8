/*
 * Removes units from a Unit selection using a side test that subclasses supply through
 * ShouldFilterOut. The side comes from CastTeam and is replaced by the caster's own team when the
 * caster can still be found.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
	using FullSerializer;
	using System.Collections.Generic;

	/// <summary>
	/// Base class for all selectors that filter by side
	/// </summary>
	public abstract class FilterBySideSelector : Selector
	{
		public FilterBySideSelector(fsData data) : base(data) {}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			BattleLogic battleLogic = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic;

			// Non-unit selections pass through untouched before CastTeam is checked, so they never
			// throw.
			if (input.type != Selectable.Type.Unit)
			{
				return;
			}

			object namedValue;
			bool found = namedValues.TryGetValue(NamedValues.CastTeam, out namedValue);
			if (found)
			{
				Team team = (Team)(int)namedValue;
				object caster;

				if (namedValues.TryGetValue(NamedValues.CasterId, out caster))
				{
					Unit casterUnit = battleLogic.GetCharacter((int)caster);
					if (casterUnit != null)
					{
						team = casterUnit.team;
					}
				}

				for (int i = 0; i < input.Count; i++)
				{
					Unit unit = battleLogic.GetCharacter(input[i].unitId);
					// Units the logic can no longer find are dropped too; decrementing i after
					// RemoveAt keeps the next element from being skipped.
					if (unit == null || this.ShouldFilterOut(team, unit.team))
					{
						input.RemoveAt(i);
						i--;
					}
				}
			}
			else
			{
				throw new System.ArgumentException(GetType().Name + " used without named value CastTeam being available");
			}
		}

		protected abstract bool ShouldFilterOut(Team casterTeam, Team unitTeam);
	}
}
