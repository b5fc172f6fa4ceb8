/*
 * Holds product prices in insertion order; GetPrice throws for an index outside 0 to GetSize()-1.
 */
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
public class PriceList
{
    private List<StoreProduct.ProductPrice> prices = new List<StoreProduct.ProductPrice>();

    public PriceList()
    {
    }

    public void Reset()
    {
        prices.Clear();
    }

    public void Add( StoreProduct.ProductPrice value )
    {
        prices.Add(value);
    }

    public int GetSize()
    {
        return prices.Count;
    }

    public StoreProduct.ProductPrice GetPrice( int index )
    {
        return prices[index];
    }
}
}
