/*
 * Caches transactions as TransactionView items read from UpdateDataThread.Transactions. A forced
 * refresh first awaits UpdateTransactions and then rebuilds the cache from the updated collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvitra.ClientWebSocket;
using Telvitra.Models;

namespace Telvitra.Services
{
    public class MockDataStore : IDataStore<TransactionView>
    {
        List<TransactionView> transactions;

        public MockDataStore()
        {
            transactions = new List<TransactionView>();
            LoadTransactions();
        }

        private void LoadTransactions()
        {
            transactions.Clear();
            foreach (var transaction in UpdateDataThread.Instance.Transactions)
            {
                transactions.Add(new TransactionView(transaction));
            }
        }

        public async Task<TransactionView> GetItemAsync(long id)
        {
            // Returns null when no cached transaction has that ID.
            return await Task.FromResult(transactions.FirstOrDefault(s => s.Transaction.ID == id));
        }

        public async Task<IEnumerable<TransactionView>> GetItemsAsync(bool forceRefresh = false)
        {
            if (forceRefresh)
            {
                await UpdateDataThread.Instance.UpdateTransactions();
                LoadTransactions();
            }
            // Returns the cached list itself, so a later forced refresh changes what earlier
            // callers hold.
            return await Task.FromResult(transactions);
        }

    }
}
