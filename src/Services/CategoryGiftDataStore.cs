/*
 * Caches gift categories as GiftCategoryView items read from UpdateDataThread.GiftCategories. The
 * cache is filled at construction and rebuilt only on a forced refresh, after awaiting
 * UpdateCurrentGifts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Models;

namespace Telvitra.Services
{
    public class CategoryGiftDataStore : IDataStore<GiftCategoryView>
    {
        List<GiftCategoryView> CategoryGifts;

        /// <summary>
        /// Passed to UpdateCurrentGifts and flipped after every forced refresh, so successive
        /// refreshes pass true, false, true and so on.
        /// </summary>
        bool loadRemote = true;
        public CategoryGiftDataStore()
        {
            CategoryGifts = new List<GiftCategoryView>();
            LoadCategoryGifts();
        }

        private void LoadCategoryGifts()
        {
            CategoryGifts.Clear();
            foreach (var category in UpdateDataThread.Instance.GiftCategories)
            {
                CategoryGifts.Add(new GiftCategoryView(category));
            }
        }

        public async Task<GiftCategoryView> GetItemAsync(long id)
        {
            // Returns null when no cached category has that ID.
            return await Task.FromResult(CategoryGifts.FirstOrDefault(s => s.GiftCategory.ID == id));
        }

        public async Task<IEnumerable<GiftCategoryView>> GetItemsAsync(bool forceRefresh = false)
        {
            // Without forceRefresh, the list from the last load is returned unchanged.
            if (forceRefresh)
            {
                await UpdateDataThread.Instance.UpdateCurrentGifts(loadRemote);
                loadRemote = !loadRemote;
                LoadCategoryGifts();
            }
            return await Task.FromResult(CategoryGifts);
        }
    }
}
