/*
 * Drives a 3D free card pack on the map: a flap that swings open when a pack can be claimed, sign
 * canvases or a coming-soon canvas depending on whether the DailyShop building is unlocked, and a
 * countdown timer. Awake moves the flap canvases onto the flap, sets the flap's starting rotation
 * from the current availability and refreshes once. ActivateUI runs a once-per-second coroutine
 * that calls RefreshUI while fewer than two packs are waiting. RefreshUI plays the flap opening
 * when availability turns true, snaps it shut when availability turns false, and keeps flapOpen in
 * step. A pack request's result opens a popup, and popup closes are counted to decide when to ask
 * for notifications.
 */
using DG.Tweening;
using PrivoTro.DragonFire;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class FreePack3DHandler : PassEventsBehaviour
    {
        /// <summary>
        /// PlayerPrefs key counting how many free-pack popups have been closed;
        /// OnFreeCardPackPopupClose reads and increments it.
        /// </summary>
        private const string FreeCardPackCountKey = "FREE_CARD_PACK_COUNT";
        public TextTimer textTimer;
        public Canvas signCanvas;
        public Canvas flapBottomCanvas;
        public Canvas flapTopCanvas;
        public Canvas ComingSoonCanvas;

        public Transform flap;
        /// <summary>
        /// Logical open state of the flap, so that RefreshUI animates only when availability
        /// actually changes.
        /// </summary>
        private bool flapOpen = false;

        public RectTransform packPunchRoot;

        public bool packSignEnabled
        {
            get
            {
                // Once the DailyShop building is unlocked, RefreshUI shows the sign canvases;
                // before that it shows the coming-soon canvas.
                return ClientMetaGame.MetaPlayer.FindBuildingByNameKey("DailyShop").unlocked; 
            }
        }

        public bool available
        {
            get 
            {
                // Claimable when the countdown has run out or at least one pack is already stored.
                return ClientMetaGame.MetaPlayer.freeCardPack.TimeUntilFreeCardPack() <= 0 || availableCardPacks > 0; 
            }
        }

        public int availableCardPacks
        {
            get
            {
                return ClientMetaGame.MetaPlayer.freeCardPack.GetAvailableCardPackCount();
            }
        }

        /// <summary>
        /// Handle of the UpdateUI coroutine, or null when it isn't running. ActivateUI and
        /// OnDestroy check it so the coroutine is never started twice or left running.
        /// </summary>
        private Coroutine updater;
        
        private string _textPrefix;

        private string textPrefix
        {
            get
            {
                // Lazy lookup; an empty result is fetched again on the next access.
                if (string.IsNullOrEmpty(_textPrefix))
                {
                    _textPrefix = LocalizationManager.Instance.GetText("DF_SHOP_NEW_ITEM_IN", false);
                }
                return _textPrefix;
            }
        }

        void Awake()
        {
            this.flapBottomCanvas.transform.SetParent(flap, false);
            // Turned 90 degrees so it lies on the flap's face, with its local y forced
            // non-negative.
            this.flapBottomCanvas.transform.localRotation = Quaternion.Euler(90, 0, 0);
            this.flapBottomCanvas.transform.localPosition = new Vector3(flapBottomCanvas.transform.localPosition.x, Mathf.Abs(flapBottomCanvas.transform.localPosition.y), flapBottomCanvas.transform.localPosition.z);

            this.flapTopCanvas.transform.SetParent(flap, false);
            this.flapTopCanvas.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            ActivateUI();

            // Set before RefreshUI so the first refresh sees no change and doesn't replay the
            // opening tween.
            flapOpen = this.available;

            if (this.available)
            {
                SetCardPackIconScale();
                // -180 on x is the open pose, the same one the tween in RefreshUI targets; 0 is
                // closed.
                this.flap.transform.localRotation = Quaternion.Euler(-180, 0, 0);
            }
            else
            {
                this.flap.transform.localRotation = Quaternion.Euler(0, 0, 0);
            
            }
            RefreshUI();
        }

        void OnDestroy()
        {
            if (updater != null)
            {
                StopCoroutine(this.updater);
                updater = null;
            }
        }

        public void ActivateUI()
        {
            // the pack can be opened even if time isn't up yet (ie there are more than one freebies waiting to be picked)

            if (this.gameObject.GetActive())
            {
                this.textTimer.Update(ClientMetaGame.MetaPlayer.freeCardPack.TimeUntilFreeCardPack());

                // With two or more packs waiting the per-second refresh is stopped, and with fewer
                // it is started if it isn't already running. For example, a count of 2 stops it
                // and a count of 1 starts it.
                if(updater != null && availableCardPacks >= 2)
                {
                    StopCoroutine(this.updater);
                    updater = null;
                }
                else if(updater == null && availableCardPacks < 2)
                {
                    updater = StartCoroutine(UpdateUI());
                }
            }
        }

        void SetCardPackIconScale()
        {
            // At 0.4 scale the icon is visible; at zero it is hidden.
            packPunchRoot.localScale = this.available ? new Vector3(0.4f, 0.4f, 0.4f) : Vector3.zero;
        }

        IEnumerator UpdateUI()
        {
            while (true)
            {
                // Waits before refreshing, so the first tick lands one second after start; Awake
                // has already refreshed once.
                yield return new WaitForSeconds(1);
                RefreshUI();
            }
        }

        void RefreshUI()
        {
            signCanvas.enabled = this.packSignEnabled;
            flapBottomCanvas.enabled = this.packSignEnabled;
            flapTopCanvas.enabled = this.packSignEnabled;
            ComingSoonCanvas.enabled = !this.packSignEnabled;

            // With the shop locked the flap is held open and flapOpen is set true before
            // returning. If the shop later unlocks while no pack is available, the next refresh
            // sees a change and shuts the flap.
            if (this.packSignEnabled == false)
            {
                this.flap.transform.localRotation = Quaternion.Euler(-180, 0, 0);
                flapOpen = true;
                return;
            }

            if (this.available != this.flapOpen)
            {
                if (this.available)
                {
                    // One-second bounce to the open pose. The icon is scaled up and punched only
                    // in OnShowCardIcon, after the tween completes.
                    this.flap.transform.DOLocalRotate(new Vector3(-180, 0, 0), 1, RotateMode.Fast)
                        .SetEase(Ease.OutBounce)
                        .OnComplete(OnShowCardIcon);
                }
                else
                {
                    this.flap.transform.localRotation = Quaternion.Euler(0, 0, 0);
                }
                this.flapOpen = available;
            }
            else if (available)
            {
                // The flap is already open, so only the icon scale is kept current.
                SetCardPackIconScale();
            }


            if (this.available)
            {

                // Re-evaluates whether the per-second refresh is still needed for the current pack
                // count, and updates the timer.
                ActivateUI();
            }
            else
            {
                this.textTimer.Update(ClientMetaGame.MetaPlayer.freeCardPack.TimeUntilFreeCardPack());
            }
        }

        public void OnShowCardIcon()
        {
            SetCardPackIconScale();
            AnimationUtility.PunchScale(packPunchRoot, 0.0f, 0.2f, 1f);
        }

        string GetTime()
        {
            // Two-line label: the localized prefix, then the remaining time formatted by TimeUtil.
            StringBuilder builder = new StringBuilder();
            builder.Append(textPrefix);
            builder.Append("\n");
            builder.Append(TimeUtil.TimeStampToString(ClientMetaGame.MetaPlayer.freeCardPack.TimeUntilFreeCardPack()));
            return builder.ToString();
        }

        /// <summary>
        /// Handles the result of a pack request. On success it opens the popup from the pack's
        /// on-screen position and records a free pack in the statistics. On error it shows a
        /// connection error. In both cases ActivateUI then updates the timer and the coroutine.
        /// </summary>
        public void OnCardPackReceivedDelegate(RDVService.Error error, ItemList list)
        {
            if (error == RDVService.Error.NoError)
            {
                CardPackPopup.InitData data = new CardPackPopup.InitData();
                // Projects the pack's world position through the map camera, so the popup starts
                // at the pack on screen.
                Vector3 screenPos = SingletonMonoBehaviour<MapManager>.Instance.cameraController.cam.WorldToScreenPoint(this.transform.position);
                data.initialPosition = screenPos;
                data.product = list;
                data.source = "FreePack";
                data.cardPackCategoryID = 10000;
                data.OnCardPackPopupCloseAction = OnFreeCardPackPopupClose;
                StartCoroutine(showCardPackPopup(data));

                Singleton<PhoneUIData>.Instance.statistics.AddCardPack(PhoneUIStatistics.CardPackType.Free);
            }
            else
            {
                UIUtils.ShowErrorPopup(
                ErrorScenePopup.GetConnectionErrorConfig(
                "DF_BASE_ERROR_UNABLE_TO_CONNECT",
                true
                )
                );
            }

            ActivateUI();
        }

        IEnumerator showCardPackPopup(CardPackPopup.InitData data)
        {
            // Pushes the popup scene onto the topmost menu state and waits until it is finished.
            yield return MenuManager.instance.GetTopmostState().PushChildAndWait("CardPackPopupScene", data);
        }

        void OnFreeCardPackPopupClose()
        {
            int value = PlayerPrefs.GetInt(FreeCardPackCountKey, 0);
            value++;
            PlayerPrefs.SetInt(FreeCardPackCountKey, value);

            // Fires on the 1st, 11th, 21st and later closes (value % 10 == 1), and only while
            // notifications are disabled.
            if (OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.isNotificationEnabled == false && value % 10 == 1)
            {
                UIUtils.ShowUserConfirmationPopup(
                    UserConfirmationPopup.GetNotificationEnablePopupConfig(
                    "DF_NOTIF_TITLE",
                    "DF_NOTIF_FREEPACKS",
                    OnEnableNotificationOkClick,
                    OnNotificationRequestDenied,
                    OnNotificationRequestDenied));
            }
        }

        void OnEnableNotificationOkClick()
        {
            // Saves the enabled setting first, then asks for permission.
            OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.UpdateNotificationSettings(true);
            OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.RequestForEnableNotification();
        }

        void OnNotificationRequestDenied()
        {
            OnDemandSingletonMonoBehaviour<LocalNotificationManager>.Instance.UpdateNotificationSettings(false);
        }
    }
}
