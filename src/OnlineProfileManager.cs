/*
 * Fills in the names of a list of OnlineProfile objects from a local OnlineProfileCache. If any
 * stay unresolved, it asks the vallara service client for them and reads the cache again when the
 * reply arrives. The callback gets the reply's error, or ErrorNone when the cache alone was
 * enough.
 */
using System.Collections.Generic;
using UnityEngine;



namespace PrivoTro.DragonFire
{
  public class OnlineProfileManager
  {
    public OnlineProfileCache cache = new OnlineProfileCache();

    public OnlineProfileManager()
    {

    }

    public delegate void ProfileQueryDelegate();

    public void ResolveProfiles(Ubiservices.OnProfilesReceivedDelegate callback, List<OnlineProfile> profileIds)
    {
      // Only cache hits are counted, so a profile that is not in the cache still triggers the
      // server request even if it was resolved earlier.
      int resolvedCount = InternalResolveFromCache(profileIds);
      if (resolvedCount < profileIds.Count)
      {
        // request all from server, then update
        OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraServiceClient.RequestProfiles(delegate (OnlineError err) 
        {
          // This is a second cache pass after the reply, and its count is ignored. Any profile
          // still missing from the cache keeps its old status, and the callback still gets err.
          InternalResolveFromCache(profileIds);

          if(callback != null)
            callback(err);
        }, profileIds);
      }
      else
      {
        if(callback != null) callback(OnlineError.ErrorNone);
      }
    }

    int InternalResolveFromCache(List<OnlineProfile> profileIds)
    {
      // resolve what we can from cache
      int resolvedCount = 0;
      foreach (OnlineProfile profile in profileIds)
      {
        OnlineProfileCache.ProfileEntry entry = cache.Get(profile.profileId);
        if (entry != null)
        {
          profile.name = entry.name;
          profile.status = OnlineProfile.Status.Resolved;
          Debug.Log(string.Empty + profile.profileId + " -> " + profile.name);
          ++resolvedCount;
        }
      }
      return resolvedCount;
    }

    public void AddProfile(string profileId, string name)
    {
      cache.Add(profileId, name);
    }
  }
}
