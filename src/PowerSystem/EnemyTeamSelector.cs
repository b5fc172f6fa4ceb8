/*
 * Replaces the selection with the one team that opposes the CastTeam named value.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
	using FullSerializer;
	using System.Collections.Generic;

	public class EnemyTeamSelector : Selector
	{
		public EnemyTeamSelector(fsData config) : base (config) {}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			input.Clear(Selectable.Type.Team);
			int namedCastTeam = NamedValues.GetNamedValueValue<int>(namedValues, NamedValues.CastTeam, -1);
			// A missing CastTeam reads as the default -1, so this check turns its absence into an
			// ArgumentException, after the selection has already been cleared.
			if (namedCastTeam >= 0)
			{
				Team castTeam = (Team)namedCastTeam;
				Team opponentTeam = TeamUtil.Opponent(castTeam);
				input.Add(new Selectable(opponentTeam));
			}
			else
			{
				throw new System.ArgumentException(GetType().Name + " used without named value CastTeam being available");
			}
		}
	}
}
