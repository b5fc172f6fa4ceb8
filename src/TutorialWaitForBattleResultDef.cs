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

    /// <summary>
    /// Picks the event to wait for: the local "EndBattle", or the online result that carries a
    /// victory flag.
    /// </summary>
    public bool localIsEnough;

    bool ended;
    bool active;

    public TutorialWaitForBattleResultDef()
    {
      if (localIsEnough)
        Messenger.AddListener("EndBattle", ResultHandler);
      else
        Messenger<bool>.AddListener("OnOnlineBattleResult", OnlineResultHandler);
    }

    /// <summary>
    /// The copy subscribes its own handler, so its own flags track the result.
    /// </summary>
    public override TutorialDef ShallowCopy()
    {
      TutorialDef retVal = base.ShallowCopy();

      if (localIsEnough)
        Messenger.AddListener("EndBattle", (retVal as TutorialWaitForBattleResultDef).ResultHandler);
      else
        Messenger<bool>.AddListener("OnOnlineBattleResult", (retVal as TutorialWaitForBattleResultDef).OnlineResultHandler);

      return retVal;
    }

    protected override void ActivateInstantly()
    {
      var requirement = new DelegateRequirement(CheckEnd);
      exitRequirements.Add(requirement);

      active = true;
    }

    void ResultHandler()
    {
      // Results that arrive before activation are ignored.
      if (!active)
        return;
      else if (ClientMetaGame.MetaPlayer.activeBattleData.results.victory == victory)
        ended = true;
    }

    void OnlineResultHandler(bool result)
    {
      if (!active)
        return;
      else if (result == victory)
        ended = true;
    }

    /// <summary>
    /// Clearing both flags makes a rerun wait for a new result.
    /// </summary>
    public override void Reset()
    {
      base.Reset();
      ended = false;
      active = false;
    }

    ~TutorialWaitForBattleResultDef()
    {
      if (localIsEnough)
        Messenger.RemoveListener("EndBattle", ResultHandler);
      else
        Messenger<bool>.RemoveListener("OnOnlineBattleResult", OnlineResultHandler);
    }

    private bool CheckEnd()
    {
      return ended;
    }
  }
}
