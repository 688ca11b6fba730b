/*
 * Shows the buy lists through a view model that holds this page, reloads them when the page
 * appears, and opens a list's own page by its ID.
 */
using Telvitra.Models;
using Telvitra.Services;
using Telvitra.ViewModels;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BuyListMainPage : ContentPage
	{
		readonly BuyListViewModel viewModel;

		public BuyListMainPage()
		{
			InitializeComponent();

			BindingContext = viewModel = new BuyListViewModel(this);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// A null Items gives no load, since a lifted comparison with null is false.
			if (viewModel.Items?.Count <= 1)
				viewModel.LoadBuyListsCommand.Execute(null);
		}

		public void ShowList(long ID)
		{
			if(ID >= 0)
			{
				// Queues the lookup and navigation on the UI thread.
				MainThread.BeginInvokeOnMainThread(() => 
				{
					// First throws if no item has this ID.
					var item = viewModel.Items.Where(x => x.ID == ID).First();
					Navigation.PushAsync(new BuyListPage(ID, item.FirstLine));
				});
			}
		}
	}
}
