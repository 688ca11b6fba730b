/*
 * Shows a detail page whose bindings read the ItemDetailViewModel passed in by the caller, which
 * the page keeps.
 */
using System.ComponentModel;
using Telvitra.ViewModels;
using Xamarin.Forms;

namespace Telvitra.Views
{
    [DesignTimeVisible(false)]
    public partial class GiftDetailPage : ContentPage
    {
        ItemDetailViewModel viewModel;

        public GiftDetailPage(ItemDetailViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
        }
    }
}
