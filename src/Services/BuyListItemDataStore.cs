/*
 * In-memory store for the items of one buy list. GetItemsAsync(long) reloads them from
 * UpdateDataThread's storage and turns each into a BuyListItem. When a list has no items, it adds
 * a single blank placeholder row, so that call never returns an empty list. The returned
 * enumerable is the store's own list, so each call replaces what earlier callers see.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Telvitra.Models;

namespace Telvitra.Services
{
    public class BuyListItemDataStore : IDataStore<BuyListItem>
    {
        readonly List<BuyListItem> ItemsList;

        /// <summary>
        /// Hint shown in FirstLine for items that have no description.
        /// </summary>
        public const string PlaceHolder = "Inserisci la descrizione qui";

        public BuyListItemDataStore()
        {
            ItemsList = new List<BuyListItem>();
        }

        public Task<BuyListItem> GetItemAsync(long id)
        {
            throw new NotImplementedException();
        }

        public void DeleteAll()
        {
            ItemsList.Clear();
        }

        public async Task<IEnumerable<BuyListItem>> GetItemsAsync(long id)
        {
            // Cleared first, so the items of a previously loaded list never mix with the new ones.
            ItemsList.Clear();
            var list = await UpdateDataThread.Instance.GetBuyListItem(id);
            Debug.WriteLine("GetItemsAsync: " + list.Count);

            foreach (DBBuyListItem item in list)
            {
                ItemsList.Add(new BuyListItem()
                {
                    ID = item.ID,
                    IDShop = item.IDShop,
                    Completed = item.Completed,
                    Title = item.Description,
                    FirstLine = (string.IsNullOrEmpty(item.Description) ? PlaceHolder : "")
                });
            }
            // The placeholder gets a fresh Guid as ID and the requested list ID as IDShop; for
            // example, list 7 with no items returns one row with IDShop 7, an empty Title and the
            // hint.
            if (ItemsList.Count == 0)
            {
                ItemsList.Add(new BuyListItem()
                {
                    ID = Guid.NewGuid().ToString(),
                    IDShop = id,
                    Title = "",
                    FirstLine = PlaceHolder,
                    Completed = false
                });
            }

            return await Task.FromResult(ItemsList);
        }

        /// <summary>
        /// This overload only empties the store and returns the empty list.
        /// </summary>
        public async Task<IEnumerable<BuyListItem>> GetItemsAsync(bool forceRefresh = false)
        {
            ItemsList.Clear();
            return await Task.FromResult(ItemsList);
        }

    }
}
