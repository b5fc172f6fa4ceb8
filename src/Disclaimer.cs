/*
 * Shows a timed, fading disclaimer when StartGameDisclamer arrives, then loads the next scene.
 * ShowDisclaimer displays it, hiding logo and loading progress, unless the stored build version
 * matches the current one, in which case it dismisses at once. Update does nothing until
 * OnlineLoginCompleted has been received; it then advances a timer that fades the text,
 * tap-to-continue label and cursor together. Once the timer passes totalTime, startGame is set,
 * and with no menu transition running StartGame checks the network and either broadcasts
 * ReadyToLoadFirstScene and loads NEXT_SCENE or shows a connection error popup.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    public class Disclaimer : MonoBehaviour
    {
        public const string DisclaimerShown = "DisclaimerShown";
        /// <summary>
        /// Static and not readonly, so other code can change which scene is loaded after the
        /// disclaimer.
        /// </summary>
        public static string NEXT_SCENE = "MapScene";

        // Shared parameters
        public double fadeTime;
        /// <summary>
        /// Seconds on the same clock as fadeTime: the fade-in takes fadeTime and the fade-out fills
        /// the last fadeTime before totalTime.
        /// </summary>
        public double totalTime;

        // For cursor
        public Image cursorAnimation;
        public double tapToContinueTime;
        public Vector3 cursorOffSetLatin;
        public Vector3 cursorOffSetAsian;

        public DragonFireText disclamerText;
        public GameObject animatedLogo;
        public DragonFireText tapToContinueText;
        public GameObject loadingProgress;
        public Image backgroundImage;

        private bool showDisclamer;
        private bool startGame;
        /// <summary>
        /// Set by OnlineLoginCompleted and cleared by OnlineLoginFailed; while false, Update
        /// returns before the timer or StartGame can run.
        /// </summary>
        private bool loginOK;

        private double timerNow;
        private Vector3? cursorPosition;
        private Color currentColor = new Color(1.0f, 1.0f, 1.0f);

        void Start()
        {


            Messenger.AddListener("StartGameDisclamer", ShowDisclaimer);

            // Init disclaimer texts
            disclamerText.gameObject.SetActive(false);
            backgroundImage.enabled = false;

            tapToContinueText.gameObject.SetActive(false);

            Messenger.AddListener("OnlineLoginCompleted", OnOnlineLoginCompleted);
            Messenger<VallaraLogin.LoginResult>.AddListener("OnlineLoginFailed", OnOnlineLoginFailed);

        }
        void OnDestroy()
        {
            Messenger.RemoveListener("StartGameDisclamer", ShowDisclaimer);
            Messenger.RemoveListener("OnlineLoginCompleted", OnOnlineLoginCompleted);
            Messenger<VallaraLogin.LoginResult>.RemoveListener("OnlineLoginFailed", OnOnlineLoginFailed);
        }

        void OnOnlineLoginCompleted()
        {
            loginOK = true;
        }

        void OnOnlineLoginFailed(VallaraLogin.LoginResult result)
        {
            loginOK = false;
        }

        private void ShowDisclaimer()
        {

            bool show = false;
            // The current build version is stored when the disclaimer is shown, so it appears once
            // per build version and is dismissed at once on later runs of the same build.
            if (PlayerPrefs.HasKey(DisclaimerShown))
            {
                string seenVersion = PlayerPrefs.GetString(DisclaimerShown);
               
                show = (seenVersion == AutoBuilderVersion.BuildVersion);
            }

            if (!show)
            {
                animatedLogo.SetActive(false);
                loadingProgress.SetActive(false);
                backgroundImage.enabled = true;

                showDisclamer = true;
                // The timer restarts, so a second StartGameDisclamer replays the fade from the
                // beginning.
                timerNow = 0.0f;

                // Set user seen disclamer
                PlayerPrefs.SetString(DisclaimerShown, AutoBuilderVersion.BuildVersion);
            }
            else
            {
                Dismiss();
            }
        }


        /// <summary>
        /// Because of the early return on login, both the disclaimer timer and scene loading wait
        /// for a successful online login, and a failure after success stops them again.
        /// </summary>
        void Update()
        {


            // Don't proceed if login isn't complete
            if (!loginOK) return;

            if (showDisclamer)
            {
                // Update disclaimer - also wait for all other init to end but don't complete before other systems are also ready
                timerNow += Time.deltaTime;

                currentColor = new Color(1.0f, 1.0f, 1.0f);
                // With fadeTime 1 and totalTime 5, time 0.5 gives alpha 0.5, 1 to 4 gives 1, 4.5
                // gives 0.5, and past 5 the clamp gives 0.
                if (timerNow <= fadeTime)
                {
                    currentColor.a = Mathf.Clamp01((float)(timerNow / fadeTime));
                }
                else if (timerNow <= totalTime - fadeTime)
                {
                    // Animation showing
                    currentColor.a = 1.0f;
                }
                else
                {
                    currentColor.a = Mathf.Clamp01((float)((totalTime - timerNow) / fadeTime));
                }

                disclamerText.gameObject.SetActive(currentColor.a != 0.0f);
                // The tap-to-continue label shows only after tapToContinueTime and is hidden again
                // once the fade-out starts.
                tapToContinueText.gameObject.SetActive(timerNow > tapToContinueTime && timerNow < totalTime - fadeTime);

                if (disclamerText != null)
                {

                    UpdateCursor(currentColor, disclamerText);


                    Color c = disclamerText.Color;
                    c.a = currentColor.a;
                    disclamerText.Color = c;

                }

                CheckStartTime();
            }



            if (startGame && !MenuManager.IsDoingTransition(false))
            {
                StartGame();
            }
        }

        private void CheckStartTime()
        {
            // End disclamer and start the game
            if (timerNow > totalTime)
            {
                showDisclamer = false;
                startGame = true;
            }
        }

        public void Dismiss()
        {
            // Moving the timer past totalTime lets CheckStartTime end the disclaimer and set
            // startGame; the scene still loads only once login is done and no transition is
            // running.
            timerNow = totalTime + 1.0;
            CheckStartTime();

            disclamerText.SetActive(false);
            tapToContinueText.SetActive(false);
            backgroundImage.enabled = false;

            cursorAnimation.enabled = false;
        }

        private void UpdateCursor(Color c, DragonFireText text)
        {
            // The text end position is read once; while it is null the lookup is repeated on later
            // frames.
            if (cursorPosition == null)
            {
                cursorPosition = text.TextEndPosition;
                if (cursorPosition != null)
                {
                    cursorAnimation.transform.localPosition = (Vector3)cursorPosition;
                    // The offset depends on whether an Asian language is selected.
                    cursorAnimation.transform.localPosition += (!LocalizationManager.Instance.IsAsianLanguageSelected()) ? cursorOffSetLatin : cursorOffSetAsian;
                }
            }

            cursorAnimation.gameObject.SetActive(c.a != 0.0f);
            cursorAnimation.color = c;
        }

        private void StartGame()
        {
            
            if (Online.Instance.CheckNetworkConnection())
            {              
                Messenger.Broadcast("ReadyToLoadFirstScene");
                // ReadyToLoadFirstScene is broadcast before the scene load is requested.
                LevelLoader.LoadScene(NEXT_SCENE, true);
            }
            else
            {
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT"));
            } 
        }
    }
}
