/*
 * Drives a CanvasGroup cover's alpha over a fixed 0.15-second window in unscaled time, so
 * timeScale does not stall it. StartFadeIn ramps the alpha from 0 to 1 and ends in Faded.
 * StartFadeOut ramps it from 1 to 0 and ends in Idle. Each state change goes to the IFaderControl
 * passed to Init, which must run before any fade starts.
 */
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class MenuFader : MonoBehaviour
    {
        public enum State
        {
            Idle,
            FadingIn,
            FadingOut,
            Faded
        }

        private const float fadeTime = 0.15f;

        public CanvasGroup faderCanvasGroup;

        public State state;

        private float stateTime;

        private IFaderControl faderControl;

        private void SetState(State newState)
        {
            state = newState;
            stateTime = Time.unscaledTime;
            faderControl.OnStateChanged(newState);
        }

        private void Awake()
        {
            Messenger.AddListener("AssetBundleLoaderDeallocating", OnAssetBundleLoaderDeallocating);
        }

        private void OnDestroy()
        {
            Messenger.RemoveListener("AssetBundleLoaderDeallocating", OnAssetBundleLoaderDeallocating);
        }

        /// <summary>
        /// A null fader keeps the inspector-assigned faderCanvasGroup, and the cover starts
        /// transparent.
        /// </summary>
        public void Init(CanvasGroup fader, IFaderControl control)
        {
            state = State.Idle;

            if (fader != null)
            {
                faderCanvasGroup = fader;
            }
            faderControl = control;
            faderCanvasGroup.alpha = 0;
        }

        private void Update()
        {
            float now = Time.unscaledTime;
            switch (state)
            {
                case State.FadingIn:
                    // Example: 0.06 seconds in, v = 1 - 0.4 = 0.6, so alpha = 0.4.
                    SetTransition(1f - (now - stateTime) / fadeTime);
                    if (Time.unscaledTime > (stateTime + fadeTime))
                    {
                        SetState(State.Faded);
                    }
                    break;

                case State.FadingOut:
                    SetTransition((now - stateTime) / fadeTime);
                    if (Time.unscaledTime > (stateTime + fadeTime))
                    {
                        SetState(State.Idle);
                    }
                    break;
            }
        }

        private void SetTransition(float v)
        {
            // Clamping keeps the alpha within 0 to 1 when a frame overshoots fadeTime.
            v = Mathf.Clamp01(v);
            faderCanvasGroup.alpha = 1f - v;
        }

        /// <summary>
        /// Backdating stateTime by fadeTime makes the next Update treat the fade as complete and
        /// switch to Faded.
        /// </summary>
        private void OnAssetBundleLoaderDeallocating()
        {
            if (state == State.FadingIn)
            {
                // If someone decides to kill asset bundle while we are waiting, instantly bring black cover to avoid white flashing
                float now = Time.unscaledTime;
                stateTime = now - fadeTime;
                SetTransition(0);
            }
        }

        public void StartFadeIn()
        {
            faderCanvasGroup.alpha = 0;
            SetState(State.FadingIn);
        }

        public void StartFadeOut()
        {
            faderCanvasGroup.alpha = 1;
            SetState(State.FadingOut);
        }
    }
}
