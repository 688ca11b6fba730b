/*
 * Lists notifications from a NotificationViewModel, reloads them whenever the page appears, pushes
 * a detail page for a tapped item and opens a fixed web address from the toolbar. The detail page
 * receives the same view model instance.
 */
using Telvitra.Models;
using Telvitra.Services;
using Telvitra.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Net.Http;
using Newtonsoft.Json;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationListPage : ContentPage
    {
        NotificationViewModel viewModel;

        public NotificationListPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new NotificationViewModel();
        }

        async void OnItemSelected(object sender, SelectionChangedEventArgs args)
        {
            // Resetting SelectedItem below raises this event again with an empty selection; this
            // return stops that second call.
            if (args.CurrentSelection.Count == 0)
                return;

            var item = args.CurrentSelection.FirstOrDefault() as NotificationView;
            if (item != null)
                await Navigation.PushAsync(new NotificationPage(item,viewModel));

            ((CollectionView)sender).SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on each appearance, including the return from the detail page, so the list
            // reloads then.
            viewModel.LoadNotificationsCommand.Execute(null);
        }

        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Launcher.OpenAsync("https://www.notify-help.example/app/notify-help/");
        }
    }
}
