/*
 * Binds the character focus-in tutorial definition to the generic tutorial behaviour.
 */
using PrivoTro.DragonFire;
using UnityEngine;

namespace PrivoTro.DragonFire {
  public class TACharacterFocusIn : TABehaviour<TutorialCharacterFocusInDef> {
  }
}
