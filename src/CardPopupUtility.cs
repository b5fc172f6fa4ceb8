/*
 * Builds card popup objects from cached asset-bundle prefabs, tweens them in and out with DOTween,
 * releases their graphics, and queues the bundles those prefabs need. Callers first yield on
 * LoadCardPopupAssetBundles or LoadCardItemAssetBundles and then call a Create or DisplayCardPopup
 * method. Those methods look the prefab up through the asset config table and the asset cache, and
 * they return null when it is absent. DisplayCardPopup chains creation with AnimateCardFrom, and
 * AnimateCardTo plays the outward move with a completion callback. UnloadGraphics takes an entry
 * out of the asset cache and unloads its textures.
 */
using System;
using DG.Tweening;
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class CardPopupUtility
  {
    /// <summary>
    /// Default tween length in seconds, used by AnimateCardFrom whenever the caller passes a
    /// negative duration.
    /// </summary>
    private static float animationDuration = 0.1f;
    /// <summary>
    /// Creates the card under parent and tweens it in from the given point; if the card's UI prefab
    /// is not cached the result is null and AnimateCardFrom does nothing.
    /// </summary>
    public static GameObject DisplayCardPopup(Card card, GameObject parent, Vector3 from, float scale = 0.7f, Space space = Space.World, bool highRes = false)
    {
      GameObject cardPopup = CreateCardPrefab(card, parent, scale, highRes);
      AnimateCardFrom(cardPopup, from, -1f, space);
      return cardPopup;
    }

    /// <summary>
    /// Item-pile variant: creates the item-card prefab without high resolution and with no tier
    /// override, then animates it the same way.
    /// </summary>
    public static GameObject DisplayCardPopup(ItemPile content, RectTransform parent, Vector3 from, Space space = Space.World)
    {
      GameObject cardPopup = CreateCardItemPrefab(content, parent, false, StoreConstants.ProductTierOverride.ColorNone);
      AnimateCardFrom(cardPopup, from, -1f, space);
      return cardPopup;
    }

    public static void AnimateCardFrom(GameObject cardPopup, Vector3 from, float duration = -1f, Space space = Space.World)
    {
      if (cardPopup != null)
      {
        // Negative values select the class default, so the -1 default gives 0.1 seconds; zero is
        // honoured and makes the tween instant.
        float animationDurationSetting = duration >= 0f ? duration : animationDuration;

        if (space == Space.World)
        {
          // From() starts the tween at the given point and ends it where the card already sits, so
          // the card must be placed before this call. SetUpdate(true) makes the tween ignore
          // Time.timeScale, so it still plays while time is scaled to zero.
          cardPopup.transform.DOMove(from, animationDurationSetting, false).From().SetEase(Ease.OutQuad).SetUpdate(true);
        }
        else
        {
          // In local space, from is read relative to the card's parent.
          cardPopup.transform.DOLocalMove(from, animationDurationSetting, false).From().SetEase(Ease.OutQuad).SetUpdate(true);
        }

        // Grows the card from a tenth of its size up to the scale set at creation, in step with
        // the move.
        cardPopup.transform.DOScale(0.1f, animationDurationSetting).From().SetEase(Ease.OutQuad).SetUpdate(true);
      }
    }

    /// <summary>
    /// Moves and scales the card to a target. Only the scale tween carries onCompleteAction, but
    /// both tweens share the same duration and ease, so the callback fires as the whole motion
    /// ends.
    /// </summary>
    public static void AnimateCardTo(GameObject cardPopup, Vector3 to, float scaleTo, float duration = 0.1f, 
                                    DG.Tweening.TweenCallback onCompleteAction = null, Space space = Space.World)
    {
      if (cardPopup != null)
      {
        if (space == Space.World)
        {
          cardPopup.transform.DOMove(to, duration, false).SetEase(Ease.InOutQuad).SetUpdate(true);
        }
        else
        {
          cardPopup.transform.DOLocalMove(to, duration, false).SetEase(Ease.InOutQuad).SetUpdate(true);
        }

        cardPopup.transform.DOScale(scaleTo, duration).SetEase(Ease.InOutQuad).SetUpdate(true).OnComplete(onCompleteAction);
      }
    }
    
    /// <summary>
    /// Derives two candidate names and tries both against the config table. A name containing
    /// Material is the material name, and with Material stripped it becomes the bundle key; any
    /// other name is the bundle key, with Card replaced by CardMaterial for the material. Example:
    /// XCard gives bundle key XCard and material XCardMaterial, and XCardMaterial gives the same
    /// pair.
    /// </summary>
    public static bool UnloadGraphics(string assetName, string sceneName = null)
    {
      string assetBundleName = string.Empty;
      string name = string.Empty;
      string cachedName = string.Empty;
      if (assetName.Contains("Material"))
      {
        name = assetName;
        assetBundleName = assetName.Replace("Material", string.Empty);
      }
      else
      {
        assetBundleName = assetName;
        name = assetName.Replace("Card", "CardMaterial");
      }

      AssetConfig assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(assetBundleName);
      // cachedName follows whichever name matched, because the cache removal must use the key the
      // config was found with.
      cachedName = assetBundleName;
      if (assetConfig == null)
      {
        assetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(name);
        cachedName = name;
      }

      if (assetConfig != null)
      {
        // The type of the removed object decides how it is released: a sprite also frees its
        // texture, and a material also frees its layer textures.
        UnityEngine.Object asset = AssetManagement.Instance.AssetCache.RemoveAsset(assetConfig.Bundle, cachedName, sceneName);
        if (asset is Sprite)
        {
          UnloadSprite(asset as Sprite);
        }
        else if (asset is Material)
        {
          UnloadLayeredMaterial(asset as Material);
        }

        // True whenever a config matched, even if the removed object was neither a sprite nor a
        // material.
        return true;
      }
      return false;
    }

    /// <summary>
    /// The sprite's texture is unloaded before the sprite itself.
    /// </summary>
    private static void UnloadSprite(Sprite sprite)
    {
      if (sprite != null)
      {
        Resources.UnloadAsset(sprite.texture);
        Resources.UnloadAsset(sprite);
      }
      else
      {
        Resources.UnloadAsset(sprite);
      }
    }

    /// <summary>
    /// Unloads the textures in the five named shader slots, then the material itself.
    /// </summary>
    private static void UnloadLayeredMaterial(Material material)
    {
      if (material != null)
      {
        Resources.UnloadAsset(material.GetTexture("_L0"));
        Resources.UnloadAsset(material.GetTexture("_L1"));
        Resources.UnloadAsset(material.GetTexture("_L2"));
        Resources.UnloadAsset(material.GetTexture("_L3"));
        Resources.UnloadAsset(material.GetTexture("_Sel"));
        Resources.UnloadAsset(material);
      }
    }

    /// <summary>
    /// World-object variant. Reparents with worldPositionStays true, then snaps the card to the
    /// parent's origin and applies a uniform scale.
    /// </summary>
    public static GameObject CreateCardPrefab(Card card, GameObject parent, float scale, bool highResolution = false)
    {
      GameObject cardPopup = null;

      AssetConfig config = GameManagers.Instance.AssetConfigs.FindAssetConfig(card.config.CardUIId);
      GameObject cardUIPrefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(config.Bundle, config.Name);

      if (cardUIPrefab != null)
      {
        cardPopup = UnityEngine.Object.Instantiate(cardUIPrefab);
        CardUI cardUIComponent = cardPopup.GetComponent<CardUI>();
        cardUIComponent.SetCardData(card, card.config, true, false);

        if (highResolution)
        {
          cardUIComponent.LoadHighResolutionImage();
        }

        if (parent != null)
        {
          cardPopup.transform.SetParent(parent.transform, true);
        }

        // Position is set after reparenting, so zero means the parent's origin; with no parent it
        // means the world origin.
        cardPopup.transform.localPosition = Vector3.zero;
        cardPopup.transform.localScale = scale * Vector3.one;
      }
      return cardPopup;
    }

    /// <summary>
    /// Instantiates the shared item-card prefab inside a RectTransform container and scales it to
    /// fit. content goes untyped to CardItemUI.SetData.
    /// </summary>
    public static GameObject CreateCardItemPrefab(object content, RectTransform container, bool highResolution = false,
                                                  StoreConstants.ProductTierOverride overrideTier = StoreConstants.ProductTierOverride.ColorNone)
    {
      GameObject cardPopup = null;

      AssetConfig config = GameManagers.Instance.AssetConfigs.FindAssetConfig("CardItemUI");
      GameObject cardUIPrefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(config.Bundle, config.Name);

      if (cardUIPrefab != null)
      {
        cardPopup = UnityEngine.Object.Instantiate(cardUIPrefab);
        cardPopup.transform.SetParent(container.transform, false);
        CardItemUI cardUIComponent = cardPopup.GetComponent<CardItemUI>();

        cardUIComponent.SetData(content, true, overrideTier);

        if (highResolution)
        {
          cardUIComponent.LoadHighResolutionImage();
        }

        RectTransform canvasPanelRectTransform = cardPopup.GetComponent<RectTransform>();
        // The smaller of the width and height ratios fits the card on both axes and keeps its
        // aspect, and it multiplies the prefab's existing scale. Example: a 300x400 container and
        // a 200x400 card give ratios 1.5 and 1, so the scale is kept as is.
        float lowestScaleFactor = Mathf.Min((container.sizeDelta.x) / canvasPanelRectTransform.sizeDelta.x, (container.sizeDelta.y) / canvasPanelRectTransform.sizeDelta.y);
        Vector3 resize = cardPopup.transform.localScale;
        resize *= lowestScaleFactor;
        cardPopup.transform.localScale = resize;
      }
      return cardPopup;
    }

    /// <summary>
    /// UI variant: parents with worldPositionStays false so the prefab's local layout values apply
    /// inside the container, passes simplified on to SetCardData and resets scale to one.
    /// </summary>
    public static GameObject CreateCardPrefab(Card card, RectTransform container, bool highResolution = false, bool simplified = false)
    {
      GameObject cardPopup = null;

      CardConfig cardConfig = card.config;
      AssetConfig config = GameManagers.Instance.AssetConfigs.FindAssetConfig(cardConfig.CardUIId);
      GameObject cardUIPrefab = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(config.Bundle, config.Name);

      if (cardUIPrefab != null)
      {
        cardPopup = UnityEngine.Object.Instantiate(cardUIPrefab);
        cardPopup.transform.SetParent(container.transform, false);
        CardUI cardUIComponent = cardPopup.GetComponent<CardUI>();

        cardUIComponent.SetCardData(card, card.config, true, simplified);

        if (highResolution)
        {
          cardUIComponent.LoadHighResolutionImage();
        }
        cardPopup.transform.localScale = Vector3.one;
      }
      return cardPopup;
    }

    /// <summary>
    /// Wraps the config in a new Card and pushes the SimpleCardPopup menu as a child of
    /// parentMenuState, animating from a point.
    /// </summary>
    public static void ShowSimpleCardPopup(MenuState parentMenuState, CardConfig nextCard, Vector3 fromPos)
    {
      Card newCardForPopup = new Card(nextCard);
      if (newCardForPopup != null)
      {
        SimpleCardPopup.InitData data = new SimpleCardPopup.InitData();
        data.card = newCardForPopup;
        data.fromPosition = fromPos;
        parentMenuState.PushChild("SimpleCardPopup", data, false);
      }
    }

    public static void ShowSimpleCardPopup(MenuState parentMenuState, CardConfig nextCard, Rect fromPos, Rect toPos, bool wiggle, bool showBanner, string bannerLocalizatioKey)
    {
      Card newCardForPopup = new Card(nextCard);
      if (newCardForPopup != null)
      {
        ShowSimpleCardPopup(parentMenuState, newCardForPopup, fromPos, toPos, wiggle, showBanner, bannerLocalizatioKey);
      }
    }

    /// <summary>
    /// Rect-based variant: also carries the target rect, the wiggle and banner options, and fixed
    /// sound event names for the popup appearing and disappearing.
    /// </summary>
    public static void ShowSimpleCardPopup(MenuState parentMenuState, Card card, Rect fromPos, Rect toPos, bool wiggle, bool showBanner, string bannerLocalizatioKey)
    {
      SimpleCardPopup.InitDataRect data = new SimpleCardPopup.InitDataRect();
      data.card = card;
      data.fromPosition = fromPos;
      data.toPosition = toPos;
      data.wiggle = wiggle;
      data.showBanner = showBanner;
      data.bannerKey = bannerLocalizatioKey;
      data.soundEventIn = "Sequence_Boss_CardAppear";
      data.soundEventOut = "Sequence_Boss_CardDisappear";
      parentMenuState.PushChild("SimpleCardPopup", data, false);
    }

    /// <summary>
    /// Convenience overload that builds a temporary Card and passes no scene.
    /// </summary>
    public static CustomYieldInstruction LoadCardPopupAssetBundles(CardConfig cardConfig, bool highResolution = true)
    {
      return LoadCardPopupAssetBundles(new Card(cardConfig), highResolution);
    }

    /// <summary>
    /// Requests bundles for the card's UI prefab and for its high- or low-resolution image. Yield
    /// on the returned instruction before calling CreateCardPrefab, because its cache lookup
    /// depends on these bundles.
    /// </summary>
    public static CustomYieldInstruction LoadCardPopupAssetBundles(Card card, bool highResolution = true, string scene = null)
    {
      string[] assets = new string[2];
      assets[0] = card.config.CardUIId;
      assets[1] = highResolution ? card.config.Image : card.config.ImageLowRes;

      CustomYieldInstruction coroutine = AssetManagement.Instance.AssetCache.PrepareBundlesForAssets(assets, scene);

      return coroutine;
    }

    /// <summary>
    /// Same as above for the item-card prefab, with the image named directly.
    /// </summary>
    public static CustomYieldInstruction LoadCardItemAssetBundles(string image, string scene = null)
    {
      string[] assets = new string[2];
      assets[0] = "CardItemUI";
      assets[1] = image;

      CustomYieldInstruction coroutine = AssetManagement.Instance.AssetCache.PrepareBundlesForAssets(assets, scene);

      return coroutine;
    }
  }
}
