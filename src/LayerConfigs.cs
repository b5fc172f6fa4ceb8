namespace PrivoTro.DragonFire
{
	/*! @ingroup DF
 *  @{ */
public static class LayerConfigs 
{
    /// <summary>
    /// Unity layer indices (0 to 31); they must match the project's layer settings.
    /// </summary>
    public const int Default = 0;
    public const int UI = 5;
    public const int CastableArea = 8;
    public const int DynamicBattleBounds = 9;
    public const int StaticBattleBounds = 10;
    /// <summary>
    /// HandDeck is 13 even though it is listed before Units at 11; layers 12 and 15 to 17 are not
    /// used here.
    /// </summary>
    public const int HandDeck = 13;
    public const int Units = 11;
    public const int UnitsRunningToBoss = 14;

    // Layer 18 is used when units are outside of battle bounds and 
    // is ignoring all collisions
    public const int EnteringBattleBounds = 18;

    // We mark our UI layers as final as we reserved the rest of the space for UI render order
    public const int UILayer0 = 26;
    /// <summary>
    /// UI layers 26 to 31 are kept for UI render order, so no other layer should be added here.
    /// </summary>
    public const int UILayer1 = 27;
    public const int UILayer2 = 28;
    public const int UILayer3 = 29;
    public const int UILayer4 = 30;
    public const int UILayer5 = 31;
    public const int LastUILayer = UILayer5;

    /// <summary>
    /// Masks turn layer indices into bits for Unity physics queries, for example 1 &lt;&lt; 8 =
    /// 256.
    /// </summary>
    public const int CastableAreaMask = 1 << CastableArea;
    public const int HandDeckMask = 1 << HandDeck;
	/// <summary>
	/// 1 &lt;&lt; 9 | 1 &lt;&lt; 10 = 512 + 256 * 4 = 1536.
	/// </summary>
	public const int BattleBoundsMask = (1 << DynamicBattleBounds) | (1 << StaticBattleBounds);
	/// <summary>
	/// 1 &lt;&lt; 11 | 1 &lt;&lt; 14 = 2048 + 16384 = 18432; units on layer 18, outside battle
	/// bounds, are not included.
	/// </summary>
	public const int AllUnitsMask = (1 << Units) | (1 << UnitsRunningToBoss);
}	
/*! @} */
}
