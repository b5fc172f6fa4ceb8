/*
 * Shows a unit's power-token image in a pop-in bubble and forwards presses on it to the
 * battlefield's unit gestures. Setting unit loads the sprite and hides the bubble. Activate and
 * Deactivate toggle the bubble, and Activate plays a pop animation and a ready sound only when it
 * was inactive. Valid(false) greys the image and hides the glow.
 */
using PrivoTro.DragonFire;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
  public class Portrait : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
  {
    private const string defaultSpriteName = "GenBubble";

    [SerializeField] private Image portraitImage;
    [SerializeField] private GameObject glow;
    [SerializeField] private GameObject portrait;
    [SerializeField] private Animator animator;

    public bool active = false;

    private Unit _unit;

    private UnitGestures gestures;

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
      }
    }

    private void Start()
    {
      // The gesture handler is cached once from the battlefield singleton.
      gestures = BattleField.Instance.unitGestures;
    }

    public void Activate()
    {
      if (active)
      {
        //Already enabled
        return;
      }

      //else
      active = true;
      portrait.SetActive(true);
      animator.SetTrigger("Pop");
      unit.PlaySound("Play_SuperPowerReady");
    }

    public void Deactivate()
    {
      if (!active)
      {
        //Already disabled
        return;
      }

      //else
      active = false;
      portrait.SetActive(false);
    }

    public void Valid(bool valid)
    {
      portraitImage.color = valid ? Color.white : Color.gray;
      glow.SetActive(valid);
    }

    private void SetUnitGraphic()
    {
      Sprite unitSprite = GetSpriteForUnit(unit);
      portraitImage.sprite = unitSprite;
      portrait.SetActive(false);
    }

    private Sprite GetSpriteForUnit(Unit unit)
    {
      Sprite sprite = null;

      // Falls back to the generic bubble sprite when the card asset has no power token.
      sprite = AssetManagement.Instance.CardAssets.GetCardAsset(unit.card.config, true, true, false).PowerToken;
      
      if (sprite == null)
      {
        sprite = AssetManagement.Instance.AssetCache.GetAsset<Sprite>(defaultSpriteName, false);
      }
      return sprite;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      gestures.PointerDown(unit);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      gestures.PointerUp(unit);
    }
  }
}
