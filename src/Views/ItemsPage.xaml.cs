/*
 * Shows the page's own ItemsViewModel. On each appearance it runs LoadItemsCommand only while
 * TransactionsToDisplay is empty, so returning to the page keeps items already loaded.
 */
using Telvitra.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemsPage : ContentPage
    {
        ItemsViewModel viewModel;

        public ItemsPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new ItemsViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModel.TransactionsToDisplay.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);
        }
    }
}
