/*
 * Drives the asynchronous PvP flow through the rdv PvP client. Init and start run as task objects
 * that chain several requests through their own reply handlers, while deck and outfit saves are
 * single requests. Tasks are started when created, kept in a list and stepped by Update, which
 * drops those flagged ready. Each task sets ready in its FinishTask, which also passes the final
 * error to its callback. Results are stored in the AsyncPVPManager singleton, and StartMatch reads
 * them to pick an opponent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class OnlinePvPManager
  {
    /// <summary>
    /// Tasks are added after Start, so a task that finishes inside Start is still added and is then
    /// removed by the next Update.
    /// </summary>
    List<OnlinePvPManagerTask> tasks = new List<OnlinePvPManagerTask>();

    public delegate void OnPvPInited(OnlineError error);
    public delegate void OnPvpStarted(OnlineError error);
    public delegate void OnDeckSaved();
    public delegate void OnOutfitSaved();
    public delegate void OnMatchStarted();

    public void InitPvP(OnPvPInited callback)
    {
      PvPInitTask task = new PvPInitTask(callback);
      task.Start();
      tasks.Add(task);
    }

    public void StartPvP(OnPvpStarted callback)
    {
      PvPStartTask task = new PvPStartTask(callback);
      task.Start();
      tasks.Add(task);
    }

    /// <summary>
    /// The reply's error is dropped, so the callback cannot tell a failed save from a successful
    /// one.
    /// </summary>
    public void SaveDeck(OnDeckSaved callback, List<Card> deck)
    {
      // The callback is invoked when the reply arrives.
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPAsyncClient.RequestWriteDeck(error => { if (callback != null) callback(); }, deck);
    }
    public void SaveOutfit(OnOutfitSaved callback, List<GearConfig> gearConfig)
    {
      OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPAsyncClient.RequestWriteGear(error => { if (callback != null) callback(); }, gearConfig);
    }
    public void StartMatch(OnMatchStarted callback)
    {
      var opponentLeague = Singleton<AsyncPVPManager>.Instance.opponentLeague;
      // Picks a random opponent; Random.Range with ints excludes the upper bound. With no player
      // in the league there is no opponent, so no match starts.
      if (opponentLeague.players.Count == 0)
        return;
      int leagueIndex = UnityEngine.Random.Range(0, opponentLeague.players.Count);
      Singleton<AsyncPVPManager>.Instance.opponent = opponentLeague.players[leagueIndex];
      // The callback must not be null here: unlike the save methods, it is called without a check.
      callback();
    }

    public void OnPvPLeagueStatusDelegate(OnlineError error)
    {
    }

    public void OnPvPWriteDeckDelegate(OnlineError error)
    {
    }

    public void OnBattleStartedDelegate(OnlineError error)
    {
    }
    public void Update()
    {
      // Completion is signalled only by the ready flag, and the list is pruned after the loop.
      // Removing entries inside the foreach would break its enumerator.
      foreach(OnlinePvPManagerTask task in tasks)
      {
        task.Update();
      }
      //remove any done tasks
      tasks.RemoveAll(task => task.ready == true);
    }

    /// <summary>
    /// Base for the tasks: subclasses override Update for per-frame work and set ready when they
    /// are done.
    /// </summary>
    class OnlinePvPManagerTask
    {
      public bool ready = false;
      public virtual void Update()
      {
      }
    }

    /// <summary>
    /// Sends the start request, then polls the player status every LeaguePollInterval seconds while
    /// the player is out of league. Once the player is in a league, it fetches that league's status
    /// and finishes with that reply's error.
    /// </summary>
    class PvPStartTask : OnlinePvPManagerTask
    {
      /// <summary>
      /// Measured in seconds, and compared against whole seconds taken from realtimeSinceStartup.
      /// </summary>
      const int LeaguePollInterval = 5;
      int pollCounter = 0;
      bool pollStatus = false;
      OnPvpStarted callback;
      uint requestTime = 0;

      public PvPStartTask(OnPvpStarted callback)
      {
        pollCounter = 0;
        this.callback = callback;
      }

      public void Start()
      {
        // Casting to uint drops the fraction, so timing runs in whole-second steps. For example, a
        // request at 12.9 s is stored as 12, and the next poll is allowed once (uint) time reaches
        // 17.
        requestTime = (uint)Time.realtimeSinceStartup;

        OnlineError error = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPAsyncClient.RequestStartPvP(OnPvPStartedDelegate);
        if (error != OnlineError.ErrorNone)
        {
          FinishTask(error);
        }
      }

      public override void Update()
      {
        Debug.Log("updating start pvp - " + pollStatus);
        // pollStatus is true only between a reply that asks for another poll and the next request
        // actually sent, so at most one status request is in flight.
        if (pollStatus)
        {
          //throttle based on time from last poll
          uint timediff = (uint)Time.realtimeSinceStartup - requestTime;
          if (timediff >= LeaguePollInterval)
          {
            OnlineError error = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPAsyncClient.RequestPlayerStatus(OnPvPPlayerStatusDelegate, Singleton<AsyncPVPManager>.Instance.player);
            // If sending fails, pollStatus stays true and requestTime is unchanged, so the poll is
            // tried again on the next frame.
            if (error == OnlineError.ErrorNone)
            {
              pollStatus = false;
              pollCounter++;
            }
          }
        }
      }

      public void OnPvPStartedDelegate(OnlineError error)
      {
        if (error == OnlineError.ErrorNone)
        {
          // The timer restarts from this reply, so the first poll comes at least
          // LeaguePollInterval seconds after the start succeeded.
          requestTime = (uint)Time.realtimeSinceStartup;
          pollStatus = true;
        }
        else
        {
          FinishTask(error);
        }
      }

      public void OnPvPPlayerStatusDelegate(OnlineError error)
      {
        if (error == OnlineError.ErrorNone)
        {
          // Any status other than OUT_OF_LEAGUE ends polling with one league status request.
          // OUT_OF_LEAGUE restarts the poll timer instead.
          if (Singleton<AsyncPVPManager>.Instance.status != AsyncPVPManager.Status.OUT_OF_LEAGUE)
          {
            OnlineError lerror = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPAsyncClient.RequestLeagueStatus(OnPvPLeagueStatusDelegate, Singleton<AsyncPVPManager>.Instance.playerLeague.leagueId, Singleton<AsyncPVPManager>.Instance.playerLeague);
            if (lerror != OnlineError.ErrorNone)
              FinishTask(lerror);
          }
          else
          {
            requestTime = (uint)Time.realtimeSinceStartup;
            pollStatus = true;
          }
        }
        else
        {
          FinishTask(error);
        }
      }

      public void OnPvPLeagueStatusDelegate(OnlineError error)
      {
        FinishTask(error);
      }

      void FinishTask(OnlineError error)
      {
        Debug.Log("finishing league start task");
        ready = true;
        if (callback != null)
          callback(error);
      }
    }

    /// <summary>
    /// Chains the player status request, then the player's league status, then the opponent's
    /// league status if it is needed. The task finishes at the first error, or when nothing is left
    /// to fetch.
    /// </summary>
    class PvPInitTask : OnlinePvPManagerTask
    {
      OnPvPInited callback;

      public PvPInitTask(OnPvPInited callback)
      {
        this.callback = callback;
      }

      public void Start()
      {
        OnlineError error = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPAsyncClient.RequestPlayerStatus(OnPvPPlayerStatusDelegate, Singleton<AsyncPVPManager>.Instance.player);
        if (error != OnlineError.ErrorNone)
        {
          FinishTask(error);
        }
      }

      public void OnPvPPlayerStatusDelegate(OnlineError error)
      {
        if (error == OnlineError.ErrorNone)
        {
          // A league id of -1 means the player has no league, so init ends after the status call
          // with its error, which is ErrorNone.
          if (Singleton<AsyncPVPManager>.Instance.playerLeague.leagueId != -1)
          {
            OnlineError lerror = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPAsyncClient.RequestLeagueStatus(OnPvPLeagueStatusDelegate, Singleton<AsyncPVPManager>.Instance.playerLeague.leagueId, Singleton<AsyncPVPManager>.Instance.playerLeague);
            if (lerror != OnlineError.ErrorNone)
              FinishTask(lerror);
          }
          else
          {
            FinishTask(error);
          }
        }
        else
        {
          FinishTask(error);
        }
      }

      public void OnPvPLeagueStatusDelegate(OnlineError error)
      {
        if (error == OnlineError.ErrorNone)
        {
          // This handler receives both the player's and the opponent's league reply. After each
          // successful reply, it asks for the opponent league whenever that league has an id but
          // its theme is still -1; otherwise it finishes.
          if(Singleton<AsyncPVPManager>.Instance.opponentLeague.leagueId != -1 &&
            Singleton<AsyncPVPManager>.Instance.opponentLeague.theme == -1)
          {
            OnlineError lerror = OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPvPAsyncClient.RequestLeagueStatus(OnPvPLeagueStatusDelegate, Singleton<AsyncPVPManager>.Instance.opponentLeague.leagueId, Singleton<AsyncPVPManager>.Instance.opponentLeague);
            if (lerror != OnlineError.ErrorNone)
              FinishTask(lerror);
          }
          else
          {
            FinishTask(error);
          }
        }
        else
        {
          FinishTask(error);
        }
      }

      void FinishTask(OnlineError error)
      {
        ready = true;
        if (callback != null)
          callback(error);
      }
    }
  }
}
