/*
 * Shows the transaction list in pages. ExecuteLoadItemsCommand fetches all transactions into the
 * Transactions cache and displays the first MaxReadElements, and
 * ExecuteLoadMoreTransactionsCommand appends the next slice when the view asks for more.
 * currentTransactionIndex records how many cached rows are displayed, and the private IsUpdating
 * flag keeps a reload and an append from interleaving. The title shows the total, or the number of
 * new transactions since the previous load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Telvitra.Models;
using Telvitra.Services;
using Telvitra.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using System.Collections.Specialized;

namespace Telvitra.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        /// <summary>
        /// The guard for both commands here; the base IsBusy is only reset in the load's finally.
        /// </summary>
        private bool IsUpdating = false;

        public IDataStore<TransactionView> DataStore => DependencyService.Get<IDataStore<TransactionView>>();
        public Command LoadItemsCommand { get; set; }
        public Command LoadMoreTransactions { get; set; }

        public List<TransactionView> Transactions { get; set; } = new List<TransactionView>();
        
        public ObservableRangeCollection<TransactionView> TransactionsToDisplay
        {
            get => transactionsToDisplay;
            set => SetProperty(ref transactionsToDisplay, value);
        }

        private int currentTransactionIndex = 0;
        /// <summary>
        /// Page size for both the first display and each appended slice.
        /// </summary>
        private int MaxReadElements = 20;

        /// <summary>
        /// Backing field of TransactionsToDisplay; assigning it directly bypasses the SetProperty
        /// change notification.
        /// </summary>
        public ObservableRangeCollection<TransactionView> transactionsToDisplay = new ObservableRangeCollection<TransactionView>();

        public ItemsViewModel()
        {
            Title = "Operazioni";
            NoItemsAvailableString = "Nessuna transazione eseguita";
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
            LoadMoreTransactions = new Command(ExecuteLoadMoreTransactionsCommand);
        }

        /// <summary>
        /// Appends the next slice from the cached Transactions,
        /// e.g. with index 20 and 45 cached it adds rows 20 to 39.
        /// </summary>
        private void ExecuteLoadMoreTransactionsCommand()
        {
            if (IsUpdating == true)
                return;

            IsUpdating = true;
            var nextSlice = Transactions.Skip(currentTransactionIndex).Take(MaxReadElements).ToList();
            // AddRange raises one collection-changed notification for the whole slice; at the end
            // of the cache the slice is empty and the index stays where it is.
            TransactionsToDisplay.AddRange(nextSlice, NotifyCollectionChangedAction.Add);
            currentTransactionIndex += nextSlice.Count;

            IsUpdating = false;
        }

        async Task ExecuteLoadItemsCommand()
        {
            if (IsUpdating == true)
                return;

            IsUpdating = true;
            try
            {
                Title = "Caricamento...";
                // Count before the reload, used below to work out how many transactions are new.
                int prev = Transactions.Count;
                // Judged by the displayed list being empty, so the first load shows a total
                // instead of a new-items count.
                bool IsFirstLoading = transactionsToDisplay.Count == 0;

                Transactions.Clear();
                TransactionsToDisplay.Clear();

                Transactions.AddRange(await DataStore.GetItemsAsync(true));
                TransactionsToDisplay.AddRange(Transactions.Take(MaxReadElements), NotifyCollectionChangedAction.Add);
                // Equals the smaller of MaxReadElements and the cached count, so the next append
                // starts right after the rows shown.
                currentTransactionIndex = transactionsToDisplay.Count;

                // Example: 45 cached before and 48 now, on a later load, gives Nuove Operazioni:
                // 3. A zero or negative difference, or the first load, shows the total, such as 48
                // Operazioni.
                int difference = Transactions.Count - prev;
                if(difference > 0 && !IsFirstLoading)
                {
                    Title = string.Format("Nuove Operazioni: {0}", difference);
                }
                else
                {
                    Title = string.Format("{0} Operazioni", Transactions.Count());
                }
            }
            catch (Exception )
            {
                // The lists cleared above stay empty after a failed fetch.
                Title = "Errore di caricamento";
            }
            finally
            {
                IsBusy = false;
                IsUpdating = false;
            }
        }
    }
}
