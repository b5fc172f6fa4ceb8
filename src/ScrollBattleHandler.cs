/*
 * Local battle handler that uses ScrollBattleLogic as its battle logic, then runs the base setup.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class ScrollBattleHandler : LocalBattleHandler
  {
    protected override void SetBattleLogic()
    {
      // Logic is set before the base call, which runs afterwards.
      Logic = gameObject.GetOrAddComponent<ScrollBattleLogic>();
      base.SetBattleLogic();
    }
  }
}
