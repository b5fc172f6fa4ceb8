namespace PrivoTro.DragonFire
{
public class CardPackShopManager
{
    // Real currency value - when to update next
    public uint realCurrenctUpdateTime = 0;

    /// <summary>
    /// realCurrenctUpdateTime is an online time. This converts it to seconds remaining.
    /// </summary>
    public uint GetSecondsUntilUSDCurrencyUpdate()
    {
        return TimeUtil.RemainingSecondsToOnlineTime(realCurrenctUpdateTime);
    }
}
}
