/*
 * Runs an outfit screen where gear is dragged between an item list and a hero preview. BeginDrag
 * puts a copy of the gear's prefab on the drag canvas and hides its list entry. If the drag starts
 * on the hero, BeginDrag also takes that slot off the player's active gear at once. Update moves
 * and scales the copy toward the pointer each frame until HandleEndDrag or CancelDrags resolves
 * the drag and destroys the copy, which clears dragData for the next drag. A color palette panel
 * slides in and out, ignoring toggles while its tween runs, and its button shows only when worn
 * head or body gear is colorizable.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PrivoTro.DragonFire;

namespace PrivoTro.DragonFire
{
    public class OutfitUI : SingletonMonoBehaviour<OutfitUI>
    {
        /// <summary>
        /// Its gameObject is compared against drag sources and drop targets to decide whether gear
        /// is taken off or put on.
        /// </summary>
        public OutfitViewHero hero;

        /// <summary>
        /// GetMetchingPrefab picks one of these three by slot, and weaponItemPrefab serves every
        /// slot other than Body and Head.
        /// </summary>
        public GameObject headItemPrefab;
        public GameObject bodyItemPrefab;
        public GameObject weaponItemPrefab;

        public ItemContainer itemContainer;
        public Canvas mainCanvas;
        /// <summary>
        /// The drag copy is parented here, and this canvas's worldCamera and planeDistance turn the
        /// pointer's screen position into world space.
        /// </summary>
        public Canvas dragCanvas;

        public TabSelectionHandler[] tabGroup;

        public Image paletteLargeDarkBg;
        public OutfitPaletteHandler palette;
        public RectTransform paletteBgTab;
        public RectTransform paletteButton;

        /// <summary>
        /// The drag copy's world x and y are clamped inside this rect's corners every frame.
        /// </summary>
        public RectTransform dragAreaLimits;

        /// <summary>
        /// Reused buffer for GetWorldCorners; index 0 is the bottom-left corner and index 2 the
        /// top-right one.
        /// </summary>
        Vector3[] dragAreaCorners = new Vector3[4];

        /// <summary>
        /// Holds at most one drag; a non-null dragItem marks a drag in progress and blocks
        /// BeginDrag.
        /// </summary>
        DragData dragData;

        /// <summary>
        /// Rest position of the palette tab, taken in Start before any tween moves it; both show
        /// and hide animate relative to it.
        /// </summary>
        Vector3 paletteLargeBgOriginalPos;
        /// <summary>
        /// Last palette tween; while it plays, ToggleColorPalette and OnColorPalettePressed return
        /// early.
        /// </summary>
        Sequence paletteAppearTween;

        struct DragData
        {
            public OutfitItem dragItem;

            public GameObject dragSource;

            /// <summary>
            /// HandleEndDrag ignores end events whose pointer id differs, so a second finger cannot
            /// finish this drag.
            /// </summary>
            public int pointerId;
        }

        /// <summary>
        /// During the hide tween this stays true until the tween's OnComplete deactivates the
        /// palette.
        /// </summary>
        public bool colorPaletteActive { get { return palette.gameObject.activeSelf; } }

        protected override void OnAwake()
        {
            dragData = new DragData();
        }

        /// <summary>
        /// Opens on the head list, hides the palette and records the tab's rest position for later
        /// animations.
        /// </summary>
        void Start()
        {
            itemContainer.ShowItems(GearType.Head);
            UpdatePaletteAvailability();

            palette.gameObject.SetActive(false);
            paletteLargeBgOriginalPos = paletteBgTab.localPosition;
        }

        public void SaveOutfit()
        {
            Messenger.Broadcast("GearSaved");

            Online.Instance.progressManager.SetSyncOutfit();
        }

        /// <summary>
        /// Does nothing when dragGear is null or a drag is already running. Starting on the hero
        /// takes the gear off immediately, so HandleEndDrag must re-add it unless it is dropped on
        /// the item list. The list switches to the gear's slot type and that gear's entry is hidden
        /// while its copy follows the pointer.
        /// </summary>
        public void BeginDrag(PointerEventData eventData, GearConfig dragGear, GameObject dragSource)
        {
            if (dragGear != null && dragData.dragItem == null)
            {
                dragData.dragSource = dragSource;
                dragData.pointerId = eventData.pointerId;

                if (dragData.dragSource == hero.gameObject)
                {
                    // Removed before UpdateHero so the redrawn hero no longer wears the dragged
                    // piece.
                    GearTool.RemovePartOfType(ClientMetaGame.MetaPlayer.ActiveGear, dragGear.slot);
                    hero.UpdateHero(true);
                }

                itemContainer.ShowItems(dragGear.slot);

                OutfitItemSlot outfitItemSlot = itemContainer.GetOutfitItemSlot(dragGear.nameKey);
                // The lookup can return null, in which case no entry is hidden.
                if (outfitItemSlot != null)
                {
                    outfitItemSlot.SetItemVisible(false);
                }

                GameObject matchingPrefab = GetMetchingPrefab(dragGear.slot);

                var dragObject = (GameObject)Instantiate(matchingPrefab);
                dragData.dragItem = dragObject.GetComponent<OutfitItem>();
                dragData.dragItem.Setup(dragGear, ClientMetaGame.MetaPlayer.GetGearCustomizationData(dragGear.nameKey));
                dragData.dragItem.DisableMask();

                // Passing false keeps the prefab's local layout values under the drag canvas
                // instead of keeping its world position.
                dragObject.transform.SetParent(dragCanvas.transform, false);

                // Places the copy at the pointer now rather than waiting for the next Update.
                UpdateDragItemPosition();

                // Head gear plays the hat grab sound; every other slot plays the cloth sound.
                string eventName = dragGear.slot == GearType.Head ? "Play_OS_HAT_GRAB" : "Play_OS_CLOTH_GRAB";
                DragonFireSound.PlaySoundEvent(this, eventName);

                Messenger.Broadcast("OnBeginDrag");
            }
        }

        /// <summary>
        /// Checks the first Body and the first Head entry in the active gear; weapons are ignored.
        /// For example, with no head worn and a colorizable body, the button is shown.
        /// </summary>
        void UpdatePaletteAvailability()
        {
            GearConfig body = ClientMetaGame.MetaPlayer.ActiveGear.Find(g => g.slot == GearType.Body);
            GearConfig head = ClientMetaGame.MetaPlayer.ActiveGear.Find(g => g.slot == GearType.Head);

            bool bodyHasColor = body != null && body.IsColorizable();
            bool headHasColor = head != null && head.IsColorizable();

            bool isAvailable = bodyHasColor || headHasColor;
            paletteButton.gameObject.SetActive(isAvailable);
        }

        /// <summary>
        /// Ignored while the previous palette tween plays. Showing activates the palette, resets
        /// the tab to its rest position, starts a 1.5 s tween and fades the dark background to half
        /// alpha. Hiding fades the background out over 1 s and slides the tab 1500 units down. It
        /// deactivates the palette only when that slide completes.
        /// </summary>
        public void ToggleColorPalette(){

            if (paletteAppearTween != null && paletteAppearTween.IsPlaying ()){
                return;
            }

            var paletteGO = palette.gameObject;
            bool showPalette = !paletteGO.activeSelf;
            if (showPalette)
            {
                paletteGO.SetActive(true);
                paletteBgTab.localPosition = paletteLargeBgOriginalPos;
                // Stored so the IsPlaying guards can block toggles until this tween ends.
                paletteAppearTween = AnimationUtility.MoveLocalToFromDelta (paletteBgTab,
                    new Vector3 (0f, -1500f, 0f),
                    paletteBgTab.localPosition,
                    0f,
                    1.5f);
                paletteLargeDarkBg.DOColor (new Vector4 (1f, 1f, 1f, 0.5f), 1.5f);
                palette.Setup();
            }
            else
            {
                paletteLargeDarkBg.DOColor (new Vector4 (1, 1, 1, 0f), 1f);
                // The pre-hide position is kept and restored in OnComplete, after the slide has
                // moved the tab off screen.
                var pos = paletteBgTab.localPosition;
                paletteBgTab.localPosition = new Vector3 (paletteLargeBgOriginalPos.x, paletteLargeBgOriginalPos.y, paletteLargeBgOriginalPos.z);
                Sequence s = DOTween.Sequence ();
                // The slide starts from the rest position just set and ends 1500 units below it
                // over 1 s; SetEase is applied to the sequence that Append returns.
                s.Append (paletteBgTab.DOLocalMove (new Vector3 (paletteBgTab.localPosition.x, paletteBgTab.localPosition.y - (1500f), paletteBgTab.localPosition.z), 1f)).SetEase (Ease.InOutSine);
                s.OnComplete (() => {
                    paletteBgTab.localPosition = pos;
                    paletteGO.SetActive (false);
                });
                paletteAppearTween = s;
            }

            // On hide, the palette is still active at this point because SetActive(false) waits
            // for OnComplete. Listeners therefore receive the target state, not activeSelf.
            Messenger<bool>.Broadcast("ToggleColorPalette", showPalette);
        }

        /// <summary>
        /// Uses the same guard as ToggleColorPalette so the button effect does not play when the
        /// toggle would be ignored. The button punch-scales, and the Image on its first child fades
        /// from clear to white and back, 0.75 s each way.
        /// </summary>
        public void OnColorPalettePressed()
        {
            if (paletteAppearTween != null && paletteAppearTween.IsPlaying())
            {
                return;
            }

            // Scale animation for button
            RectTransform paletteButtonRtrans = this.paletteButton;
            paletteButtonRtrans.DOPunchScale(new Vector3(0.5f, 0.5f, 0.5f), 1.0f, 3, 0.5f).SetDelay(0f).SetEase(Ease.OutElastic);

            Image ringImg = paletteButtonRtrans.GetChild(0).GetComponent<Image>();
            ringImg.color = Color.clear;
            DOTween.Sequence().Append(ringImg.DOColor(Color.white, 0.75f)).Append(ringImg.DOColor(Color.clear, 0.75f));

            ToggleColorPalette();
        }

        public void Update()
        {
            if (dragData.dragItem != null)
            {
                UpdateDragItemPosition();
            }
        }

        /// <summary>
        /// Losing focus reverts any drag in progress through CancelDrags.
        /// </summary>
        public void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                CancelDrags();
            }
        }

        /// <summary>
        /// Moves the drag copy to the pointer, clamped to dragAreaLimits, then scales it by its
        /// horizontal distance from the hero on screen. At or left of the hero the copy is 1.75
        /// times its config scale, and it shrinks linearly to 1 times at 15 % of the screen width
        /// to the right. Example: width 1000, hero at x 400, pointer at x 475 gives factor 75 / 150
        /// = 0.5, so scale is 1.375 times uiAssetScale.
        /// </summary>
        private void UpdateDragItemPosition()
        {
            if (dragData.dragItem == null)
            {
                return;
            }

            Camera guiCamera = this.dragCanvas.worldCamera;
            // ScreenToWorldPoint reads z as distance from the camera, so planeDistance puts the
            // point on the canvas plane.
            Vector3 mousePosition = Input.mousePosition + Vector3.forward * this.dragCanvas.planeDistance;
            Vector3 toPosition = guiCamera.ScreenToWorldPoint(mousePosition);
            toPosition.z = this.dragCanvas.transform.position.z;

            dragAreaLimits.GetWorldCorners(dragAreaCorners);
            var minX = dragAreaCorners[0].x;
            var minY = dragAreaCorners[0].y;
            var maxX = dragAreaCorners[2].x;
            var maxY = dragAreaCorners[2].y;
            Debug.Log("Clamp " + toPosition + " to " + minX + "," + minY + "," + maxX + "," + maxY);
            toPosition.x = Mathf.Clamp(toPosition.x, minX, maxX);
            toPosition.y = Mathf.Clamp(toPosition.y, minY, maxY);

            dragData.dragItem.gameObject.transform.position = toPosition;

            //Scale dragging item based on distance to hero
            Vector3 startScale = dragData.dragItem.config.uiAssetScale * Vector3.one;
            Vector3 endScale = dragData.dragItem.config.uiAssetScale * Vector3.one * 1.75f;

            // The hero's screen x comes from the popup canvas's camera, not the drag canvas's
            // camera.
            Vector3 hero2DPos = OutfitPopupUI.instance.canvas.worldCamera.WorldToScreenPoint(hero.transform.position);
            float xDistance = hero2DPos.x;
            float farthestXDistance = Screen.width * 0.15f;
            float scaleFactor = Mathf.Clamp01((Input.mousePosition.x - xDistance) / farthestXDistance);
            dragData.dragItem.transform.localScale = endScale + scaleFactor * (startScale - endScale);
        }

        private GameObject GetMetchingPrefab(GearType type)
        {
            if (type == GearType.Body)
            {
                return bodyItemPrefab;
            }
            else if (type == GearType.Head)
            {
                return headItemPrefab;
            }
            return weaponItemPrefab;
        }

        /// <summary>
        /// A drag from the list just shows its entry again. A drag from the hero shows the entry
        /// and refreshes the palette and popup, but does not re-add the gear removed in BeginDrag,
        /// so the hero stays without it. A drag from any other source is only destroyed.
        /// </summary>
        public void CancelDrags()
        {
            if (dragData.dragItem != null)
            {
                if (dragData.dragSource == itemContainer.gameObject)
                {
                    PutDraggedItemBack();
                }
                else if (dragData.dragSource == hero.gameObject)
                {
                    var outfitItemSlot = itemContainer.GetOutfitItemSlot(dragData.dragItem.config.nameKey);
                    if (outfitItemSlot != null)
                    {
                        outfitItemSlot.SetItemVisible(true);
                    }

                    UpdatePaletteAvailability();
                    OutfitPopupUI.instance.OnActiveOutfitChanged();

                    Messenger.Broadcast("OnCancelDrag");
                }

                DestroyDragItem();
            }
        }

        /// <summary>
        /// Shows the dragged gear's list entry again and announces the cancel; the entry is used
        /// without a null check.
        /// </summary>
        void PutDraggedItemBack()
        {
            var outfitItemSlot = itemContainer.GetOutfitItemSlot(dragData.dragItem.config.nameKey);
            outfitItemSlot.SetItemVisible(true);

            Messenger.Broadcast("OnCancelDrag");
        }

        /// <summary>
        /// Clearing dragItem stops the per-frame updates and allows the next BeginDrag.
        /// </summary>
        void DestroyDragItem()
        {
            Destroy(dragData.dragItem.gameObject);
            dragData.dragItem = null;

        }

        /// <summary>
        /// Ignored when no drag runs or the pointer differs. From the hero, a drop anywhere but the
        /// list puts the gear back on. A drop on the list leaves it off and shows its entry. From
        /// the list, a drop on the hero replaces whatever that slot held, and any other drop puts
        /// the entry back. The copy is destroyed in every handled case.
        /// </summary>
        public void HandleEndDrag(int pointerId, GameObject target)
        {
            if (dragData.dragItem != null && pointerId == dragData.pointerId)
            {
                if (dragData.dragSource == hero.gameObject)
                {
                    if (target != itemContainer.gameObject)
                    {                        
                        // The gear is appended to the end of the active gear list, not restored to
                        // its old index.
                        ClientMetaGame.MetaPlayer.ActiveGear.Add(dragData.dragItem.config);
                        hero.UpdateHero(true);
                    }

                    else
                    {
                        var outfitItemSlot = itemContainer.GetOutfitItemSlot(dragData.dragItem.config.nameKey);
                        if (outfitItemSlot != null)
                        {
                            outfitItemSlot.SetItemVisible(true);
                        }
                    }

                    UpdatePaletteAvailability();
                    OutfitPopupUI.instance.OnActiveOutfitChanged();

                    string set = dragData.dragItem.config.slot == GearType.Head ? "Play_OS_HAT_SET" : "Play_OS_CLOTH_SET";
                    DragonFireSound.PlaySoundEvent(this, set);

                    Messenger.Broadcast("OnEndDrag");

                    Messenger<ItemId>.Broadcast("GearCustomizationChanged", dragData.dragItem.config.itemId);
                }
                if (dragData.dragSource == itemContainer.gameObject)
                {
                    if (target == hero.gameObject)
                    {
                        // Whatever the slot held is taken off first so the slot holds one piece; a
                        // null result means nothing was worn there, and otherwise its list entry
                        // becomes visible again.
                        GearConfig previousGear = GearTool.RemovePartOfType(ClientMetaGame.MetaPlayer.ActiveGear, dragData.dragItem.config.slot);
                        if (previousGear != null)
                        {
                            var outfitItemSlot = itemContainer.GetOutfitItemSlot(previousGear.nameKey);
                            if (outfitItemSlot != null)
                            {
                                outfitItemSlot.SetItemVisible(true);
                            }
                        }

                        ClientMetaGame.MetaPlayer.ActiveGear.Add(dragData.dragItem.config);
                        hero.UpdateHero(true);

                        UpdatePaletteAvailability();
                        OutfitPopupUI.instance.OnActiveOutfitChanged();
                        string set = dragData.dragItem.config.slot == GearType.Head ? "Play_OS_HAT_SET" : "Play_OS_CLOTH_SET";
                        DragonFireSound.PlaySoundEvent(this, set);

                        Messenger.Broadcast("OnEndDrag");

                        Messenger<ItemId>.Broadcast("GearCustomizationChanged", dragData.dragItem.config.itemId);
                    }
                    else
                    {
                        PutDraggedItemBack();
                    }
                }
                DestroyDragItem();
            }
        }
    }
}
