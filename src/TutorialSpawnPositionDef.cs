/*
 * Instantiates a drop marker prefab at a computed position and can give it a placeholder character
 * graphic.
 */
using System;
using UnityEngine;

namespace PrivoTro.DragonFire
{
  public class TASpawnPosition: TABehaviour<TutorialSpawnPositionDef>
  {
  }

  [Serializable]
  public class TutorialSpawnPositionDef: TutorialDef
  {

    public TutorialDrop spawnPosition;
    public int placeholderCharacterId;

    [Header("Positioning options")] 
    public string positionTutorialId;

    public Vector3 positionFromHero;
    public Vector3 absolutePosition;

    protected override void ActivateInstantly()
    {
      var retVal =  GameObject.Instantiate(spawnPosition);
      retVal.transform.position = GetPosition();

      // An id of zero or below keeps the prefab's own graphic.
      if(placeholderCharacterId > 0)
        retVal.SetPlaceholderCharacterGraphic(placeholderCharacterId);
    }

    private Vector3 GetPosition()
    {
      // The position comes from the first source that applies: a stored tutorial reference, then
      // an offset from the local hero, then absolutePosition.
      if (positionTutorialId != null && positionTutorialId.Length > 0 &&
          TutorialReferenceStorage.storage.ContainsKey(positionTutorialId))
        return TutorialReferenceStorage.storage[positionTutorialId].transform.position;

      if (positionFromHero!=Vector3.zero)
      {
        // A hero at (2,0,5) with an offset of (1,0,-2) gives (3,0,3); a zero offset skips this
        // branch.
        var heroPos = BattleField.Instance.handler.Logic.LocalPlayer.Hero.transform.position;
        return heroPos + positionFromHero;
      }

      return absolutePosition;
    }
  }
}
