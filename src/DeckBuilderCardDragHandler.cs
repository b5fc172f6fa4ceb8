/*
 * Handles pressing, clicking and dragging a card in the deck builder; subclasses decide what
 * happens to the original card when a drag starts and ends. A press stores the card, the handler
 * and the pointer id in static fields that every instance shares, so one card at a time is pressed
 * or dragged, and events from other pointers are ignored. Starting a drag makes a floating copy of
 * the card on the canvas that follows the pointer with a tilt; ending or cancelling the drag
 * destroys it. Update runs per-state scale animations, and a release over the same object without
 * a drag counts as a click that opens the card for examination.
 */
using DG;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
  public abstract class DeckBuilderCardDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler,
      IPointerEnterHandler, IPointerExitHandler
  {
    public enum State
    {
      Pressed,
      Default,
      Drag,
      StartDrag,
      HoveredOver
    }

    private const float zoomedCardScale = 1.2f;
    private const float selectedCardScale = .5f;

    public delegate void CardDrag(DeckBuilderCardDragHandler handler, CardUI cardUI);
    /// <summary>
    /// Starting both delegates as no-op lambdas means they can be invoked without a null check;
    /// subscribers are shared by every handler.
    /// </summary>
    public static CardDrag OnCardBeginDrag = (DeckBuilderCardDragHandler a, CardUI b) => { };
    public static CardDrag OnCardEndDrag = (DeckBuilderCardDragHandler a, CardUI b) => { };

    /// <summary>
    /// Both flags are static, so one press or drag in any handler blocks the others.
    /// </summary>
    public static bool isCardBeingPressed = false;
    public static bool isCardBeingDragged = false;
    public CardUI activeCardUI { get; protected set; }
    /// <summary>
    /// One floating copy shared by all handlers. CreatePrefab makes it and EndDragInternal destroys
    /// it.
    /// </summary>
    private static CardUI cachedPrefabCardUI = null;
    public static DeckBuilderCardDragHandler activeDragHandler;
    private float rotationAmount = 0.2f;

    private static GameObject touchPointerEntered;

    /// <summary>
    /// Holds -2 before any press, -1 after a press or drag ends, and the pressing pointer's id
    /// while a card is held. touchIsProcessed is true only for non-negative ids, so only those
    /// block new presses.
    /// </summary>
    public static int activePointerId = -2;
    private bool touchIsProcessed => activePointerId > -1;
    private float velocityRot;
    private bool canClick;
    private float dragTime;
    private bool pointerEnteredFlag;

    private State currentState = State.Default;
    private int restoreHierarchyIndex;
    private bool inStateTransition = false;
    /// <summary>
    /// Counts the finished phases of the drag animation; see UpdateDraggingState.
    /// </summary>
    private int draggingStage = 0;

    public static Card activeCardBeingDragged = null;

    private CardSlot _cardSlot;
    public CardSlot cardSlot
    {
      get
      {
        if (_cardSlot == null)
        {
          _cardSlot = GetComponent<CardSlot>();
        }
        return _cardSlot;
      }
    }

    #region Scaling
    public float speed = 10.0f;
    public bool smooth = true;
    private float startScale;
    private float endScale;
    private Transform scalableObject;
    private float currentAnimTime = 0.0f;
    #endregion

    private void Update()
    {
      // Only the handler that owns the current drag tilts the floating copy.
      if (isCardBeingDragged && activeDragHandler == this && cachedPrefabCardUI != null)
      {
        UpdateRotationWhenDragging();
      }

      // Default and StartDrag states have no per-frame work.
      switch (currentState)
      {
        case State.Pressed:
          UpdatePressedState();
          break;
        case State.Drag:
          UpdateDraggingState();
          break;
        case State.HoveredOver:
          UpdateScale();
          break;
      }
    }

    /// <summary>
    /// A repeated state is ignored, so an animation already running is not restarted. Otherwise
    /// currentAnimTime restarts at 0 and advances by deltaTime times speed each frame. With speed
    /// 10, the interpolation reaches 1 after about 0.1 seconds.
    /// </summary>
    protected void SetState(State newState, Transform scalableObject, float startScale, float endScale, float speed, bool smooth = true)
    {
      if (currentState == newState)
      {
        return;
      }

      this.speed = speed;
      this.scalableObject = scalableObject;
      this.startScale = startScale;
      this.endScale = endScale;
      this.smooth = smooth;
      this.currentAnimTime = 0.0f;
      inStateTransition = true;
      currentState = newState;
    }

    /// <summary>
    /// Runs three phases in a row. First, the original card face scales to the target set by
    /// StartDrag. Next, the floating copy's face zooms to 1.2, then settles to 0.8. Each completed
    /// phase snaps to its end scale and then sets the next target. The smooth flag is not checked
    /// here.
    /// </summary>
    private void UpdateDraggingState()
    {
      if (inStateTransition)
      {
        if (currentAnimTime <= 1.0f && scalableObject != null)
        {
          float newScale = Mathf.Lerp(this.startScale, this.endScale, this.currentAnimTime);
          scalableObject.localScale = Vector3.one * newScale;
          currentAnimTime += Time.deltaTime * speed;
        }
        else
        {
          draggingStage++;
          scalableObject.localScale = Vector3.one * endScale;
          currentAnimTime = 0;
          if (draggingStage == 1)
          {
            scalableObject = cachedPrefabCardUI.frontFace.transform;
            startScale = scalableObject.localScale.x;
            endScale = zoomedCardScale;
          }
          else if (draggingStage == 2)
          {
            scalableObject = cachedPrefabCardUI.frontFace.transform;
            startScale = scalableObject.localScale.x;
            endScale = 0.8f;
          }
          else if (draggingStage == 3)
          {
            // This disables draggingstage panel updates.
            draggingStage = 0;
            inStateTransition = false;
          }
        }
      }
    }

    private void UpdatePressedState()
    {
      UpdateScale();
    }

    private void UpdateDefaultState()
    {
      UpdateScale();
    }

    /// <summary>
    /// With smooth false, the first frame snaps straight to endScale and ends the transition.
    /// </summary>
    private void UpdateScale()
    {
      if (inStateTransition)
      {
        if (currentAnimTime <= 1.0f && scalableObject != null && smooth)
        {
          float newScale = Mathf.Lerp(this.startScale, this.endScale, this.currentAnimTime);
          scalableObject.localScale = Vector3.one * newScale;
          currentAnimTime += Time.deltaTime * speed;
        }
        else
        {
          scalableObject.localScale = Vector3.one * endScale;
          currentAnimTime = 0;
          inStateTransition = false;
        }
      }
    }

    /// <summary>
    /// Instantiates the card UI asset only when no copy exists. Raycasts are turned off on its
    /// canvas groups so pointer events reach the slots underneath. The copy is placed at this slot
    /// at half the original card's scale. Its own canvas, on the UI sorting layer with order 5,
    /// draws it above the deck builder.
    /// </summary>
    private void CreatePrefab()
    {
      if (activeCardBeingDragged == null)
      {
        Debug.LogError("ActiveCard is null");
        return;
      }

      if (cachedPrefabCardUI == null)
      {
        var cardUIAssetConfig = GameManagers.Instance.AssetConfigs.FindAssetConfig(activeCardBeingDragged.config.CardUIId);
        if (cardUIAssetConfig != null)
        {
          var asset = AssetManagement.Instance.AssetCache.GetAsset<GameObject>(cardUIAssetConfig.Bundle, cardUIAssetConfig.Name, null);
          var go = (GameObject)GameObject.Instantiate(asset);
          cachedPrefabCardUI = go.GetComponent<CardUI>();

          foreach (CanvasGroup c in cachedPrefabCardUI.gameObject.GetComponentsInChildren<CanvasGroup>())
          {
            c.blocksRaycasts = false;
          }
        }
      }
      cachedPrefabCardUI.SetCardData(activeCardBeingDragged, activeCardBeingDragged.config, true, true);
      cachedPrefabCardUI.hitBox.SetActive(false);
      cachedPrefabCardUI.levelBarVisible = false;
      cachedPrefabCardUI.gameObject.SetActive(true);

      Canvas canvas = transform.GetComponentInParent<Canvas>();
      cachedPrefabCardUI.transform.SetParent(canvas.transform, true);
      cachedPrefabCardUI.transform.position = gameObject.transform.position;
      cachedPrefabCardUI.transform.localScale = activeCardUI.gameObject.transform.localScale * 0.5f;

      Canvas cachedCardUICanvas = cachedPrefabCardUI.GetOrAddComponent<Canvas>();
      cachedCardUICanvas.overrideSorting = true;
      cachedCardUICanvas.sortingLayerName = "UI";
      cachedCardUICanvas.sortingOrder = 5;

      cachedPrefabCardUI.gameObject.MoveToLayer(DeckBuilderUI.instance.gameObject.layer);
    }

    /// <summary>
    /// Tilt comes from the last horizontal drag delta and fades toward zero. The lerp factor is the
    /// time since the last drag event, so about one second without movement leaves no tilt.
    /// </summary>
    private void UpdateRotationWhenDragging()
    {
      Vector3 rot = transform.localEulerAngles;
      rot.z = velocityRot;
      cachedPrefabCardUI.transform.localEulerAngles = rot;

      velocityRot = Mathf.Lerp(velocityRot, 0, Time.time - dragTime);
    }

    /// <summary>
    /// The broadcast goes out before cleanup, so listeners still see the drag as active.
    /// </summary>
    public void CancelDrag()
    {
      Messenger.Broadcast("OnCancelDrag");
      EndDragInternal();
    }

    public virtual void Reset()
    {
      if (activeCardUI != null)
      {
        Reset(activeCardUI.frontFace);
      }
    }

    protected void HoveredOver(Transform obj)
    {
      SetState(State.HoveredOver, obj, obj.localScale.x, zoomedCardScale, 10, true);
    }

    /// <summary>
    /// Snaps to scale 1 at once and stops any transition; the smooth argument is only stored.
    /// </summary>
    protected void Reset(Transform obj, bool smooth = false)
    {
      this.smooth = smooth;
      this.endScale = 1;
      this.currentAnimTime = 0;
      inStateTransition = false;
      currentState = State.Default;
      obj.localScale = Vector3.one;
    }


    protected void Pressed(Transform obj)
    {
      SetState(State.Pressed, obj, obj.localScale.x, 0.8f, 10, true);
    }

    protected void StartDrag(Transform obj)
    {
      SetState(State.Drag, obj, obj.localScale.x, 1.0f, 10, true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      // A press is ignored while a non-negative pointer already holds a card.
      if (touchIsProcessed)
      {
        return;
      }

      PointerDownInternal(eventData);
    }

    private void PointerDownInternal(PointerEventData eventData)
    {
      if (cardSlot.isEmpty)
      {
        return;
      }

      activeCardBeingDragged = cardSlot.card;
      activeCardUI = cardSlot.cardUI;
      // Moves the face to the last sibling so it draws above its siblings while pressed. Release
      // puts it back at the saved index.
      restoreHierarchyIndex = activeCardUI.frontFace.GetSiblingIndex();
      activeCardUI.frontFace.SetSiblingIndex(activeCardUI.frontFace.parent.childCount - 1);
      Pressed(activeCardUI.frontFace);
      canClick = true;
      activeDragHandler = this;
      activePointerId = eventData.pointerId;
      isCardBeingPressed = true;
      touchPointerEntered = eventData.pointerEnter;
      OnPointerDown();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      // Releases from other pointers, or with no active handler, are ignored.
      if (eventData.pointerId != activePointerId || activeDragHandler == null)
      {
        return;
      }

      PointerUpInternal(eventData);
    }

    private void PointerUpInternal(PointerEventData eventData)
    {
      Reset(activeCardUI.frontFace);

      // A click needs the release to be over the same object that was under the pointer at press
      // time, and no drag in between; BeginDragInternal clears canClick. A null event, sent on
      // focus loss, never clicks.
      if (eventData != null && activeDragHandler == this && touchPointerEntered == eventData.pointerEnter && canClick)
      {
        OnPointerClick();
      }

      OnPointerUp();

      activeCardUI.frontFace.SetSiblingIndex(restoreHierarchyIndex);
      canClick = false;
      isCardBeingPressed = false;
      // During a drag, the drag keeps the handler and pointer until EndDragInternal releases them.
      if (!isCardBeingDragged)
      {
        activeDragHandler = null;
        activePointerId = -1;
      }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
      if (eventData.pointerId != activePointerId)
      {
        return;
      }

      BeginDragInternal();
    }

    private void BeginDragInternal()
    {
      // A drag starts only from an active press on a non-empty, unselected slot.
      if (cardSlot.isEmpty || cardSlot.isSelected || !isCardBeingPressed)
      {
        return;
      }

      // Subclasses update the original card before the floating copy is created.
      OnBeginDrag();
      CreatePrefab();
      canClick = false;
      isCardBeingPressed = false;
      isCardBeingDragged = true;

      StartDrag(activeCardUI.frontFace);
      DragonFireSound.PostEvent("Play_DB_CARD_PICKUP", this.gameObject);

      Messenger.Broadcast("OnBeginDrag");
    }

    public void ShowAddingVFX()
    {
      // The coroutine runs on DeckBuilderUI.instance rather than on this component.
      DeckBuilderUI.instance.StartCoroutine(ShowCardAddingFX());
    }

    private IEnumerator ShowCardAddingFX()
    {
      // This waiting is needed because we have to first make sure that the ModifyActiveDeck callback goes through.
      yield return new WaitForEndOfFrame();
      MoveObjectToUIParticlesLayer(cardSlot.gameObject);

      GameObject vfx = MenuManager.instance.ShowParticleEffect("CardDropPoof_FX", cardSlot != null ? cardSlot.transform : null);
      DeckBuilderUI.instance.StartCoroutine(PutObjBackToItsLayerAfterVFXIsOver(cardSlot.gameObject, vfx));
    }

    private void ShowCardRemovingFX()
    {
      if (cardSlot == null) { return; }

      MoveObjectToUIParticlesLayer(cardSlot.gameObject);
      GameObject vfx = MenuManager.instance.ShowParticleEffect("CardDropPoof_FX", cardSlot.transform);
      DeckBuilderUI.instance.StartCoroutine(PutObjBackToItsLayerAfterVFXIsOver(cardSlot.gameObject, vfx));
    }

    /// <summary>
    /// Gives the slot its own canvas on the UIParticles sorting layer, plus a raycaster so the slot
    /// still gets pointer events while its canvas overrides sorting.
    /// </summary>
    private void MoveObjectToUIParticlesLayer(GameObject obj)
    {
      obj.GetOrAddComponent<GraphicRaycaster>();
      Canvas canvas = obj.GetOrAddComponent<Canvas>();
      canvas.overrideSorting = true;
      canvas.sortingLayerName = "UIParticles";
      canvas.sortingOrder = 1;
    }

    /// <summary>
    /// Checks once per frame. The added raycaster and canvas are removed once the effect is
    /// destroyed or inactive, or as soon as a new press or drag begins.
    /// </summary>
    private IEnumerator PutObjBackToItsLayerAfterVFXIsOver(GameObject obj, GameObject vfx)
    {
      bool vfxComplete = false;

      while (!vfxComplete)
      {
        yield return null;

        if (vfx == null || !vfx.GetActive() || isCardBeingDragged ||
            isCardBeingPressed)
        {
          vfxComplete = true;
          Destroy(obj.GetComponent<GraphicRaycaster>());
          Destroy(obj.GetComponent<Canvas>());
        }
      }
    }

    public void OnDrag(PointerEventData eventData)
    {
      if (eventData.pointerId != activePointerId)
      {
        return;
      }

      DragInternal(eventData);
    }

    private void DragInternal(PointerEventData eventData)
    {
      if (isCardBeingDragged && cachedPrefabCardUI != null)
      {
        dragTime = Time.time;
        Vector3 screenPos = Vector3.zero;
        // Converts the pointer's screen position to a world point at the canvas plane distance.
        screenPos = DeckBuilderUI.instance.GetCamera().ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, DeckBuilderUI.instance.canvas.planeDistance));
        cachedPrefabCardUI.transform.position = screenPos;

        Vector3 pos = cachedPrefabCardUI.transform.localPosition;
        // If something floats weird, check this offset thing.
        pos.z = -30;
        cachedPrefabCardUI.transform.localPosition = pos;

        // Example: a 10-pixel horizontal move gives a tilt of 10 × 0.2 = 2 degrees.
        velocityRot = eventData.delta.x * rotationAmount;
      }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
      // Only an active drag from the same pointer ends here.
      if (!isCardBeingDragged)
      {
        return;
      }

      if (eventData.pointerId != activePointerId)
      {
        return;
      }

      EndDragInternal();
    }

    private void EndDragInternal()
    {
      // The flag is cleared before OnEndDrag, so subclasses see the drag as ended. activeCardUI is
      // passed to OnCardEndDrag before it is cleared.
      isCardBeingDragged = false;
      Reset(activeCardUI.frontFace);
      OnEndDrag();

      cachedPrefabCardUI.transform.localRotation = Quaternion.identity;
      Destroy(cachedPrefabCardUI.gameObject);
      cachedPrefabCardUI = null;

      activeCardUI = null;
      activePointerId = -1;
      activeDragHandler = null;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      if (!isCardBeingDragged)
      {
        return;
      }

      // Enter only counts during a drag, and the flag makes exit callbacks follow only an enter
      // recorded that way.
      pointerEnteredFlag = true;
      OnPointerEnterInternal();
    }

    protected virtual void OnPointerEnterInternal()
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      if (pointerEnteredFlag)
      {
        OnPointerExitInternal();
      }

      pointerEnteredFlag = false;
    }

    protected virtual void OnPointerExitInternal()
    {
    }

    protected virtual void OnPointerClick()
    {
      float scale = activeCardUI.transform.localScale.x;
      // The last argument is true only when this handler is a PlayerDeckCardDragHandler.
      DeckBuilderUI.instance.ExamineCard(activeCardUI, scale, this is PlayerDeckCardDragHandler);
    }

    private void OnPointerDown()
    {
    }

    private void OnPointerUp()
    {
    }

    private void OnBeginDrag()
    {
      UpdateOriginalCardAfterBeginDrag();
      OnCardBeginDrag(this, activeCardUI);
    }

    private void OnEndDrag()
    {
      UpdateOriginalCardAfterEndDrag();
      OnCardEndDrag(this, activeCardUI);
    }

    public abstract void UpdateOriginalCardAfterBeginDrag();
    public abstract void UpdateOriginalCardAfterEndDrag();

    /// <summary>
    /// When focus is lost, the owning handler ends its interaction: a drag is cancelled, a press
    /// finishes without a click through a null event, and otherwise the card is reset. The
    /// animation time is then set to its end value.
    /// </summary>
    public void OnApplicationFocus(bool focused)
    {
      if (focused)
      {
        return;
      }

      if (activeDragHandler == this)
      {
        if (isCardBeingDragged)
        {
          CancelDrag();
        }
        else if (isCardBeingPressed)
        {
          PointerUpInternal(null);
        }
        else
        {
          Reset();
        }
        this.currentAnimTime = 1.0f;
      }
    }
  }
}
