/*
 * Shows the gift categories in Categories, fetched from the IDataStore<GiftCategoryView>
 * registered with DependencyService. LoadGiftCategoryCommand runs the load. IsBusy from the base
 * view model makes a request that comes while a load is running return without work, and finally
 * resets it whatever happens. Errors are swallowed, leaving the list as far as it got.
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
    public class GiftCategoryViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved on every access, so each read of DataStore asks DependencyService again.
        /// </summary>
        public IDataStore<GiftCategoryView> DataStore => DependencyService.Get<IDataStore<GiftCategoryView>>();
        public ObservableCollection<GiftCategoryView> Categories { get; set; }
        public Command LoadGiftCategoryCommand { get; set; }

        public GiftCategoryViewModel()
        {
            Title = "Categorie Regali";
            Categories = new ObservableCollection<GiftCategoryView>();
            LoadGiftCategoryCommand = new Command(async () => await ExecuteLoadGiftCategoryCommand());
        }

        private async Task ExecuteLoadGiftCategoryCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                // Cleared before the await, so the bound view shows an empty list until the fetch
                // returns.
                Categories.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var item in items)
                {
                    Categories.Add(item);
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
