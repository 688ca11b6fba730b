/*
 * Loads the buy lists from UpdateDataThread and wraps each one in a BuyListsView. Each view is
 * linked to the page given at construction, so tapping a list calls back into that page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Telvitra.Models;
using Telvitra.Views;

namespace Telvitra.Services
{
    public class BuyListsDataStore : IDataStore<BuyListsView>
    {
        readonly List<BuyListsView> ItemsList;

        readonly BuyListMainPage ListMainPage;

        public BuyListsDataStore(BuyListMainPage ListMainPage)
        {
            ItemsList = new List<BuyListsView>();
            this.ListMainPage = ListMainPage;
        }

        public Task<BuyListsView> GetItemAsync(long id)
        {
            throw new NotImplementedException();
        }

        public async Task<IEnumerable<BuyListsView>> GetItemsAsync(bool forceRefresh = false)
        {
            ItemsList.Clear();

            var list = await UpdateDataThread.Instance.GetBuyLists();
            
            // With zero or one list stored, it awaits UpdateTransactions and reads the lists
            // again; for example, a count of 1 triggers the reload but a count of 2 does not.
            if (list.Count <= 1)
            {
                await UpdateDataThread.Instance.UpdateTransactions();
                list = await UpdateDataThread.Instance.GetBuyLists();
            }

            foreach (DBBuyLists item in list)
            {
                ItemsList.Add(new BuyListsView()
                {
                    ID = item.ID,
                    Title = item.Name,
                    FirstLine = item.Description,
                    ListMainPage = ListMainPage
                });
            }
            // Returns the store's own list, which the next call clears and refills.
            return await Task.FromResult(ItemsList);

        }

    }
}
