namespace PrivoTro.DragonFire.PowerSystem
{
	using FullSerializer;

	/// <summary>
	/// Filter out selected units that are on the same side as the caster or the team named by 'CastTeam' in the named value context.
	///
	/// Inputs: an unit selection where units are marked as friendly or unfriendly
	/// Outputs: an unit selection from which all units marked as friendly have been removed
	/// </summary>
	public class FilterEnemiesSelector : FilterBySideSelector
	{
		public FilterEnemiesSelector(fsData data) : base(data) {}

		/// <summary>
		/// Removes units on the caster's team, so only units of other teams remain.
		/// </summary>
		protected override bool ShouldFilterOut(Team casterTeam, Team unitTeam)
		{
			return casterTeam == unitTeam;
		}
	}
}
