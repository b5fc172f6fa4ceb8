/*
 * Replaces whatever the incoming selection held with both teams, PlayerA and PlayerB, ignoring
 * named values and the configuration.
 */
namespace PrivoTro.DragonFire.PowerSystem
{
	using FullSerializer;
	using System.Collections.Generic;

	public class AllTeamsSelector : Selector
	{
		public AllTeamsSelector(fsData config) : base (config) {}

		public override void Transform(Dictionary<string, object> namedValues, Selection input)
		{
			input.Clear(Selectable.Type.Team);
			input.Add(new Selectable(Team.PlayerA));
			input.Add(new Selectable(Team.PlayerB));
		}
	}
}
