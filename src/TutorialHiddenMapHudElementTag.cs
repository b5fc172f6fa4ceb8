using UnityEngine;

namespace PrivoTro.DragonFire {
  // This is just a simple tagging structure for identifying elements to hide from
  // the tutorial when the player finishes the kill all waves tutorial in first match.
  public class TutorialHiddenMapHudElementTag : MonoBehaviour {
  }
}
