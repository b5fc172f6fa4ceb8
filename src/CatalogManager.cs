/*
 * Tracks the load state of each store category and asks the online store client to fetch
 * categories. A category moves from Uninited or Invalid to Loading when requested, then to Ready
 * or back to Invalid in the callback. Update re-requests every Invalid category on each call, so
 * failed loads keep retrying. After a successful daily or PvP shop load, the callback assigns
 * display sub-categories to the loaded products before broadcasting "StoreCategoryLoaded".
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

namespace PrivoTro.DragonFire
{
    public class CatalogManager
    {
        public class CategoryData
        {
            /// <summary>
            /// Holds Time.fixedTime truncated to whole seconds at the last successful load;
            /// IsLoaded treats zero as never loaded.
            /// </summary>
            public long updatedTimeStamp; // accessed from both main and loader thread
            public CategoryState state;

            public CategoryData()
            {
            }

            public bool IsReady()
            {
                return state == CategoryState.Ready;
            }
        }


        public enum CategoryState
        {
            Uninited,
            Loading,
            Invalid,
            Ready
        }


        
        /// <summary>
        /// Indexed by the integer value of each category, sized one larger than the number of
        /// category members.
        /// </summary>
        private CategoryData[] categories;





        public CatalogManager()
        {
	    categories = new CategoryData[Enum.GetValues(typeof(StoreConstants.Category)).Length + 1];
	    for (int i = 0; i < categories.Length; i++)
	        categories[i] = new CategoryData();
        }


        public CategoryData GetCategory(StoreConstants.Category category)
        {
            return categories[(int)category];
        }

        public bool IsLoaded(StoreConstants.Category category)
        {
            return categories[(int)category].updatedTimeStamp != 0;
        }

        public void LoadCategory(StoreConstants.Category category)
        {
            // Skipping categories already in Loading keeps a category from having two requests in
            // flight at once.
            if (categories[(int)category].state != CategoryState.Loading) 
            {
                OnDemandSingletonMonoBehaviour<Online>.Instance.rdvStoreClient.RequestCategory(new RDVStore.OnCategoryDelegate(this.OnCategoryDelegate), category);
                // The state is set after the request is issued, so a callback that runs
                // synchronously would have its Ready or Invalid overwritten by Loading.
                categories[(int)category].state = CategoryState.Loading;
            }
        }

        private void LoadAllCategoriesInState(CategoryState state)
        {
            // Only real enum members are visited, so the extra array slot is never loaded here.
            foreach ( StoreConstants.Category category in Enum.GetValues(typeof(StoreConstants.Category)) )
            {
                if (categories[(int)category].state == state)
                    LoadCategory(category);
            }
        }

        /// <summary>
        /// On failure the category becomes Invalid, which Update picks up for a retry.
        /// </summary>
        private void OnCategoryDelegate( RDVService.Error error, StoreConstants.Category category )
        {
            if (error == RDVService.Error.NoError)
            {
                SetCategoryLoaded(category);
                if (category == StoreConstants.Category.DailyShop || category == StoreConstants.Category.PVPShop)
                {
                    var products = Store.Instance.products.GetProductsByCategory(category);
                    if (products.Count > 0)
                    {
                        // Counts only the products given a numbered slot, so the featured product
                        // takes no number.
                        int dailyIndex = 0;
                        foreach (var product in products)
                        {
                            // Example: PvP products with slots 0, 1, 2 in list order give
                            // Featured, DailyShopItem1, DailyShopItem1+1; in the main daily shop
                            // every product is numbered, whatever its slot.
                            if (product.slot == 0 && category == StoreConstants.Category.PVPShop)
                            {
                                // Id Generated for client from PVP Daily Shop slot 0 only, so it has to be done in postprocessing 
                                product.subCategory = StoreConstants.SubCategory.DailyShopFeaturedItem;
                            }
                            else
                            {
                                product.subCategory = StoreConstants.SubCategory.DailyShopItem1 + dailyIndex;
                                dailyIndex++;
                            }
                        }
                    }
                }
                // Listeners hear of the load only after the sub-categories are set.
                Messenger<StoreConstants.Category>.Broadcast("StoreCategoryLoaded", category);
            } else {
                categories[(int)category].state = CategoryState.Invalid;
            }

        }

        public void Update()
        {
	    LoadAllCategoriesInState( CategoryState.Invalid );
        }

        public void SetCategoryLoaded(StoreConstants.Category category)
        {
	    categories[(int)category].updatedTimeStamp = (long)Time.fixedTime;
	    categories[(int)category].state = CategoryState.Ready;
        }


        public void LoadAllCategories()
        {
            LoadAllCategoriesInState( CategoryState.Uninited );
        }

        /// <summary>
        /// Daily, PvP, card-pack and soft-currency categories depend on server control bits, with
        /// card packs and soft currency sharing one bit; every other category is always available.
        /// </summary>
        public static bool IsCategoryAvailable(StoreConstants.Category category)
        {
            if (category == StoreConstants.Category.DailyShop)
                return OnlineConfiguration.TestRDVControlBit(OnlineConfiguration.RDVControlBit.EnableDailyShop);
            if (category == StoreConstants.Category.PVPShop)
                return OnlineConfiguration.TestRDVControlBit(OnlineConfiguration.RDVControlBit.EnablePvPDailyShop);
            if (category == StoreConstants.Category.CardPacks ||
                category == StoreConstants.Category.SoftCurrency)
                return OnlineConfiguration.TestRDVControlBit(OnlineConfiguration.RDVControlBit.EnableCardPackShop);

            return true;
        }
    }
}
