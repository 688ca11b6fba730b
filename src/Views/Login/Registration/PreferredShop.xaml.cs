/*
 * Registration step where the user picks a reference shop. The constructor binds the shared view
 * model and loads the shop list from the remote connection unless the view model already holds
 * shops. Typing in the search bar filters shops by description or city. A single match, or a
 * tapped list item, goes to HandleSelected, which stores the shop ID on the pending request and
 * enables the next button. That button pushes the registration type page with the same request
 * object.
 */
using Telvitra.ClientWebSocket;
using CoreTransmission.Entities;
using CoreTransmission.Entities.Responses;
using Telvitra.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views.Login.Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreferredShop : BaseRegistration
    {
        private NewUserRequest UserRequest;
        NewUserViewModel viewModel;
        public PreferredShop(NewUserRequest UserRequest,NewUserViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
            SetNavigationTitle("Negozio di Riferimento");
            this.UserRequest = UserRequest;
            LoadShops();
        }

     

        private async void LoadShops()
        {
            ConnectionInfo options = new ConnectionInfo { CardNumber = "0", PhoneNumber = "0" };
            // A view model that already has shops is not reloaded, so no remote call is made.
            if (viewModel.Shops?.Count > 0)
                return;

            ActivityIndicator activityIndicator = new ActivityIndicator { Color = Color.Orange, IsRunning=true };
            using (var remote = new RemoteConnectionMngr(options))
            {
               
                var result = await remote.GetCurrentShops();

                // Only a result whose ObjectName is "ShopResponse" is cast and used; anything else
                // leaves Shops unchanged.
                if (result != null && result.ObjectName == "ShopResponse")
                {
                    var shopResponse = result as ShopResponse;
                    viewModel.Shops = shopResponse.List;
                }
            }
            activityIndicator.IsRunning = false;
        }

        private void bNextShop_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new RegistrationTypePage(UserRequest));
        }

        private void HandleSelected(ShopInfo item)
        {
            // The shop is looked up again in Shops by ID. When found, its "Description (City)" is
            // shown and its ID is written to UserRequest; otherwise the next button stays
            // disabled.
            var found = viewModel.Shops.Find(x => x.ID == item.ID);

            if (found != null)
            {
                ShopInfoSelected.Text = $"{found.Description} ({found.City})";
                UserRequest.IDShop = found.ID;
                bNextShop.IsEnabled = true;
            }
            else
            {
                bNextShop.IsEnabled = false;
            }
            SwitchColor(bNextShop);
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit disables the next button until a shop is selected again, though an
            // earlier IDShop stays on the request.
            bNextShop.IsEnabled = false;
            string toSearch = "";
            if (!(string.IsNullOrEmpty(searchBar.Text)))
            {
                toSearch = searchBar.Text.Trim().ToLower();
            }
            if (viewModel == null || viewModel.Shops == null)
                return;

            // Empty text gives toSearch "", which every name contains, so clearing the bar lists
            // all shops. For example, "rom" matches a shop whose city is "Roma".
            var matchingShops = viewModel.Shops.FindAll(x => x.Description.ToLower().Contains(toSearch) || x.City.ToLower().Contains(toSearch));

            var ShopInfoToSearch = new List<ShopInfo>();
            foreach (var shop in matchingShops)
            {
                ShopInfoToSearch.Add(shop);
            }
            searchResults.ItemsSource = ShopInfoToSearch;
            // Exactly one match is selected automatically; with zero or several, the shown
            // selection is cleared.
            if (matchingShops.Count == 1)
            {
                searchResults.SelectedItem = ShopInfoToSearch[0];
                HandleSelected(ShopInfoToSearch[0]);
            }
            else
            {
                ShopInfoSelected.Text = "";
            }

            SwitchColor(bNextShop);
        }

        private void searchResults_ItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as ShopInfo;
            // A null selection is ignored, so the previous choice stays.
            if (item == null)
                return;

            HandleSelected(item);
       
        }
    }
}
