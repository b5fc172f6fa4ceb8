/*
 * One row of the upgrade list. It holds a card, later receives that card's loaded CardUI, fits the
 * CardUI into cardContainer and tilts it while the list scrolls. The handler calls Init(Card) when
 * creating the row and Init(CardUI, handler) when the load finishes; Update does nothing until
 * that second call. A nested ClickHandler added to slot opens the card popup with the handler's
 * upgradable list.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace PrivoTro.DragonFire
{
    public class CardUpgradeSlot : MonoBehaviour
    {
#pragma warning disable 0649
        public RectTransform slot;
        public RectTransform cardContainer;

        public RectTransform rotationAnchor;
        public Image image;
#pragma warning restore 0649

        /// <summary>
        /// Set by the handler before the CardUI exists, and applied as the active state in the
        /// second Init.
        /// </summary>
        public bool visible = false;
        public CardUI cardUI { get; protected set; }
        public CardUpgradeHandler handler { get; protected set; }
        public Card card { get; protected set; }
        RectTransform rt;
        Canvas rootCanvas;
        /// <summary>
        /// lastPosition is the previous frame's screen x, and velocity is the tilt angle in degrees
        /// around z.
        /// </summary>
        float lastPosition;
        float velocity = 0.0f;

        public float accelerationRate = 0.135f;
        public float decelerationRate = 0.135f;
        public float smoothing = 0.5f;

        /// <summary>
        /// Keeps the slot and image hidden until a CardUI is attached.
        /// </summary>
        void Awake()
        {
            slot.gameObject.SetActive(false);
            image.enabled = false;
        }

        public void Init(Card card)
        {
            this.card = card;
        }

        public void Init(CardUI cardUI, CardUpgradeHandler handler)
        {
            this.cardUI = cardUI;
            this.handler = handler;

            // rt, rootCanvas and lastPosition are set here so Update starts from the current
            // position and not from zero.
            rt = transform as RectTransform;
            rootCanvas = rt.RootCanvas();
            lastPosition = rt.InScreenSpacePosition(rootCanvas).x;

            cardUI.transform.SetParent(cardContainer, false);
            var cardRect = cardUI.transform as RectTransform;
            // Uniform fit factor. A container of 200×300 and a card of 400×500 give min(0.5, 0.6)
            // = 0.5, so the card fits both sides and keeps its aspect ratio. The factor multiplies
            // the existing scale.
            var minScale = Mathf.Min(cardContainer.sizeDelta.x / cardRect.sizeDelta.x, cardContainer.sizeDelta.y / cardRect.sizeDelta.y);
            var scale = cardUI.transform.localScale;
            scale *= minScale;
            cardUI.transform.localScale = scale;
            cardUI.transform.localPosition = Vector3.zero;

            gameObject.SetActive(visible);
            slot.gameObject.SetActive(true);
            // Puts slot on the same layer as the root canvas.
            slot.gameObject.layer = rootCanvas.gameObject.layer;

            // Reuses an existing handler if Init runs again on the same slot.
            var button = slot.GetOrAddComponent<ClickHandler>();
            button.cardUI = cardUI;
            button.handler = handler;
            cardUI.levelBarVisible = true;

        }

        /// <summary>
        /// Turns horizontal screen movement into a z tilt. deltaTime is floored at 0.001 so the
        /// division never hits zero. Old velocity decays by decelerationRate^dt, keeping 13.5%
        /// after one second. Moving 10 px left in 0.02 s gives newVelocity = 10 / 0.02 × 0.135 =
        /// 67.5. That value is lerped in by dt×10 = 0.2 and clamped to ±180 degrees.
        /// </summary>
        protected void Update()
        {
            if (cardUI != null)
            {
                var deltaTime = Mathf.Max(0.001f, Time.unscaledDeltaTime);
                velocity = velocity*Mathf.Pow(decelerationRate, deltaTime);
                float x = rt.InScreenSpacePosition(rootCanvas).x;
                float newVelocity = (lastPosition - x)/deltaTime * accelerationRate;
                velocity = Mathf.Clamp(Mathf.Lerp(velocity, newVelocity, deltaTime * 10), -180, 180);
                // smoothing is a fixed per-frame fraction, so the rotation catch-up is not scaled
                // by time.
                slot.localRotation = Quaternion.Lerp(slot.localRotation, Quaternion.Euler(0, 0, velocity), smoothing);
                lastPosition = x;
            }    
        }


        /// <summary>
        /// Implementing IPointerDownHandler makes this object the press target, so pointer-down
        /// handlers higher in the hierarchy don't receive the press.
        /// </summary>
        class ClickHandler : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
        {
            public CardUI cardUI;
            public CardUpgradeHandler handler;

            public void OnPointerClick(PointerEventData eventData)
            {
                CardPopup.InitializationData cardData = new CardPopup.InitializationData()
                {
                    cardUI = cardUI,
                    showAnim = true,
                    cardList = handler.upgradableCardList,
                };

                handler.menuState.PushChild("CardPopupScene", cardData, false);
            }

            public void OnPointerDown(PointerEventData eventData)
            {

            }
        }
    }
}
