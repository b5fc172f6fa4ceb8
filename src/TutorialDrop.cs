/*
 * While enabled, this component sends card spawns to its own collider and hides the player area
 * visual once that visual exists. It shows a placeholder character that punch-scales and blinks
 * each time a dragged card returns to the hand. Any played card destroys the whole object, and
 * OnDisable then undoes the changes. SetPlaceholderCharacterGraphic has to run first, because the
 * re-enter handler and OnDisable use the material captured in CreatePlaceholderUnit.
 */
using DG.Tweening;
using UnityEngine;

namespace PrivoTro.DragonFire {
  public class TutorialDrop : MonoBehaviour {
    /// <summary>
    /// Both tweens are kept so that they can be killed before a new punch or blink starts, and when
    /// a card is played.
    /// </summary>
    private Tweener punchScaleTween;
    private Sequence blinkSequence;

    /// <summary>
    /// This is looked up again on each access through the BattleAreaBounds singleton, and it is
    /// null while no instance exists.
    /// </summary>
    private PlayerAreaVisual visual {
      get {
        return SingletonMonoBehaviour<BattleAreaBounds>.Instance != null
            ? SingletonMonoBehaviour<BattleAreaBounds>.Instance.playerArea
            : null;
      }
    }

    private GameObject characterPlaceholder;
    private Material placeholderCharacterMaterialInstance;
    /// <summary>
    /// This is a one-shot flag, so Update hides the player area only once, on the first frame the
    /// area is available.
    /// </summary>
    private bool setVisual = true;

    private void OnEnable() {
      // While the component is enabled, CardGestures targets the first collider under this object;
      // OnDisable sets it back to null.
      CardGestures.overrideSpawnTarget = GetComponentInChildren<Collider>();
      Messenger<int, Player>.AddListener("CardPlayed", OnCardPlayedHandler);
      Gestures<IngameCardDrag>.ReEnterHandCallbacks += OnCardReEnteredHandHandler;
    }

    private void OnDisable() {
      CardGestures.overrideSpawnTarget = null;
      if (visual != null) {
        // Shows the player area again after Update hid it.
        visual.gameObject.SetActive(true);
      }
      Messenger<int, Player>.RemoveListener("CardPlayed", OnCardPlayedHandler);
      Gestures<IngameCardDrag>.ReEnterHandCallbacks -= OnCardReEnteredHandHandler;
      placeholderCharacterMaterialInstance.color = originalColor;
    }

    public void SetPlaceholderCharacterGraphic(int unitId) {
      characterPlaceholder = CreatePlaceholderUnit(unitId);
      // With VFX disabled, the pool may return null, so parenting is skipped.
      if ((CheatSceneHandler.IsVFXDisabled() && characterPlaceholder == null)) {
        return;
      }
      characterPlaceholder.transform.SetParent(transform, false);
      // SetParent with false keeps the prefab's local values; the position is then snapped to this
      // object's world position.
      characterPlaceholder.transform.position = transform.position;
    }

    private GameObject CreatePlaceholderUnit(int cardId) {
      var card = CardConfigs.GetCardById(cardId);
      var path = card.CharacterConfig.Ingame;
      var drag = BattleField.Instance.prefabPool.Spawn("PlaceholderCharacter", Vector3.zero, Quaternion.identity);
      if ((CheatSceneHandler.IsVFXDisabled() && drag == null)) {
        return drag;
      }
      var characterSprite = drag.GetComponent<CharacterSprite>();
      characterSprite.PrepareForDrag(path, 256, 0.1f);
      // This material is shared by the blink sequence and by the color restore in OnDisable.
      placeholderCharacterMaterialInstance = characterSprite.draggingMaterial;
      // Save the state of the color before any changes
      originalColor = placeholderCharacterMaterialInstance.color;
      return drag;
    }

    /// <summary>
    /// The color stays black until CreatePlaceholderUnit stores the material's real starting color.
    /// </summary>
    private Color originalColor = Color.black;
    private Color blinkToColor = new Color(0.8f, 0.5f, 0.8f, 0.5f);
    private void OnCardReEnteredHandHandler(IngameCardDrag data) {
      // Killing both tweens and resetting the scale to one means repeated re-entries restart the
      // effect from rest rather than stacking.
      DOTween.Kill(punchScaleTween);
      DOTween.Kill(blinkSequence);

      transform.localScale = Vector3.one;
      // SetUpdate(true) makes the tween ignore Time.timeScale, so it still plays when the game is
      // paused.
      punchScaleTween = transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 1f, 10).SetUpdate(true);

      Debug.Log(originalColor);
      // There are two blinks, each 0.05s to blinkToColor and 0.15s back, for 0.4s in total.
      blinkSequence = DOTween.Sequence()
          .SetUpdate(true)
          .Append(
              placeholderCharacterMaterialInstance
                  .DOColor(blinkToColor, 0.05f)
          ).Append(
              placeholderCharacterMaterialInstance
                  .DOColor(originalColor, 0.15f)
          ).Append(
              placeholderCharacterMaterialInstance
                  .DOColor(blinkToColor, 0.05f)
          ).Append(
              placeholderCharacterMaterialInstance
                  .DOColor(originalColor, 0.15f)
          );
    }

    private void OnCardPlayedHandler(int cardId, Player player) {
      Debug.Log("OnCardPlayed");
      DOTween.Kill(punchScaleTween);
      // Any card from any player ends this step, and destroying the object triggers OnDisable's
      // cleanup.
      Destroy(gameObject);
    }

    private void Update() {
      // Polls each frame until the player area exists, then hides it once.
      if (( !setVisual || visual == null)) {
        return;
      }
      visual.gameObject.SetActive(false);
      setVisual = false;
    }
  }
}
