/*
 * Loads all shopping lists into the bound Items collection through a BuyListsDataStore that is
 * given the page instance. IsBusy guards the load, so a second request while one is running
 * returns at once. The collection is cleared before the fetch. Any exception is swallowed, leaving
 * the list empty or partly filled with no error shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Telvitra.Models;
using Telvitra.Services;
using Telvitra.Views;

namespace Telvitra.ViewModels
{
    public class BuyListViewModel : BaseViewModel
    {
        public ObservableCollection<Models.BuyListsView> Items { get; set; }
        public Command LoadBuyListsCommand { get; set; }

        public IDataStore<BuyListsView> DataStore;

        public BuyListViewModel(BuyListMainPage ListMainPage)
        {
            Title = "Liste della spesa";
            // The store is built for this view model with the page passed in, not resolved from
            // DependencyService as the stores in the other view models are.
            DataStore = new BuyListsDataStore(ListMainPage);

            Items = new ObservableCollection<BuyListsView>();
            LoadBuyListsCommand = new Command(async () => await ExecuteLoadBuyListsCommand());
        }

        private async Task ExecuteLoadBuyListsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Items.Clear();
                // The true argument is passed through unchanged; its meaning is decided by the
                // store.
                var items = await DataStore.GetItemsAsync(true);
                foreach(var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception) { }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
