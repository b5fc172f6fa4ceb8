/*
 * Singleton that serves the local player's league and an opponent's league, both built from
 * generated users, plus a status flag that starts as UNINITIALIZED.
 */
namespace PrivoTro.DragonFire {
	public class AsyncPVPManager : Singleton<AsyncPVPManager> {
		/// <summary>
		/// Local league representing players score during season.
		/// Display to the player its players league ranking.
		/// </summary>
		private AsyncPVPLeague _playerLeague;

		public Status status = Status.UNINITIALIZED;

		public AsyncPVPPlayer player = AsyncPVPPlayer.CreateMockUser();
		public AsyncPVPPlayer opponent = AsyncPVPPlayer.CreateMockUser();

		public AsyncPVPLeague playerLeague {
			get {
				// Built on first read from ten generated players plus the local player, eleven in
				// all. Assigning null makes the next read build a new one.
				if (_playerLeague == null) {
					_playerLeague = AsyncPVPLeague.createMockLeague();
					_playerLeague.players.Add(player);
				}
				return _playerLeague;
			}
			set {
				_playerLeague = value;
			}

		}

		public AsyncPVPLeague opponentLeague = AsyncPVPLeague.createMockLeague();

		public bool checkBounties() {
			return true;
		}

		public enum Status {
			IN_LEAGUE,
			WAITING,
			OUT_OF_LEAGUE,
			UNINITIALIZED
		}
	}
}
