/*
 * Caches gifts as GiftView items built from UpdateDataThread.Gifts. The cache is filled at
 * construction, and a forced refresh rebuilds it from that in-memory collection without first
 * asking UpdateDataThread to update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Models;

namespace Telvitra.Services
{
    public class GiftDataStore : IDataStore<GiftView>
    {
        List<GiftView> Gifts;

        public GiftDataStore()
        {
            Gifts = new List<GiftView>();
            LoadGifts();
        }

        private void LoadGifts()
        {
            Gifts.Clear();
            foreach (var gift in UpdateDataThread.Instance.Gifts)
            {
                Gifts.Add(new GiftView(gift));
            }
        }

        public async Task<GiftView> GetItemAsync(long id)
        {
            // Returns null when no cached gift has that ID.
            return await Task.FromResult(Gifts.FirstOrDefault(s => s.Gift.ID == id));
        }

        public async Task<IEnumerable<GiftView>> GetItemsAsync(bool forceRefresh = false)
        {
            if (forceRefresh)
            {
                LoadGifts();
            }
            // Returns the cached list itself, which a later forced refresh clears and refills.
            return await Task.FromResult(Gifts);
        }
    }
}
