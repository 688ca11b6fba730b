/*
 * Shows shops as pins on a map. The constructor starts location setup and pin loading without
 * awaiting either, so they run concurrently. They share the mapLoaded flag: a failed location
 * setup clears it and stops pin loading. ShowList swaps this page for a list page that reuses the
 * same view model.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Telvitra.Models;
using Xamarin.Forms.Xaml;
using Telvitra.UIControls;
using Telvitra.ViewModels;
using Xamarin.Forms.Maps;
using Plugin.Geolocator;
using Xamarin.Essentials;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShopsPage : ContentPage
    {
        readonly ShopViewModel viewModel;
        bool mapLoaded = true;
        public ShopsPage()
        {
            InitializeComponent();
            // Being async void, this returns at its first await, so the view model and pin loading
            // start before location setup ends.
            LocationHandling();
            viewModel = new ShopViewModel();
            LoadItems();
        }

        async void LocationHandling()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status != PermissionStatus.Granted)
            {
                await DisplayAlert("Abilita permesso", "Per visualizzare i negozi aderenti al circuito Telvitra Cloud bisogna abilitare l'accesso alla tua posizione", "OK");
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }

            try
            {
                var locator = CrossGeolocator.Current;
                if (!CrossGeolocator.IsSupported || !locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    // Without usable geolocation, the map falls back to a fixed centre with a 200
                    // km radius; a known position uses 20 km instead.
                    map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(37.63, 13.926), Distance.FromKilometers(200)));
                }
                else
                {
                    // Not awaited, so its failures are caught inside it, not by this try block.
                    SetToCurrentPosition();
                }

                map.IsShowingUser = true;
            }
            catch (Exception)
            {
                // LoadItems reads this flag both before and after fetching shops.
                mapLoaded = false;
            }
        }

        async void LoadItems()
        {
            if (!mapLoaded)
            {
                return;
            }
            
            IEnumerable<ShopView> pins = await viewModel.DataStore.GetItemsAsync(true);
            // A null result from the store, a map that failed to load meanwhile or a map left for
            // the list gets no pins.
            if (pins == null || !mapLoaded || map == null)
            {
                return;
            }
            foreach (ShopView pin in pins)
            {
                // An address "Via Roma 1" and city "Palermo" give "Via Roma 1 - Palermo".
                string address = System.String.Concat(pin.Shop.Address, " - ", pin.Shop.City);
                map.Pins.Add(new CustomPin()
                {
                    Position = new Position(pin.Shop.Lat, pin.Shop.Lon),
                    Label = pin.Shop.Description,
                    Address = address,
                    Type = PinType.Place,
                    ShopType = pin.Shop.Type
                });
            }
        }

        async void SetToCurrentPosition()
        {
            try
            {
                var position = await CrossGeolocator.Current.GetPositionAsync();
                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(position.Latitude, position.Longitude), Distance.FromKilometers(20)));
            }
            catch (Exception)
            {
                await DisplayAlert("Attenzione", "Attiva la geolocalizzazione per vedere gli esercenti vicini", "OK");
                return;
            }
        }

        private void ShowList(object sender, EventArgs args)
        {
            map.IsVisible = false;
            // A null map makes LoadItems stop if its fetch completes after the switch to the list.
            map = null;
            Navigation.PushAsync(new ShopsListPage(viewModel));
            // Removing this page after pushing leaves the list page in its place on the navigation
            // stack.
            Navigation.RemovePage(this);
        }

    }
}
