namespace PrivoTro.DragonFire
{
	/// <summary>
	/// Shows another player's hero, as the meta player set on it describes it.
	/// </summary>
	public class AsyncPVPHero : BaseViewHero
	{
		/// <summary>
		/// Rebuilds the hero from the current meta player, for one set after the hero started.
		/// </summary>
		public void UpdateHero()
		{
			GetComponent<HeroGearHandler>().Reset();
			CharacterAnimationHandler animHandler = GetComponent<CharacterAnimationHandler>();
			animHandler.SetSkinColor();
			animHandler.RequestAnimationRestart(true);
		}
	}
}
