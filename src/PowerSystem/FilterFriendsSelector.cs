using FullSerializer;

namespace PrivoTro.DragonFire.PowerSystem
{
	/// <summary>
	/// Created filter friends selector.
	/// </summary>
	public class FilterFriendsSelector : FilterBySideSelector
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PrivoTro.DragonFire.PowerSystem.FilterFriendsSelector"/> class.
		/// </summary>
		/// <param name="data">Data.</param>
		public FilterFriendsSelector(fsData data) : base(data)
		{

		}

		/// <summary>
		/// Units on any team other than the caster's are dropped, so only the caster's own side
		/// remains.
		/// </summary>
		protected override bool ShouldFilterOut(Team casterTeam, Team unitTeam)
		{
			return (casterTeam != unitTeam);
		}


	}

}
