/*
 * Sets up the loading scene's debug UI from AutoBuilderVersion flags, shows the start and online
 * buttons when SetSplashScreenReady arrives, and lets a stored user name choose the network
 * services address.
 */
using UnityEngine;
using UnityEngine.UI;


namespace PrivoTro.DragonFire
{
    public class LoadingSceneUI : MonoBehaviour
    {
        public InputField perforceUserName;
        public Toggle tutorialToggle;
        public Button onlineButton;
        public Button startButton;
        public Animator startAnimator;
        public string startTrigger;

        public GameObject loginDialog;

        void Awake()
        {
            tutorialToggle.gameObject.SetActive(AutoBuilderVersion.EnableTutorialToggle);
            // When the toggle is hidden it is forced on.
            if (!AutoBuilderVersion.EnableTutorialToggle)
            {
                tutorialToggle.isOn = true;
            }
           
            onlineButton.gameObject.SetActive(AutoBuilderVersion.EnableLoginButton);

            Messenger<bool>.AddListener("SetSplashScreenReady", SetSplashScreenReady);
        }

        void OnDestroy()
        {
            Messenger<bool>.RemoveListener("SetSplashScreenReady", SetSplashScreenReady);
        }

        void SetSplashScreenReady(bool ready)
        {
            startButton.gameObject.SetActive(ready);
            // The online button appears only when the splash screen is ready and the login button
            // is enabled in the build.
            onlineButton.gameObject.SetActive(ready && AutoBuilderVersion.EnableLoginButton);

            if (ready && startAnimator != null)
            {
                startAnimator.SetTrigger(startTrigger);
            }
        }

        public void Start()
        {
            if (PlayerPrefs.HasKey("PerforceUserName"))
            {
                string name = PlayerPrefs.GetString("PerforceUserName");
                // A name without a slash gets "/main" appended, so "tester" becomes "tester/main";
                // a name like "tester/dev" is kept as is.
                if (!name.Contains("/"))
                {
                    name += "/main";
                }
                perforceUserName.text = name;
            }

            // The login dialog is shown only when the SHOW_NETWORK_CONFIGS pref is above 0.
            loginDialog.SetActive(PlayerPrefs.GetInt("SHOW_NETWORK_CONFIGS", 0) > 0);
        }

        public void UseNetworkAssets()
        {
            string username = perforceUserName.text;
            if (!username.Contains("/"))
            {
                username += "/main";
            }
            PlayerPrefs.SetString("PerforceUserName", username);
            PlayerPrefs.Save();

            // The normalized name is saved to prefs first, then appended to the base services
            // address to form the URL passed to MetaServer.
            string url = "http://203.0.113.30/services/" + username;

            MetaServer.SetURL(url);
        }
    }
}
