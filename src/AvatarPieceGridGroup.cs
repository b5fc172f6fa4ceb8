/*
 * Builds one gear-type section of the avatar maker. Init collects the piece configs for the type,
 * sorts them, puts the default piece first and splits the result into rows of at most MaxOnRow. It
 * then instantiates a row prefab per row and one AvatarPiece per entry under gridRoot. Reinit
 * destroys all rows, runs Init again and re-evaluates selection; AvatarPiece calls it after a
 * purchase. UpdatePieceSelections asks each cell whether it is selected, keeps the last match as
 * activePiece and clicks the first cell when nothing matched. SetColorizationState only reaches
 * activePiece, so it depends on UpdatePieceSelections having run.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using System.Collections.Generic;

using System;

using System.Linq;


namespace PrivoTro.DragonFire {
    public class AvatarPieceGridGroup : MonoBehaviour {
        public AvatarPieceConfig defaultPiece { get; private set; }

        public const int MaxOnRow = 4;

        public GearType type;

        public RectTransform gridRoot;

        public DragonFireButton paletteButton;

        public TextMeshProUGUI headerText;

        List<AvatarPiece> pieces;

        AvatarPiece activePiece;

        public void Init(GearType type) {
            this.pieces = new List<AvatarPiece>();

            this.type = type;
            this.headerText.text = HeroEquippableItemConfigs.GetNameForType(type);

            ItemId defaultGearId = HeroEquippableItemConfig.defaultGear[type];

            #region Gather owned pieces
            // Default gear is left out here because it is put back at the front after sorting.
            var pieceConfigs = HeroEquippableItemConfigs.GetEquippableItemConfigs(type)
                .Cast<AvatarPieceConfig>()
                .Filter(p => p.itemId != defaultGearId);

            // Filter unowned gear in default state
            if (AvatarMakerMenuState.instance.mode != AvatarMakerMode.LaterTimeCustomization) {
                // Outside LaterTimeCustomization mode only owned pieces are listed. In that mode,
                // unowned pieces stay in the list.
                pieceConfigs = pieceConfigs.Filter(p => p.isOwned);
            }

            // Filter invalid gear
            pieceConfigs = pieceConfigs.Filter(p => p.valid);                                

            // Convert to list so we can sort it
            List<AvatarPieceConfig> pieces = pieceConfigs.ToList();
            // bool.CompareTo puts false before true, so unlocked pieces come before locked ones,
            // and pieces that cannot be bought come before purchasable ones. After that, locked
            // pieces are ordered by ascending level requirement, and the rest by ascending itemId.
            pieces.Sort((a1, a2) => {
                // Unlocked first
                if (a1.locked != a2.locked) {
                    return a1.locked.CompareTo(a2.locked);
                }
                if (a1.canPurchase != a2.canPurchase) {
                    return a1.canPurchase.CompareTo(a2.canPurchase);
                }
                // Sort by level requirement
                if (a1.locked && a1.unlockRequirementPlayerLevel != a2.unlockRequirementPlayerLevel) {
                    return a1.unlockRequirementPlayerLevel >= a2.unlockRequirementPlayerLevel ? 1 : -1;
                }
                // Sort by itemId to get prettier rows :D
                return a1.itemId >= a2.itemId ? 1 : -1;
            });

            // The linked list lets the default piece be prepended ahead of the sorted entries.
            LinkedList<AvatarPieceConfig> sortedPieces = new LinkedList<AvatarPieceConfig>(pieces);
			defaultPiece = HeroEquippableItemConfigs.GetEquippableItemConfig(defaultGearId) as AvatarPieceConfig;
            // The default gear goes in front. If the lookup or cast yields null, this entry
            // becomes the trash-can cell, because AvatarPiece.Init treats a null config that way.
            sortedPieces.AddFirst(defaultPiece);
            #endregion

            #region Divide into rows
            List<List<AvatarPieceConfig>> rows = new List<List<AvatarPieceConfig>>();
            int rowCount = 0;
            List<AvatarPieceConfig> row = new List<AvatarPieceConfig>();
            // Fills rows of MaxOnRow entries. For example, 9 entries give rows of 4, 4 and 1, and
            // the last row is added after the loop.
            foreach (var p in sortedPieces) {
                // Add this to new row
                row.Add(p);
                rowCount++;

                // Do row break
                if (rowCount >= MaxOnRow) {
                    rows.Add(row);
                    row = new List<AvatarPieceConfig>();
                    rowCount = 0;
                }
            }

            // If last row had something, add it
            if (rowCount > 0) {
                rows.Add(row);
            }
            #endregion

            #region Add items to rows
            foreach (var r in rows) {
                
                // Check whether we need higher rows
                bool high = false;
                foreach (var p in r) {
                    // A row is made high (300 instead of 200) when any of its pieces can be
                    // purchased, which is when that piece shows its price button.
                    high = high || p != null && p.canPurchase;
                }

                var list = AddRow(high).GetComponent<LayoutElement>();

                foreach (var p in r) {

                    // Null means trash can
                    AvatarPieceConfig pieceConfig = null;
                    if(p != null) {
                        pieceConfig = p;
                    }

                    // The piece is instantiated unparented and then attached with
                    // worldPositionStays false, so it keeps the prefab's local layout inside the
                    // row.
                    GameObject pieceGameObject = Instantiate(AvatarMakerMenuState.instance.itemPiecePrefab);

                    var pieceComponent = pieceGameObject.GetComponent<AvatarPiece>();
                    pieceComponent.Init(this, pieceConfig, type);

                    pieceGameObject.transform.SetParent(list.transform, false);

                    // pieces follows visual order, so pieces.First() is the cell for the default
                    // entry.
                    this.pieces.Add(pieceComponent);
                }
            }

            #endregion

            SetPaletteButtonVisibility(true);
        }

        public void Reinit() {
            // Destroy only takes effect at the end of the frame. Detaching each child first drops
            // it from childCount at once, which ends the loop and keeps old rows out of the
            // rebuilt grid.
            while (gridRoot.transform.childCount > 0) {
                var go = gridRoot.transform.GetChild(0);
                go.SetParent(null);
                Destroy(go.gameObject);
            }
            // Init also replaces the pieces list, so no cells from before the rebuild remain
            // referenced.
            Init(type);
            UpdatePieceSelections();
        }

        private LayoutElement AddRow(bool high) {
            GameObject horizontalGroup = Instantiate(AvatarMakerMenuState.instance.itemRowPrefab);

            horizontalGroup.transform.SetParent(gridRoot, false);

            LayoutElement layout = horizontalGroup.GetComponent<LayoutElement>();
            layout.minHeight = high ? 300 : 200;
            return layout;
        }

#region Palette
        public void SetPaletteButtonVisibility(bool visible)
        {
            // Whatever is requested, the button stays hidden for types that are not colorizable.
            visible &= AvatarPieceConfig.IsColorizable(type);
            paletteButton.gameObject.SetActive(visible);
        }

        public void ClickPaletteButton() {
            AvatarMakerMenuState.instance.OpenPalette(type);
        }
#endregion

#region Selections

        public void UpdatePieceSelections() {
            activePiece = null;
            foreach (var p in pieces) {
                // If several cells report selected, the last one becomes activePiece.
                if (p.UpdateSelectionState()) {
                    activePiece = p;
                }
            }

            if(activePiece == null) {
                // pieces is never empty after Init, because the default entry is always added. The
                // initialSelection flag is passed on so the menu can tell this automatic pick from
                // a user click.
                pieces.First().ClickPiece(true);
            }
        }

        public void SetColorizationState(bool colorizing, Color color) {
            if (activePiece != null) {
                activePiece.SetColorizationState(colorizing, color);
            }
        }
#endregion
    }
}
