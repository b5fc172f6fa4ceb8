/*
 * Tracks Wwise sound banks through three states held in this class: requested but not yet reported
 * (loading), loaded (cache), and released but still resident for a grace period (unloading).
 * OnAwake hands the cache dictionary to the controller, and the controller's load callback writes
 * into it, which is what makes IsLoaded true. Update moves banks out of loading once they appear
 * in the cache, and tells the controller to drop banks whose grace period has run out. Calling
 * Load again during the grace period revives the bank without reloading it in the engine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrivoTro.DragonFire.Sounds;
using UnityEngine;
namespace PrivoTro.DragonFire
{
	public class SoundBankCache : OnDemandSingletonMonoBehaviour<SoundBankCache>
	{
	    /// <summary>
	    /// Grace period in unscaled seconds. A bank released at time 10.0 is unloaded by the first
	    /// Update at or after 13.5.
	    /// </summary>
	    private const float unloadingDelay = 3.5f;
	    /// <summary>
	    /// Names whose load the controller accepted but has not yet reported into cache. Update
	    /// clears them.
	    /// </summary>
	    private HashSet<string> loading = new HashSet<string>();
	    /// <summary>
	    /// Banks released without force, keyed by name, each with its release time stamped. They
	    /// are no longer in cache, so IsLoaded reports false for them.
	    /// </summary>
	    private Dictionary<string, SoundBankInfo> unloading = new Dictionary<string, SoundBankInfo>();
	    private Dictionary<string, SoundBankInfo> cache = new Dictionary<string, SoundBankInfo>();
	    private SoundBankCacheController soundBankController;
	    public static bool IsLoaded(string soundbank)
	    {
	        return Instance.soundBankController.IsLoaded(soundbank);
	    }
	    public static bool Load(string soundbank)
	    {
	        return Instance._Load(soundbank);
	    }
	    public static CustomYieldInstruction LoadAsync(string soundbank)
	    {
	        Load(soundbank);
	        // IsLoaded only checks that the name is a key of cache, so the wait also ends when a
	        // load failed and the callback stored an entry flagged as missing.
	        return new WaitUntil(() => IsLoaded(soundbank));
	    }
	    /// <summary>
	    /// With force true the bank is unloaded at once instead of after the grace period.
	    /// </summary>
	    public static void Unload(string soundbank, bool force = false)
	    {
	        Instance._Unload(soundbank, force);
	    }

	    public static List<SoundBankInfo> GetLoadedSoundBanks()
	    {
	        return Instance.soundBankController.GetLoadedSoundBanks();
	    }

	    public static IEnumerable<string> unloadingSoundBanks
	    {
	        get
	        {
	            // This is a lazy projection over the live dictionary, evaluated only when the
	            // caller enumerates it.
	            return Instance.unloading.Select(entry => entry.Key);
	        }
	    }

	    public static IEnumerable<string> loadingSoundBanks
	    {
	        get
	        {
	            // Returns the live set itself rather than a copy.
	            return Instance.loading;
	        }
	    }
	    /// <summary>
	    /// Kept across scene loads, as the banks it tracks stay loaded in the engine.
	    /// </summary>
	    protected override bool DestroyOnLoad
	    {
	        get { return false; }
	    }
	    protected override void OnAwake()
	    {
	        base.OnAwake();
	        soundBankController = new SoundBankCacheWwiseController(cache);
	    }
	    bool _Load(string soundbankName)
	    {
	        // Null or empty names count as success without touching the controller.
	        if (string.IsNullOrEmpty(soundbankName))
	            return true;

	        if (IsLoaded(soundbankName))
	            return true;
	        // Moving the entry back to cache stops Update from unloading this bank from the engine.
	        if (unloading.ContainsKey(soundbankName))
	        {
	            cache[soundbankName] = unloading[soundbankName];
	            unloading.Remove(soundbankName);
	            return true;
	        }
	        else if (!loading.Contains(soundbankName))
	        {
	            // The name is recorded as loading only when the controller accepts the request. A
	            // false result leaves no state behind, and the method returns false.
	            if (soundBankController.Load(soundbankName))
	            {
	                loading.Add(soundbankName);
	                return true;
	            }
	        }
	        else if (loading.Contains(soundbankName))
	            return true;
	        return false;
	    }
	    void _Unload(string soundbankName, bool force = false)
	    {
	        // A bank that is still loading is unloaded immediately, whatever force says, because
	        // it has no cache entry to stamp.
	        if (loading.Contains(soundbankName))
	        {
	            soundBankController.Unload(soundbankName);
	            loading.Remove(soundbankName);
	        }
	        else if (IsLoaded(soundbankName))
	        {
	            if (force)
	            {
	                soundBankController.Unload(soundbankName);
	                loading.Remove(soundbankName);
	                unloading.Remove(soundbankName);
	                cache.Remove(soundbankName);
	            }
	            else
	            {
	                // The release time stamped here feeds the grace-period check in Update.
	                var bankInfo = cache[soundbankName];
	                bankInfo.unloadingTimeStamp = Time.unscaledTime;
	                unloading[soundbankName] = bankInfo;
	                cache.Remove(soundbankName);
	            }
	        }
	    }

	    public void Update()
	    {
	        if (unloading.Count > 0)
	        {
	            // Expired names are collected first and removed after the loop, because removing
	            // from a dictionary while enumerating it with foreach throws.
	            var unloaded = ListPool<string>.Get();
	            // Clearing makes the list empty whatever the pool hands back.
	            unloaded.Clear();
	            foreach(var entry in unloading)
	            {
	                var bankInfo = entry.Value;
	                // Uses unscaled time, so a paused or slowed time scale does not delay
	                // unloading.
	                if (bankInfo.unloadingTimeStamp + unloadingDelay <= Time.unscaledTime)
	                {
	                    soundBankController.Unload(bankInfo.name);
	                    unloaded.Add(bankInfo.name);
	                }
	            }
	            foreach (var u in unloaded)
	            {
	                unloading.Remove(u);
	            }
	            ListPool<string>.Release(unloaded);
	        }
	        if (loading.Count > 0)
	        {
	            var removedSoundBanks = ListPool<string>.Get();
	            removedSoundBanks.Clear();
	            foreach (var entry in loading)
	            {
	                // A bank leaves loading once the controller callback has added it to cache,
	                // whether it loaded or was flagged missing.
	                if (IsLoaded(entry))
	                {
	                    removedSoundBanks.Add(entry);
	                }
	            }
	            foreach (var removedSoundBank in removedSoundBanks)
	            {
	                loading.Remove(removedSoundBank);
	            }
	            ListPool<string>.Release(removedSoundBanks);
	        }
	    }
	}
}
