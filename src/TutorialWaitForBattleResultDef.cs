/*
 * Holds a tutorial step until a battle ends with the wanted outcome. Activation subscribes two
 * handlers and adds an exit requirement on ended. localIsEnough picks which one counts:
 * "EndBattle" with the local results, or "OnOnlineBattleResult" with the online result. Reset
 * unsubscribes and clears the flags.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TAWaitForBattleResult : TABehaviour<TutorialWaitForBattleResultDef>
  {
  }
  [Serializable]
  public class TutorialWaitForBattleResultDef : TutorialDef, IConstructableFromJsonAuto
  {
    public bool victory = true;

    public bool localIsEnough;

    bool ended;
    bool active;

    /// <summary>
    /// Each copy subscribes its own handlers while it is active, so its own flags track the result.
    /// </summary>
    protected override void ActivateInstantly()
    {
      var requirement = new DelegateRequirement(CheckEnd);
      exitRequirements.Add(requirement);

      // The active flag keeps a repeated activation from subscribing the handlers a second time.
      if (!active)
      {
        Messenger.AddListener("EndBattle", ResultHandler);
        Messenger<bool>.AddListener("OnOnlineBattleResult", OnlineResultHandler);
      }
      active = true;
    }

    void ResultHandler()
    {
      // A result that differs from victory leaves ended false.
      if (!active || !localIsEnough)
        return;
      else if (ClientMetaGame.MetaPlayer.activeBattleData.results.victory == victory)
        ended = true;
    }

    void OnlineResultHandler(bool result)
    {
      if (!active || localIsEnough)
        return;
      else if (result == victory)
        ended = true;
    }

    public override void Reset()
    {
      base.Reset();
      if (active)
      {
        Messenger.RemoveListener("EndBattle", ResultHandler);
        Messenger<bool>.RemoveListener("OnOnlineBattleResult", OnlineResultHandler);
      }
      ended = false;
      active = false;
    }

    private bool CheckEnd()
    {
      return ended;
    }
  }
}
