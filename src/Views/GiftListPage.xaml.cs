/*
 * Displays gifts through a GiftViewModel built for a category ID, or for ID 0 when no category is
 * given, and pushes a detail page for a selected gift.
 */
using System.Linq;

using Xamarin.Forms;

using Telvitra.Models;
using Telvitra.ViewModels;

namespace Telvitra.Views
{
    public partial class GiftListPage : ContentPage
    {
        GiftViewModel viewModel;

        public GiftListPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new GiftViewModel(0);
        }

        public GiftListPage(GiftCategoryView giftCategoryView)
        {
            InitializeComponent();
            Title = giftCategoryView.Title;
            BindingContext = viewModel = new GiftViewModel(giftCategoryView.GiftCategory.ID);
        }

        async void OnItemSelected(object sender, SelectionChangedEventArgs args)
        {
            // Clearing the selection below raises this handler again with nothing selected, so
            // this return stops a second navigation.
            if (args.CurrentSelection.Count == 0)
                return;

            var item = args.CurrentSelection.FirstOrDefault() as GiftView;
            if (item != null)
                await Navigation.PushAsync(new GiftDetailPage(new ItemDetailViewModel(item)));
                        
            // Manually deselect item.
            ItemsListView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only when the list exists and is empty; a null Gifts compares unequal to 0 and
            // skips the load.
            if (viewModel.Gifts?.Count == 0)
                viewModel.LoadGiftCommand.Execute(null);
        }
    }
}
