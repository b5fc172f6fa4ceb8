/*
 * Runs the avatar maker screen, where the player picks a gender, skin color, face and hair pieces
 * and their colors, then saves or buys them. It works in one of three modes: in FirstTimeIntro the
 * choices live in per-gender intro lists on this class and are copied to the player only by
 * ApplyIntroSettingsToPlayer. In the other two modes every edit goes straight into the player's
 * live customization lists. OnActivate builds the piece grids and takes a snapshot of the starting
 * state for ResetAvatar. Each edit then refreshes the hero preview, the grid highlights and the
 * palette buttons. Leaving the screen goes through HandleBack, which may first buy unowned pieces
 * and then saves through SaveChanges.
 */
namespace PrivoTro.DragonFire
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class AvatarMakerMenuState : MenuState
    {
        /// <summary>
        /// Set by the opener before activation and read once in OnActivate; when it is null the
        /// screen falls back to later-time customization.
        /// </summary>
        public class InitializationData
        {
            public AvatarMakerMode mode;
        }

        public RectTransform firstTimePanelContents;
        public RectTransform customizationPanelContents;
        public RectTransform firstTimeTabs;
        public RectTransform laterTimeTabs;
        public RectTransform laterTimeLeftSide;
        public RectTransform customizationLeftSideButtons;
        public RectTransform titleBanner;
        public RectTransform customizationPanel;
        public RectTransform maleStand;
        public RectTransform femaleStand;
        public RectTransform tooltipClickArea;
        public RectTransform itemGridRoot;
        public Toggle maleToggle;
        public Toggle femaleToggle;
        public DragonFireButton firstTimeCustomizeButton;
        public DragonFireButton firstTimePlayButton;
        public DragonFireButton bodyGearToggleButton;
        public DragonFireButton headGearToggleButton;
        public GameObject gridGroupPrefab;
        public GameObject itemRowPrefab;
        public GameObject itemRowHighPrefab;
        public GameObject itemPiecePrefab;
        public AvatarCustomizationHero maleHero;
        public AvatarCustomizationHero femaleHero;
        public RectTransform heroCustomizationTargetPosition;
        public RectTransform panelIntroPosition;
        public RectTransform titleBannerIntroPosition;
        public RectTransform panelCustomizationPosition;
        public RectTransform titleBannerCustomizationPosition;
        public RectTransform skinCustomizationRoot;
        public SkinColorPalette skinColorPalette;
        public AvatarPiecePalette avatarPiecePalette;
        public static InitializationData initializationData;
        public RectTransform totalPriceGroup;
        public ProductPriceComponent totalPrice;
        public TextMeshProUGUI equippedItemsText;
        public Camera avatarScreenShotCamera;
        public Color selectedTabColor;
        public Color normalTabColor;
        public GameObject homeButton;

        /// <summary>
        /// Replaced on each screenshot by the screenshot camera's pixel size.
        /// </summary>
        private Vector2 avatarScreenshotSize = new Vector2(500, 500);
        /// <summary>
        /// Tints for the gender toggles: the selected gender's toggle gets selectedColor and the
        /// other gets normalColor.
        /// </summary>
        private Color selectedColor = Color.white;
        private Color normalColor = new Color(0.25f, 0.25f, 0.25f, 0.8f);
        private AvatarPiece activeTooltipPiece;
        private Transform faceGridRoot;
        private Transform faceScrollerRoot;
        private Transform hairGridRoot;
        private Transform hairScrollerRoot;

        /// <summary>
        /// Choices made in FirstTimeIntro mode, kept per gender so switching gender does not lose
        /// the other one's look.
        /// </summary>
        private List<AvatarPieceConfig> introFemaleParts = new List<AvatarPieceConfig>();
        private List<AvatarPieceConfig> introMaleParts = new List<AvatarPieceConfig>();
        private Dictionary<GearType, ItemId> introFemaleColors = new Dictionary<GearType, ItemId>();
        private Dictionary<GearType, ItemId> introMaleColors = new Dictionary<GearType, ItemId>();

        /// <summary>
        /// Snapshot restored by DoResetAvatar. It is taken in OnActivate when initialization data
        /// is present, and replaced by an empty look in StartCustomization.
        /// </summary>
        private List<AvatarPieceConfig> resetStateParts = new List<AvatarPieceConfig>();
        private Dictionary<GearType, ItemId> resetStateColors = new Dictionary<GearType, ItemId>();
        private Gender resetStateGender = Gender.Male;
        private Color resetStateSkinColor = Color.black;

        public Gender gender = Gender.Male;
        public AvatarMakerMode mode;

        public static AvatarMakerMenuState instance { get; private set; }

        public Direction heroDirection { get; private set; }

        public AvatarMakerMenuState()
        {
        }

        /// <summary>
        /// The hero matching the current gender, or null for any other value such as
        /// Gender.Unknown.
        /// </summary>
        private AvatarCustomizationHero ActiveHero
        {
            get
            {
                switch (gender)
                {
                    case Gender.Male:
                        return maleHero;
                    case Gender.Female:
                        return femaleHero;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The player's live list, not a copy, so every Clear, Add or RemoveAll through this
        /// property changes the player's saved avatar at once.
        /// </summary>
        private List<AvatarPieceConfig> ActiveAvatarPieces
        {
            get { return ClientMetaGame.MetaPlayer.AvatarCustomization; }
        }

        private Dictionary<GearType, ItemId> ActiveAvatarColorizations
        {
            get { return ClientMetaGame.MetaPlayer.avatarPieceColorCustomization; }
        }

        /// <summary>
        /// One grid group per gear type listed in OnActivate; only those types can be looked up
        /// here.
        /// </summary>
        private Dictionary<GearType, AvatarPieceGridGroup> pieceGroups;

        public override void OnActivate(object data)
        {
            base.OnActivate(data);

            // Resets the change flag and the start time that ExitAvatarMaker uses for its duration
            // event.
            avatarModified = false;
            avatarSceneEnterTime = Time.fixedTime;

            pieceGroups = new Dictionary<GearType, AvatarPieceGridGroup>();

            // Tab 1 is the face grid and tab 2 is the hair grid; tab 0 is the skin color panel,
            // which has no grid group.
            var groupsToCreate = new[]
            {
                new {gearType = GearType.Eyebrows, tab = 1},
                new {gearType = GearType.Eyes, tab = 1},
                new {gearType = GearType.Mouth, tab = 1},
                new {gearType = GearType.Detail, tab = 1},
                new {gearType = GearType.Glasses, tab = 1},
                // Tab 2
                new {gearType = GearType.Hair, tab = 2},
                new {gearType = GearType.FacialHair, tab = 2},
            };

            instance = this;
            bodyGearVisible = false;
            headGearVisible = false;
            // -1 matches no tab, so the first SelectTab call always counts as a tab change.
            activeTab = -1;
            introFemaleColor = MetaPlayer.defaultSkinColor;
            introMaleColor = MetaPlayer.defaultSkinColor;

            heroDirection = Direction.Down;

            // Purchases finish asynchronously through this message. It is removed again in
            // OnDestroy.
            Messenger<IEnumerable<StoreProduct>>.AddListener("PurchaseMultipleJobSucceeded", PurchaseDone);

            if (AvatarMakerMenuState.initializationData != null)
            {
                mode = initializationData.mode;
                // A first-time intro starts on a random gender. Other modes start on the player's
                // stored gender.
                SetGender(mode == AvatarMakerMode.FirstTimeIntro ? GetRandomGender() : ClientMetaGame.MetaPlayer.gender);

                // The lists are copied into new containers so that later Clear calls on the
                // player's lists leave the snapshot intact.
                resetStateParts = new List<AvatarPieceConfig>();
                resetStateParts.AddRange(ActiveAvatarPieces);

                resetStateColors = new Dictionary<GearType, ItemId>();
                resetStateColors.Merge(ActiveAvatarColorizations);

                resetStateGender = ClientMetaGame.MetaPlayer.gender;
            }
            else
            {
                // Without initialization data the reset snapshot is left as is, so its parts,
                // colors and gender keep their earlier field values. Only the skin color below is
                // snapshotted in both branches.
                mode = AvatarMakerMode.LaterTimeCustomization;
                SetGender(GetRandomGender());
            }
            resetStateSkinColor = ClientMetaGame.MetaPlayer.skinColor;

            tooltipClickArea.gameObject.SetActive(false);

            maleHero.Init(false);
            femaleHero.Init(true);
            // The palette starts hidden. This keeps the first ClosePalette call from SelectTab a
            // no-op.
            avatarPiecePalette.gameObject.SetActive(false);

            // The scene's existing grid becomes the face grid, and its first child is the scroll
            // content that holds the groups.
            faceGridRoot = itemGridRoot;
            faceScrollerRoot = faceGridRoot.transform.GetChild(0);
            
            //Clear current widgets
            while (faceScrollerRoot.childCount > 0)
            {
                // Each child is detached before Destroy. Unity defers the actual destruction, so
                // without the detach childCount would never drop and the loop would not end.
                Transform t = faceScrollerRoot.GetChild(0);
                t.SetParent(null);
                Destroy(t.gameObject);
            }
            
            //Create a new grid container below the eye grid
            GameObject gridRoot = (GameObject)Instantiate(itemGridRoot.gameObject); //Copy the face root as the structure is the same.
            hairGridRoot = gridRoot.transform;
            hairGridRoot.SetParent(itemGridRoot.parent, false);
            hairScrollerRoot = hairGridRoot.transform.GetChild(0);
            foreach (var group in groupsToCreate)
            {
                var type = group.gearType;
                var tab = group.tab;
                var parentRectTransform = tab == 1 ? faceScrollerRoot : hairScrollerRoot;
                var reff = Instantiate<GameObject>(gridGroupPrefab);
                reff.transform.SetParent(parentRectTransform, false);
                var pieceGroup = reff.GetComponent<AvatarPieceGridGroup>();
                pieceGroup.Init(type);
                pieceGroups[type] = pieceGroup;
            }
            
            // Order matters: tab roots and piece groups must exist before SelectTab, SetupForMode
            // and the selection refresh touch them.
            SelectTab(0);
            SetupForMode();
            skinColorPalette.UpdatePalette();
            UpdateAllPieceSelections();
            UpdatePaletteButtonVisibility();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            Messenger<IEnumerable<StoreProduct>>.RemoveListener("PurchaseMultipleJobSucceeded", PurchaseDone);

            // Also stops the ambient loop in case the screen is destroyed while it still has
            // focus.
            DragonFireSound.PostEvent("StopAmbCC");
        }

        public override void OnFocus(bool focus)
        {
            base.OnFocus(focus);
            
            if (focus)
            {
                OnDemandSingletonMonoBehaviour<Music>.Instance.SetState("CharacterCreator");
                DragonFireSound.PostEvent("PlayAmbCC");
            }
            else
            {
                DragonFireSound.PostEvent("StopAmbCC");
            }
        }
        
        private Gender GetRandomGender()
        {
            // Range with int arguments excludes the upper bound, so the result is 0 or 1 with
            // equal odds.
            return UnityEngine.Random.Range(0, 2) == 0 ? Gender.Male : Gender.Female;
        }
        
        /// <summary>
        /// Shows and hides panels, tabs and stands for the current mode, and moves the panel and
        /// title banner to the mode's layout anchors. Call it again after any change of mode, as
        /// StartCustomization does.
        /// </summary>
        public void SetupForMode()
        {
            firstTimePanelContents.gameObject.SetActive(mode == AvatarMakerMode.FirstTimeIntro);
            customizationPanelContents.gameObject.SetActive(mode != AvatarMakerMode.FirstTimeIntro);
            firstTimeTabs.gameObject.SetActive(mode != AvatarMakerMode.LaterTimeCustomization);
            laterTimeTabs.gameObject.SetActive(mode == AvatarMakerMode.LaterTimeCustomization);
            laterTimeLeftSide.gameObject.SetActive(mode == AvatarMakerMode.LaterTimeCustomization);
            customizationLeftSideButtons.gameObject.SetActive(mode != AvatarMakerMode.FirstTimeIntro);

            skinColorPalette.UpdatePalette();

            // The stand buttons are clickable only during the intro.
            var enableStands = mode == AvatarMakerMode.FirstTimeIntro;
            maleStand.GetComponentInChildren<Button>().enabled = enableStands;
            femaleStand.GetComponentInChildren<Button>().enabled = enableStands;
            if (mode == AvatarMakerMode.FirstTimeIntro)
            {
                customizationPanel.localPosition = panelIntroPosition.localPosition;
                titleBanner.localPosition = titleBannerIntroPosition.localPosition;
            }
            else
            {
                // Outside the intro only the current gender's stand stays visible. Both stands are
                // moved to the same center position.
                customizationPanel.localPosition = panelCustomizationPosition.localPosition;
                titleBanner.localPosition = titleBannerCustomizationPosition.localPosition;
                
                maleStand.gameObject.SetActive(gender == Gender.Male);
                femaleStand.gameObject.SetActive(gender == Gender.Female);

                maleStand.localPosition = heroCustomizationTargetPosition.localPosition;
                femaleStand.localPosition = heroCustomizationTargetPosition.localPosition;

                UpdateCustomizedHero();
            }

            if (mode == AvatarMakerMode.LaterTimeCustomization)
            {
                titleBanner.gameObject.SetActive(false);
            }

            UpdateAllPieceSelections();
        }

        /// <summary>
        /// In the intro both heroes are redrawn because both stands are shown. Otherwise only the
        /// active hero is redrawn. Only later-time customization shows the item count and total
        /// price.
        /// </summary>
        private void UpdateCustomizedHero()
        {
            if (mode == AvatarMakerMode.FirstTimeIntro)
            {
                femaleHero.UpdateHero();
                maleHero.UpdateHero();
            }
            else
            {
                maleStand.gameObject.SetActive(gender == Gender.Male);
                femaleStand.gameObject.SetActive(gender == Gender.Female);
                if (ActiveHero != null)
                {
                    ActiveHero.UpdateHero();
                }
            }

            if (mode == AvatarMakerMode.LaterTimeCustomization)
            {
                equippedItemsText.text = string.Format(LocalizationManager.Instance.GetText("DF_AVATAR_EQUIPPED_ITEM_COUNT"), ActiveAvatarPieces.Count);
                UpdateTotalPrice();
            }
            else
            {
                equippedItemsText.gameObject.SetActive(false);
                totalPriceGroup.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sums the soft-currency prices of equipped pieces that have a product and zero items in
        /// the inventory. For example, two unowned pieces at 50 and 30 give 80 and show the group.
        /// If every piece is owned, the sum is 0, so the group hides but is still given a pile of
        /// 0.
        /// </summary>
        public void UpdateTotalPrice()
        {
            var inv = ClientMetaGame.MetaPlayer.inventory;
            var sum = ActiveAvatarPieces.Filter(p => p != null && p.product != null && inv.GetItemAmount(p.itemId) == 0)
                .Select(p => { return p.product.price.currency.value; }).Sum();
            totalPriceGroup.gameObject.SetActive(sum > 0);
            totalPrice.Init(new ItemPile(ItemId.SoftCurrency, sum), string.Empty);
        }

        /// <summary>
        /// In intro mode each gender keeps its own skin color. In other modes both genders read the
        /// player's single stored color.
        /// </summary>
        public Color GetSkinColor(Gender gender)
        {
            if (this.mode == AvatarMakerMode.FirstTimeIntro)
            {
                switch (gender)
                {
                    case Gender.Female:
                        return introFemaleColor;
                    case Gender.Male:
                        return introMaleColor;
                    default:
                        return MetaPlayer.defaultSkinColor;
                }
            }

            return ClientMetaGame.MetaPlayer.skinColor;
        }

        /// <summary>
        /// Body gear is either the player's equipped body items or a gender-specific naked item.
        /// Head gear is added only while it is toggled visible, and otherwise nothing is added for
        /// the head.
        /// </summary>
        public List<GearConfig> GetGearConfig(Gender thisGender)
        {
            List<GearConfig> gear = new List<GearConfig>();
            if (bodyGearVisible)
            {
                gear.AddRange(ClientMetaGame.MetaPlayer.ActiveGear.Filter(x => x.slot == GearType.Body));
            }
            else //Give naked
            {
                gear.Add((GearConfig)HeroEquippableItemConfigs.GetEquippableItemConfig(thisGender == Gender.Female
                    ? "NakedLady"
                    : "NakedShirt")); //create naked shirt
            }

            if (headGearVisible)
            {
                gear.AddRange(ClientMetaGame.MetaPlayer.ActiveGear.Filter(x => x.slot == GearType.Head));
            }

            return gear;
        }

        /// <summary>
        /// Intro mode returns the per-gender intro list and returns null for an unknown gender.
        /// Other modes return the player's live list for either gender.
        /// </summary>
        public List<AvatarPieceConfig> GetAvatarCustomization(Gender gender)
        {
            switch (mode)
            {
                case AvatarMakerMode.FirstTimeIntro:
                    switch (gender)
                    {
                        case Gender.Female:
                            return introFemaleParts;
                        case Gender.Male:
                            return introMaleParts;
                        default:
                            return null;
                    }
                default:
                    return ActiveAvatarPieces;
            }
        }

        /// <summary>
        /// In intro mode a missing entry or an unknown gender gives ItemId.None. Other modes ask
        /// the player object.
        /// </summary>
        public ItemId GetAvatarPieceColorCustomization(Gender gender, GearType forType)
        {
            switch (mode)
            {
                case AvatarMakerMode.FirstTimeIntro:
                    Dictionary<GearType, ItemId> colors;
                    switch (gender)
                    {
                        case Gender.Female:
                            colors = introFemaleColors;
                            break;
                        case Gender.Male:
                            colors = introMaleColors;
                            break;
                        default:
                            colors = null;
                            break;
                    }
                    if (colors != null && colors.ContainsKey(forType))
                    {
                        return colors[forType];
                    }

                    return ItemId.None;
                default:
                    return ClientMetaGame.MetaPlayer.GetAvatarPieceColorCustomization(forType);
            }
        }

        private Color GetSelectedColor(Gender gender)
        {
            if (this.gender == gender)
            {
                return selectedColor;
            }

            return normalColor;
        }

        private int activeTab;
        private bool headGearVisible;
        private bool bodyGearVisible;
        private bool exitAfterPurchase;

        /// <summary>
        /// Takes an int, for UI events that pass the gender as a number, and casts it straight to
        /// Gender.
        /// </summary>
        public void SetGender(int gender)
        {
            SetGender((Gender) gender);
        }

        public void SetGender(Gender newGender)
        {
            // The early return means the toggle tints, preview and buttons are refreshed only when
            // the gender actually changes.
            if (gender == newGender) return;

            gender = newGender;
            // Written to the player even in intro mode, unlike the intro parts and colors.
            ClientMetaGame.MetaPlayer.gender = gender;
            maleToggle.image.color = GetSelectedColor(Gender.Male);
            femaleToggle.image.color = GetSelectedColor(Gender.Female);

            UpdateCustomizedHero();
            
            // The intro's customize and play buttons stay disabled until a known gender is chosen.
            bool enableButtons = gender != Gender.Unknown;
            firstTimeCustomizeButton.SetInteractable(enableButtons);
            firstTimePlayButton.SetInteractable(enableButtons);
        }

        private Color introFemaleColor;
        private Color introMaleColor;

        /// <summary>
        /// The public entry marks the avatar as changed. DoSetSkinColor is for internal changes
        /// that manage the flag themselves.
        /// </summary>
        public void SetSkinColor(Color color)
        {
            avatarModified = true;
            DoSetSkinColor(color);
        }

        private void DoSetSkinColor(Color color)
        {
            ClientMetaGame.MetaPlayer.skinColor = color;
            skinColorPalette.UpdatePalette();
            UpdateCustomizedHero();
        }

        /// <summary>
        /// Copies the current gender's intro skin color, parts and colors over the player's data.
        /// It does nothing outside FirstTimeIntro.
        /// </summary>
        private void ApplyIntroSettingsToPlayer()
        {
            if (mode != AvatarMakerMode.FirstTimeIntro)
                return;

            ClientMetaGame.MetaPlayer.skinColor = gender == Gender.Female ? introFemaleColor : introMaleColor;
            ActiveAvatarPieces.Clear();
            ActiveAvatarPieces.AddRange(gender == Gender.Female ? introFemaleParts : introMaleParts);
            ActiveAvatarColorizations.Clear();
            ActiveAvatarColorizations.Merge(gender == Gender.Female ? introFemaleColors : introMaleColors);
        }

        /// <summary>
        /// Moves from the intro to first-time customization. The reset snapshot becomes an empty
        /// look with the default skin color, so a reset returns to a blank avatar of the chosen
        /// gender and not to the intro choice.
        /// </summary>
        public void StartCustomization()
        {
            if (mode != AvatarMakerMode.FirstTimeIntro)
            {
                Debug.LogWarning("Not in intro mode!");
                return;
            }
            if (gender == Gender.Unknown)
            {
                Debug.Log("Select first gender");
                return;
            }

            resetStateParts = new List<AvatarPieceConfig>();
            resetStateColors = new Dictionary<GearType, ItemId>();
            resetStateGender = gender;
            resetStateSkinColor = MetaPlayer.defaultSkinColor;

            ApplyIntroSettingsToPlayer();
            mode = AvatarMakerMode.FirstTimeCustomization;
            SetupForMode();
        }

        /// <summary>
        /// The open sound plays only when the palette was closed, so switching from one piece type
        /// to another is silent. The group's color bubble shows the current color, or the default
        /// black when the color has no config, such as ItemId.None.
        /// </summary>
        public void OpenPalette(GearType type)
        {
            if (!IsPaletteOpen())
            {
                GetComponent<SoundPlayer>().PlaySoundEvent("Play_CC_COLORS_OPEN");
            }

            ItemId activeColor = ClientMetaGame.MetaPlayer.GetAvatarPieceColorCustomization(type);
            avatarPiecePalette.OpenPalette(type, activeColor);
            UpdatePaletteButtonVisibility();

            ColorConfig colorConfig = ColorConfigs.GetColorConfig(activeColor);
            Color bubbleColor = colorConfig == null ? GearCustomizer.GetDefaultBlackColor() : colorConfig.color;
            pieceGroups[type].SetColorizationState(true, bubbleColor);
        }

        /// <summary>
        /// Writes the color straight into the player's data and then mirrors it in the group's
        /// color bubble the same way OpenPalette does.
        /// </summary>
        public void SetColor(GearType type, ItemId color)
        {
            DragonFireSound.PlaySoundEvent(this, "Play_CC_COLORS_SELECT");
            avatarModified = true;

            ClientMetaGame.MetaPlayer.SetAvatarPieceColorCustomization(type, color);

            ColorConfig colorConfig = ColorConfigs.GetColorConfig(color);
            Color bubbleColor = colorConfig == null ? GearCustomizer.GetDefaultBlackColor() : colorConfig.color;
            pieceGroups[type].SetColorizationState(true, bubbleColor);

            UpdateCustomizedHero();
        }

        public void DoClosePalette()
        {
            ClosePalette();
        }

        /// <summary>
        /// Returns whether the palette was open before the call. ClickPiece uses this to reopen it
        /// for the new piece. The bubble reset uses the palette's activePieceType, so that type
        /// must have a grid group.
        /// </summary>
        public bool ClosePalette()
        {
            if (!avatarPiecePalette.gameObject.activeSelf)
            {
                return false;
            }

            GetComponent<SoundPlayer>().PlaySoundEvent("Play_CC_COLORS_BACK");
            pieceGroups[avatarPiecePalette.activePieceType].SetColorizationState(false, Color.black);
            avatarPiecePalette.gameObject.SetActive(false);
            UpdatePaletteButtonVisibility();
            return true;
        }

        private bool IsPaletteOpen()
        {
            return avatarPiecePalette.gameObject.activeSelf;
        }

        /// <summary>
        /// The per-group palette buttons are hidden while the palette is open and shown while it is
        /// closed.
        /// </summary>
        private void UpdatePaletteButtonVisibility()
        {
            var enabled = !IsPaletteOpen();
            foreach (var group in pieceGroups)
            {
                group.Value.SetPaletteButtonVisibility(enabled);
            }
        }

        /// <summary>
        /// The button is tinted white while body gear is hidden and gray while it is shown. The
        /// preview is redrawn to swap between the naked item and the equipped body gear.
        /// </summary>
        public void ToggleBodyGear()
        {
            bodyGearVisible = !bodyGearVisible;
            bodyGearToggleButton.imageTint = !bodyGearVisible ? Color.white : Color.gray;
            UpdateCustomizedHero();
            GetComponent<SoundPlayer>().PlaySoundEvent(!bodyGearVisible ? "Play_CC_CLOTH_REMOVE" : "Play_CC_CLOTH_SHOW");
        }

        public void ToggleHeadGear()
        {
            headGearVisible = !headGearVisible;
            headGearToggleButton.imageTint = !headGearVisible ? Color.white : Color.gray;
            UpdateCustomizedHero();
            GetComponent<SoundPlayer>().PlaySoundEvent(!headGearVisible ? "Play_CC_HAT_REMOVE" : "Play_CC_HAT_SHOW");
        }

        public void ShareAvatar()
        {
            string filename = TakeAvatarScreenShot("MyAvatar.png");
            OnDemandSingletonMonoBehaviour<ShareImageUtils>.Instance.ShareImage(filename);
        }

        /// <summary>
        /// Renders the screenshot camera once into a temporary texture the size of the camera's
        /// pixel rect. For example, a 500 by 500 camera gives a 500 by 500 ARGB32 image. ReadPixels
        /// copies from RenderTexture.active, which is why the temporary texture is made active
        /// before the read. The previous active texture and the camera target are then restored.
        /// The file goes into persistentDataPath, and both temporary textures are destroyed after
        /// saving.
        /// </summary>
        private string TakeAvatarScreenShot(string fileName)
        {
            avatarScreenshotSize = new Vector2(avatarScreenShotCamera.pixelWidth, avatarScreenShotCamera.pixelHeight);
            RenderTexture oldRenderTexture = RenderTexture.active;

            RenderTexture activeRenderTexture =
                new RenderTexture((int) avatarScreenshotSize.x, (int) avatarScreenshotSize.y, 24);
            avatarScreenShotCamera.targetTexture = activeRenderTexture;
            Texture2D image = new Texture2D((int) avatarScreenshotSize.x, (int) avatarScreenshotSize.y,
                TextureFormat.ARGB32, false);
            avatarScreenShotCamera.Render();

            RenderTexture.active = activeRenderTexture;

            image.ReadPixels(new Rect(0, 0, avatarScreenshotSize.x, avatarScreenshotSize.y), 0, 0);

            avatarScreenShotCamera.targetTexture = null;

            RenderTexture.active = oldRenderTexture;

            string filePath = Path.Combine(Application.persistentDataPath, fileName);

            RenderUtils.SaveToFile(filePath, image);

            Destroy(activeRenderTexture);
            Destroy(image);

            return filePath;
        }

        /// <summary>
        /// In intro mode only the current gender's intro data is randomized and the player is not
        /// touched. Other modes randomize the player's live data, update the grids and set a random
        /// skin color.
        /// </summary>
        public void RandomizeAvatar()
        {
            ClosePalette();

            if (mode == AvatarMakerMode.FirstTimeIntro)
            {
                if (gender == Gender.Female)
                {
                    RandomizeOneAvatar(introFemaleParts, introFemaleColors, false);
                    introFemaleColor = skinColorPalette.GetRandomColor();
                }
                else
                {
                    RandomizeOneAvatar(introMaleParts, introMaleColors, false);
                    introMaleColor = skinColorPalette.GetRandomColor();
                }
            }
            else
            {
                RandomizeOneAvatar(ActiveAvatarPieces, ActiveAvatarColorizations, true);
                DoSetSkinColor(skinColorPalette.GetRandomColor());
                skinColorPalette.UpdatePalette();
            }

            UpdateCustomizedHero();
            UpdateAllPieceSelections();
            UpdatePaletteButtonVisibility();
        }

        /// <summary>
        /// A confirmation popup appears only when something has changed since activation or the
        /// last reset. Otherwise the reset runs at once.
        /// </summary>
        public void ResetAvatar()
        {
            if (HasChanges())
            {
                UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
                confirmation.Message = LocalizationManager.Instance.GetText("DF_AVATAR_RESET");
                confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_EC_YES");
                confirmation.ButtonOneName = LocalizationManager.Instance.GetText("DF_EC_NO");
                confirmation.ButtonTwoClickAction = () => { DoResetAvatar(); };
                confirmation.SoundOpen = "Play_CC_PLAY_POPUP";
                confirmation.SoundButton2 = "Play_CC_PLAY_POPUP_YES";
                confirmation.SoundButton1 = "Play_CC_PLAY_POPUP_NO";
                confirmation.SoundClose = "Play_CC_PLAY_POPUP_NO";
                UIUtils.ShowUserConfirmationPopup(confirmation);
            }
            else
            {
                DoResetAvatar();
            }
        }

        /// <summary>
        /// Restores the snapshot into the player's live data, faces the hero down again, refreshes
        /// every grid and clears the change flag.
        /// </summary>
        private void DoResetAvatar()
        {
            ActiveAvatarPieces.Clear();
            ActiveAvatarPieces.AddRange(resetStateParts);
            ActiveAvatarColorizations.Clear();
            ActiveAvatarColorizations.Merge(resetStateColors);
            ClientMetaGame.MetaPlayer.gender = resetStateGender;
            ClientMetaGame.MetaPlayer.skinColor = resetStateSkinColor;
            heroDirection = Direction.Down;

            UpdateCustomizedHero();
            foreach (var type in AvatarPieceConfig.Types)
            {
                UpdateGrid(type);
            }

            skinColorPalette.UpdatePalette();
            UpdateAllPieceSelections();
            UpdatePaletteButtonVisibility();
            avatarModified = false;
        }

        /// <summary>
        /// Replaces the given parts and colors with random choices for every avatar piece type.
        /// ItemId.None is always in the color pool, so "no color" can be picked for any type.
        /// </summary>
        private void RandomizeOneAvatar(List<AvatarPieceConfig> parts, Dictionary<GearType, ItemId> colors, bool updateGrid)
        {
            List<ItemId> colorItems = new List<ItemId>();
            colorItems.Add(ItemId.None); //Gör det möjligt att välja ingen färg
            avatarModified = true;

            foreach (var c in ColorConfigs.colors.Values.Filter(x => !x.locked))
            {
                colorItems.Add(c.itemId);
            }

            var allTypes = AvatarPieceConfig.Types;
            parts.Clear();
            colors.Clear();
            foreach (var type in allTypes)
            {
                // Only owned pieces are candidates. A type with none owned gets no piece but still
                // gets a random color.
                var availablePieces = HeroEquippableItemConfigs.GetEquippableItemConfigs(type).Cast<AvatarPieceConfig>().Filter(p => p.isOwned).ToList();
                if (availablePieces.Count > 0)
                {
                    int count = availablePieces.Count;
                    // Adding one null per owned piece makes "no piece" as likely as all pieces
                    // together. For example, 3 owned pieces give 6 slots: each piece has a 1/6
                    // chance and no piece has 1/2.
                    for (int i = 0; i < count; i++) //Gör det möjligt att välja ingen avatar style
                    {
                        availablePieces.Add(null);
                    }
                    var selection = availablePieces[UnityEngine.Random.Range(0, availablePieces.Count)];
                    if (selection != null)
                    {
                        parts.Add(selection);
                    }
                }
                
                if (updateGrid)
                {
                    UpdateGrid(type);
                }

                if (colorItems.Count > 0)
                {
                    var colorItem = colorItems[UnityEngine.Random.Range(0, colorItems.Count)];
                    colors[type] = colorItem;
                }
            }
        }

        /// <summary>
        /// Keeps at most one piece per slot by removing the slot's current piece before adding the
        /// new one. Clicking the piece that is already equipped switches to the group's default
        /// piece. initialSelection marks clicks that do not count as user edits, and they play no
        /// sound.
        /// </summary>
        public void ClickPiece(AvatarPieceConfig piece, GearType type, bool initialSelection)
        {
            bool paletteWasOpen = ClosePalette();

            if (!initialSelection)
            {
                avatarModified = true;
            }

            var current = ActiveAvatarPieces.FirstOrDefault(c => c.slot == type);
            if (current != null && piece != null && current.itemId == piece.itemId)
            {
                piece = pieceGroups[type].defaultPiece;
            }

            ActiveAvatarPieces.RemoveAll(c => c.slot == type);
            if (piece != null)
            {
                ActiveAvatarPieces.Add(piece);
            }

            UpdatePieceSelections(type);
            // The palette is reopened only if it was open, the slot takes colors, and a piece was
            // actually equipped.
            if (paletteWasOpen && AvatarPieceConfig.IsColorizable(type) && piece != null)
            {
                OpenPalette(type);
            }

            UpdateCustomizedHero();
            UpdatePaletteButtonVisibility();

            if (!initialSelection)
            {
                DragonFireSound.PlaySoundEvent(this, "Play_CC_SELECT_PART_FREE");
            }
        }

        private void UpdateAllPieceSelections()
        {
            foreach (var pieceGroup in pieceGroups)
            {
                UpdatePieceSelections(pieceGroup.Key);
            }
        }

        private void UpdatePieceSelections(GearType type)
        {
            pieceGroups[type].UpdatePieceSelections();
        }

        /// <summary>
        /// Highlights the grid entry that matches the slot's equipped piece. An entry with no
        /// config stands for "none" and is highlighted when the slot is empty. For example, with no
        /// hair equipped, activeItemId is ItemId.None and only the config-less entry is selected.
        /// </summary>
        private void UpdateGrid(GearType forType)
        {
            var group = pieceGroups[forType];
            var activeType = ActiveAvatarPieces.Find(c => c.slot == forType);
            var parts = group.transform.GetComponentsInChildren<AvatarPiece>();
            // highlight current piece selection
            foreach (var part in parts)
            {
                var activeItemId = activeType == null ? ItemId.None : activeType.itemId;
                bool isSelected = (part.config != null && part.config.itemId == activeItemId) ||
                                  (part.config == null && activeType == null);
                part.SetSelectionState(isSelected);
            }
        }

        private bool HasChanges()
        {
            return avatarModified;
        }

        /// <summary>
        /// Unpaid pieces come first. Buying them with exit set means ExitAvatarMaker runs from
        /// PurchaseDone after the purchase succeeds. Otherwise changes lead to a yes/no popup, and
        /// with no changes the screen exits at once.
        /// </summary>
        public void HandleBack()
        {
            if (HasUnpaidStuff())
            {
                BuyUnpaidItems(true, true);
            }
            else if (HasChanges() && (mode != AvatarMakerMode.FirstTimeIntro || mode != AvatarMakerMode.FirstTimeCustomization))
            {
                UserConfirmationPopup.Confirmation confirmation = new UserConfirmationPopup.Confirmation();
                confirmation.Message = LocalizationManager.Instance.GetText("DF_AVATAR_FINISHED");
                confirmation.ButtonTwoName = LocalizationManager.Instance.GetText("DF_EC_YES");
                confirmation.ButtonOneName = LocalizationManager.Instance.GetText("DF_EC_NO");
                confirmation.ButtonTwoClickAction = () => { ExitAvatarMaker(); };
                confirmation.SoundOpen = "Play_CC_PLAY_POPUP";
                confirmation.SoundButton2 = "Play_CC_PLAY_POPUP_YES";
                confirmation.SoundButton1 = "Play_CC_PLAY_POPUP_NO";
                confirmation.SoundClose = "Play_CC_PLAY_POPUP_NO";
                UIUtils.ShowUserConfirmationPopup(confirmation);
            }
            else
            {
                ExitAvatarMaker();
            }
        }

        public void BuyUnpaidItemsButtonPressed()
        {
            BuyUnpaidItems(false, false);
        }

        /// <summary>
        /// The exit choice is stored in a field because the result arrives later through the
        /// PurchaseMultipleJobSucceeded message. The unowned products are picked with the same
        /// filter as UpdateTotalPrice.
        /// </summary>
        private void BuyUnpaidItems(bool exitWhenDone, bool requireConfirmation)
        {
            exitAfterPurchase = exitWhenDone;
            var inv = ClientMetaGame.MetaPlayer.inventory;
            var unboughtItems = ActiveAvatarPieces.Filter(p => p != null && p.product != null && inv.GetItemAmount(p.itemId) == 0)
                .Select(p => p.product);
            
            OnDemandSingletonMonoBehaviour<JobManager>.Instance.QueueJob(new PurchaseMultipleProductsJob(unboughtItems, requireConfirmation));
        }

        /// <summary>
        /// Called through the message listener. Without an exit, the price is refreshed and every
        /// group is re-initialized so the newly owned pieces show as owned.
        /// </summary>
        private void PurchaseDone(IEnumerable<StoreProduct> result)
        {
            DragonFireSound.PlaySoundEvent(this, "Play_CC_PURCHASE_POPUP_YES_CONFIRM");
            if (exitAfterPurchase)
            {
                Debug.Log("Purchase done, exiting avatar maker");
                ExitAvatarMaker();
            }
            else
            {
                instance.UpdateTotalPrice();

                foreach (var pair in pieceGroups)
                {
                    pair.Value.Reinit();
                }
            }
        }

        /// <summary>
        /// Uses the same unowned-price sum as UpdateTotalPrice, so a positive total shown in the UI
        /// means this returns true.
        /// </summary>
        private bool HasUnpaidStuff()
        {
            var inv = ClientMetaGame.MetaPlayer.inventory;
            var sum = ActiveAvatarPieces.Filter(p => p != null && p.product != null && inv.GetItemAmount(p.itemId) == 0)
                .Select(p => { return p.product.price.currency.value; }).Sum();
            return sum > 0;
        }

        private bool avatarModified;
        private float avatarSceneEnterTime;

        /// <summary>
        /// Logs an analytics event only for a modified avatar. Its duration is the whole seconds
        /// since activation, truncated, so 42.7 seconds is logged as 42. The tutorial flag is true
        /// for every mode except later-time customization. Changes are always saved, but only
        /// later-time customization returns to the previous level here.
        /// </summary>
        private void ExitAvatarMaker()
        {
            if (avatarModified)
            {
                bool isOnboarding = avatarModified && mode != AvatarMakerMode.LaterTimeCustomization;
                float sceneDuration = Time.fixedTime - avatarSceneEnterTime;
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    {"tutorial", isOnboarding},
                    {"duration", (int)sceneDuration}
                };
                OnDemandSingletonMonoBehaviour<EventTrackingManager>.Instance.LogCustomEvent("custom.player.avatarModified", parameters);
            }

            SaveChanges();

            if (mode == AvatarMakerMode.LaterTimeCustomization)
            {
                LevelLoader.BackToPreviousLevel();
            }
        }

        /// <summary>
        /// Goes through HandleBack only when a network connection is found. Otherwise it shows a
        /// connection error popup.
        /// </summary>
        public void JustPlay()
        {
            if(OnDemandSingletonMonoBehaviour<Online>.Instance.CheckNetworkConnection())
                HandleBack();
            else
                UIUtils.ShowErrorPopup(ErrorScenePopup.GetConnectionErrorConfig("DF_BASE_ERROR_UNABLE_TO_CONNECT", true, "DF_COMMON_OK",null,null));
        }

        /// <summary>
        /// Rotates the preview direction a quarter turn and does nothing during the intro. A
        /// non-negative direction turns Down to Left, then Up, then Right and back to Down. A
        /// negative one goes the other way, from Down to Right, then Up, then Left.
        /// </summary>
        public void TurnHero(int direction)
        {
            if (mode == AvatarMakerMode.FirstTimeIntro)
            {
                return;
            }

            switch (heroDirection)
            {
                case Direction.Up:
                    heroDirection = direction >= 0 ? Direction.Right : Direction.Left;
                    break;
                case Direction.Down:
                    heroDirection = direction >= 0 ? Direction.Left : Direction.Right;
                    break;
                case Direction.Left:
                    heroDirection = direction < 0 ? Direction.Down : Direction.Up;
                    break;
                case Direction.Right:
                    heroDirection = direction >= 0 ? Direction.Down : Direction.Up;
                    break;
            }
        }

        /// <summary>
        /// Intro choices are copied to the player first. PlayTutorial is broadcast for both
        /// first-time modes. Then default pieces are ensured, the avatar is sent to the progress
        /// manager, and AvatarCustomized is broadcast.
        /// </summary>
        private void SaveChanges()
        {
            if (mode == AvatarMakerMode.FirstTimeIntro)
            {
                ApplyIntroSettingsToPlayer();
            }

            if (mode != AvatarMakerMode.LaterTimeCustomization)
            {
                Messenger.Broadcast("PlayTutorial");
            }

            ClientMetaGame.MetaPlayer.EnsureDefaultAvatarPiecesAdded();
            OnDemandSingletonMonoBehaviour<Online>.Instance.progressManager.UpdateAvatar();
            Messenger.Broadcast("AvatarCustomized");
        }

        /// <summary>
        /// The palette closes only when the tab actually changes. Tab 0 shows skin colors, tab 1
        /// the face grid and tab 2 the hair grid. Any other value hides all three.
        /// </summary>
        public void SelectTab(int tab)
        {
            if (activeTab != tab)
            {
                ClosePalette();
            }

            activeTab = tab;
            skinCustomizationRoot.gameObject.SetActive(tab == 0);
            faceGridRoot.gameObject.SetActive(tab == 1);
            hairGridRoot.gameObject.SetActive(tab == 2);
        }

        public void SelectHero(bool female)
        {
        }

        /// <summary>
        /// The hardware back key acts like the home button, but only while that button is active in
        /// the hierarchy.
        /// </summary>
        public override void OnBackKeyPressed()
        {
            if (homeButton.activeInHierarchy)
                HandleBack();
        }

        /// <summary>
        /// Stores the piece whose tooltip opened and shows a click-catching area. The next click
        /// there goes to OnTooltipClicked.
        /// </summary>
        public void TooltipDisplayed(AvatarPiece piece)
        {
            DragonFireSound.PlaySoundEvent(this, "Play_CC_SELECT_PART_LOCKED");
            activeTooltipPiece = piece;
            tooltipClickArea.gameObject.SetActive(true);
        }

        /// <summary>
        /// Requires a prior TooltipDisplayed call, since activeTooltipPiece is set only there.
        /// </summary>
        public void OnTooltipClicked()
        {
            activeTooltipPiece.CloseTooltip();
            tooltipClickArea.gameObject.SetActive(false);
        }
    }
}
