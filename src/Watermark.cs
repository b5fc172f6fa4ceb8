/*
 * Persistent singleton that, when AutoBuilderVersion.WaterMark is set, fills its texts with the
 * local user identity and an MD5 of the session authentication ticket; otherwise the canvas is
 * disabled and the texts are blank. The identity is the platform id and name when authenticated,
 * or the machine and OS user name otherwise. Update refreshes the texts when authentication
 * changes or the session has started, and stops checking once both hold.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;

namespace PrivoTro.DragonFire
{

    public class Watermark : SingletonMonoBehaviour<Watermark>
    {

        public Text[] texts;
        public Canvas canvas;

        bool wasAuthenticated;
        bool wasLoggedIn;

        protected override bool DestroyOnLoad
        {
            get { return false; }
        }

        protected override void OnAwake()
        {
            canvas.enabled = AutoBuilderVersion.WaterMark;
            UpdateWatermarks();
            base.OnAwake();
        }

        void Update()
        {
            if (wasAuthenticated && wasLoggedIn) return;
            // The assignment inside the condition updates wasLoggedIn on each check. While the
            // session is started but the user is not authenticated, the texts refresh every frame.
            if (wasAuthenticated != Social.localUser.authenticated
            || (wasLoggedIn = OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.HasStarted()))
                UpdateWatermarks();
        }

        void UpdateWatermarks()
        {
            wasAuthenticated = Social.localUser.authenticated;
            wasLoggedIn = OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.HasStarted();
            string user = Social.localUser.authenticated ? Social.localUser.id + "\n" + Social.localUser.userName : Environment.MachineName + "\n" + Environment.UserName;
            // Without a started session, an empty string is hashed.
            string ticket = OnlineChecksum.MD5(OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.HasStarted() ? OnDemandSingletonMonoBehaviour<Online>.Instance.vallaraAuthentication.GetAuthenticationTicket() : String.Empty);

            foreach (Text t in texts)
                t.text = AutoBuilderVersion.WaterMark ? (user + "\n" + ticket) : String.Empty;
        }
    }
}
