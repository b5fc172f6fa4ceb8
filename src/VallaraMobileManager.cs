using UnityEngine;

namespace PrivoTro.DragonFire
{
  /// <summary>
  /// Keeps a mobile service session alive: authenticates, starts a session, and renews the token
  /// after VallaraAccessTokenRenewInterval seconds.
  /// </summary>
  public class VallaraMobileManager
  {
    enum State
    {
      Uninited,
      Initing,
      Inited
    }
    State state = State.Uninited;

    uint accessTokenTimeStamp = 0;
    static int VallaraAccessTokenRenewInterval = 3000; // 50 minutes

    public VallaraMobileManager()
    {

    }

    public bool Init()
    {
      if (state == State.Uninited)
      {
        // Outside the LIVE sandbox the state stays Uninited and Init keeps returning false.
        if (Ubiservices.GetActiveSandboxConfiguration().environment != OnlineConstants.SandboxEnv.LIVE)
        {
          state = State.Initing;
          GetAccessToken();
        }
      }
      return state == State.Inited;
    }

    void GetAccessToken()
    {
      OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraMobileProfileClient.RequestAuthentication((RDVService.Error err) => {

        // success
        if (err == RDVService.Error.NoError)
        {
          // The session starts only after authentication succeeds; a failure at either step sets
          // the state back to Uninited, so the next Init tries again.
          OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraMobileSessionClient.RequestStartSession((RDVService.Error error) => {

            if (error == RDVService.Error.NoError)
            {
              state = State.Inited;
              accessTokenTimeStamp = TimeUtil.GetEpochTimeStamp();

              OnDemandSingletonMonoBehaviour<Online>.Instance.rdvSessionClient.RequestSetVallaraMobileIdentifier(null, OnlineConfiguration.VallaraMobileFederatedId);

              OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraMobileSessionClient.RequestCreateBucket(null, "test_bucket");
            }
            else
            {
              state = State.Uninited;
            }
          });
        }
        else
        {
          state = State.Uninited;
        }
      });
    }

    public void Update()
    {
      // A timestamp of 0 means no session has started yet. The timestamp is reset when renewal
      // starts, so at most one renewal is requested per interval.
      if(accessTokenTimeStamp > 0 && (TimeUtil.GetEpochTimeStamp() - accessTokenTimeStamp) > VallaraAccessTokenRenewInterval)
      {
        // timestamp expiring soon, renew!
        accessTokenTimeStamp = TimeUtil.GetEpochTimeStamp();
        GetAccessToken();
      }
    }
  }

}
