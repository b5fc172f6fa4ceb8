/*
 * Finds the unit with the given card id on the team mapped from the chosen side. It then forces
 * that unit's state and facing direction, passing true to both setters. If no unit is found,
 * nothing happens.
 */
namespace PrivoTro.DragonFire
{
	    /// <summary>
    /// Overrides the state for one of the characters and locks that into place.
    /// </summary>


	public class TAOverrideCharacterState : TABehaviour<TutorialOverrideCharacterStateDef>
	{
	}

	[System.Serializable]
	public class TutorialOverrideCharacterStateDef : TutorialDef
	{
		public Side playerSide;
		public int cardId;
		public Unit.State unitState;
		public Direction direction = Direction.Down;


		    protected override void ActivateInstantly()
		    {
		        Unit unit = SingletonMonoBehaviour<BattleField>.Instance.handler.Logic.FindUnit(cardId, GetTeamForSide(playerSide));
		        if (unit != null)
		        {
		            unit.SetState(unitState, true);
		            unit.SetDirection(direction, true);
		        }
		    }

		    /// <summary>
		    /// Friendly maps to team value 0 and every other side to 1, cast to Team.
		    /// </summary>
		    private Team GetTeamForSide(Side side)
		    {
		        int teamVal;
		        switch (side)
		        {
		            case Side.Friendly: teamVal = 0; break;
		            default: teamVal = 1; break;
		        }

		        return (Team)teamVal;
		    }
	}
}
