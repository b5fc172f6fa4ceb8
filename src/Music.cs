/*
 * Holds one music object that posts Play_MusicBase on itself and drives the engine's "Scene" state
 * from sceneState. Playback is attempted when the asset-bundle loader message arrives and whenever
 * SetState runs while not playing. The end-of-event callback clears playing so that a later call
 * can restart the music.
 */
using UnityEngine;
using System.Collections;

namespace PrivoTro.DragonFire
{
    public class Music : OnDemandSingletonMonoBehaviour<Music>
    {
        private string _sceneState = "None";
        public string sceneState
        {
            get
            {
                return _sceneState;
            }
            private set
            {
                _sceneState = value;
            }
        }

        protected override bool DestroyOnLoad { get { return false; } }

        protected override void OnAwake()
        {
            Messenger.AddListener("AssetBundleLoaderDone", OnAssetBundleLoaded);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Messenger.RemoveListener("AssetBundleLoaderDone", OnAssetBundleLoaded);
        }

        private void OnAssetBundleLoaded()
        {
            TryToPlay();
        }

        /// <summary>
        /// Before the music starts, the state is only stored and then applied right after
        /// Play_MusicBase is posted. Once playing, only a changed state reaches the engine.
        /// </summary>
        public void SetState(string sceneState)
        {
            if (!playing)
            {
                this.sceneState = sceneState;
                TryToPlay();
            }
            else if (this.sceneState != sceneState)
            {
                this.sceneState = sceneState;
                DragonFireSound.SetState("Scene", sceneState);
            }
        }

        public bool playing;
        private IEnumerator retry;
        /// <summary>
        /// Stopping the earlier coroutine first keeps at most one start loop running.
        /// </summary>
        private void TryToPlay()
        {
            if (!playing)
            {
                if (retry != null)
                {
                    StopCoroutine(retry);
                }
                StartCoroutine(retry = TryToPlayCoroutine());
            }
        }

        private IEnumerator TryToPlayCoroutine()
        {
            if (!playing)
            {
                int attempts = 0;
                // playing is set before posting so a repeated TryToPlay sees it at once. Only an
                // exception resets it, so the loop tries up to three times, one frame apart.
                while (attempts < 3 && !playing)
                {
                    try
                    {
                        playing = true;
                        DragonFireSound.PostEvent("Play_MusicBase", gameObject, OnCallback);
                        DragonFireSound.SetState("Scene", sceneState);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogError(e);
                        playing = false;
                    }
                    attempts++;
                    yield return null;
                }
            }
        }

        private void OnCallback(GameObject sourceGO, AkCallbackType callbackType, AkCallbackManager.AkEventCallbackInfo callbackInfo)
        {
            if(callbackType == AkCallbackType.AK_EndOfEvent)
            {
                playing = false;
            }
        }
    }
}
