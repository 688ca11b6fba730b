/*
 * Xamarin.Forms page that loads its XAML layout, then binds it to the supplied
 * ItemDetailViewModel, which it also keeps in a field.
 */
using System.ComponentModel;
using Telvitra.ViewModels;
using Xamarin.Forms;

namespace Telvitra.Views
{
    [DesignTimeVisible(false)]
    public partial class ShopInfoPage : ContentPage
    {
        ItemDetailViewModel viewModel;

        public ShopInfoPage(ItemDetailViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = this.viewModel = viewModel;
        }
    }
}
