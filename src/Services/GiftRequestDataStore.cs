/*
 * Caches gift requests as GiftRequestView items read from UpdateDataThread.GiftRequests. The cache
 * is filled at construction and rebuilt on a forced refresh, after UpdateGiftRequests has been
 * awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Models;

namespace Telvitra.Services
{
    public class GiftRequestDataStore : IDataStore<GiftRequestView>
    {
        List<GiftRequestView> Requests;

        /// <summary>
        /// Passed to UpdateGiftRequests and flipped after every forced refresh, so the calls
        /// alternate true, false, true.
        /// </summary>
        bool loadRemote = true;

        public GiftRequestDataStore()
        {
            Requests = new List<GiftRequestView>();
            LoadRequests();
        }

        public async Task<GiftRequestView> GetItemAsync(long id)
        {
            // Returns null when no cached request has that ID.
            return await Task.FromResult(Requests.FirstOrDefault(s => s.Request.ID == id));
        }

        public async Task<IEnumerable<GiftRequestView>> GetItemsAsync(bool forceRefresh = false)
        {
            if (forceRefresh)
            {
                await UpdateDataThread.Instance.UpdateGiftRequests(loadRemote);
                loadRemote = !loadRemote;
                LoadRequests();

            }
            return await Task.FromResult(Requests);
        }

        private void LoadRequests()
        {
            // Cleared before refilling, so requests dropped from UpdateDataThread also disappear
            // from the cache.
            Requests.Clear();
            foreach (var request in UpdateDataThread.Instance.GiftRequests)
            {
                Requests.Add(new GiftRequestView(request));
            }
        }
    }
}
