/*
 * Drives one cell of the avatar-piece grid. Init fills its icon, lock overlay and price button
 * from a config, or shows a trash icon when the config is null, which stands for an empty slot.
 * While enabled, the cell listens for successful purchases; when the purchased product matches
 * this cell's config, the owning group rebuilds itself and the total price is refreshed. Clicks
 * either open the lock tooltip or pass the choice to AvatarMakerMenuState, and the group later
 * calls UpdateSelectionState to tint the chosen cell. Init must run before any click or purchase,
 * since both read config and group.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;


using DG.Tweening;


namespace PrivoTro.DragonFire {
    public class AvatarPiece : MonoBehaviour {

        public Image                    editIcon;
        public RectTransform            lockedRoot;
        public RectTransform            lockedTooltip;
        public TextMeshProUGUI          lockedText;
        public Image                    pieceIcon;
        public ProductPriceComponent    priceButton;
        public WiggleAnimationController wiggleController;

        /// <summary>
        /// The slot this cell belongs to. For the trash cell, which has no config, it is the only
        /// link to the slot it clears.
        /// </summary>
        public GearType type { get; private set; }

        public AvatarPieceConfig config;

        /// <summary>
        /// The owning group, set by Init. After a matching purchase it is used to rebuild every
        /// cell of the section.
        /// </summary>
        private AvatarPieceGridGroup group;

        public void Init(AvatarPieceGridGroup group, AvatarPieceConfig config, GearType type) {
            this.config = config;
            this.type = type;
            this.group = group;

            if (config == null) {
                // A null config marks the trash-can cell. SetNativeSize resizes the icon to the
                // sprite, and price and lock visuals are hidden.
                pieceIcon.sprite = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>("IconTrash");
                pieceIcon.SetNativeSize();
                priceButton.gameObject.SetActive(false);
                lockedRoot.gameObject.SetActive(false);
                
            } else {
                pieceIcon.sprite = OnDemandSingletonMonoBehaviour<AssetManagement>.Instance.AssetCache.GetAsset<Sprite>(config.AssetId);

                bool canPurchase = config.canPurchase;

                lockedRoot.gameObject.SetActive(config.locked);
                lockedText.text = config.lockReason;
                // The tooltip starts hidden even for locked pieces. Only ClickPiece opens it.
                lockedTooltip.gameObject.SetActive(false);

                priceButton.gameObject.SetActive(canPurchase);
                if (canPurchase) { priceButton.InitFromProduct(config.product, string.Empty); }
            }

            // The edit icon stays hidden until the group's SetColorizationState shows it on the
            // active cell.
            editIcon.gameObject.SetActive(false);
        }

        void OnEnable() {
            // Only locked pieces wiggle, but OnDisable stops the wiggle on every cell.
            if (config != null && config.locked) { wiggleController.StartWiggle(); }

            // The listener is added on each enable and removed in OnDisable, so only active cells
            // react to purchases.
            Messenger<StoreProduct, ItemList>.AddListener("PurchaseJobSucceeded", OnPurchaseJobSucceeded);
        }

        public void OnDisable() {
            wiggleController.StopWiggle();
            Messenger<StoreProduct,ItemList>.RemoveListener("PurchaseJobSucceeded", OnPurchaseJobSucceeded);
        }

        public void BuyPiece() {
            DragonFireSound.PlaySoundEvent(this, "Play_CC_SELECT_PART_PURCHASE");
            // config must be non-null here. The price button that leads here is only shown for a
            // non-null config with canPurchase set.
            OnDemandSingletonMonoBehaviour<JobManager>.Instance.QueueJob(new PurchaseProductJob(config.product, GetComponentInParent<MenuState>(), true));
        }

        void OnPurchaseJobSucceeded(StoreProduct product, ItemList receivedItems) {
            // Every enabled cell receives every purchase event. These checks keep the trash cell
            // and cells for other products from reacting.
            if (config == null) { return; }
            if (product != config.product) { return; }
            DragonFireSound.PlaySoundEvent(this, "Play_CC_SELECT_PART_PURCHASE_CONFIRM");
            // Reinit destroys and recreates all cells of the group, this one included, so nothing
            // should use this cell afterwards.
            group.Reinit();
            AvatarMakerMenuState.instance.UpdateTotalPrice();
        }

        public void ClickPiece(bool initialSelection = false) {
            if (config != null && config.locked) {
                // Pieces can be locked
                var localPos = AvatarMakerMenuState.instance.itemGridRoot.InverseTransformPoint(transform.position);
                // Converts the cell's position into the grid root's local space and opens the
                // tooltip only if it lies within the root rect's vertical bounds. A cell scrolled
                // above yMax does nothing.
                if (localPos.y >= AvatarMakerMenuState.instance.itemGridRoot.rect.yMin &&
                    localPos.y <= AvatarMakerMenuState.instance.itemGridRoot.rect.yMax) {
                    // tooltip is a sibling of the grid so we have to manually check if it's being clicked
                    lockedTooltip.gameObject.SetActive(true);
                    AvatarMakerMenuState.instance.TooltipDisplayed(this);
                }
            } else {
                // Unlocked pieces and the trash cell (null config) go to the menu state together
                // with their slot type.
                AvatarMakerMenuState.instance.ClickPiece(config, type, initialSelection);        
            }
        }

        public void CloseTooltip() {
            lockedTooltip.gameObject.SetActive(false);
        }

        /// <summary>
        /// A selected piece gets a fixed tint. An unselected one shows its icon untinted.
        /// </summary>
        public void SetSelectionState(bool selected) {
            if (selected) {
                // The fixed tint marks the selected cell. Every other cell is reset to white, so
                // only one tint stays visible.
                pieceIcon.color = ColorTool.ColorFromHex(0x544b3c);
            } else {
                pieceIcon.color = Color.white;
            }
        }

        public bool UpdateSelectionState() {
            bool selected = false;
            if (config != null) { // normal pieces
                selected = ClientMetaGame.MetaPlayer.AvatarCustomization.Contains(config);
            } else { // trash can, default is nothing
                // The trash cell counts as selected when the customization list has no entry for
                // this slot.
                selected = !ClientMetaGame.MetaPlayer.AvatarCustomization.Exists(p => { return p.slot == type; });
            }
            SetSelectionState(selected);
            // The return value lets the group record which cell is active.
            return selected;
        }

        public void SetColorizationState(bool colorizing, Color color) {
            editIcon.gameObject.SetActive(colorizing);
            editIcon.color = color;
        }
    }
}
