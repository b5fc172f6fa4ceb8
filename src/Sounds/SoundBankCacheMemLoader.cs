/*
 * Loads Wwise sound banks in two ways and records the results in the shared cache. Banks found in
 * an asset bundle are read as bytes, pinned in managed memory, moved to a 16-byte aligned address
 * when needed, and handed to the engine synchronously. The pin is kept in pinnedArrays until
 * Unload. SoundBank_BASE is instead loaded by name through the engine, and callBack fills the
 * cache when the engine reports back. The public Load returns false only when the bank's bundle is
 * not loaded yet.
 */
using UnityEngine;

using System.Collections.Generic;
namespace PrivoTro.DragonFire.Sounds
{
	public class SoundBankCacheMemLoader : SoundBankCacheController
	{
		private const int WaitMs = 50;
		List<uint> bankIds = new List<uint>();
		/// <summary>
		/// Pins keyed by bank name. Each must stay allocated while the engine holds the bank's
		/// pointer, and is freed in Unload.
		/// </summary>
		Dictionary<string, System.Runtime.InteropServices.GCHandle> pinnedArrays = new Dictionary<string, System.Runtime.InteropServices.GCHandle>();
		System.IntPtr ms_pInMemoryBankPtr = System.IntPtr.Zero;
		public SoundBankCacheMemLoader(Dictionary<string, SoundBankInfo> cache) : base(cache)
		{

		}
		private bool Load(string soundbankName, byte[] bytes)
		{
			uint bankSize = 0;  // Size of the data to load.

			// Get the pointer to the data, page aligned.
			try
			{
				// Pinning fixes the array's address, so the pointer passed to the engine stays
				// valid while the garbage collector moves objects.
				ms_pinnedArray = System.Runtime.InteropServices.GCHandle.Alloc(bytes, System.Runtime.InteropServices.GCHandleType.Pinned);
				ms_pInMemoryBankPtr = ms_pinnedArray.AddrOfPinnedObject();
				// The size passed to the engine stays the original length even when a padded copy
				// is used.
				bankSize = (uint)bytes.Length;

				//Check alignment.
				#region AkBankPlatformInitSetting.h
				const long AK_BANK_PLATFORM_DATA_ALIGNMENT = 16;//AkPlatformInitSettings.uBankPoolAlignSize
				const long AK_BANK_PLATFORM_DATA_ALIGNMENT_MASK = AK_BANK_PLATFORM_DATA_ALIGNMENT - 1;
				#endregion
				// Worked case with mask 15: an address ending in 0x4 fails the check, so the bytes
				// go into a buffer 16 bytes longer. If that buffer starts at 0x2008, val is
				// (0x2008 + 15) & ~15 = 0x2010 and shift is 8. The extra 16 bytes leave room for
				// any shift up to 15.
				if ((ms_pInMemoryBankPtr.ToInt64() & AK_BANK_PLATFORM_DATA_ALIGNMENT_MASK) != 0)
				{
					var newBytes = new byte[bytes.Length + AK_BANK_PLATFORM_DATA_ALIGNMENT];
					var newPinned = System.Runtime.InteropServices.GCHandle.Alloc(newBytes, System.Runtime.InteropServices.GCHandleType.Pinned);

					var newMemPtr = newPinned.AddrOfPinnedObject();
					int shift = 0;
					if ((newMemPtr.ToInt64() & AK_BANK_PLATFORM_DATA_ALIGNMENT_MASK) != 0)
					{
						var val = ((newMemPtr.ToInt64() + AK_BANK_PLATFORM_DATA_ALIGNMENT_MASK) & ~AK_BANK_PLATFORM_DATA_ALIGNMENT_MASK);
						shift = (int)(val - newMemPtr.ToInt64());
						newMemPtr = new System.IntPtr(val);
					}
					System.Array.Copy(bytes, 0, newBytes, shift, bytes.Length);

					ms_pInMemoryBankPtr = newMemPtr;
					// The original pin is released, and the aligned copy's pin replaces it in the
					// field used below.
					ms_pinnedArray.Free();
					ms_pinnedArray = newPinned;
				}
			}
			catch
			{
				throw new System.Exception("A mystical error.");
			}
			uint bankId;
			AKRESULT eResult = AkSoundEngine.LoadBank(ms_pInMemoryBankPtr, bankSize, out bankId);
			switch (eResult)
			{
				case AKRESULT.AK_Success:
				// An already-loaded result is treated as success and cached like a new load.
				case AKRESULT.AK_BankAlreadyLoaded:
					cache[soundbankName] = new SoundBankInfo
					{
						name = soundbankName,
						inMemoryBankPtr = ms_pInMemoryBankPtr,
						bankSize = bankSize,
						missing = false,
						id = bankId
					};
					pinnedArrays[soundbankName] = ms_pinnedArray;
					// Byte loads finish synchronously, so the loaded message is sent here rather
					// than from a callback.
					Messenger<string>.Broadcast("SoundBankLoaded", soundbankName);
					return true;
				default:
					Debug.LogError("AkMemBankLoader: bank loading failed with result " + eResult.ToString());
					// On failure the pin is freed and nothing is cached.
					ms_pinnedArray.Free();
					return false;
			}
		}

		bool Load(string soundbank, bool tryFromAssetBundle)
        {
	        if (IsLoaded(soundbank))
	            return true;

	        if (tryFromAssetBundle)
	        {
	            var assetPath = soundbank + ".bnk";
	            var assetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(assetPath);
	            if (assetConfig == null)
	            {
	                Debug.LogError("Asset " + assetPath + " not found!");
	                return false;
	            }
	            var file = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAssetWithoutAddingToCache<TextAsset>(assetConfig.Bundle, assetConfig.Name);
	            if (file == null)
	            {
	                Debug.LogError("Was unable to load asset " + assetConfig.Name + " from the bundle " + assetConfig.Bundle);
	                return false;
	            }
	            // Goes through the byte path, which caches the bank itself on success.
	            return Load(soundbank, file.bytes);
	        }
	        uint bankId;
            var result = AkSoundEngine.LoadBank(soundbank, callBack, soundbank, AkSoundEngine.AK_DEFAULT_POOL_ID, out bankId);
            switch (result)
            {
                case AKRESULT.AK_Success:
                case AKRESULT.AK_BankAlreadyLoaded:
                    // Name-based loads complete in callBack. The ID is remembered so the callback
                    // caches only banks this loader started.
                    bankIds.Add(bankId);
                    return true;
                default:
                    Debug.LogError("Failed loading bank " + soundbank);
                    return false;
            }

        }

		System.Runtime.InteropServices.GCHandle ms_pinnedArray;
		public override bool Load(string soundbank)
		{
	        if (IsLoaded(soundbank))
	            return true;
	        var assetBundleManager = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetBundleManager;

	        // The base bank is loaded by name and reported as success whatever the engine returns.
	        if (soundbank == "SoundBank_BASE")
	        {
	            Load(soundbank, false);
	            // define Base separately, always loaded and can be found from the project
	            return true;
	        }

	        string assetBundleName = soundbank + ".bnk";
	        var assetConfig = OnDemandSingletonMonoBehaviour<GameManagers>.Instance.AssetConfigs.FindAssetConfig(assetBundleName);
	        if (assetConfig == null)
	        {
	            if (Debug.isDebugBuild)
	            {
	                Debug.LogWarning("WARNING: Soundbank " + soundbank + " not found");
	            }
	            // A bank with no asset config is logged only in debug builds and is still reported
	            // as handled.
	            return true;
	        }
	        if (assetBundleManager.IsAssetBundleLoaded(assetConfig.Bundle))
	        {
	            // Warns only when the bank is still not cached after the attempt.
	            if (!Load(soundbank, true) && !IsLoaded(soundbank))
	                Debug.LogWarning("Failed to load " + soundbank);
	            if (assetConfig != null)
	            {
	                var bundle = assetBundleManager.GetLoadedAssetBundle(assetConfig.Bundle);
	                // The bundle is unloaded right after extraction only when this bank is its
	                // only asset and the bundle is not listed as required. The Unity object test
	                // also skips a destroyed bundle.
	                if (bundle && bundle.GetAllAssetNames().Length == 1 && !AssetBundleLoader.requiredBundles.Contains(assetConfig.Bundle))
	                    assetBundleManager.UnloadAssetBundle(assetConfig.Bundle);
	            }
	            return true;
	        }
	        // False means the bundle is not loaded yet, so the caller can try again later.
	        return false;
		}
		public override void Unload(string soundbank, bool force = false)
		{
			if (cache.ContainsKey(soundbank))
			{
				var item = cache[soundbank];
				// The engine unloads the bank before the pin is freed, so the buffer stays fixed
				// while the engine may still read it.
				AkSoundEngine.UnloadBank(soundbank, item.inMemoryBankPtr);
				System.Runtime.InteropServices.GCHandle pinned;
				if (pinnedArrays.TryGetValue(soundbank, out pinned))
				{
					pinned.Free();
					pinnedArrays.Remove(soundbank);
				}

				cache.Remove(soundbank);
			}
		}

		void callBack(
		                                 uint bankId,
		                                 System.IntPtr inMemoryBankPtr,
		                                 AKRESULT loadResult,
		                                 uint memPoolId,
		                                 object cookie)
		{
	        // The cookie is the bank name that the name-based LoadBank call passed in.
	        if (loadResult == AKRESULT.AK_Success || loadResult == AKRESULT.AK_BankAlreadyLoaded)
	        {
	            if (bankIds.Contains(bankId))
	            {
	                bankIds.Remove(bankId);
	                cache[(string)cookie] = new SoundBankInfo
	                {
	                    name = (string)cookie,
	                    missing = false,
	                    inMemoryBankPtr = inMemoryBankPtr,
	                    id = bankId
	                };
	            }
	            Messenger<string>.Broadcast("SoundBankLoaded", (string)cookie);
	        }
	        else
	        {
	            // A failed load still creates a cache entry, flagged missing, so IsLoaded turns
	            // true and anything waiting on it stops.
	            cache[(string)cookie] = new SoundBankInfo { name = (string)cookie, missing = true, id = bankId };
	            Debug.LogError("Failed to load sound bank: " + (string)cookie + " code: " + loadResult);
	            Messenger<string>.Broadcast("SoundBankLoaded", (string)cookie);
	        }
		}
	}
}
