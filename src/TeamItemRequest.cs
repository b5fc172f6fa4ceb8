namespace PrivoTro.DragonFire
{
	/// <summary>
	/// A member's open request for copies of an item (so far only cards) that other members can
	/// donate to.
	/// </summary>
	public class TeamItemRequest
	{
		public TeamMember target;
		public ItemId itemId;
		public int quantity;
		public int received;

		/// <summary>
		/// Epoch time after which the request no longer takes donations.
		/// </summary>
		public uint validUntil;

		public static TeamItemRequest CreateCardRequest(TeamMember target, int cardId, int quantity, int received)
		{
			TeamItemRequest request = new TeamItemRequest();
			request.target = target;
			request.itemId = (ItemId)cardId;
			request.quantity = quantity;
			request.received = received;
			return request;
		}

		/// <summary>
		/// Open while it has time left and still lacks copies.
		/// </summary>
		public bool IsValid()
		{
			return received < quantity && validUntil > OnDemandSingletonMonoBehaviour<Online>.Instance.GetTime();
		}
	}
}
