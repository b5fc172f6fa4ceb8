namespace PrivoTro.DragonFire.PowerSystem
{
	using FullSerializer;
	using System.Collections.Generic;

	/// <summary>
	/// Filter out units by whether or not they have a certain type of power
	/// Inputs: an unit selection
	/// Outputs: a unit selection from which all units with or without a certain type of power have been removed
	/// 
	/// Parameters:
	/// * ChargePower
	/// * OnDeathPower
	/// * OnPlayPower
	/// * NoPower
	/// </summary>
	public class FilterByPowerTypeSelector : Selector
	{
		/// <summary>
		/// These flags are ORed. A unit is kept when it matches any flag that is set, and with no
		/// flags set every unit is removed.
		/// </summary>
		private bool chargePower = false;
		private bool onDeath = false;
		private bool onSpawn = false;
		private bool noPower = false;

		public FilterByPowerTypeSelector(fsData config) : base(config)
		{
			var parameters = config.AsDictionary["Params"].AsDictionary;
			chargePower = JSONUtils.ParseBool("ChargePower", parameters, false);
			onDeath = JSONUtils.ParseBool("OnDeathPower", parameters, false);
			onSpawn = JSONUtils.ParseBool("OnPlayPower", parameters, false);
			noPower = JSONUtils.ParseBool("NoPower", parameters, false);
		}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			if (input.type != Selectable.Type.Unit)
			{
				return;
			}

			for (int i = 0; i < input.Count; i++)
			{
				// The unit must still exist. A null unit would throw inside ShouldFilterOut.
				bool filterOut = ShouldFilterOut(input[i].unitId);
				if (filterOut)
				{
					input.RemoveAt(i);
					i--;
				}
			}
		}

		private bool ShouldFilterOut(int unitId)
		{
			Unit unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.GetCharacter(unitId);
			// Local variables shadow the flag fields of the same name, so the fields are reached
			// through this.
			Power chargePower = unit.card.GetPowerOfType(TriggerType.ChargedPowerActivated);

			Power onDeathPower = unit.card.GetPowerOfType(TriggerType.Death);
			Power onSpawnPower = unit.card.GetPowerOfType(TriggerType.Spawned);

			if (this.chargePower && chargePower != null)
			{
				return false;
			}
			if (this.onDeath && onDeathPower != null)
			{
				return false;
			}
			if (this.onSpawn && onSpawnPower != null)
			{
				return false;
			}
			// NoPower keeps only units that have none of the three power types checked here.
			if (this.noPower && chargePower == null && onDeathPower == null && onSpawnPower == null)
			{
				return false;
			}

			return true;
		}
	}
}
