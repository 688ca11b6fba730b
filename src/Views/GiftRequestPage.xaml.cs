using Telvitra.Models;
using Telvitra.Services;
using Telvitra.ViewModels;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftRequestPage : ContentPage
    {
        GiftRequestViewModel viewModel;

        public GiftRequestPage()
        {
            InitializeComponent();

            // The same view model instance serves as the binding context and the field, so
            // OnAppearing acts on the data the page is bound to.
            BindingContext = viewModel = new GiftRequestViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Loads only when the list exists and is empty; a null Items makes the comparison
            // false and skips loading.
            if (viewModel.Items?.Count == 0)
                viewModel.LoadGiftsRequestCommand.Execute(null);
        }
    }
}
