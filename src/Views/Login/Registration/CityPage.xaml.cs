/*
 * Registration step for choosing a city: typing filters the view model's city list, and a chosen
 * city's name and province are written into the request passed in by the caller. Selection happens
 * either by tapping a result or automatically when exactly one city matches the text. The Next
 * button is disabled on every search change and re-enabled only after a selection resolves to a
 * listed city, with SwitchColor called after each change. Clicking Next hands the same request
 * object on to the next page.
 */
using CoreTransmission.Entities;
using Telvitra.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views.Login.Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CityPage : BaseRegistration
    {
        NewUserRequest UserRequest;
        NewUserViewModel viewModel;

        public CityPage(NewUserRequest UserRequest, NewUserViewModel viewModel)
        {
            InitializeComponent();

            this.BindingContext = this.viewModel = viewModel;

            this.SetNavigationTitle("Comune");
            this.UserRequest = UserRequest;
        }

        void searchBar_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Disabling first means a city chosen earlier does not stay valid unless the new text
            // still resolves to a selection.
            bNextCity.IsEnabled = false;
            string toSearch = "";
            if (!string.IsNullOrEmpty(searchBar.Text))
            {
                toSearch = searchBar.Text.Trim().ToLower();
            }
            // Matching is a case-insensitive prefix test on the trimmed text, e.g. "  rom" becomes
            // "rom" and matches "Roma" and "Romano".
            var items = viewModel.Cities.FindAll(x => x.Name.ToLower().StartsWith(toSearch));
            var cities = new System.Collections.Generic.List<City>();
            foreach(var item in items)
            {
                item.BgColor = Color.Black;
                cities.Add(item);
            }
            searchResults.ItemsSource = cities;
            //Nel caso in cui era stata suggerita una sola città la seleziono
            if(items.Count == 1)
            {
                searchResults.SelectedItem = cities[0];
                HandleSelected(cities[0]);
            }
            else
            {
                // Dopo un inserimento invalido nel seacher bar il testo si resetta
                CityInfo.Text = "";
            }
            SwitchColor(bNextCity);
        }

        void searchResults_ItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            City city = args.SelectedItem as City;
            if (city == null)
                return;
            HandleSelected(city);
        }

        void HandleSelected(City item)
        {
            // The lookup compares both name and province, so cities sharing a name in different
            // provinces stay distinct; no match leaves Next disabled.
            var city = viewModel.Cities.Find(x => x.Name.Equals(item.Name) && x.Province == item.Province);
            if(city != null)
            {
                CityInfo.Text = city.Name + " ("+city.Province+")";
                UserRequest.City = city.Name;
                UserRequest.Province = city.Province;
                bNextCity.IsEnabled = true;
            }
            else
            {
                bNextCity.IsEnabled = false;
            }
            SwitchColor(bNextCity);
        }
        void bNextCity_Clicked(object sender, EventArgs e)
        {
            // The request now carries the selected city and province into the registration type
            // step.
            Navigation.PushAsync(new RegistrationTypePage(UserRequest));
        }
    }
}
