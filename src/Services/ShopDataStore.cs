/*
 * Caches shops as ShopView items read from UpdateDataThread.Shops. GetItemsAsync always awaits
 * UpdateCurrentShops(true) and rebuilds the cache, whatever forceRefresh says.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Models;

namespace Telvitra.Services
{
    public class ShopDataStore : IDataStore<ShopView>
    {
        List<ShopView> Shops;

        bool loadRemote = true;

        public ShopDataStore()
        {
            Shops = new List<ShopView>();
            LoadShops();

        }

        private void LoadShops()
        {
            Shops.Clear();
            foreach (var shop in UpdateDataThread.Instance.Shops)
            {
                Shops.Add(new ShopView(shop));
            }
        }

        public async Task<ShopView> GetItemAsync(long id)
        {
            // Returns null when no cached shop has that ID.
            return await Task.FromResult(Shops.FirstOrDefault(s => s.Shop.ID == id));
        }

        public async Task<IEnumerable<ShopView>> GetItemsAsync(bool forceRefresh = true)
        {
            await UpdateDataThread.Instance.UpdateCurrentShops(true);
            LoadShops();
            // The returned object is the Shops list itself, which ShopViewModel casts back to
            // List<ShopView>.
            return await Task.FromResult(Shops);
        }

    }
}
