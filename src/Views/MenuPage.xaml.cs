/*
 * Builds the side menu as six fixed entries bound to a list view with the first one preselected,
 * and hands the numeric id of each later selection to the app's main page for navigation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Telvitra.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[DesignTimeVisible(false)]
	public partial class MenuPage : ContentPage
	{
        List<HomeMenuItem> menuItems;
        /// <summary>
        /// Looked up on each access rather than stored, so it returns whichever page is the
        /// application's main page when a selection happens.
        /// </summary>
        MainPage RootPage => Application.Current.MainPage as MainPage;
        public MenuPage()
        {
            InitializeComponent();
            menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem { Id = MenuItemType.Scheda, Title="LA MIA SCHEDA", ImageName = "scheda" },
                new HomeMenuItem { Id = MenuItemType.Esercenti, Title="NEGOZI AFFILIATI", ImageName = "shops" },
                new HomeMenuItem { Id = MenuItemType.Catalogo, Title="CATALOGO PREMI", ImageName = "giftslist"},
                new HomeMenuItem { Id = MenuItemType.Notifiche, Title="NOTIFICHE", ImageName = "notify" },
                new HomeMenuItem { Id = MenuItemType.Codici, Title="CODICI PROMOZIONALI ", ImageName = "promocode" },
                new HomeMenuItem { Id = MenuItemType.About, Title="INFORMAZIONI", ImageName = "about" }
            };

            ListViewMenu.ItemsSource = menuItems;
            // This runs before the handler below is attached, so the initial selection does not
            // trigger navigation.
            ListViewMenu.SelectedItem = menuItems[0];
            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // The selected item can be null when the selection is cleared, and there is then
                // nothing to navigate to.
                if (e.SelectedItem == null)
                    return;

                // The enum value is cast to int because NavigateFromMenu takes a numeric id.
                var id = (int)((HomeMenuItem)e.SelectedItem).Id;
                await RootPage.NavigateFromMenu(id);
            };
        }
	}
}
