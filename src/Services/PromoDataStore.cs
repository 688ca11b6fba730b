/*
 * Caches promotions as PromotionView items read from UpdateDataThread.Promotions. A forced refresh
 * awaits UpdatePromotions and then rebuilds the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Models;

namespace Telvitra.Services
{
    public class PromoDataStore : IDataStore<PromotionView>
    {
        List<PromotionView> promotions;

        /// <summary>
        /// Passed to UpdatePromotions on every forced refresh; it starts true and nothing in this
        /// class changes it.
        /// </summary>
        bool loadRemote = true;

        public PromoDataStore()
        {
            promotions = new List<PromotionView>();
            LoadPromotions();
        }

        private void LoadPromotions()
        {
            promotions.Clear();
            foreach (var promotion in UpdateDataThread.Instance.Promotions)
            {
                promotions.Add(new PromotionView(promotion));
            }
        }

        public async Task<PromotionView> GetItemAsync(long id)
        {
            // Returns null when no cached promotion has that ID.
            return await Task.FromResult(promotions.FirstOrDefault(s => s.Promotion.ID == id));
        }

        public async Task<IEnumerable<PromotionView>> GetItemsAsync(bool forceRefresh = false)
        {
            if (forceRefresh)
            {
                await UpdateDataThread.Instance.UpdatePromotions(loadRemote);
                LoadPromotions();
            }
            return await Task.FromResult(promotions);
        }
    }
}
