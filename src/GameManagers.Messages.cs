namespace PrivoTro.DragonFire
{
	public partial class GameManagers
	{
		/// <summary>
		/// The queues of tooltips and of in-game messages, set by whoever builds their canvases.
		/// </summary>
		public TooltipManager tooltipManager;

		public TooltipManager InGameMessageManager;
	}
}
