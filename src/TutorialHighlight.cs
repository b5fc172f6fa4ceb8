/*
 * Places a tutorial callout, made of a localized note and an arrow, around a highlighted area.
 * SetContent sets the text, or hides the note and arrow when there is no text key, then stores the
 * element and lays it out. doLayout measures the note, the arrow and the viewport and puts both on
 * the side named by element.direction. The arrow is rotated by GetRotation, and both pieces are
 * then shifted by noteOffset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire {
  public class TutorialHighlight : MonoBehaviour {
    public GameObject note;
    public GameObject arrow;
    public GameObject circle;

    public DragonFireText textView;

    public enum HighlightDirection {
      Left,
      Right,
      Up,
      Down,
      Upright,
      Downright,
      Downleft,
      Upleft
    }

    private HighlightElement element;

    /// <summary>
    /// Maps a direction to the arrow's z rotation in degrees; for example, Up gives 80 and Down
    /// gives 260. Any value not listed gives 0.
    /// </summary>
    float GetRotation(HighlightDirection highlightDirection) {
      switch (highlightDirection) {
        case HighlightDirection.Down:
          return 260f;
        case HighlightDirection.Up:
          return 80f;
        case HighlightDirection.Downleft:
          return 205f;
        case HighlightDirection.Upright:
          return 5f;
        case HighlightDirection.Left:
          return 175f;
        case HighlightDirection.Upleft:
          return 100f;
        case HighlightDirection.Downright:
          return -40f;
        case HighlightDirection.Right:
          return -10f;
      }
      return 0f;
    }

    internal void SetContent(HighlightElement element) {
      // With an empty key, the note and arrow are hidden, but the element is still stored and laid
      // out.
      if ( string.IsNullOrEmpty(element.textKey)) {
        note.SetActive(false);
        arrow.SetActive(false);
      } else {
        SetText(element.textKey);
      }
      this.element = element;
      doLayout();
    }

    private void doLayout() {
      // Forces the canvases to update so that the rect sizes reflect the text that was just set.
      Canvas.ForceUpdateCanvases();
      RectTransform noteTransform = note.GetComponent<RectTransform>();

      // The effective size is the rect size times the local scale.
      float noteWidth = noteTransform.rect.width * noteTransform.localScale.x;
      float noteHeight = noteTransform.rect.height * noteTransform.localScale.y;

      // The viewport is this object's parent rect, scaled by the element's viewportSizeX and
      // viewportSizeY.
      RectTransform viewport = gameObject.GetComponent<RectTransform>().parent as RectTransform;
      float viewportWidth = element.viewportSizeX * (viewport.rect.width * viewport.localScale.x);
      float viewportHeight = element.viewportSizeY * (viewport.rect.height * viewport.localScale.y);

      RectTransform arrowTransform = arrow.GetComponent<RectTransform>();
      float arrowWidth = arrowTransform.rect.width * arrowTransform.localScale.x;

      // Half of the viewport size plus half of the note size puts the note's near edge flush with
      // the viewport edge. For example, a 400x300 viewport and a 200x100 note give hypothenuseX =
      // 0.5*(300+100) = 200 and hypothenuseY = 0.5*(400+200) = 300.
      float notePositionRadius = 0.5f * arrowWidth;
      float hypothenuseX = 0.5f * (viewportHeight + noteHeight);
      float hypothenuseY = 0.5f * (viewportWidth + noteWidth);
      float arrowhypothenuseY = 0.5f * (viewportWidth + arrowWidth);
      float arrowhypothenuseX1 = 0.5f * (viewportWidth - arrowWidth);
      float arrowhypothenuseX2 = 0.5f * (viewportHeight + arrowWidth);
      float arrowhypothenuseX3 = 0.5f * (viewportHeight - notePositionRadius);
      float noteOffsetX = 0.4f * (noteWidth + notePositionRadius);
      float noteOffsetY = 0.4f * (noteHeight + notePositionRadius);
      // Continuing the example with a 60-wide arrow, Down puts the note at (0,-200) and the arrow
      // at (-92,-144). These come from noteOffsetX = 0.4*(200+30) and -0.8*0.5*(300+60), with the
      // arrow rotated 260.
      switch (element.direction) {
        case HighlightDirection.Down:
          noteTransform.localPosition = new Vector3(0, -hypothenuseX, 0);
          noteTransform.localEulerAngles = new Vector3(0, 0, -5);
          arrow.transform.localPosition = new Vector3(-noteOffsetX, -0.8f * arrowhypothenuseX2, 0);
          arrow.transform.localEulerAngles = new Vector3(0, 0, GetRotation(HighlightDirection.Down));
          break;
        case HighlightDirection.Up:
          noteTransform.localPosition = new Vector3(0, hypothenuseX, 0);
          noteTransform.localEulerAngles = new Vector3(0, 0, 5);
          arrow.transform.localPosition = new Vector3(noteOffsetX, 0.8f * arrowhypothenuseX2, 0);
          arrow.transform.localEulerAngles = new Vector3(0, 0, GetRotation(HighlightDirection.Up));
          break;
        case HighlightDirection.Upright:
          // Diagonal cases scale both axes by 0.8, which pulls the note in toward the corner
          // instead of the full edge distance.
          noteTransform.localPosition = new Vector3(0.8f * hypothenuseY, 0.8f * hypothenuseX, 0f);
          noteTransform.localEulerAngles = new Vector3(0, 0, -5);
          arrow.transform.localPosition = new Vector3(0.8f * arrowhypothenuseY, 0.8f * arrowhypothenuseX3, 0);
          arrow.transform.localEulerAngles = new Vector3(0, 0, GetRotation(HighlightDirection.Upright));
          break;
        case HighlightDirection.Downleft:
          noteTransform.localPosition = new Vector3(-0.8f * hypothenuseY, -0.8f * hypothenuseX, 0f);
          noteTransform.localEulerAngles = new Vector3(0, 0, -5);
          arrow.transform.localPosition = new Vector3(-0.8f * arrowhypothenuseY, -0.8f * arrowhypothenuseX3, 0);
          arrow.transform.localEulerAngles = new Vector3(0, 0, GetRotation(HighlightDirection.Downleft));
          break;
        case HighlightDirection.Left:
          noteTransform.localPosition = new Vector3(-hypothenuseY, 0f, 0f);
          noteTransform.localEulerAngles = new Vector3(0, 0, -5);
          arrow.transform.localPosition = new Vector3(-0.8f * arrowhypothenuseY, noteOffsetY, 0f);
          arrow.transform.localEulerAngles = new Vector3(0, 0, GetRotation(HighlightDirection.Left));
          break;
        case HighlightDirection.Upleft:
          noteTransform.localPosition = new Vector3(-0.8f * hypothenuseY, 0.8f * hypothenuseX, 0);
          noteTransform.localEulerAngles = new Vector3(0, 0, 5);
          arrow.transform.localPosition = new Vector3(-0.8f * arrowhypothenuseX1, 0.8f * arrowhypothenuseX2, 0);
          arrow.transform.localEulerAngles = new Vector3(0, 0, GetRotation(HighlightDirection.Upleft));
          break;
        case HighlightDirection.Downright:
          noteTransform.localPosition = new Vector3(0.8f * hypothenuseY, -0.8f * hypothenuseX, 0f);
          noteTransform.localEulerAngles = new Vector3(0, 0, 5);
          arrow.transform.localPosition = new Vector3(0.8f * arrowhypothenuseX1, -0.8f * arrowhypothenuseX2, 0f);
          arrow.transform.localEulerAngles = new Vector3(0, 0, GetRotation(HighlightDirection.Downright));
          break;
        case HighlightDirection.Right:
          noteTransform.localPosition = new Vector3(hypothenuseY, 0f, 0);
          noteTransform.localEulerAngles = new Vector3(0, 0, 5);
          arrow.transform.localPosition = new Vector3(0.8f * arrowhypothenuseY, -noteOffsetY, 0f);
          arrow.transform.localEulerAngles = new Vector3(0, 0, GetRotation(HighlightDirection.Right));
          break;
      }
      // The same offset goes on both the note and the arrow, so they move together.
      noteTransform.localPosition += element.noteOffset;
      arrow.transform.localPosition += element.noteOffset;
    }

    internal void SetText(string textKey) {
      // A key with no localized text shows "Missing: " followed by the key.
      var text = LocalizationManager.Instance.HasText(textKey)
              ? LocalizationManager.Instance.GetText(textKey, false)
              : ( "Missing: " + textKey );
      textView.Text = text;
    }
  }
}
