/*
 * Holds one item for a detail page, using its Title as the page title, and offers ClickCommand,
 * which opens the URL passed as command parameter through Launcher.TryOpenAsync.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Telvitra.Models;

namespace Telvitra.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        public IModelView Item { get; set; }
        public Command ClickCommand { get; set; }

        public ItemDetailViewModel(IModelView item = null)
        {

            // A null item leaves both Title and Item null.
            Title = item?.Title;
            this.Item = item;

            // A non-string parameter becomes null through the as cast.
            ClickCommand = new Command(async (object url) => await LoadDetails(url as string));
        }

        private async Task LoadDetails(string url)
        {
            await Launcher.TryOpenAsync(url);
        }
    }
}
