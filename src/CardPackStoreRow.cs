/*
 * Builds one store row. It takes the store's products for a category, sorts them, and keeps or
 * drops the tutorial purchase. It then creates one tile per product from the template mapped to
 * that category and sets the localized row name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PrivoTro.DragonFire
{
    public class CardPackStoreRow : MonoBehaviour
    {
        public RectTransform itemsRoot;
        public DragonFireText rowName;

        public StoreProductMapping[] productMappings;

        [Serializable]
        public class StoreProductMapping
        {
            public StoreConstants.Category category;
            public CardPackStoreProduct productTemplate;
        }

        public StoreConstants.Category category;
        
        /// <summary>
        /// Shared by every row; it decides whether the tutorial purchase product is kept.
        /// </summary>
        public static bool tutorialMode;

        private List<CardPackStoreProduct> items = new List<CardPackStoreProduct>();

        public List<CardPackStoreProduct> GetCardsInRow()
        {
            return items;
        }

        public void Init(StoreConstants.Category category, string nameKey)
        {
            this.category = category;
            
            List<StoreProduct> products = Store.Instance.products.GetProductsByCategory(category);
            // Sorted by tier override and then by name for equal tiers, so tile order does not
            // depend on the order the store returns.
            products = products.OrderBy(x => x.productTierOverride)
                .ThenBy(x => x.name)
                .ToList();

            StoreProduct tutorialProduct = products.FirstOrDefault(x => x.name == StoreConstants.CardPackShopTutorialPurchase);
            
            if (tutorialProduct != null)
            {
                // The tutorial product is kept only in tutorial mode; otherwise it is removed from
                // the list.
                if (tutorialMode)
                {
                    products.Remove(products[1]);
                }
                else
                {
                    products.Remove(tutorialProduct);
                }
            }
            
            foreach (StoreProduct p in products)
            {
                // Only the tutorial product's tile gets the Tutorial tag.
                AddProduct(p, p == tutorialProduct);
            }
            
            rowName.Text = LocalizationManager.Instance.GetText(nameKey);
        }

        private void AddProduct(StoreProduct product, bool tagForTutorial)
        {
            // Each product category needs a mapping entry; without one, FirstOrDefault returns
            // null and reading its template throws.
            GameObject template = productMappings.FirstOrDefault(x => x.category == product.category).productTemplate.gameObject;
            GameObject createdObj = Instantiate(template);
            createdObj.transform.SetParent(itemsRoot, false);
            if (tagForTutorial)
            {
                createdObj.tag = "Tutorial";
            }

            CardPackStoreProduct cardPackStoreProduct = createdObj.GetComponent<CardPackStoreProduct>();
            items.Add(cardPackStoreProduct);
            
            cardPackStoreProduct.Init(product);            
        }
    }
}
