/*
 * Adjusts the local or opponent player's mana during a battle: the current amount, a multiplying
 * speed modifier, or the base speed.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TASetMana : TABehaviour<TutorialSetManaDef>
  {
  }

  [Serializable]
  public class TutorialSetManaDef:TutorialDef
  {
    public float mana;
    public float manaSpeedRatio;
    public float manaSpeed;
    public bool opponent;

    protected override void ActivateInstantly()
    {
      if (BattleField.Instance!=null)
      {
        var manaObj = opponent ? BattleField.Instance.handler.Logic.OpponentPlayer.Mana : BattleField.Instance.handler.Logic.LocalPlayer.Mana;

        // A field left at zero means that value stays unchanged, so mana cannot be set to exactly
        // zero here.
        if (mana != 0)
          manaObj.CurrentMana = mana;

        if (manaSpeedRatio!=0)
          manaObj.currentSpeed.AddModifier(new Modifier("tutorialModMultiplier", "* " +manaSpeedRatio));

        if (manaSpeed != 0)
          manaObj.currentSpeed.baseValue = manaSpeed;
      }
      
    }
  }
}
