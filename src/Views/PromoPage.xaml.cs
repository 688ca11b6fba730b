/*
 * Shows promotions from a PromoViewModel set as the binding context, loading them on first
 * appearance when the list is empty and again on refresh. Selecting a list item or tapping the
 * carousel's current item pushes a detail page for that PromotionView.
 */
using Telvitra.Models;
using Telvitra.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class PromoPage : ContentPage
    {

        PromoViewModel viewModel;


        public PromoPage()
        {
            InitializeComponent();


            // Only on iOS, the carousel height is set to the screen height minus 80.
            if ( Device.RuntimePlatform == Device.iOS  )
            {
                CarouselPromo.HeightRequest = App.ScreenHeight - 80;
            }

            BindingContext = viewModel = new PromoViewModel();
        }

        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var item = args.SelectedItem as PromotionView;
            // The as-cast gives null when nothing is selected or the item isn't a PromotionView,
            // so no page is pushed.
            if (item == null)
                return;

            await Navigation.PushAsync(new PromoDetailPage(new ItemDetailViewModel(item)));
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loading only when empty keeps the list from reloading each time this page reappears,
            // such as after returning from a detail page.
            if (viewModel.Items.Count == 0)
                viewModel.LoadPromoCommand.Execute(null);
        }


        void Refresh_Clicked(object sender, EventArgs e)
        {
            viewModel.LoadPromoCommand.Execute(null);
        }

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var item = CarouselPromo.CurrentItem as PromotionView;
            if (item != null)
                await Navigation.PushAsync(new PromoDetailPage(item));
        }
    }
}
