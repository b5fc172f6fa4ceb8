/*
 * Runs the map transition that reveals a newly reached episode, started by the "MapEpisodeReveal"
 * or "MapThemeReveal" messenger events while enabled. A reveal turns off in-game news and offers,
 * hides the target episode's slots, and then runs MapEpisodeRevealSequence. If the camera Animator
 * has a state named after the episode, that state plays and a ThemePopup splash follows; otherwise
 * a scripted pan opens the nodes and shows a title banner. End then restores the saved state and
 * broadcasts "OnMapEpisodeRevealEnd".
 */
using UnityEngine;
using System.Collections;
using PrivoTro.TelnoRio;

namespace PrivoTro.DragonFire
{
    public class MapEpisodeTransitions : MonoBehaviour
    {
        /// <summary>
        /// Looked up through the singleton on every access, and the three properties below read
        /// their objects from it, so they all need a live MapManager.
        /// </summary>
        private MapManager mapManager
        {
            get
            {
                return SingletonMonoBehaviour<MapManager>.Instance;
            }
        }

        private MapCameraController mapCameraController
        {
            get
            {
                return mapManager.cameraController;
            }
        }

        private SinglePlayerEpisodes.EpisodeHandler episodeHandler
        {
            get
            {
                return mapManager.episodeHandler;
            }
        }

        private MapButtonHandler buttonHandler
        {
            get
            {
                return mapManager.buttonHandler;
            }
        }

        /// <summary>
        /// Kept disabled except during an animated reveal, between the points where
        /// EpisodeRevealCameraAnimation enables and disables it.
        /// </summary>
        public Animator mapCameraAnimator;

        /// <summary>
        /// Set at the start of a reveal and advanced by OpenEpisodeNodes, so DisplayBanner
        /// subtracts one: revealing episode 4 opens 4, moves this to 5 and shows key
        /// DF_EPISODE_TITLE_4.
        /// </summary>
        private int currentEpisodeBeingRevealed;

        /// <summary>
        /// Raised when the animation starts and cleared only by AnimationEnd, which the animated
        /// path waits for frame by frame.
        /// </summary>
        private bool animatingFlag;
        /// <summary>
        /// Set when an Animator state exists for the episode, not by MapThemeReveal; it makes
        /// OnEpisodeTransitionEnd show the splash, and End clears it.
        /// </summary>
        private bool themeReveal;

        /// <summary>
        /// Camera pose recorded by AnimationEnd and written back after the Animator is disabled.
        /// </summary>
        private Vector3 cachedTransformPosition;
        private Quaternion cachedTransformRotation;

        /// <summary>
        /// News and offer switch values from before the reveal, which End restores.
        /// </summary>
        private bool cachedIGNEnabled;
        private bool cachedOffersEnabled;

		public float themeBannerDisplayTime = 5;

        void OnEnable()
        {
            Messenger<int>.AddListener("MapEpisodeReveal", MapEpisodeReveal);
            Messenger<int>.AddListener("MapThemeReveal", MapThemeReveal);
        }

        void OnDisable()
        {
            Messenger<int>.RemoveListener("MapEpisodeReveal", MapEpisodeReveal);
            Messenger<int>.RemoveListener("MapThemeReveal", MapThemeReveal);
        }

        void Awake()
        {
            mapCameraAnimator.enabled = false;
        }

        /// <summary>
        /// Hides every episode of the target's theme, not only the target, before the normal
        /// reveal.
        /// </summary>
        private void MapThemeReveal(int toEpisode)
        {
            HideAllSlotsForTheme(ThemeUtil.GetThemeFromEpisodeIndex(toEpisode));
            MenuManager.instance.SetActiveTransitionImage();
            MapEpisodeReveal(toEpisode);
        }

        private void MapEpisodeReveal(int toEpisode)
        {
            cachedIGNEnabled = InGameNewsManager.EnableInGameNews;
            cachedOffersEnabled = OfferManager.offersActive;
            InGameNewsManager.EnableInGameNews = false;
            OfferManager.offersActive = false;
            HideAllSlotsForEpisode(toEpisode);
            StartCoroutine(MapEpisodeRevealSequence(toEpisode));
        }

        private void HideAllSlotsForTheme(ThemeUtil.Themes theme)
        {
            foreach (int episode in ThemeUtil.GetEpisodesForTheme(theme))
            {
                HideAllSlotsForEpisode(episode);
            }
        }

        private void HideAllSlotsForEpisode(int episodeNumber)
        {
            // Uses the same handler coroutine as OpenEpisodeNodes, with the two flags reversed and
            // a zero first argument.
            StartCoroutine(episodeHandler.ShowEpisode(episodeNumber, 0, false, true));
        }

        IEnumerator MapEpisodeRevealSequence(int toEpisode)
        {
            currentEpisodeBeingRevealed = toEpisode;
            // Hides the map buttons for the whole transition; End shows the EpisodeView set again.
            buttonHandler.ShowUIElements(MapMode.None);

            if (mapManager.currentMode == MapMode.LevelNodeView)
            {
                // Frames the previous episode at its last level first; the level number is
                // one-based, so level 12 becomes index 11.
                int fromEpisode = toEpisode - 1;
                string fromLevelName = Singleton<Episodes>.Instance.GetLastLevelInEpisode(fromEpisode);
				int fromLevelIndex = Singleton<Episodes>.Instance.GetLevelNumberForLevelId(fromLevelName) - 1;
                yield return mapCameraController.AnimateToEpisodeView(MapMode.LevelNodeView, fromEpisode, fromEpisode, null, fromLevelIndex);
            }

            if (animationExistsFor(toEpisode))
            {
                themeReveal = true;
                yield return EpisodeRevealCameraAnimation(toEpisode);
            }
            else
            {
                yield return DefaultRevealNextEpisode(toEpisode);
            }
        }

        private bool animationExistsFor(int episode)
        {
            // Looks for a layer-0 state whose name is the episode number, for example state "3"
            // for episode 3.
            return mapCameraAnimator.HasState(0, Animator.StringToHash(episode.ToString()));
        }

        IEnumerator EpisodeRevealCameraAnimation(int episode)
        {
            animatingFlag = true;
            mapCameraAnimator.enabled = true;
            mapCameraAnimator.SetTrigger(episode.ToString());
            mapCameraAnimator.SetInteger("Transition", episode);
            // A zero-time update applies the trigger and the Transition value at once, before the
            // wait loop begins.
            mapCameraAnimator.Update(0);
            // Nothing here times out; the loop ends only when AnimationEnd runs.
            while (animatingFlag)
            {
                yield return null;
            }

            // Resetting Transition and disabling the Animator stop it driving the camera, so the
            // saved pose holds and the pan starts from it.
            mapCameraAnimator.SetInteger("Transition", 0);
            mapCameraAnimator.enabled = false;

            mapCameraController.cam.transform.position = cachedTransformPosition;
            mapCameraController.cam.transform.rotation = cachedTransformRotation;

            yield return mapCameraController.AnimateToEpisodeView(MapMode.EpisodeView, episode, episode, null, 0);
            OnEpisodeTransitionEnd(episode);
        }

        public void OpenEpisodeNodes()
        {
            // Shows the nodes before incrementing, an order that DisplayBanner relies on.
            StartCoroutine(episodeHandler.ShowEpisode(currentEpisodeBeingRevealed, 0.2f, true, false));

            currentEpisodeBeingRevealed++;
        }

        public void DisplayBanner()
        {
            // The tooltip appears only in the MapState menu state, for 3 seconds, though the
            // default path hides it after 2.
            var data = new TooltipMessageView.TooltipMessageData
            {
                activeInMenuStateOptional = "MapState",
                duration = 3,
                tooltipMessageLocalizationKey = "DF_EPISODE_TITLE_" + (currentEpisodeBeingRevealed - 1),
            };

            Messenger<TooltipManager.TooltipData>.Broadcast("DisplayTooltip", data);
        }

        public void AnimationEnd()
        {
            // Saves where the animation left the camera and releases the wait loop in
            // EpisodeRevealCameraAnimation.
            cachedTransformPosition = mapCameraController.cam.transform.position;
            cachedTransformRotation = mapCameraController.cam.transform.rotation;

            mapCameraController.cam.transform.position = cachedTransformPosition;
            mapCameraController.cam.transform.rotation = cachedTransformRotation;

            animatingFlag = false;
        }

        public void HideBanner()
        {
            Messenger<TooltipManager.TooltipData>.Broadcast("HideTooltip", new TooltipMessageView.TooltipMessageData());
        }

        IEnumerator DefaultRevealNextEpisode(int toEpisode)
        {
            int fromEpisode = toEpisode - 1;
            // Pans from the previous episode to the new one, opens the nodes, shows the banner for
            // 2 seconds, hides it and waits another 0.5 seconds.
            yield return SingletonMonoBehaviour<MapCameraController>.Instance.AnimateToEpisodeView(MapMode.EpisodeView, fromEpisode, toEpisode, null, 0);

            OpenEpisodeNodes();
            DisplayBanner();

            yield return new WaitForSeconds(2f);

            HideBanner();

            yield return new WaitForSeconds(0.5f);

            OnEpisodeTransitionEnd(toEpisode);
        }

        void OnEpisodeTransitionEnd(int toEpisode)
        {
            if (themeReveal)
            {
                StartCoroutine(DisplaySplashScreen(toEpisode));
            }
            else
            {
                End(toEpisode);
            }
        }

        IEnumerator DisplaySplashScreen(int toEpisode)
        {
            MenuManager.instance.GetTopmostState().PushChild("ThemePopup");
            yield return new WaitForSeconds(themeBannerDisplayTime);
            MenuManager.instance.Pop(MenuManager.instance.GetLoadedMenuState<ThemePopup>(), null);
            yield return null;
            End(toEpisode);
        }

        void End(int toEpisode)
        {
            themeReveal = false;

            buttonHandler.ShowUIElements(MapMode.EpisodeView);
			mapManager.SetupMode(MapMode.EpisodeView);

            InGameNewsManager.EnableInGameNews = cachedIGNEnabled;
            OfferManager.offersActive = cachedOffersEnabled;

            Messenger<int>.Broadcast("OnMapEpisodeRevealEnd", toEpisode);
        }
    }
}
