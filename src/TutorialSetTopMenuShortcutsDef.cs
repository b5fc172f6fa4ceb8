/*
 * Stores whether top menu shortcuts are available as game value 1 or 0 on the meta player.
 */
using System;

namespace PrivoTro.DragonFire
{
  public class TASetTopMenuShortcuts: TABehaviour<TutorialSetTopMenuShortcutsDef>
  {
  }

  [Serializable]

  public class TutorialSetTopMenuShortcutsDef: TutorialDef
  {
    public bool enabled;

    protected override void ActivateInstantly()
    {
      ClientMetaGame.MetaPlayer.gameValues.SetValue(GameValueId.TopMenuShortcutsAvailable, enabled ? 1 : 0);
    }
  }
}
