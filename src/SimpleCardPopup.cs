/*
 * Popup that shows an enlarged card, with the mode chosen by the type of data passed to
 * OnActivate. InitData builds an animated card popup from a screen position. A RectTransform
 * animates the popup in from that rect. InitDataRect builds a card under the wiggle controller and
 * flies it from one rect to another, with an optional banner, wiggle and custom sounds. Clicking
 * the card calls OnClose. In the rect mode this flies the card back to fromPosition and pops when
 * done, and the animating flag drops clicks made during either flight. The other modes pop at
 * once, and the back key is ignored.
 */
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PrivoTro.DragonFire {
public class SimpleCardPopup : Popup {
    public class InitData {
        public Vector3 fromPosition;
        public Card card;
    }

    public class InitDataRect {
        public Card card;
        public Rect fromPosition;
        public Rect toPosition;
        public bool wiggle;
        public bool showBanner;
        public string bannerKey;
        public string soundEventIn;
        public string soundEventOut;
    }

    public UIAnimation uiAnimation;
    public AnimationCurve animationCurve;
    public WiggleAnimationController wiggleController;
    public GameObject banner;
    public DragonFireText bannerText;

    /// <summary>
    /// Kept so later handlers (show complete, close, Pop) can tell which mode is active.
    /// </summary>
    private object initData;
    private CardUI activeCard;
    /// <summary>
    /// True while an InitDataRect show or hide flight is running; OnClose ignores requests while it
    /// is set.
    /// </summary>
    private bool animating;

    public override void OnActivate(object data) {
        initData = data;

        banner.SetActive(false);
        // The activeCard check stops a repeated activation from creating a second card.
        if (initData is InitData && activeCard == null) {
            DragonFireSound.PostEvent("Play_LOOT_ITEM_INSPECT", gameObject);
            InitData p = initData as InitData;
            CreateCard(p.card, p.fromPosition, gameObject);
            DragonFireSound.PostEvent("Play_DB_CARD_INSPECT", gameObject);
        }
        else if (initData is RectTransform) {
            DragonFireSound.PostEvent("Play_LOOT_ITEM_INSPECT", gameObject);
            ((UIPopupAnimation)uiAnimation).AnimationFrom(data as RectTransform, true);
            DragonFireSound.PostEvent("Play_DB_CARD_INSPECT", gameObject);
        }
        else if (initData is InitDataRect) {
            InitDataRect p = initData as InitDataRect;
            DragonFireSound.PostEvent(p.soundEventIn, gameObject);
            // animate false creates a plain card prefab directly under the wiggle controller; the
            // position argument is unused on that path.
            CreateCard(p.card, Vector3.zero, wiggleController.gameObject, false);
            // The uiAnimation field is replaced with one on the card, so OnClose later animates
            // the card itself.
            uiAnimation = activeCard.gameObject.GetOrAddComponent<UIAnimation>();
            // The card jumps to the start rect before the flight begins.
            uiAnimation.MoveTo(p.fromPosition);
            uiAnimation.AnimateTo(p.toPosition, Quaternion.identity, UIAnimation.TimeUnscaledInterpolation(animationCurve), OnAnimationShowComplete);
            animating = true;
        }
    }

    private void CreateCard(Card card, Vector3 fromPosition, GameObject parent, bool animate = true) {
        GameObject cardInstance = null;
        if (animate) {
            // The screen position is converted into this popup's local space before the card is
            // placed.
            cardInstance = CardPopupUtility.DisplayCardPopup(card, parent,
                        (transform as RectTransform).InLocalSpacePosition(fromPosition), 1, Space.Self, true);
        }
        else {
            cardInstance = CardPopupUtility.CreateCardPrefab(card, parent.transform as RectTransform, true, false);
        }
        if (cardInstance != null) {
            activeCard = cardInstance.GetComponent<CardUI>();
            // A PointerClick EventTrigger routes clicks on the card to OnClose(BaseEventData).
            EventTrigger t = cardInstance.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback = new EventTrigger.TriggerEvent();
            UnityEngine.Events.UnityAction<BaseEventData> a = OnClose;
            entry.callback.AddListener(a);
            t.triggers.Add(entry);
        }
    }

    void OnAnimationShowComplete() {
        if (initData is InitDataRect) {
            InitDataRect p = initData as InitDataRect;
            // The card's landed offset moves to the wiggle controller and the card is zeroed
            // inside it. It stays in the same place while becoming centred on its parent.
            wiggleController.transform.localPosition = activeCard.transform.localPosition;
            activeCard.transform.localPosition = Vector3.zero;
            // banner
            Vector3 v = wiggleController.transform.localPosition;
            // Places the banner under the card, half the card's inner height plus 5 below centre.
            // Example: wiggle y 0 and inner height 200 give banner y -105.
            v.y = wiggleController.transform.localPosition.y - CardUISize.Instance.innerRect.height/2 - 5;
            banner.transform.localPosition = v;
            // scale
            activeCard.transform.localScale = activeCard.transform.localScale.x*Vector3.one;
            banner.SetActive(p.showBanner);
            // The banner text is set even when the banner stays hidden.
            bannerText.Text = LocalizationManager.Instance.GetText(p.bannerKey, false);
            if (p.wiggle) {
                wiggleController.StartWiggle();
            }
            animating = false;
        }
    }

    void OnAnimationHideComplete() {
        animating = false;
        Close();
    }

    public void OnClose(BaseEventData baseEvent) {
        OnClose();
    }

    public void OnClose() {
        if (initData is InitDataRect) {
            // Clicks during the show flight, or a second click during the hide flight, are
            // dropped.
            if (!animating) {
                InitDataRect p = initData as InitDataRect;
                wiggleController.StopWiggle();
                banner.SetActive(false);
                animating = true;
                uiAnimation.AnimateTo(p.fromPosition, Quaternion.identity, UIAnimation.TimeUnscaledInterpolation(animationCurve), OnAnimationHideComplete);
                if (initData is InitDataRect) {
                    DragonFireSound.PostEvent(p.soundEventOut, gameObject);
                }
            }
        }
        else {
            Close();
        }
    }

    private void Close() {
        Pop();
    }

    /// <summary>
    /// Left empty so the back key does not close this popup.
    /// </summary>
    public override void OnBackKeyPressed() {}

    public override void Pop(object param) {
        // The generic close sound plays only for the non-rect modes; the rect mode plays
        // soundEventOut in OnClose instead.
        if (!(initData is InitDataRect)) {
            DragonFireSound.PostEvent("Play_DB_TT_CLOSE_02", gameObject);
        }
        base.Pop(param);
    }
}
}
