/*
 * Controls the map HUD. For each map mode it chooses which child objects are active and how the
 * top menu is initialised. It also hosts button handlers that forward to the map manager, the
 * level loader and cheat helpers. On Start it first shows an update-required popup; if none is
 * needed it shows a missed card pack popup. Only when neither appears does it check recovered
 * store purchases. An unlock-all button is created from a prefab on first use when allowed, and
 * hides itself after being pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace PrivoTro.DragonFire
{
    /// <summary>
    /// Show-hide main menu buttons
    /// </summary>
    public class MapButtonHandler : MonoBehaviour
    {
        public GameObject debugButtons;        
        public GameObject[] visibleElementsMenuView;
        public GameObject[] visibleElementsEpisodeView;
        public GameObject[] visibleElementsLevelNodeView;
        public OfferButton btnOfferPopup;

        [EnumFlag] public TopMenu.State visibleTopMenuMenuView;
        [EnumFlag] public TopMenu.State visibleTopMenuEpisodeView;
        [EnumFlag] public TopMenu.State visibleTopMenuLevelNodeView;

        public GameObject unlockAllButtonPrefab;
        GameObject _unlockAllButton;
        /// <summary>
        /// Instantiates the prefab under this transform only while ShowUnlockButton is true and no
        /// instance exists, and wires its click to UnlockAllButtonPressed. Otherwise it returns the
        /// existing instance or null. Once created, the instance is kept even if ShowUnlockButton
        /// later returns false.
        /// </summary>
        GameObject unlockAllButton {
            get {
                if (ShowUnlockButton() && _unlockAllButton == null)
                {
                    // Passing false for world position keeps the prefab's local layout under the
                    // new parent.
                    _unlockAllButton = Instantiate(
                        unlockAllButtonPrefab, transform, false
                    ) as GameObject;
                    _unlockAllButton.GetComponent<Button>().onClick.AddListener(UnlockAllButtonPressed);
                }
                return _unlockAllButton;
            }
        }

        public Canvas canvas
        {
            get {
                // The Canvas is looked up on every access, not cached.
                return gameObject.GetComponent<Canvas>();
            }
        }

        public void DebugMenu()
        {
            if (Debug.isDebugBuild || AutoBuilderVersion.EnableCheats)
            {
                LevelLoader.LoadScene("CheatScene");
            }
        }

        /// <summary>
        /// Each mode has its own element list and top menu flags. An unknown mode gets an empty
        /// list, which deactivates every child that has a RectTransform.
        /// </summary>
        public void ShowUIElements(MapMode mode)
        {
            GameObject[] activeGameObjects = null;
            switch (mode)
            {
                case MapMode.MainMenuView:
                    activeGameObjects = visibleElementsMenuView;
                    this.GetComponent<TopMenuConfig>().topMenu.Init(this.GetComponent<MapState>(), visibleTopMenuMenuView, false, true);               
                    break;
                case MapMode.LevelNodeView:
                    activeGameObjects = visibleElementsLevelNodeView;
                    this.GetComponent<TopMenuConfig>().topMenu.Init(this.GetComponent<MapState>(), visibleTopMenuLevelNodeView, false, true);
                    break;
                case MapMode.EpisodeView:
                    activeGameObjects = visibleElementsEpisodeView;
                    this.GetComponent<TopMenuConfig>().topMenu.Init(this.GetComponent<MapState>(), visibleTopMenuEpisodeView, false, true);
                    break;
                default:
                    activeGameObjects = new GameObject[0];
                    break;
            }

            // Only direct children are visited. Array entries that are not direct children are
            // never toggled here.
            for (int i=0; i<gameObject.transform.childCount; i++)
            {
                var go = gameObject.transform.GetChild(i).gameObject;
                // Some button prefabs do not have RectTransforms
                if (go.GetComponent<RectTransform>() != null)
                {
                    //Handle btnOfferPopup separately because it is initialize
                    if (go == btnOfferPopup.gameObject && activeGameObjects.Contains(go))
                    {
                        // When the offer button belongs to the current mode, its own check decides
                        // its visibility instead of a plain SetActive. When it does not belong, it
                        // falls into the else branch and is deactivated.
                        btnOfferPopup.CheckOfferButton();
                    }
                    else
                    {

                        // A child with an enabled tutorial-hidden tag stays hidden even if the
                        // mode lists it. Once the tag is disabled, the child follows the mode
                        // list.
                        TutorialHiddenMapHudElementTag tutorialHiddenMapHudElementTag = go.GetComponent<TutorialHiddenMapHudElementTag>();
                        //This ifcheck is to make sure the script is enabled or not before accessing it
                        go.gameObject.SetActive(activeGameObjects.Contains(go) &&
                        (tutorialHiddenMapHudElementTag == null || (tutorialHiddenMapHudElementTag != null && !tutorialHiddenMapHudElementTag.enabled)));
                    }
                }
            }

            // Reading unlockAllButton may create the button here. It is visible only in main menu
            // view.
            if (unlockAllButton != null)
            {
                unlockAllButton.SetActive(mode == MapMode.MainMenuView);
            }

            // Debug buttons appear only in debug builds or when the build version enables cheats.
            debugButtons.SetActive(Debug.isDebugBuild || AutoBuilderVersion.EnableCheats);
        }
        
        public void OnDeckBuilderClicked()
        {
            MapManager.Instance.EnteringDeckBuilder();
        }
        
        public void MultiPlayer()
        {
            LevelLoader.gameSettings.Mode = GameMode.MultiPlayer;
            LevelLoader.LoadMultiplayerConnectScene(null);
        }

        public void AsyncPVP()
        {
            LevelLoader.gameSettings.Mode = GameMode.AsyncPVP;
            // If the manager is still uninitialized, the async PVP scene loads directly; otherwise
            // the connect scene loads.
            if (Singleton<AsyncPVPManager>.Instance.status == AsyncPVPManager.Status.UNINITIALIZED)
            {
                LevelLoader.LoadAsyncPVPScene();
            }
            else
            {
                LevelLoader.LoadAsyncPVPConnectScene();
            }            
        }

        public void PlayPVP()
        {
            LevelLoader.LoadMultiplayerConnectScene(null);
        }

        public void PlayAgainstRandomDeck()
        {
            LevelLoader.gameSettings.Mode = GameMode.SinglePlayer;
            // Builds a battle level against a random opponent from a fixed identifier and index 0,
            // then loads it by the returned id.
            string levelId = RandomBattleLevelUtility.CreateLevelWithRandomOpponent(
                "573ac523-8ab7-4aad-aeaf-110adb015ecc", 0
            );

            LevelLoader.LoadBattleLevel(levelId);
        }

        public void ToMainMenu()
        {
            LevelLoader.LoadMainMenu();
        }

        public void Start()
        {
            // The checks short-circuit: the missed card pack check runs only when no update popup
            // was shown. Recovered purchases are checked only when neither popup was shown.
            if (!ShowUpdateGamePopup() && !ShowMissedCardPackPopup())
                Store.Instance.CheckRecoveredPurchases();
        }

        public void OnAddCurrencyClick()
        {
            CheatMoney();
        }

        public void CheatMoney()
        {
            // Adds 50 soft currency to the local inventory and reports the same 50 through the
            // online cheat call.
            ClientMetaGame.MetaPlayer.inventory.Add(ItemId.SoftCurrency, 50);
            Online.Instance.CheatCoins(ItemId.SoftCurrency, 50);
        }

        public void OnBoardGameStoreClicked()
        {
            MapManager.Instance.EnteringBoardGameStore();
        }

        public void OnDailyShopClicked()
        {
            MapManager.Instance.EnteringDailyShop();
        }

        public void OnContinueButtonClick()
        {
            MapManager.Instance.HandleContinueButtonClick();
            Messenger.Broadcast("OnContinueEpisodeClicked");
        }

        public void OnGoBackFromEpisodeViewClick()
        {
            MapManager.Instance.OnBackButtonPressed();
        }

        public void OnNextEpisodeButtonClick()
        {
            MapManager.Instance.ShowNextEpisode();
        }

        public void OnPreviousEpisodeButtonClick()
        {
            MapManager.Instance.ShowPreviousEpisode();
        }

        public bool ShowUnlockButton()
        {
            // Requires a started online session and either a debug build or the build flag. It
            // returns false once UNLOCK_ALL_LEVELS has been set, so the button is offered only
            // until it is used.
            if (Online.Instance.onlineSession.HasStarted())
            {
                if (Debug.isDebugBuild || AutoBuilderVersion.EnableUnlockAllButton)
                {
                    return PlayerPrefs.GetInt("UNLOCK_ALL_LEVELS", 0) == 0;
                }
            }

            return false;
        }

        public void UnlockAllButtonPressed()
        {
            // After unlocking, the button hides and the main menu reloads.
            CheatSceneHandler.UnlockAllSPDS();
            unlockAllButton.SetActive(false);
            LevelLoader.LoadMainMenu();
        }

        /// <summary>
        /// Shows an information popup that asks the user to update the game.
        /// </summary>
        /// <returns>Done: whether the pop up should be shown.</returns>
        private bool ShowUpdateGamePopup()
        {
            if (!OnlineConfiguration.CheckGameVersion())
            {
                // Returns true when the version check fails, and the popup's button opens this
                // app's store page by its bundle identifier.
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetAttentionConfig("DF_POPUP_UPDATE_DESCRIPTION", false, "DF_POPUP_UPDATE_BUTTON", OpenAppStorePage));
                return true;
            }
            return false;
        }

        private void OpenAppStorePage(ErrorScenePopup popup)
        {
            Application.OpenURL(string.Format("market://details?id={0}", Application.bundleIdentifier));
        }

        /// <summary>
        /// Shows a popup about the missed card pack opening, if there is any.
        /// </summary>
        private bool ShowMissedCardPackPopup()
        {
            // Returning true here stops Start from checking recovered purchases.
            if (CardPackRecovery.HasMissingCardPackOpening())
            {
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetAttentionConfig("DF_CARD_PACK_ADDED_AFTER_CRASH", true, "DF_COMMON_VIEW", DisplayMissedCardPack));
                return true;
            }
            return false;
        }

        private void DisplayMissedCardPack(ErrorScenePopup popup)
        {
            // Closes the attention popup before showing the recovered card pack under this object.
            popup.Pop();
            CardPackRecovery.ShowMissedCardPack(gameObject);
        }
    }
}
