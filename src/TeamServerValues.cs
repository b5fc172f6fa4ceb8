namespace PrivoTro.DragonFire {
  /// <summary>
  /// Team rules the service applies to donations.
  /// </summary>
  public class TeamServerValues {
    /// <summary>
    /// Copies a member may receive for one request, by card rarity (common, rare, epic,
    /// legendary); legendary cards can't be requested.
    /// </summary>
    private int[] donationAmountByRarity = { 10, 4, 1, 0 };

    public TeamServerValues() { }

    public int GetDonationAmountByRarity(int rarity) {
      if (rarity < 0 || rarity >= donationAmountByRarity.Length) {
        return 0;
      }
      return donationAmountByRarity[rarity];
    }
  }
}
