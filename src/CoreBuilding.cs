namespace PrivoTro.DragonFire
{
	/// <summary>
	/// One of the village's feature buildings; it registers with the village, which shows it locked
	/// or unlocked.
	/// </summary>
	public class CoreBuilding : Building
	{
		void Start()
		{
			SingletonMonoBehaviour<Village>.Instance.RegisterCoreBuilding(this);
		}
	}
}
