/*
 * Locates a tutorial target and converts its position to viewport coordinates for overlays. A
 * target can be a UI element, a scene or map object, a card, a unit, a tech tree slot, an outfit
 * item or a registered reference. GetObject and GetViewportPosition resolve the target through
 * GetTargetElement and cache it in resolvedTransform; an optional container narrows the search to
 * its descendants. Canvas targets are measured against the root canvas corners and world objects
 * through the main camera, and a configured offset, scaled for aspect ratio, is then added.
 */
using UnityEngine;


namespace PrivoTro.DragonFire {
  [System.Serializable]
  public class OverlayElement {
    public Type type;
    public string name;
    public Type containerType;
    public string containerName;
    public Vector3 viewportOffset;

    /// <summary>
    /// Cached screen aspect ratio, read lazily through cameraAspectRatio.
    /// </summary>
    private static float _cameraAspectRatio;

    [System.NonSerialized]
    public Transform resolvedTransform;

    public Vector3 correctedViewportOffset {
      get {
        // dirty hack since I overlooked the result of aspect ratio
        var correctedOffset = viewportOffset;
        var designAspectRatio = 1.7777778f; // 16 / 9
        var deviceAspect = cameraAspectRatio;
        // Scales only the vertical offset by device aspect over 16:9. On a 4:3 screen the divisor
        // is 1.333 / 1.778 = 0.75, so a y offset of 0.2 becomes 0.15; on a 16:9 screen it is
        // unchanged.
        var correctionDevisor = deviceAspect / designAspectRatio;
        correctedOffset.y *= correctionDevisor;
        return correctedOffset;
      }
    }

    public enum Type {
      UIElementTagged,
      UIElement,
      MapObject,
      SceneObjectTagged,
      SceneObject,
      UICard,
      UITechTreeStickerSlot,
      TutorialId,
      OutfitItem,
      Unit
    }

    public OverlayElement(Type type, string name) {
      this.type = type;
      this.name = name;
    }


    public static float cameraAspectRatio {
      get {
        // The cache is refilled while it is at or below 1, which includes its starting value of 0;
        // a portrait screen, with a ratio under 1, is therefore recomputed on every read.
        if (_cameraAspectRatio <= 1f) {
          _cameraAspectRatio = Screen.width / (float)Screen.height;
        }
        return _cameraAspectRatio;
      }
    }

    /// <summary>
    /// Return the position in a normalized form, zero being origo, and 1 or -1 being a 
    /// distance of full screen in the direction where it's defined as the axel goes.
    /// </summary>
    /// <returns></returns>
    public Vector3 GetViewportPosition() {
      // The lookup result is cached; a target that was not found stays null and is looked up again
      // on the next call.
      if (resolvedTransform == null) {
        resolvedTransform = GetTargetElement();
      }

      var t = resolvedTransform;
      // An unresolved target yields (-1, -1, 0) plus the corrected offset.
      Vector3 stc = -Vector2.one; // something weird, so it's not going to affect anything
      
      if(t != null) {
        switch (type) {
          case Type.MapObject:
          case Type.SceneObjectTagged:
          case Type.SceneObject:
          case Type.Unit:
            stc = GetViewportPositionForWorlspaceObject(t);
            break;
          case Type.UIElementTagged:
          case Type.UIElement:
          case Type.UICard:
          case Type.UITechTreeStickerSlot:
          case Type.OutfitItem:
            stc = GetViewportPositionForCanvasObject(t);
            break;
          // TutorialId references can point at either UI or scene objects, so the transform type
          // decides which conversion applies.
          case Type.TutorialId:
            // just check what we have..
            if(t is RectTransform) {
              stc = GetViewportPositionForCanvasObject(t);
            } else {
              stc = GetViewportPositionForWorlspaceObject(t);
            }
            break;
        }
      }

      return stc + correctedViewportOffset;
    }

    /// -----------------------------------
    /// element type specific helpers ( >_< )

    /// Needs to have orthographic camera for this to work..
    private Vector3 GetViewportPositionForWorlspaceObject(Transform t) {
      if (t != null && Camera.main != null) {
        // Uses the main camera's viewport space, 0..1 across the screen with z as distance from
        // the camera; zero is returned when there is no main camera.
        return Camera.main.WorldToViewportPoint(t.position);
      } else {
        return Vector3.zero;
      }
    }

    public static Vector3 GetViewportPositionForCanvasObject(Transform t) {
      Vector3 sourceTargetViewportPos = Vector3.zero;
      RectTransform rt = t as RectTransform;

      if (rt == null) {
        Debug.LogError("Transform " + t.name + " was passed as a canvas object. Needs to be a rect transform");
        return sourceTargetViewportPos;
      }
      Vector3 centerPosition = GetRectCenter(rt);
      var c = rt.RootCanvas();
      if (c != null) {
        // assuming if user is using a world-space canvas, you know how to render it.. :M
        if (c.renderMode == RenderMode.WorldSpace && Camera.main != null) {
          // World-space canvases go through the main camera; otherwise the rect center is
          // expressed as a fraction of the root canvas' world corners.
          sourceTargetViewportPos = Camera.main.WorldToViewportPoint(centerPosition);
        } else {
          var rootRt = c.GetComponent<RectTransform>();
          var corners = new Vector3[4];
          rootRt.GetWorldCorners(corners);
          // Corners 0 and 2 are bottom-left and top-right, so with the canvas spanning x 0 to 1920
          // and the center at 480, w is 0.25.
          float w = (centerPosition.x - corners[0].x) / (corners[2].x - corners[0].x);
          float h = (centerPosition.y - corners[0].y) / (corners[2].y - corners[0].y);
          sourceTargetViewportPos = new Vector3(w, h, 0f);
        }
      }
      return sourceTargetViewportPos;
    }
    public static Vector3 GetRectCenter(RectTransform rt) {
      var corners = new Vector3[4];
      rt.GetWorldCorners(corners);
      return corners[0] + 0.5f * (corners[2] - corners[0]); // bottom-left + 0.5 * dist(bottom-left, upper-right)
    }

    /// -----------------------------------
    /// /Helpers


    private Transform GetTargetElement() {
      var container = GetTargetElement(containerType, containerName);
      var t = GetTargetElement(type, name, container);
      // The warning fires only when a container was named and not found but the target itself was,
      // since the search then ran without the container filter.
      if(containerName != null && containerName.Length > 0 && container == null && t != null) {
        Debug.LogWarning("Could not find the defined container by name " + containerName + " of type " + containerType.ToString());
      }
      return t;
    }


    private Transform GetTargetElement(Type type, string name, Transform container = null) {
      // An empty or null name always finds nothing.
      if (name == null || name.Length < 1)
        return null;

      switch (type) {
        case (Type.MapObject): {
            if (Village.Instance != null) {
              foreach (var core in Village.Instance.coreBuildingsRegistered) {
                if (core != null && core.buildingNameKey == name && ContainerCondition(container, core.transform)) {
                  return core.transform;
                }
              }
            }
            break;
          }
        case (Type.UIElementTagged): {
            // Searches active objects tagged Tutorial by exact name, while SceneObjectTagged below
            // does the same without the container check.
            var objs = GameObject.FindGameObjectsWithTag("Tutorial");
            foreach (var obj in objs) {
              if (obj.name == name && ContainerCondition(container, obj.transform)) {
                return obj.transform;
              }
            }
            break;
          }
        case (Type.UIElement):
        case (Type.SceneObject): {
            GameObject obj = null;
            if (container != null) {
              // With a container, the name is searched among its descendants; otherwise
              // GameObject.Find searches the whole scene by name.
              var t = container.FindDeepChild(name);
              if(t != null) {
                obj = t.gameObject;
              }
            } else {
              obj = GameObject.Find(name);
            }
            if(obj != null && ContainerCondition(container, obj.transform)) {
              return obj.transform;
            }
            break;
          }
        case (Type.SceneObjectTagged): {
            var objs = GameObject.FindGameObjectsWithTag("Tutorial");
            foreach (var obj in objs) {
              if (obj.name == name) {
                return obj.transform;
              }
            }
            break;
          }
        case (Type.UICard): {
            var cardId = 0;
            // The name holds the card id; text that does not parse leaves cardId at 0.
            int.TryParse(name, out cardId);

            var cardsUi = GameObject.FindObjectsOfType<CardUI>();
            foreach (var c in cardsUi) {
              if (c.Card != null && c.Card.config.Id == cardId && ContainerCondition(container, c.transform)) {
                return c.transform;
              }
            }
            break;
          }
        case (Type.OutfitItem): {
            var query = name;
            var items = GameObject.FindObjectsOfType<OutfitItem>();
            foreach (var item in items) {
              if (item.config != null && (item.config.nameKey == query || item.config.ingameId == query) && ContainerCondition(container, item.transform)) {
                return item.transform;
              }
            }
            break;
          }
        case (Type.UITechTreeStickerSlot): {
            // The name is an x,y pair such as "3,2", matched against the sticker config
            // coordinates.
            var slotId = name.Split(',');
            var ss = GameObject.FindObjectsOfType<TechTreeSticker>();
            foreach (var s in ss) {
              if (s.config.x == int.Parse(slotId[0]) && s.config.y == int.Parse(slotId[1]) && ContainerCondition(container, s.transform)) {
                return s.transform;
              }
            }
            break;
          }
        case (Type.TutorialId): {
            if (TutorialReferenceStorage.storage.ContainsKey(name)) {
              GameObject obj = TutorialReferenceStorage.storage[name];
              if (obj != null && ContainerCondition(container, obj.transform)) {
                return obj.transform;
              }
            }
            break;
          }
        case (Type.Unit): {
            foreach (var pair in BattleField.Instance.handler.Logic.units) {
              // A unit matches by exact card id text or by a name containing the given text, so
              // the first match in enumeration order wins.
              if (pair.Value.card.config.Id.ToString() == name || pair.Value.name.Contains(name)) {
                if (ContainerCondition(container, pair.Value.transform)) {
                  return pair.Value.transform;
                }
              }
            }
            break;
          }
      }
      return null;
    }

    /// <summary>
    /// Mostly for debugging things..
    /// </summary>
    /// <returns>The a tutorial overlay element, or null if it cannot be found.</returns>
    public GameObject GetObject() {
      if (resolvedTransform == null) {
        resolvedTransform = GetTargetElement();
      }

      return resolvedTransform == null ? null : resolvedTransform.gameObject;
    }

    private bool ContainerCondition(Transform container, Transform child) {
      // A missing container or child means no container restriction.
      if(container == null || child == null) {
        return true;
      }

      var t = child;
      // Walks up from the child's parent, so the container counts only as a strict ancestor, not
      // as the child itself.
      while(t.parent != null) {
        t = t.parent;
        if(t == container) {
          return true;
        }
      }
      return false;
    }
  }

  [System.Serializable]
  public class PointyFingerElement : OverlayElement {
    public float duration;
    public float speed;

    public PointyFingerElement(OverlayElement.Type type, string name) : base(type, name){

    }
  }
}
