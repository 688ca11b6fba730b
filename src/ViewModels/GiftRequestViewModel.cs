/*
 * Lists the gift requests fetched from the IDataStore<GiftRequestView> registered with
 * DependencyService, and drives the empty-state message through the base ShowNoElements.
 * LoadGiftsRequestCommand clears Items, awaits the store, adds every result and then reports the
 * count. IsBusy keeps loads from overlapping and is reset in finally. An exception is swallowed
 * with the list left as far as it got.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telvitra.Models;
using Telvitra.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Telvitra.Views;

namespace Telvitra.ViewModels
{
    public class GiftRequestViewModel : BaseViewModel
    {
        public IDataStore<GiftRequestView> DataStore => DependencyService.Get<IDataStore<GiftRequestView>>();

        public ObservableCollection<GiftRequestView> Items { get; set; }
        public Command LoadGiftsRequestCommand { get; set; }

        public GiftRequestViewModel()
        {
            Title = "Richieste Regalo";
            // Empty-state text for this list; ShowNoElements below receives the item count after
            // each successful load.
            NoItemsAvailableString = "Nessuna richiesta regalo effettuata";
            
            Items = new ObservableCollection<GiftRequestView>();
            LoadGiftsRequestCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        private async Task ExecuteLoadItemsCommand()
        {
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                Items.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var item in items)
                {
                    Items.Add(item);
                }
                // Reached only when the fetch succeeds; after an exception the empty-state display
                // is not updated by this load.
                ShowNoElements(Items.Count);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
