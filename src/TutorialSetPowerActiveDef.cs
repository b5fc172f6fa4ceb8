/*
 * Turns a battle unit's charged power or spawn power on or off, finding the unit by id and team;
 * any other power type only logs a warning.
 */
using System;
using PrivoTro.DragonFire.PowerSystem;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class TASetPowerActive: TABehaviour<TutorialSetPowerActiveDef>
  {
  }

  [Serializable]
  public class TutorialSetPowerActiveDef: TutorialDef
  {
    public Team team;
    public int unitId = 45;
    public TriggerType powerType = TriggerType.ChargedPowerActivated;
    public bool activate;
    [Range(0,1)]public float currentCharge;

    protected override void ActivateInstantly()
    {
      Unit unit= BattleField.Instance.handler.Logic.FindUnit(unitId,team);
      if (unit == null)
      {
        // If the unit cannot be found, an error is logged and everything is left unchanged.
        Debug.LogError("Unit " + unitId + " could not be found");
        return;
      }

      switch (powerType)
      {
        case TriggerType.ChargedPowerActivated:
          unit.chargedPower.enabled = activate;
          // The charge is written whether the power is being enabled or disabled.
          unit.chargedPowerCharge = currentCharge;
          if (activate)
          {
            unit.overrideChargedPowerRegenRate = null; //restore regular rage regeneration
          }
          else
          {
            unit.overrideChargedPowerRegenRate = 0; //set no rage regeneration
          }
          break;
        case TriggerType.Spawned:

          if (unit.spawnPower != null)
          {
            unit.spawnPower.enabled = activate;
            // Enabling a spawn power that is Valid for the unit resets its overridden standing
            // animations and puts the unit back into EnteringLevel; disabling only clears enabled.
            if (activate && unit.spawnPower.Valid(unit))
            {
              unit.animationHandler.ResetOverriddenAnimations(Unit.State.Standing);
              unit.SetState(Unit.State.EnteringLevel);
            }
            
          }
          break;
        case TriggerType.Death:
        default:
          Debug.LogWarning("Not yet implemented for power of type " + powerType);
          break;
      }
    }
  }
}
