/*
 * Fills the header labels from the stored user record and opens other pages from its buttons; on
 * confirmed exit it unsubscribes the card from push notifications, clears notifications and local
 * tables, and returns to login.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using Telvitra.Views;
using Telvitra.Database;
using Telvitra.UIControls;
using Telvitra.Models;
using Plugin.FirebasePushNotification;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPage : ContentPage
    {

        /// <summary>
        /// Created once in the constructor and reused by the exit handler.
        /// </summary>
        readonly SqlLiteCtrl db;
        public InfoPage()
        {
            InitializeComponent();

            db = new SqlLiteCtrl();

            var dbUser = db.GetUserInfo();
            Cognome.Text = dbUser.Cognome;
            Comune.Text = dbUser.Comune;
            Anno.Text = dbUser.AnnoNascita.ToString();
            CardNumber.Text = $"Scheda n. {dbUser.SchedaNumber}";
        }

        async void OnExit(object sender, System.EventArgs args)
        {
            var confirm = await DisplayAlert("Attenzione", "Vuoi scollegare la tua scheda dall'applicazione ed eseguire l'accesso con un altro utente?", "Si", "No");
            if (confirm)
            {
                // Runs before the tables are deleted, since the card number is read from the
                // database that the next step empties.
                FirebaseMngr.Unsubscribe(db.GetUserInfo().SchedaNumber);
                FirebaseMngr.ClearNotifications();
                db.DeleteAllDBTables(false);
                // A new NavigationPage as MainPage drops the current stack, so Back cannot return
                // here.
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }                
        }
       

        private void btnTransactions_Clicked(object sender, EventArgs e)
        {            
            // PushAsync is not awaited, so the handler returns while the page transition runs.
            Navigation.PushAsync(new ItemsPage());            
        }
        
        private void btnRequiredGifts_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new GiftRequestPage());
        }

        private void btnPromo_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new PromoPage());
        }

        private void btnBuyLists_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new BuyListMainPage());
        }
    }
}
