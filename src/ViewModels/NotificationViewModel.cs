/*
 * Lists the notifications received, fetched from the IDataStore<NotificationView> registered with
 * DependencyService, and drives the empty-state message through the base ShowNoElements.
 * LoadNotificationsCommand clears Items, awaits the store, adds every result and reports the
 * count. IsBusy keeps loads from overlapping and is reset in finally. An exception is swallowed
 * with the list as far as it got.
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
    public class NotificationViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved on every access, so each load asks DependencyService again.
        /// </summary>
        public IDataStore<NotificationView> DataStore => DependencyService.Get<IDataStore<NotificationView>>();

        public ObservableCollection<NotificationView> Items { get; set; }
        public Command LoadNotificationsCommand { get; set; }

        public NotificationViewModel()
        {
            Title = "Notifiche Ricevute";
            // Empty-state text for this list; ShowNoElements below receives the item count after
            // each successful load.
            NoItemsAvailableString = "Nessuna notifica ricevuta";
            
            Items = new ObservableCollection<NotificationView>();
            LoadNotificationsCommand = new Command(async () => await ExecuteLoadItemsCommand());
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
                // is not updated.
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
