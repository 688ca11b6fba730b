/*
 * View model of the shop list. ExecuteLoadShopCommand fetches every shop from the registered
 * IDataStore<ShopView> into loaded. FilterElements then fills the bound Items with the shops whose
 * city contains the filter text, and ExecuteAppearing appends further matches. IsBusy guards each
 * entry point, and loaded must have been filled by a load before filtering or appending runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Telvitra.Models;
using Telvitra.Services;
using Xamarin.Forms;

namespace Telvitra.ViewModels
{
    public class ShopViewModel : BaseViewModel
    {
        /// <summary>
        /// Resolved through DependencyService on each access.
        /// </summary>
        public IDataStore<ShopView> DataStore => DependencyService.Get<IDataStore<ShopView>>();
        public ObservableCollection<ShopView> Items { get; set; }
        public Command LoadShopsCommand { get; set; }
        int MaxReadElements = 20;
        private List<ShopView> loaded; // Saved loaded items
        private int cursor;
        private string filter = "";
        private const string TitlePage = "Negozi Aderenti";

        public ShopViewModel()
        {
            Title = TitlePage;
            Items = new ObservableCollection<ShopView>();
            LoadShopsCommand = new Command(async () => await ExecuteLoadShopCommand());
        }

        /// <summary>
        /// Called as list cells appear; when the last cell shows, the next shops of the current
        /// filter are added after those shown.
        /// </summary>
        public async void ExecuteAppearing(ItemVisibilityEventArgs e)
        {
            // Skipped while a load is running and while the list is still empty.
            if (IsBusy || Items.Count == 0) return;

            // Cells are matched by ToString, which for ShopView is the shop ID; for example, with
            // 20 items shown, Skip(20).Take(20) adds matches 21 to 40.
            if (e.Item.ToString() == Items[Items.Count - 1].ToString())
                foreach (var p in MatchingShops().Skip(Items.Count).Take(MaxReadElements))
                    Items.Add(p);
        }

        // The saved shops whose city contains the current filter.
        List<ShopView> MatchingShops() => loaded.FindAll(i => i.Shop.City.ToLower().IndexOf(filter) >= 0);

        public void FilterElements(string Filter)
        {
            if (IsBusy) return;

            // Lower-casing both the filter and each city makes the match case-insensitive, so
            // "Rom" finds "Roma"; an empty filter matches every shop, because IndexOf("") returns
            // 0.
            filter = Filter.ToLower();
            Items.Clear();
            cursor = 0;

            try
            {

                var matches = MatchingShops();

                foreach (var p in matches)
                {
                    Items.Add(p);
                }

                Debug.WriteLine($"loadeditem: {matches.ToString()}");
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Error exec getitemasync {e.ToString()}");
            }
            finally
            {
                IsBusy = false;
            }

        }

        async Task ExecuteLoadShopCommand()
        {
            if (IsBusy) return;

            IsBusy = true;

            try
            {
                // The title shows a loading text, then the page title on success or an error text
                // on failure.
                Title = "Caricamento...";
                Items.Clear();
                var shops = await DataStore.GetItemsAsync(true);
                // The cast needs the store to return a List<ShopView>, as ShopDataStore does with
                // its cached list.
                loaded = (List<ShopView>)shops;
                cursor = 0;
                Title = TitlePage;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Error exec getitemasync {e.ToString()}");
                Title = "Errore di caricamento";
            }
            finally
            {
                IsBusy = false;
            }

            // Runs after IsBusy has been cleared, so its guard passes and the last filter is
            // applied to the freshly loaded shops.
            FilterElements(filter);
        }

    }
}
