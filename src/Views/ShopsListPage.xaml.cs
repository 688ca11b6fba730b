/*
 * Lists shops from the ShopViewModel set as binding context, pushes a detail page for a selected
 * shop, loads shops when the page appears with an empty list, and filters by the trimmed city text
 * on button click.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Telvitra.Models;
using Telvitra.ViewModels;

namespace Telvitra.Views
{
    public partial class ShopsListPage : ContentPage
    {
        private ShopViewModel viewModel;
        public ShopsListPage(ShopViewModel shopViewModel)
        {
            InitializeComponent();
            BindingContext = viewModel = shopViewModel;
        }

        async void OnItemSelected(object sender, SelectionChangedEventArgs args)
        {
            // Setting SelectedItem to null below fires this event again with no selection, and
            // this return ends that call.
            if (args.CurrentSelection.Count == 0) return;

            if (args.CurrentSelection.FirstOrDefault() is ShopView item)
                await Navigation.PushAsync(new ShopInfoPage(new ItemDetailViewModel(item)));

            // Manually deselect item.
            ItemsListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();


            // If Items is null the comparison is false, so nothing loads.
            if (viewModel.Items?.Count == 0)
                viewModel.LoadShopsCommand.Execute(null);
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            string searchTerm;

            if (String.IsNullOrEmpty(CitySearch.Text))
                searchTerm = "";
            else
                searchTerm = CitySearch.Text.Trim();

            viewModel.FilterElements(searchTerm);
        }
    }
}
