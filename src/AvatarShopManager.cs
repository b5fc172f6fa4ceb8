/*
 * Finds the avatar-category store product that sells a given item, skipping pack items, so only a
 * single-item product is returned; null means no match.
 */
using System.Security.Cryptography;
using System.Collections.Generic;

namespace PrivoTro.DragonFire
{
    public class AvatarShopManager
    {

        public AvatarShopManager()
        {
        }

        public StoreProduct GetProductForItem(ItemId id)
        {
            List<StoreProduct> products = Store.Instance.products.GetProductsByCategory(StoreConstants.Category.Avatar);
            foreach (StoreProduct product in products)
            {
                // The first match in category list order wins.
                if (!product.IsPackItem() && product.ContainsItem(id))
                {
                    return product;
                }
            }
            return null;
        }
    }
}
