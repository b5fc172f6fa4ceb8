using UnityEngine;

namespace PrivoTro.DragonFire
{
	/// <summary>
	/// The way back into async PvP for a player who has been there: the player's and the leagues'
	/// status are read from the server again, then the async PvP screen opens.
	/// </summary>
	public class AsyncPVPConnect : MonoBehaviour
	{
		private OnlinePvPManager pvpManager = new OnlinePvPManager();
		private bool connected = false;

		private void Start()
		{
			pvpManager.InitPvP(error => connected = true);
		}

		private void Update()
		{
			pvpManager.Update();
			if (connected && !MenuManager.IsDoingTransition(false))
			{
				connected = false;
				LevelLoader.LoadAsyncPVPScene();
			}
		}
	}
}
