/*
 * Drives a settings screen that binds sound sliders, a language dropdown, per-notification
 * toggles, promo code entry and support or link buttons to the game's singleton managers.
 * InitializeSettingsMenu must run before use, because it fills the dropdown and the parallel
 * availableLanguageOptions list that OnLanguageChanged later indexes into. Notification on/off
 * choices live in PlayerPrefs under each id's name, with 1 meaning enabled; item creation, toggle
 * handlers and the refresh coroutine all read or write that same rule. Layout-dependent work is
 * deferred to coroutines that wait for the end of the frame, so that rect sizes are already
 * computed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Settings screen component; SettingsMenuState calls InitializeSettingsMenu on each
	/// activation, so every open re-reads stored volumes, language and notification preferences.
	/// </summary>
	public class SettingsMenu : MonoBehaviour {
        /// <summary>
        /// Link and support constants used by the button handlers and by the support request
        /// builders below.
        /// </summary>
        public class SettingsConstants
        {
            public const string ValdemexUrl = "https://www.facebook.com/examplepublisher";
            public const string SouthParkUrl = "https://www.facebook.com/exampleshow";
            public const string SupportUrlUAT = "https://dev-support.example/?";
            public const string SupportUrlPROD = "https://support.example/?";
            public const string PrivacyPolicyUrl = "https://legal.example/";
            public const string HelpAndFAQ = "https://faq.example/faq?ref=client";

            public const string cstsuid = "YOUR_CSTS_UID";
        }

        /// <summary>
        /// Serves both as the PlayerPrefs default and as the "enabled" marker, so an id with no
        /// stored key counts as enabled; disabling stores 0.
        /// </summary>
        public const int NOTIFICATION_ENABLE_DEFAULT_VALUE = 1;
        /// <summary>
        /// Filters the language enum; dropdown entries still follow enum declaration order, not the
        /// order of this array.
        /// </summary>
        public static readonly LocalizationManager.Lang[] supportedLanguages = { LocalizationManager.Lang.English, LocalizationManager.Lang.French, LocalizationManager.Lang.Brazilian };

        [Header("First Party Icons")]
        public GameObject GameCenterButton;
        public GameObject GooglePlayGamesButton;

        [Header("Sound Settings")]
        public GameObject SoundFXOnButton;
        public GameObject SoundFXOffButton;
        public GameObject MusicOnButton;
        public GameObject MusicOffButton;
        public Slider SoundSlider;
        public Slider FXSlider;

        public SoundPlayer SoundButtonPlayer;

        [Header("Notification Settings")]
        public Transform NotificationPanel;
        public GameObject NotificationItem;
        public RectTransform MiddlePanelBackgroundRT;
        public RectTransform NotificationGroupRT;
        public RectTransform NotificationTitleRT;

        [Header("Language Settings")]
        public Dropdown languageDropdown;
        public DragonFireText SelectedLanguageLabel;

        [Header("Promo Code")]
        public DragonFireText PromoCodeText;

        /// <summary>
        /// Order matters only in that the notification list is rebuilt after the language is known,
        /// so item labels use the current language.
        /// </summary>
        public void InitializeSettingsMenu()
        {
            InitializeSoundMenu();
            InitializeLanguageMenu();
            InitializeNotificationMenu();
            InitializeFirstPartyIcon();
        }

        private void InitializeSoundMenu()
        {
            // The music volume feeds SoundSlider and the effects volume feeds FXSlider.
            SoundSlider.value = OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.MusicPrefVolume;
            FXSlider.value = OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.SoundFxPrefVolume;
        }

        private void InitializeFirstPartyIcon()
        {
            // Google Play Games is shown and Game Center hidden whatever the runtime platform is.
            GooglePlayGamesButton.SetActive(true);
            GameCenterButton.SetActive(false);
        }

        /// <summary>
        /// Parallel to languageDropdown.options: entry i is the language shown at dropdown index i,
        /// and OnLanguageChanged relies on that mapping.
        /// </summary>
        private List<LocalizationManager.Lang> availableLanguageOptions = new List<LocalizationManager.Lang>();
        private void InitializeLanguageMenu()
        {
            // When selection is turned off in the build settings, the dropdown is hidden and
            // neither list is rebuilt.
            languageDropdown.gameObject.SetActive(AutoBuilderVersion.EnableLanguageSelection);
            if (!AutoBuilderVersion.EnableLanguageSelection)
            {
                return;
            }

            languageDropdown.options.Clear();
            availableLanguageOptions.Clear();
            LocalizationManager.Lang[] allLanguages = (LocalizationManager.Lang[])Enum.GetValues(typeof(LocalizationManager.Lang));
            for (int i = 0; i < allLanguages.Length; i++)
            {
                // A language is listed only if supported and not NONE; with English, French and
                // Brazilian supported, the dropdown holds those three in enum order.
                if (supportedLanguages.Contains(allLanguages[i]) && allLanguages[i] != LocalizationManager.Lang.NONE)
                {
                    languageDropdown.options.Add(new Dropdown.OptionData(LocalizationManager.Instance.GetLanguageNameText(allLanguages[i])));
                    availableLanguageOptions.Add(allLanguages[i]);
                }

                // This check comes after the add, so the selected language is already in
                // availableLanguageOptions and IndexOf returns its dropdown position.
                if (LocalizationManager.Instance.SelectedLanaguage == allLanguages[i])
                {
                    languageDropdown.value = availableLanguageOptions.IndexOf(allLanguages[i]);
                    SelectedLanguageLabel.Text = LocalizationManager.Instance.GetLanguageNameText(allLanguages[i]);
                }
            }
        }

        private void InitializeNotificationMenu()
        {
            // Clears items from any earlier build, since this runs on every activation and after
            // each language change.
            foreach (Transform t in NotificationPanel)
            {
                DelayedDestroy.DelayDestroy(t.gameObject);
            }

            List<GameObject> notifObjList = new List<GameObject>();

            foreach (KeyValuePair<LocalNotificationManager.NotificationId, string> n in OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.notificationList)
            {
                // Example: a stored 0 gives false, while a missing key returns the default 1 and
                // gives true.
                bool notifEnabled = PlayerPrefs.GetInt(n.Key.ToString(), NOTIFICATION_ENABLE_DEFAULT_VALUE) == NOTIFICATION_ENABLE_DEFAULT_VALUE;
                GameObject notifObj = CreateNotificationItem(n.Key, notifEnabled);
                notifObjList.Add(notifObj);
            }

            // Resizing has to wait for layout, so it runs as a coroutine over the items just
            // created.
            StartCoroutine(UpdateSizeOfNotificationPanel(notifObjList));
        }

        private GameObject CreateNotificationItem(LocalNotificationManager.NotificationId notifId, bool notifEnabled)
        {
            // Instantiates a copy of the NotificationItem prefab; the copy's data is filled only
            // when it carries a NotificationItem component.
            GameObject notifItemObj = (GameObject)Instantiate(NotificationItem);
            NotificationItem notifItem = notifItemObj.GetComponent<NotificationItem>();
            if (notifItem != null)
            {
                notifItem.SetNotificationItemData(getTextForNotification(notifId), notifEnabled, notifId);
                // The lambda captures notifId so each toggle writes its own PlayerPrefs key.
                notifItem.notifToggle.onValueChanged.AddListener((value) => { OnNotificationToggle(value, notifId); });
            }
            // Passing false keeps local layout values instead of world position, so the
            // VerticalLayoutGroup places the item.
            notifItemObj.transform.SetParent(NotificationPanel, false);
            return notifItemObj;
        }

        private string getTextForNotification(LocalNotificationManager.NotificationId notifId)
        {
            switch (notifId)
            {
                // Both shop refresh ids share one localized text; ids without a case get a fixed
                // untranslated fallback.
                case LocalNotificationManager.NotificationId.DailyShopItemRefreshed:
                case LocalNotificationManager.NotificationId.PvPShopItemRefreshed:
                    return LocalizationManager.Instance.GetText("DF_SM_NOTIF_SHOP_REFRESHED", false);
                case LocalNotificationManager.NotificationId.FreeCardPackAvailable:
                    return LocalizationManager.Instance.GetText("DF_SM_NOTIF_FREEPACK_AVAILABLE", false);
                case LocalNotificationManager.NotificationId.PvPCardPackAvailable:
                    return LocalizationManager.Instance.GetText("DF_SM_NOTIF_PVPPACK_AVAILABLE", false);
                default:
                    return "Missing Oasis Key";
            }
        }

        IEnumerator UpdateSizeOfNotificationPanel(List<GameObject> notifObjList)
        {
            // Waits for the end of the frame so the new items and the layout group have computed
            // rect sizes.
            yield return new WaitForEndOfFrame();

            Vector2 notifRectSize = NotificationGroupRT.rect.size;
            // The first item's height stands for every item; with no items the height term is zero
            // and only the title counts.
            Vector2 notifObjRectSize = notifObjList.Count > 0 ? notifObjList[0].GetComponent<RectTransform>().rect.size : Vector2.zero;
            // Example: title 60, item 100, spacing 10, three items gives 60 + 110 × 3 = 390.
            float newNotifRectHeight = NotificationTitleRT.rect.size.y + ((notifObjRectSize.y + NotificationPanel.GetComponent<VerticalLayoutGroup>().spacing) * notifObjList.Count);

            // Only shrinks: with a 500-high group and a needed 390, the background loses 110; a
            // larger need leaves it unchanged.
            if (newNotifRectHeight < notifRectSize.y)
            {
                MiddlePanelBackgroundRT.SetSize(MiddlePanelBackgroundRT.rect.size - new Vector2(0, notifRectSize.y - newNotifRectHeight));
            }
        }

        public void OnCoinPlusButtonClick()
        {
            Debug.Log("OnCoinPlusButtonClick");
        }

        public void OnLevelPlusButtonClick()
        {
            Debug.Log("OnLevelPlusButtonClick");
        }

        public void OnSouthParkLikeButtonClick()
        {
            Application.OpenURL(SettingsConstants.SouthParkUrl);
        }

        public void OnValdemexLikeButtonClick()
        {
            Application.OpenURL(SettingsConstants.ValdemexUrl);
        }

        /// <summary>
        /// Opens achievements directly, with no network check unlike the Google Play Games handler.
        /// </summary>
        public void OnGameCenterButtonClick()
        {
            OnDemandSingletonMonoBehaviour<GameStatsManager>.Instance.GameStats.ShowAchievements();
        }

        public void OnGooglePlayGamesButtonClick()
        {
            // When offline, shows a connection error whose retry button goes to RetryConnection
            // instead of opening achievements.
            if (!OnDemandSingletonMonoBehaviour<Online>.Instance.CheckNetworkConnection())
            {
                UIUtils.ShowErrorPopup(
                    ErrorScenePopup.GetConnectionErrorConfig(
                        "DF_BASE_ERROR_UNABLE_TO_CONNECT",
                        true,
                        "DF_COMMON_RETRY",
                        RetryConnection,
                        null
                    )
                );
            }
            else
            {
                OnDemandSingletonMonoBehaviour<GameStatsManager>.Instance.GameStats.ShowAchievements();
            }
        }

        /// <summary>
        /// Closes the error popup, then re-runs the button handler, so each retry checks
        /// connectivity again and may show a fresh popup.
        /// </summary>
        private void RetryConnection(ErrorScenePopup popup)
        {
            popup.Pop();
            OnGooglePlayGamesButtonClick();
        }

        public void OnSoundFXAmount(float value)
        {
            // The on/off state is read back from the controller after assignment, so icons reflect
            // whatever value the controller keeps.
            OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.SoundFxPrefVolume = value;

            bool soundFxON = OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.SoundFxPrefVolume > 0.0f;
            // Any volume above zero counts as on; SetActive is called only when the visible state
            // differs.
            if (SoundFXOnButton.activeSelf != soundFxON)
            {
                SoundFXOnButton.SetActive(soundFxON);
            }

            if (SoundFXOffButton.activeSelf != !soundFxON)
            {
                SoundFXOffButton.SetActive(!soundFxON);
            }
        }

        /// <summary>
        /// Same pattern as OnSoundFXAmount, for the music volume and its icons.
        /// </summary>
        public void OnSoundMusicAmount(float value)
        {
            OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.MusicPrefVolume = value;

            bool musicON = OnDemandSingletonMonoBehaviour<SoundSettingsController>.Instance.MusicPrefVolume > 0.0f;
            if (MusicOnButton.activeSelf != musicON)
            {
                MusicOnButton.SetActive(musicON);
            }

            if (MusicOnButton.activeSelf != !musicON)
            {
                MusicOffButton.SetActive(!musicON);
            }
        }

        private void OnNotificationToggle(bool isEnabled, LocalNotificationManager.NotificationId notifId)
        {
            // Enabling stores 1 for this id; if the manager reports notifications disabled, the
            // player is asked to allow them.
            if (isEnabled)
            {
                PlayerPrefs.SetInt(notifId.ToString(), NOTIFICATION_ENABLE_DEFAULT_VALUE);
                if (!OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.isNotificationEnabled)
                {
                    string confirmPopText = string.Empty;

                    // Picks a request text key per id; ids without a case reuse the free pack
                    // text.
                    switch (notifId)
                    {
                        case LocalNotificationManager.NotificationId.DailyShopItemRefreshed:
                            confirmPopText = "DF_NOTIF_SHOP_REFRESHED_REQUEST";
                            break;
                        case LocalNotificationManager.NotificationId.PvPShopItemRefreshed:
                            confirmPopText = "DF_NOTIF_BUTTERPVPSHOP_REFRESHED_REQUEST";
                            break;
                        case LocalNotificationManager.NotificationId.FreeCardPackAvailable:
                            confirmPopText = "DF_NOTIF_FREEPACKS";
                            break;
                        case LocalNotificationManager.NotificationId.PvPCardPackAvailable:
                            confirmPopText = "DF_NOTIF_PVPPACKS";
                            break;
                        default:
                            confirmPopText = "DF_NOTIF_FREEPACKS";
                            break;
                    }

                    // OK asks the manager to enable notifications; the two remaining callbacks
                    // both go to OnNotificationRequestDenied.
                    UIUtils.ShowUserConfirmationPopup(
                        UserConfirmationPopup.GetNotificationEnablePopupConfig(
                            "DF_NOTIF_TITLE", 
                            confirmPopText, 
                            OnEnableNotificationOkClick, 
                            OnNotificationRequestDenied,
                            OnNotificationRequestDenied
                        )
                    );
                }
            }
            else
            {
                PlayerPrefs.SetInt(notifId.ToString(), 0);
            }
        }

        //used by game object GUI
        public void OnLanguageChanged(int index)
        {
            // Maps the dropdown index back through the parallel list filled by
            // InitializeLanguageMenu.
            LocalizationManager.Lang language = availableLanguageOptions[index];
            if (LocalizationManager.Instance.SelectedLanaguage != language)
            {
                LocalizationManager.Instance.LoadLanguage(language);
                // Broadcast after loading so listeners read texts in the new language.
                Messenger.Broadcast("DragonFireOnlanguageChanged");
                SelectedLanguageLabel.Text = LocalizationManager.Instance.GetLanguageNameText(LocalizationManager.Instance.SelectedLanaguage);
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogGameLocalizationEvent();

                // Rebuilds the notification items so their labels are localized again.
                InitializeNotificationMenu();
            }
        }

        public void OnHelpButtonClick()
        {
            Application.OpenURL(SettingsConstants.HelpAndFAQ);
        }

        public void OnHelpAndSupportButtonClick()
        {
            // Sandbox environment 0 or UAT selects the "Dev" support environment; any other
            // selects "PROD".
            bool useUAT = Ubiservices.GetActiveSandboxConfiguration().environment == 0 || Ubiservices.GetActiveSandboxConfiguration().environment == OnlineConstants.SandboxEnv.UAT;
            // The purchase flag is true once purchaseCount exceeds zero.
            NativeTools.Instance.OpenCSTS(
                SettingsConstants.cstsuid, 
                OnlineConfiguration.countryCode, 
                LocalizationManager.Instance.GetLocalizationCode(LocalizationManager.Instance.SelectedLanaguage), 
                Singleton<PhoneUIData>.Instance.statistics.purchaseCount > 0, 
                OnlineConfiguration.vallaraProfileId.ToString(), 
                useUAT ? "Dev" : "PROD", 
                GetMiscDataForCSTS()
            );
        }

        /// <summary>
        /// Builds a support query string for the UAT or PROD base; only device and misc are
        /// URL-escaped, the other values are appended as they are.
        /// </summary>
        private string GetSupportUrl(bool useUAT)
        {
            string deviceInfo = GetDeviceInfo();
            deviceInfo = WWW.EscapeURL(deviceInfo);

            string misc = GetMiscDataForCSTS();
            misc = WWW.EscapeURL(misc);

            string url = useUAT ? SettingsConstants.SupportUrlUAT : SettingsConstants.SupportUrlPROD;

            url += "cstsuid=" + SettingsConstants.cstsuid;
            url += "&device=" + deviceInfo;
            url += "&language=" + LocalizationManager.Instance.GetLocalizationCode(LocalizationManager.Instance.SelectedLanaguage);
            url += "&country=" + OnlineConfiguration.countryCode;
            url += "&iap=" + (Singleton<PhoneUIData>.Instance.statistics.purchaseCount > 0 ? "true" : "false");
            url += "&igpid=" + OnlineConfiguration.vallaraProfileId;
            // The platform reads iOS only on IPhonePlayer; every other runtime is reported as
            // Android.
            url += "&platform=" + (Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android");
            url += "&misc=" + misc;

            return url;
        }

        private string GetDeviceInfo()
        {
            // Produces semicolon-separated key:value pairs, escaped afterwards by GetSupportUrl.
            String deviceInfo = "android version:" + SystemInfo.operatingSystem;
            deviceInfo += ";android API Level:DummyAPILevel";
            deviceInfo += ";device:" + SystemInfo.deviceName;
            deviceInfo += ";model:" + SystemInfo.deviceModel;

            return deviceInfo;
        }

        private String GetMiscDataForCSTS()
        {
            // Yields "gameVersion:V;gameBuild:B" with V and B taken from OnlineConfiguration.
            String data = string.Empty;
            data += "gameVersion:" + OnlineConfiguration.gameVersionString;
            data += ";gameBuild:" + OnlineConfiguration.gameBuildString;
            return data;
        }


        private void MailToDevTeam()
        {
            String mailTo = "betadev@studio.example";
            String mailSubject = "Report Issue";
            // EscapeURL encodes spaces as "+", which mailto bodies and subjects do not decode, so
            // "+" becomes "%20": "Report Issue" becomes "Report%20Issue".
            mailSubject = WWW.EscapeURL(mailSubject).Replace("+", "%20");

            String mailBody = string.Empty;
            mailBody =  WWW.EscapeURL(mailBody).Replace("+", "%20");

            string mailUrl = "mailto:" + mailTo + "?subject=" + mailSubject + "&body=" + mailBody;
            Debug.Log("mailUrl = " + mailUrl);
            Application.OpenURL(mailUrl);

            OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogCustomerSupportEvent();
        }

        public void OnPrivacyPolicyButtonClick()
        {
            // The selected language's localization code is appended to the policy link.
            Application.OpenURL(SettingsConstants.PrivacyPolicyUrl + LocalizationManager.Instance.GetLocalizationCode(LocalizationManager.Instance.SelectedLanaguage));
        }

        /// <summary>
        /// Mirrors the text being typed into the promo code label.
        /// </summary>
        public void OnPromoCodeEntering(string promoCode)
        {
            PromoCodeText.Text = promoCode;
        }

        public void OnPromoCodeEntered(string promoCode)
        {
            // Without a started online session nothing is sent and the label keeps the typed code.
            if (OnDemandSingletonMonoBehaviour<Online>.Instance.onlineSession.HasStarted())
            {
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvPromoCodeClient.RequestPromoCode(OnPromoCodeClaimed, promoCode);
            }
        }

        private void OnPromoCodeClaimed(RDVService.Error error, ItemList list)
        {
            if (error == RDVService.Error.NoError)
            {
                CardPackPopup.InitData data = new CardPackPopup.InitData();
                // The card pack popup opens from this menu's on-screen position, with the claimed
                // items and "PromoCode" as its source.
                Vector2 popupPos = (transform as RectTransform).InScreenSpacePosition();
                data.initialPosition = popupPos;
                data.product = list;
                data.source = "PromoCode";
                MenuManager.instance.GetTopmostState().PushChild("CardPackPopupScene", data, false);
            }
            else
            {
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetAttentionConfig("DF_ONLINE_INVALID_PROMO_CODE", true, null, null, false));
            }

            // The label is cleared after both success and failure.
            PromoCodeText.Text = string.Empty;
        }

        private void OnEnableNotificationOkClick()
        {
            OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.RequestForEnableNotification();
        }

        private void OnNotificationRequestDenied()
        {
            // Tells the manager notifications stay off, then re-syncs the toggles with the stored
            // preferences.
            OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.UpdateNotificationSettings(false);
            UpdateNotificationSettingsUI();
        }

        /// <summary>
        /// pauseStatus false means the app resumed, for example after leaving the device's
        /// notification settings.
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                //When Return to Game From Notification Settings Window In Device
                UpdateNotificationSettingsUI();
            }
        }

        private void UpdateNotificationSettingsUI()
        {
            StartCoroutine(UpdateNotificationSettingsUICo());
        }

        /// <summary>
        /// Waits a frame, then sets each existing item's toggle using the same stored-value rule as
        /// item creation.
        /// </summary>
        private IEnumerator UpdateNotificationSettingsUICo()
        {
            yield return new WaitForEndOfFrame();

            NotificationItem[] notificationItems = NotificationPanel.GetComponentsInChildren<NotificationItem>();
            for (int i = 0; i < notificationItems.Length; i++)
            {
                notificationItems[i].ToggleNotification(PlayerPrefs.GetInt(notificationItems[i].notificaitonId.ToString(), NOTIFICATION_ENABLE_DEFAULT_VALUE) == NOTIFICATION_ENABLE_DEFAULT_VALUE);
            }
        }
    }
}
