/*
 * Serves as the app's master-detail shell. The constructor registers the data stores with
 * DependencyService and caches the Detail page from XAML under the TelvitraInfo menu entry.
 * NavigateFromMenu builds a NavigationPage for a menu id the first time it is chosen, then reuses
 * it, swaps it into Detail and closes the menu. Esercenti is the exception: it gets a new
 * ShopsPage on each visit.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Telvitra.ViewModels;
using Telvitra.Views;
using Telvitra.Models;
using System.ComponentModel;
using Telvitra.Services;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class MainPage : MasterDetailPage
    {
        private ShopsPage shopsPage;
        /// <summary>
        /// Keyed by MenuItemType values cast to int, with one NavigationPage per menu entry.
        /// Reusing the cached page keeps that entry's navigation stack between visits.
        /// </summary>
        Dictionary<int, NavigationPage> MenuPages = new Dictionary<int, NavigationPage>();

        public MainPage()
        {
            InitializeComponent();

            // These are registered in the constructor, before NavigateFromMenu can run, so
            // DependencyService can resolve the types once any menu page is created.
            DependencyService.Register<MockDataStore>();
            
            DependencyService.Register<PromoDataStore>();
            DependencyService.Register<GiftDataStore>();
            DependencyService.Register<CategoryGiftDataStore>();
            DependencyService.Register<ShopDataStore>();
            DependencyService.Register<NotificationDataStore>();
            DependencyService.Register<GiftRequestDataStore>();
            DependencyService.Register<BuyListsDataStore>();
            DependencyService.Register<BuyListItemDataStore >();

            MasterBehavior = MasterBehavior.SplitOnPortrait;
           
            // The Detail page set in XAML is cached under TelvitraInfo, so that menu entry reuses it.
            // The cast throws if Detail is not a NavigationPage.
            MenuPages.Add((int)MenuItemType.TelvitraInfo, (NavigationPage)Detail);
        }

        public async Task NavigateFromMenu(int id)
        {
            // A page is built only the first time an id is chosen. An id with no matching case
            // adds nothing, so the lookup below then throws KeyNotFoundException.
            if (!MenuPages.ContainsKey(id))
            {
                switch (id)
                {
                    case (int)MenuItemType.Scheda:
                        SchedaPage schedaPage = new SchedaPage();
                        // Only the SchedaPage opened from the menu goes on UserModel.Instance; the
                        // one under TelvitraInfo does not.
                        UserModel.Instance.SchedaPage = schedaPage;
                        MenuPages.Add(id, new NavigationPage(schedaPage));
                        break;
                    case (int)MenuItemType.Codici:
                        MenuPages.Add(id, new NavigationPage(new CodiciPage("")));
                        break;
                    case (int)MenuItemType.About:
                        MenuPages.Add(id, new NavigationPage(new AboutPage()));
                        break;
                    case (int)MenuItemType.Catalogo:
                        MenuPages.Add(id, new NavigationPage(new GiftCategoryPage()));
                        break;
                    case (int)MenuItemType.BuyList:
                        MenuPages.Add(id, new NavigationPage(new BuyListMainPage()));
                        break;
                    case (int)MenuItemType.OtherCards:
                        MenuPages.Add(id, new NavigationPage(new OtherCardsMainPage()));
                        break;
                    case (int)MenuItemType.Notifiche:
                        MenuPages.Add(id, new NavigationPage(new  NotificationListPage()));
                        break;
                    case (int)MenuItemType.Esercenti:
                        // This AboutPage only holds the slot, because the Esercenti branch below
                        // replaces it with a ShopsPage before it is shown.
                        MenuPages.Add(id, new NavigationPage(new AboutPage()));
                        break;
                }
            }

            var newPage = MenuPages[id];

            // If the chosen entry is already the Detail page, nothing happens, and the menu is not
            // closed either.
            if (newPage != null && Detail != newPage)
            {
                // Going from another page to Esercenti always builds a new ShopsPage, so no state
                // carries over from the last visit. Choosing it again while it is shown is stopped
                // by the check above, since the cached page then equals Detail.
                if (id == (int)MenuItemType.Esercenti)
                {
                    MenuPages[id] = null; //neccessary to avoid a complete closure of the shops page evrytime ;)
                    MenuPages[id] = new NavigationPage(new ShopsPage());
                    newPage = MenuPages[id];
                }

                Detail = newPage;

                // On Android only, the code waits 100 ms after swapping Detail before it hides the
                // menu.
                if (Device.RuntimePlatform == Device.Android)
                    await Task.Delay(100);

                IsPresented = false;
            }
        }
    }
}
