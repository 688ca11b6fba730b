/*
 * Lists the active promotions fetched from the IDataStore<PromotionView> registered with
 * DependencyService and reflects their number in the page title. LoadPromoCommand clears Items,
 * awaits the store and adds every result. It then sets a singular or plural title, or adds a
 * placeholder row when nothing came back. IsBusy keeps loads from overlapping and is reset in
 * finally, and errors are swallowed.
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
using CoreTransmission.Entities.Responses;

namespace Telvitra.ViewModels
{
    public class PromoViewModel : BaseViewModel
    {
        public IDataStore<PromotionView> DataStore => DependencyService.Get<IDataStore<PromotionView>>();

        public ObservableCollection<PromotionView> Items { get; set; }
        public Command LoadPromoCommand { get; set; }

        public PromoViewModel()
        {
            Title = "Promozioni attive";
            NoItemsAvailableString = "Nessuna promozione in corso";

            Items = new ObservableCollection<PromotionView>();
            LoadPromoCommand = new Command(async () => await ExecuteLoadItemsCommand());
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
                // Example: one item gives Una promozione, and three give 3 promozioni.
                if(Items.Count > 0)
                {
                    if (Items.Count == 1)
                        Title = "Una promozione";
                    else
                        Title = string.Format("{0} promozioni", Items.Count);
                }
                else
                {
                    // Resets the title, which an earlier load may have changed to a count.
                    Title = "Promozioni attive";
                    // A placeholder PromotionView carrying the message is added, so the list is
                    // not empty after a successful load with no promotions; Items.Count then
                    // includes this placeholder.
                    Items.Add(new PromotionView(new Promotion() { Descrizione = "Nessuna promozione attiva"}));
                }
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
