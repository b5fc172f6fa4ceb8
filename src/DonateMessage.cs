/*
 * Renders one team card request: the requester's name in a localized title, a received/quantity
 * progress bar and text, and the player's duplicate count against the evolve count. A donate
 * button appears when the player owns the requested card. The card image loads asynchronously:
 * Init hides it, a coroutine waits three frames and then queues a CardLoadOperation, whose OnLoad
 * sets the simplified sprite and re-enables the image. DonateCards sends the stored request to
 * Teams only while the card has duplicates.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class DonateMessage : MonoBehaviour
    {
        public DragonFireText title;
        public Image cardImage;
        public Image progressFillImage;
        public DragonFireText progressText;
        public DragonFireText youHaveText;
        public Color youHaveTextColor;
        public GameObject donateButton;

        private TeamItemRequest request;
        private Card card;
        
        AsynchronousCardLoader _cardLoader;
        public AsynchronousCardLoader cardLoader { get { return _cardLoader ?? (_cardLoader = GetComponent<AsynchronousCardLoader>()); } }
        
        public void Init(TeamItemRequest itemRequest)
        {
            request = itemRequest;
            title.Text = string.Format(LocalizationManager.Instance.GetText("DF_TEAMS_CARD_REQUESTING_CARD", false), request.target.name);

            // The cast runs before the division, so integer counts still give a fractional
            // fill while the request is partly complete.
            progressFillImage.fillAmount = (float)request.received / request.quantity;
            progressText.Text = request.received + "/" + request.quantity;

            // If the local player has no matching card, the image and the duplicate text keep
            // their previous state, and the donate button is hidden below.
            card = ClientMetaGame.MetaPlayer.FindCard((int)request.itemId);
            if (card != null)
            {
                cardImage.enabled = false;
                StartCoroutine(WaitForLayout(card, cardImage));
                // The duplicate count is wrapped in a rich-text color tag, so holding 2 of 10
                // shows "2/10" with the 2 tinted.
                youHaveText.Text = string.Format("<color=#{0}>{1}</color>/{2}", ColorTool.ColorToHex(youHaveTextColor, false), 
                                                                                card.duplicateCount, card.duplicatesForEvolving);
            }

            // The button shows only for another member's request, and only when the player holds
            // at least one duplicate of the card.
            donateButton.SetActive(request.target.profileId != Teams.Instance.teams.GetLocalTeamMember().profileId && card != null && card.duplicateCount > 0);
        }

        void Update()
        {
            
        }

        public void DonateCards()
        {
            if (card != null && card.duplicateCount > 0)
                Teams.Instance.items.Donate(request);
        }

        private IEnumerator WaitForLayout(Card card, Image image)
        {
            // Three null yields delay queuing the load by three frames.
            yield return null;
            yield return null;
            yield return null;

            cardLoader.AddItem(new CardLoadOperation(card, image));
        }

        public class CardLoadOperation : AsynchronousCardLoadOperation
        {
            public Image image;

            /// <summary>
            /// The base receives the card and null; OnLoad reads the card back through the
            /// inherited card field.
            /// </summary>
            public CardLoadOperation(Card card, Image image) : base(card, null)
            {
                this.image = image;
            }

            public override void OnLoad()
            {
                image.sprite = AssetManagement.Instance.AssetCache.GetAsset<Sprite>(card.config.ImageSimplified, false);
                image.enabled = true;
            }
        }
    }
}
