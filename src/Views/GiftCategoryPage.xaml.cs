/*
 * Shows gift categories through a view model and opens a gift list page for a tapped category.
 * Categories load when the page appears with an empty list. A refresh control reloads at most
 * three times per appearance, then disables itself.
 */
using Telvitra.Models;
using Telvitra.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftCategoryPage : ContentPage
    {
        GiftCategoryViewModel viewModel;

        public GiftCategoryPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new GiftCategoryViewModel();
        }

        async void OnItemSelected(object sender, SelectionChangedEventArgs args)
        {
            if (args.CurrentSelection.Count == 0)
                return;

            var item = args.CurrentSelection.FirstOrDefault() as GiftCategoryView;
            if (item != null)
                await Navigation.PushAsync(new GiftListPage(item));

            // Clearing the selection lets the same category be tapped again.
            ItemsListView.SelectedItem = null;
        }

        int count;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            count = 0;

            Refresh.IsEnabled = true;

            // If Categories is null, the comparison is false and nothing loads.
            if (viewModel.Categories?.Count == 0)
            {
                viewModel.LoadGiftCategoryCommand.Execute(null);
            }
        }

        void UpdateGifts(object sender, EventArgs args)
        {
            // Calls with count 0, 1 and 2 reload, and the fourth call disables Refresh until
            // OnAppearing resets count.
            if (count < 3)
            {
                viewModel.LoadGiftCategoryCommand.Execute(null);
            }
            else
            {
                Refresh.IsEnabled = false;
            }
            count++;
        }
    }
}
