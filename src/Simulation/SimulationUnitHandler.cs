/*
 * Unit handler for simulated battles. It turns off zapping, lets unit powers fire only when the
 * global settings allow, and records per-team figures into the first result entry of
 * simulationData as units are set up and damaged.
 */
namespace PrivoTro.DragonFire.Simulation
{
	public class SimulationUnitHandler : LocalUnitHandler
	{
		public SimulationData simulationData;

		public bool usePowers
		{
			get
			{
				// Without data or global settings, powers stay on.
				if (simulationData == null || simulationData.globalData == null)
					return true;
				return simulationData.globalData.usePowers;
			}
		}
		
		protected override bool CheckZap()
		{
			return false;
		}
		
		public override void ActivateChargedPower(bool alreadyDuringAnimation = false)
		{
			if (usePowers)
				base.ActivateChargedPower(alreadyDuringAnimation);
		}
		
		public override void ActivateSpawnPower(bool alreadyDuringAnimation = false)
		{
			if (usePowers)
				base.ActivateSpawnPower(alreadyDuringAnimation);
		}
		
		public override void ActivateDeathPower(bool alreadyDuringAnimation = false)
		{
			if (usePowers)
				base.ActivateDeathPower(alreadyDuringAnimation);
		}
		
		public override void AfterSetup()
		{
			base.AfterSetup();
			
			// Each unit adds its MaxHealth to its team's total: team 0 to player1health, any other
			// team to player2health.
			if (simulationData != null && simulationData.results != null && simulationData.results.Count > 0)
			{
				SimulationResultData result = simulationData.results[0];
				int maxHealth = unit.GetProperty<RevertablePropertyInt>(Unit.Property.MaxHealth).value;
				if (unit.team == 0)
				{
					result.player1health += maxHealth;
				}
				else
				{
					result.player2health += maxHealth;
				}
			}
		}
		
		public override void HandleDamage(int attackerId, int amount, bool hideDamage, bool showBlood = true)
		{
			// Needs simulationData with at least one result. Damage taken by a team 0 unit is
			// added to player2hp, and damage to any other team goes to player1hp, before the base
			// handler applies it.
			SimulationResultData result = simulationData.results[0];
			if (unit.team == 0)
			{
				result.player2hp += amount;
			}
			else
			{
				result.player1hp += amount;
			}
			base.HandleDamage(attackerId, amount, hideDamage, showBlood);
		}
	}
}
