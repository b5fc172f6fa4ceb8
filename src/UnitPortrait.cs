/*
 * Shows a unit's portrait with health and charged-power bars and opens the unit's card while the
 * portrait is held. Update polls the unit each frame and pushes values to the bars only when they
 * change. Holding past the threshold pauses the battle and shows the card; releasing hides it and
 * resumes, and a short press counts as a click on the unit. Two static events link all enabled
 * portraits, so opening a card closes the others and any pointer-up closes open cards.
 */
using DG.Tweening;
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
  public class UnitPortrait : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler
  {
    public delegate void PortraitHighlightDelegate(UnitPortrait portrait);
    public delegate void PortraitPointerUpDelegate();

    public Image healthFillerImage;
    public Image portraitImage;
    public ChargedPowerBar chargedPowerBar;
    public GameObject glow;
    public Transform portraitRoot;
    public Image deathIconRoot;

    [HideInInspector] public GameObject cardPopupContainer;

    private GameObject cardPopup;

    [Range(0f, 1f)] public float powerCharge = 1f;
    [Range(0f, 1f)] public float health = 1f;

    public bool hasPower = true;

    /// <summary>
    /// These start at -1, outside 0..1, so the first Update pushes the initial values.
    /// </summary>
    private float prevPowerCharge = -1;
    private float prevHealth = -1;

    /// <summary>
    /// Measured in unscaled time, so the hold keeps counting while the battle is paused.
    /// </summary>
    private float longPressThreshold = 0.4f; //seconds

    /// <summary>
    /// Records whether the battle was already paused when the card opened, so closing the card
    /// resumes only a pause this portrait started.
    /// </summary>
    private bool defaultStatePaused = false;
    private bool pointerDown = false;
    private bool popupState = false;
    private float pressTimer = 0f;
    private bool prevHasPower = false;

    public static PortraitHighlightDelegate OnPortraitHighlightCallbacks;
    public static PortraitPointerUpDelegate SigPointerUpCallback;

    private void Awake()
    {
      deathIconRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Static: true while any portrait is pressed, which lets a drag onto another portrait open
    /// that portrait's card through OnPointerEnter.
    /// </summary>
    public static bool portraitInput = false;

    private void OnEnable()
    {
      OnPortraitHighlightCallbacks += PortraitHighlightHandler;
      SigPointerUpCallback += PortraitPointerUpHandler;
    }

    private void OnDisable()
    {
      OnPortraitHighlightCallbacks -= PortraitHighlightHandler;
      SigPointerUpCallback -= PortraitPointerUpHandler;
    }

    private void PortraitPointerUpHandler()
    {
      if (popupState)
      {
        HideCard();
        UnpauseGamePlay();
      }
    }

    /// <summary>
    /// Another portrait opened its card. Closing this one and setting the timer to the threshold
    /// keeps the later pointer-up from counting as a click.
    /// </summary>
    private void PortraitHighlightHandler(UnitPortrait portrait)
    {
      if (portrait != this)
      {
        if (popupState)
        {
          pointerDown = false;
          pressTimer = longPressThreshold;
          HideCard();
        }
      }
    }

    private Unit _unit;

    public Unit unit
    {
      get
      {
        return _unit;
      }
      set
      {
        _unit = value;
        SetUnitGraphic();
        SetSpecialPowerIndicator();
      }
    }

    private void UpdateHealthValue()
    {
      // Example: 30 of 120 hit points gives 0.25; at zero the portrait starts its removal.
      health = Mathf.Clamp01((float)unit.HitPoints/(float)unit.GetProperty<RevertablePropertyInt>(Unit.Property.MaxHealth).value);

      if (health <= 0f)
      {
        SetForRemoval();
      }
    }

    private void SetUnitGraphic()
    {
      Sprite unitSprite = GetSpriteForUnit(unit);
      if(unitSprite != null)
        portraitImage.sprite = unitSprite;
    }

    private void SetSpecialPowerIndicator()
    {
      if (unit.hasChargedPower || unit.hasChargedPowerAutomatic)
      {
        hasPower = true;
      }
      else
      {
        hasPower = false;
      }
    }

    public void SetForRemoval()
    {
      // Fades the death icon in and shrinks the portrait over three seconds, then destroys the
      // object at the same moment.
      float fadeOutDuration = 3f;
      deathIconRoot.gameObject.SetActive(true);
      deathIconRoot.DOFade(1f, fadeOutDuration);
      portraitRoot.DOScale(0f, fadeOutDuration);
      Destroy(gameObject, fadeOutDuration);
    }

    private void Update()
    {
      if (unit != null) UpdateHealthValue();
      CheckShowCard();

      if (hasPower != prevHasPower)
      {
        chargedPowerBar.gameObject.SetActive(hasPower);
        prevHasPower = hasPower;
      }

      if (hasPower && unit != null)
      {
        powerCharge = unit.chargedPowerCharge;
      }

      if (powerCharge != prevPowerCharge)
      {
        chargedPowerBar.powerChargeValue = powerCharge;
        // The glow shows only at exactly full charge.
        glow.SetActive((powerCharge == 1));
        prevPowerCharge = powerCharge;
      }

      if (health != prevHealth)
      {
        // The fill shows missing health, so health 0.25 gives a fill of 0.75.
        healthFillerImage.fillAmount = 1 - health;
      }
    }

    private void CheckShowCard()
    {
      if (pointerDown)
      {
        pressTimer += Time.unscaledDeltaTime;
        // Fires once per hold, because popupState blocks it until the card is hidden.
        if (pressTimer > longPressThreshold && !popupState)
        {
          if (unit != null)
          {
            PauseGamePlay();
            ShowCard();
          }
        }
      }
    }

    private Sprite GetSpriteForUnit(Unit unit)
    {
      Sprite sprite = null;

      // Only top-level units, with ParentId -1, get a sprite; otherwise the result is null and
      // SetUnitGraphic keeps the current image.
      if (unit.GetPropertyValue<int>(Unit.Property.ParentId) == -1)
      {
        sprite = AssetManagement.Instance.CardAssets.GetCardAsset(unit.card.config, true, false, false).Sprite;
      }
      return sprite;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      portraitInput = true;
      pointerDown = true;
      pressTimer = 0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      portraitInput = false;

      pointerDown = false;

      // A release before the threshold counts as a click on the unit.
      if (pressTimer < longPressThreshold)
      {
        if (unit != null)
          unit.handler.HandleClick();
      }

      if (popupState)
      {
        HideCard();
        UnpauseGamePlay();
      }

      // Notifies every enabled portrait, including this one, so a card opened by dragging onto
      // another portrait also closes.
      SigPointerUpCallback();

      pressTimer = 0f;
    }

    private void PauseGamePlay()
    {
      defaultStatePaused = BattleField.Instance.handler.IsPaused();
      if (!defaultStatePaused)
      {
        BattleField.Instance.handler.Pause(BattleHandler.PausePriorityLevel.cardHighlight);
      }
    }

    private void UnpauseGamePlay()
    {
      if (!defaultStatePaused)
      {
        BattleField.Instance.handler.Resume(BattleHandler.PausePriorityLevel.cardHighlight);
      }
    }

    private void ShowCard()
    {
      // The popup flies in from the portrait's world position into the side's popup container,
      // then loads its high-resolution image and tells the other portraits to close their cards.
      cardPopup = CardPopupUtility.DisplayCardPopup(unit.card, cardPopupContainer, transform.position);
      popupState = true;
      cardPopup.GetComponent<CardUI>().LoadHighResolutionImage();
      OnPortraitHighlightCallbacks(this);
    }

    private void HideCard()
    {
      if (cardPopup != null)
      {
        cardPopup.GetComponent<CardUI>().UnloadHighResolutionImage(false);
        Destroy(cardPopup);
        cardPopup = null;
      }
      popupState = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      // Dragging a held pointer onto this portrait opens its card with no long press and without
      // pausing.
      if (portraitInput && !popupState && eventData.pointerPress != null)
      {
        ShowCard();
      }
    }
  }
}
