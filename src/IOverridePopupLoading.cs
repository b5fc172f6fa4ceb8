namespace PrivoTro.DragonFire
{
	/// <summary>
	/// While MenuManager.currentPopupOverride holds one of these, only popups pushed with it as the
	/// context open.
	/// </summary>
	public interface IOverridePopupLoading
	{
	}
}
