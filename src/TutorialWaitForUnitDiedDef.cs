/*
 * Defines a tutorial step that finishes when a unit with a given id on a chosen side is gone or
 * dead. Activation turns the side into a team and records whether the unit exists yet; HasDied
 * uses that flag to tell a removed unit from one not yet spawned.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
	[Serializable]
	public class TutorialWaitForUnitDiedDef : TutorialDef
	{
		public int unitid = 0;
		public bool mustHaveSpawned = false;
		public Side side;		
		public DeathType deathType;
		
		Team team;
		
		bool hasSpawned = true;
		
		protected override void ActivateInstantly()
		{
			switch ( side )
			{
				case Side.Friendly:
					team = BattleField.Instance.handler.Logic.LocalPlayer.Team;
					break;
				case Side.Enemy:
					team = BattleField.Instance.handler.Logic.OpponentPlayer.Team;
					break;
				case Side.Both:
					team = Team.Both;
					break;
			}
		
			DelegateRequirement triggerRequirement = new DelegateRequirement(HasDied);
			this.exitRequirements.Add(triggerRequirement);
			
			Unit unit = BattleField.Instance.handler.Logic.FindUnit(unitid, team, false);
			
			if ( unit == null )
			{
				hasSpawned = false;
			}
		}
		
		public bool HasDied()
		{
			Unit unit = BattleField.Instance.handler.Logic.FindUnit(unitid, team, false);
			
			// Once the unit has been found, it counts as spawned, so its later absence ends the
			// step.
			if ( unit != null && hasSpawned == false )
			{
				hasSpawned = true;
			}
			
			// For example, with mustHaveSpawned true and the unit never found, this keeps
			// returning false; a present but not alive unit ends the step only when deathType is
			// Death.
			if ( ( unit == null && ( hasSpawned || mustHaveSpawned == false ) ) ||
				( unit != null && unit.alive == false && deathType == DeathType.Death ) )
			{
				return true;
			}
			
			return false;
		}
		
		public enum DeathType
		{
			Death, Disposed, 
		}
	}
}
