/*
 * Shows one shop's buy list through a BuyListItemViewModel built from the list ID. Items load when
 * the page appears with an empty list and are saved when it disappears with any items. Typing
 * appends a blank placeholder row whenever the last row has a title. Delete-all runs only after
 * the user confirms.
 */
namespace Telvitra.Views
{
    using System;

    using Xamarin.Forms;

    using Telvitra.ViewModels;
    using Telvitra.Models;

    public partial class BuyListPage : ContentPage
    {
        readonly BuyListItemViewModel viewModel;
        long IDList;
        public BuyListPage(long IDList, string ShopName)
        {
            InitializeComponent();
            this.IDList = IDList;
            lblTitle.Text = ShopName;
            BindingContext = viewModel = new BuyListItemViewModel(IDList);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A null BuyItems makes this comparison false, so nothing loads; a list that already
            // holds items is not reloaded.
            if (viewModel.BuyItems?.Count == 0)
            {
                viewModel.LoadListItemsCommand.Execute(null);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (viewModel.BuyItems?.Count > 0)
            {
                viewModel.SaveListItemsCommand.Execute(null);
            }
        }

        private void Editor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Edits are ignored while the view model reports busy.
            if (viewModel.IsBusy)
            {
                return;
            }

            // A row is added only when the last row's Title is non-empty, so at most one blank row
            // trails the list; an empty list gets none.
            if(viewModel.BuyItems?.Count>0 && viewModel.BuyItems[viewModel.BuyItems.Count-1].Title!="")
            {
                // Each new row gets a fresh Guid ID and this page's list ID.
                viewModel.BuyItems.Add(new BuyListItem { Completed = false,  FirstLine = Services.BuyListItemDataStore.PlaceHolder, Title = "", IDShop=IDList, ID= Guid.NewGuid().ToString() });
            }
        }

        private async void DeleteAll_Clicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert("Attenzione", "Vuoi cancellare tutti gli elementi della lista?", "Si", "No");
            if(answer)viewModel.DeleteAll();
        }
    }
}
