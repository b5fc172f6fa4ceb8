/*
 * Queues game value changes and writes them to the game state service in batches. Each progress
 * type has a pending bit and a syncing bit, so only one write per type is in flight at a time.
 * Values arrive through the GameValueChanged message or AddGameValue. Update starts a write while
 * the session is connected, and the write callback drops the entries it saved. Episode, deck,
 * outfit and avatar writes go straight to the service with a null callback and are not queued.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  [System.Serializable]
  public class OnlineProgressManager
  {
    /// <summary>
    /// The values are bit flags, so each type owns one bit in both pendingTypes and syncingTypes.
    /// </summary>
    enum ProgressType
    {
      GameValues = 1 << 0,
    }

    [SerializeField]
    int pendingTypes = 0;

    [SerializeField]
    int syncingTypes = 0;

    Dictionary<GameValueId, int> gameValueQueue = new Dictionary<GameValueId, int>();

    public OnlineProgressManager()
    {
      // Subscribing in the constructor means every constructed instance queues value changes from
      // then on.
      Messenger<GameValueData>.AddListener("GameValueChanged", OnGameValueChanged);
    }

    void OnGameValueChanged(GameValueData data)
    {
      AddGameValue(data.id, data.newValue);
    }

    void SetPendingType(ProgressType type)
    {
      pendingTypes |= (int)type;
    }

    /// <summary>
    /// Returns true only when the type is pending and not already syncing, and then marks it as
    /// syncing. A second call before FinishSyncing returns false.
    /// </summary>
    bool StartSyncing(ProgressType type)
    {
      if ((syncingTypes & (int)type) != 0)
      {
        // already on the way - invalid but nothing could be done about it really
        return false;
      }
      else if ((pendingTypes & (int)type) != 0)
      {
        syncingTypes |= (int)type;
        return true;
      }
      return false;
    }

    void FinishSyncing(ProgressType type)
    {
      syncingTypes &= ~(int)type;
    }

    void ClearPending(ProgressType type)
    {
      pendingTypes &= ~(int)type;
    }

    public void Reset()
    {
      gameValueQueue.Clear();
      pendingTypes = 0;
      syncingTypes = 0;
    }

    public void SetSyncEpisode()
    {
      ClientMetaPlayer.EpisodeMetaDataContainer episodeMetaData = null;
      if (ClientMetaGame.MetaPlayer.EpisodeNodeMetaData.TryGetValue(ClientMetaGame.MetaPlayer.ActiveEpisode, out episodeMetaData))
      {
        OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.RequestWriteEpisode(null, ClientMetaGame.MetaPlayer.ActiveEpisode, episodeMetaData);
      }
      else
      {
        Debug.LogError("Missing EpisodeMetaDataContainer");
      }
  }

    public void SetSyncDeck(int deckId)
    {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.RequestWriteDeck(null, ClientMetaGame.MetaPlayer.Deck, deckId);
    }

    public void SetSyncOutfit()
    {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.RequestWriteGear(null, ClientMetaGame.MetaPlayer.ActiveGear);
    }

    public void UpdateAvatar()
    {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.RequestWriteAvatar(null, ClientMetaGame.MetaPlayer.AvatarCustomization);
    }

    public void AddGameValue(GameValueId item, int count)
    {
      // Only the latest count per id is kept, so several changes before a write collapse into one
      // entry.
      if (gameValueQueue.ContainsKey(item)) gameValueQueue[item] = count;
      else gameValueQueue.Add(item, count);
      SetPendingType(ProgressType.GameValues);
    }

    /// <summary>
    /// An entry is removed only when the value reported as written equals the one queued now, so a
    /// differing queued value stays for the next write. On an error nothing is removed.
    /// </summary>
    void OnValueWriteDelegate(RDVService.Error error, Dictionary<GameValueId, int> writeValues)
    {
      if (error == RDVService.Error.NoError)
      {
        // clear items that have been succesfully saved
        // if value differs from write value, it needs to be saved again
        foreach (KeyValuePair<GameValueId, int> pair in writeValues)
        {
          if (gameValueQueue.ContainsKey(pair.Key))
          {
            if (writeValues[pair.Key] == gameValueQueue[pair.Key])
            {
              gameValueQueue.Remove(pair.Key);
            }
          }
        }
      }

      // Pending is cleared only when the queue is empty, so leftover entries start another write
      // on a later Update. Syncing is always cleared, which allows that retry.
      if (gameValueQueue.Count == 0)
      {
        ClearPending(ProgressType.GameValues);
      }
      FinishSyncing(ProgressType.GameValues);
    }

    public void Update()
    {
      if (OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.IsConnected())
      {
        if (gameValueQueue.Count > 0 && StartSyncing(ProgressType.GameValues))
        {
          // If the request cannot be started, syncing is cleared at once so a later Update can try
          // again. The pending bit stays set.
          if (OnDemandSingletonMonoBehaviour<Online>.Instance.rdvGameStateClient.RequestWriteGameState(OnValueWriteDelegate, gameValueQueue) !=
            OnlineError.ErrorNone)
          {
            FinishSyncing(ProgressType.GameValues);
          }
        }
      }
    }
  }
}
