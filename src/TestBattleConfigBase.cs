/*
 * Base class for test battle scenes. Start hides the battle menu's canvas and records the asset
 * bundles and sound banks required at that point as a baseline. LoadUnits resets the loader's
 * lists to that baseline, adds the given cards and their boss sound banks, starts a background
 * load and waits until OnAssetLoaded reports that the loader is done. Pause holds or resumes the
 * battle at user-control priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
[RequireComponent(typeof(ScrollBattleLoader))]
public class TestBattleConfigBase : MonoBehaviour
{
	private bool loading;
	protected HashSet<string> basicRequiredAssetBundles = new HashSet<string>();
	protected HashSet<string> basicRequiredSoundBanks = new HashSet<string>();
	
	protected virtual IEnumerator Start()
	{
		if (GameManagers.Loaded)
		{
			yield return StartCoroutine(DisableBattleCanvas());
			foreach (var requiredAssetBundle in AssetBundleLoader.requiredBundles)
			{
				basicRequiredAssetBundles.Add(requiredAssetBundle);
			}
			foreach (var requiredSoundbank in AssetBundleLoader.requiredSoundBanks)
			{
				basicRequiredSoundBanks.Add(requiredSoundbank);
			}
		}
	}

	private IEnumerator DisableBattleCanvas()
	{
		var battleState = MenuManager.instance.GetLoadedMenuState<BattleMenuState>();
		// Polls once per end of frame until the battle menu state has loaded, then waits one more
		// frame before disabling it.
		while (battleState == null)
		{
			yield return new WaitForEndOfFrame();
			battleState = MenuManager.instance.GetLoadedMenuState<BattleMenuState>();
		}
		yield return null;
		if (battleState != null)
		{
			var canvas = battleState.GetComponent<Canvas>();
			if (canvas != null)
			{
				// Disabling the canvas and the raycaster stops the battle UI from drawing and from
				// taking clicks.
				canvas.enabled = false;
			}
			var raycaster = battleState.GetComponent<GraphicRaycaster>();
			if (raycaster != null)
			{
				raycaster.enabled = false;
			}
		}
	}

	public IEnumerator LoadUnits(HashSet<int> requiredUnitsToLoad)
    {
	    loading = true;

	    // Iterates over copies, because entries are removed from the original collections inside
	    // these loops.
	    foreach (var requiredAssetBundles in AssetBundleLoader.requiredBundles.ToList())
	    {
		    if (!basicRequiredAssetBundles.Contains(requiredAssetBundles))
		    {
				AssetBundleLoader.requiredBundles.Remove(requiredAssetBundles);
			}
	    }
	    foreach (var requiredSoundbank in AssetBundleLoader.requiredSoundBanks.ToList())
	    {
		    if (!basicRequiredSoundBanks.Contains(requiredSoundbank))
		    {
			    AssetBundleLoader.requiredSoundBanks.Remove(requiredSoundbank);
		    }
	    }

	    // SetAdditionalCards receives its own copy, so later edits to the caller's set do not
	    // reach it.
	    HashSet<int> requiredUnitsClone = new HashSet<int>(requiredUnitsToLoad);
	    AssetBundleLoader.SetAdditionalCards(requiredUnitsClone);

	    foreach (var cardId in requiredUnitsClone)
	    {
		    var cardConfig = CardConfigs.GetCardById(cardId);
		    if (cardConfig == null)
			    continue;

		    // Cards without a config or without a boss sound bank are skipped.
		    var bossSoundBank = cardConfig.bossSoundBank;
		    if (bossSoundBank == null)
			    continue;

		    AssetBundleLoader.requiredSoundBanks.Add(bossSoundBank);
	    }

	    LevelLoader.LoadAssetLoaderInBackground();

	    // loading stays true until AssetBundleLoaderDone arrives. OnAssetLoaded then clears it and
	    // unsubscribes.
	    Messenger.AddListener("AssetBundleLoaderDone", OnAssetLoaded);
	    yield return new WaitUntil((() => { return !loading; }));
    }

	public void OnAssetLoaded()
	{
		loading = false;
		Messenger.RemoveListener("AssetBundleLoaderDone", OnAssetLoaded);
	}
	
	public void Pause(bool state)
	{
		if (state)
		{
			SingletonMonoBehaviour<BattleField>.Instance.handler.Pause(BattleHandler.PausePriorityLevel.UserControl);
		}
		else
		{
			SingletonMonoBehaviour<BattleField>.Instance.handler.Resume(BattleHandler.PausePriorityLevel.UserControl);
		}
	}
}
}
