/*
 * Swaps or disables one unit's power and, while active, injects extra radius and damage values
 * into one power's activation data. Activation subscribes ModifyPower to the before-activation
 * callback and sets active; the flag stops repeat activations from subscribing twice. It then
 * finds the unit and installs a matching power for spawn or charged triggers. Reset unsubscribes
 * and clears the flag.
 */
using PrivoTro.DragonFire.PowerSystem;

namespace PrivoTro.DragonFire
{
	public class TAOverridePowerForUnit : TABehaviour<TutorialOverridePowerForUnitDef>
	{
	}

	[System.Serializable]
	public class TutorialOverridePowerForUnitDef : TutorialDef
	{
		public Team team;
		public int unitId = 28;
		public TriggerType powerType = TriggerType.Spawned;
		public string replacePowerId = "TutorialPowerOverride";
		public bool disablePower;
		public float addedRadius = 2.0f;
		public float addedAoEDamage = 70f;

		bool active;

		override protected void ActivateInstantly()
		{
			// ModifyPower is subscribed and changes powers only while active, set here and
			// cleared by Reset.
			if (!active)
				PowerHandler.OnBeforePowerActivationCallbacks += ModifyPower;
			active = true;

			var unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.FindUnit(unitId, team, false);

			if (unit != null) {
				// A matching power must share both the trigger type and the replacement id. With
				// disablePower set, newPower stays null, so nothing is swapped in and the charged
				// case zeroes charge and regen instead.
				Power newPower = disablePower ? null : unit.card.powers.Find(power => power.triggerType == powerType && power.uniqueId == replacePowerId);
				if (newPower != null)
					newPower.enabled = true;

				switch (powerType) {
					case TriggerType.Spawned:
						if (newPower != null)
							unit.spawnPower = newPower;
						break;
					case TriggerType.ChargedPowerActivated:
						if (newPower != null)
							unit.chargedPower = newPower;
						if (disablePower) {
							unit.chargedPowerCharge = 0;
							unit.SetProperty(Unit.Property.ChargedPowerRegenRate, new RevertablePropertyFloat(0));
						}
						break;
					// Any other trigger type is logged as an error and changes nothing on the
					// unit.
					default:
					   UnityEngine.Debug.LogError("type: " + powerType + " is not supported for override");
						break;
				}
			} else {
				UnityEngine.Debug.LogWarning("Could not find unit with id: " + unitId);
			}
		}

		public override void Reset()
		{
			base.Reset ();
			PowerHandler.OnBeforePowerActivationCallbacks -= ModifyPower;
			active = false;
		}

		void ModifyPower(ActivePowerData powerData)
		{
			// HACK: Hardcoded Tweek an extending charge power radius
			if (active && powerData.power.uniqueId == "28_Tweek The Kid_1" && replacePowerId == "TutorialPowerOverride") {
				powerData.namedValues["TutorialAddedRadius"] = this.addedRadius;
				powerData.namedValues["TutorialAddedDamage"] = this.addedAoEDamage;
			}
		}
	}
}
