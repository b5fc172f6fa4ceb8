/*
 * While active, this effect moves a unit to the other team and marks it with the MindControlled
 * tag, a blue tint and an icon. On deactivation it undoes those changes for the unit itself. It
 * also undoes them for MindControlled units on the unit's team whose parentId equals the unit's
 * id. Activate and RevertSwitchTeam mirror each other, so any marker added in one must also be
 * removed in the other.
 */
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
	public class SwitchTeamEffect : Effect
	{
		/// <summary>
		/// Each instance keeps its own value, set in Activate. Deactivate only reverts units
		/// when this instance has activated.
		/// </summary>
		private int activeInstanceId;
		private readonly string icon = "MindcontrolIconEffect";

		public SwitchTeamEffect(Dictionary<string, fsData> config, ActiveEffectData data, EffectNode owner) : base(config, data, owner)
		{

		}

		/// <summary>
		/// This colour is shared across all instances, and RemoveTint is given the same value that
		/// AddTint received.
		/// </summary>
		public static Color switchTeamColor = new Color(0.1f, 0.5f, 1.0f, 1.0f);
		
		protected override void Activate (int unitId)
		{
			Unit character = GetCharacter(unitId);
			
			if (character == null) 
			{
				return;
			}
			
			character.handler.SwitchTeam();
			character.AddTag(StringHash.MindControlled);
			character.AddTint(switchTeamColor);
			activeInstanceId = data.effect.uniqueId.GetHashCode();
			character.iconContainer.AddIcon(icon, this);
		}
		
		protected override void Deactivate (int unitId)
		{
			Unit character = GetCharacter(unitId);

			if (character == null) 
			{
				return;
			}
			
			if (activeInstanceId != data.effect.uniqueId.GetHashCode())
			{
				return;
			}

			// The lookup uses the character's team while it is still switched, which is why the
			// owner is reverted only after this loop.
			IEnumerable<Unit> characters = logic.GetCharactersForTeam(character.team);
			foreach (Unit unit in characters)
			{
				if (unit.parentId == character.id && unit.HasTag(StringHash.MindControlled))
				{
					RevertSwitchTeam(unit);
				}
			}
			
			RevertSwitchTeam(character);
		}
		
		/// <summary>
		/// Calling SwitchTeam again toggles the unit back to its previous team.
		/// </summary>
		void RevertSwitchTeam(Unit unit)
		{
			unit.handler.SwitchTeam();
			unit.RemoveTag(StringHash.MindControlled);
			unit.RemoveTint(switchTeamColor);
			unit.iconContainer.RemoveIcon(icon, this);
		}
	}
}
