/*
 * Loads the tutorial music sound bank and keeps it required across loads, pointing one level's
 * sound state at it; when unloading, it drops the bank from the required set instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class TASetBattleMusic : TABehaviour<TutorialSetBattleMusicDef>
  {

  }

  [Serializable]
  public class TutorialSetBattleMusicDef : TutorialDef
  {
    const string soundBankName = "Music_Tutorial";

    public string optionalSoundState;
    public bool unload;
    public string forLevel; //e.g. "Level01"

    string soundStateName
    {
      // An empty or null optionalSoundState falls back to "Tutorial".
      get { return string.IsNullOrEmpty(optionalSoundState) ? "Tutorial" : optionalSoundState; }
    }

    protected override void ActivateInstantly()
    {
      string bankName = soundBankName;
      if (unload)
      {
        // Unloading only removes the name from the required set.
        AssetBundleLoader.persistentRequiredSoundBanks.Remove(bankName);
      }
      else
      {
        SoundBankCache.Load(bankName);
        AssetBundleLoader.persistentRequiredSoundBanks.Add(bankName);
        LevelConfigs.Levels[forLevel].overrideSoundState = soundStateName;
      }
    }
  }
}
