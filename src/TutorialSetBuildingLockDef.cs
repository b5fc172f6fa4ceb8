/*
 * Locks or unlocks a village building by its name key, in both its shown state and its stored
 * unlock data.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class TASetBuildingLock : TABehaviour<TutorialSetBuildingLockDef>
  {
  }

  [Serializable]
  public class TutorialSetBuildingLockDef : TutorialDef
  {
    [Tooltip("DailyShop | BoardGameStore | DeckBuilder")] 
    public string buildingNameKey = string.Empty;
    public bool locked=true;

    protected override void ActivateInstantly()
    {
      BuildingData data = ClientMetaGame.MetaPlayer.FindBuildingByNameKey(buildingNameKey);
      // Show is passed the inverse of locked, so unlocking shows the building and locking hides
      // it.
      Village.Instance.coreBuildingsRegistered.Find(x => x.buildingNameKey == buildingNameKey).Show(!locked);
      data.SetUnlock(!locked);
    }
  }
}
