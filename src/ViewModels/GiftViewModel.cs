/*
 * Lists the gifts of one category. The category ID given to the constructor filters the full gift
 * set fetched from the IDataStore<GiftView> registered with DependencyService. LoadGiftCommand
 * clears Gifts, awaits the store and adds the matching items. IsBusy prevents overlapping loads
 * and is reset in finally, and errors are swallowed.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telvitra.Models;
using Telvitra.Services;
using Xamarin.CommunityToolkit.ObjectModel;
using Telvitra.Views;
using CoreTransmission.Entities.Responses;
using CoreTransmission;

namespace Telvitra.ViewModels
{
    public class GiftViewModel : BaseViewModel
    {
        /// <summary>
        /// Fixed at construction; every load filters against this value.
        /// </summary>
        private int IDCategory;

        public IDataStore<GiftView> DataStore => DependencyService.Get<IDataStore<GiftView>>();

        public ObservableCollection<GiftView> Gifts { get; set; }
        public Command LoadGiftCommand { get; set; }

        public GiftViewModel(int IDCategory)
        {
            Title = "Regali";
            this.IDCategory = IDCategory;

            Gifts = new ObservableCollection<GiftView>();
            LoadGiftCommand = new Command(async () => await ExecuteLoadGiftCommand());
        }

        private async Task ExecuteLoadGiftCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Gifts.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var item in items)
                {
                    // Filtering happens in memory after every gift is fetched; with IDCategory 3,
                    // only items whose Gift.IDCategory is 3 are added. An item with a null Gift
                    // throws, which ends the loop through the empty catch.
                    if(item.Gift.IDCategory == IDCategory)
                        Gifts.Add(item);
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
