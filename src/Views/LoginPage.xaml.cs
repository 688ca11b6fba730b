/*
 * Login entry page that routes the user to card scanning, manual card entry or new-user
 * registration. The constructor shows the app version and loads the stored GoogleUUID token from
 * the local SQLite store. A login-attempt lock from the LoginAttempt singleton is checked at
 * startup and again before each login path. The shared physicalCardShown flag decides whether the
 * physical-card or virtual-card panel is visible.
 */
using Telvitra.DependencyServices;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Copied from the stored user info; if empty, the notification error message is shown and
        /// stays visible.
        /// </summary>
        String token;
        /// <summary>
        /// Starts true, so the physical-card panel is shown first; each press of bVirtualInfo flips
        /// it.
        /// </summary>
        bool physicalCardShown = true;

        public LoginPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            lblVersion.Text = "Telvitra.Cloud versione " + DependencyService.Get<IAppVersionAndBuild>()?.GetVersionNumber();

            using (Database.SqlLiteCtrl ctrl = new Database.SqlLiteCtrl())
            {
                var userInfo = ctrl.GetUserInfo();
                token = userInfo.GoogleUUID;
            }

            // CheckLoginCount runs after this block, so a lock replaces this text with
            // LockedMessage while keeping the message visible.
            if (String.IsNullOrEmpty(token))
            {
                ErrorMessage.IsVisible = true;
                ErrorMessage.Text = "Servizio di notifica non pronto. Riavvia l'applicazione";
            }

            CheckLoginCount();
        }

        /// <summary>
        /// Asks the LoginAttempt singleton whether logging in is allowed, enables or disables the
        /// new-user button to match, and returns the result so each handler can stop early.
        /// </summary>
        bool CheckLoginCount()
        {
            bool canLogin = LoginAttempt.Instance.CheckLoginCount();
            bNewUser.IsEnabled = canLogin;
            // Shows the message for either cause: with canLogin true but an empty token, it stays
            // visible with the notification text set in the constructor.
            ErrorMessage.IsVisible = !canLogin || String.IsNullOrEmpty(token);
            if (!canLogin)
            {
                ErrorMessage.Text = LoginAttempt.LockedMessage;
            }
            return canLogin;
        }

        private void bVirtualInfo_Clicked(object sender, EventArgs e)
        {
            physicalCardShown = !physicalCardShown;

            bVirtualInfo.Text = (physicalCardShown) ? "SCHEDA VIRTUALE" : "SCHEDA FISICA";
            PhysicCard.IsVisible = physicalCardShown;
            VirtualFrame.IsVisible = !physicalCardShown;
            // The blue style is used only while the physical card is shown.
            bVirtualInfo.Style = (physicalCardShown) ? (Style)Application.Current.Resources["BlueButtonStyle"] : (Style)Application.Current.Resources["ButtonStyle"];
            lblSeparation.Text = (physicalCardShown) ? "ALTRIMENTI CREA O ACCEDI TRAMITE" : "ALTRIMENTI REGISTRATI O ACCEDI TRAMITE";
        }

        private async void OnNewUser(object sender, EventArgs args)
        {
            if (!CheckLoginCount())
                return;

            // DisplayAlert returns true for the first button, meaning the user has a plastic card
            // and is sent to scanning instead of registration.
            bool hasPlasticCard = await DisplayAlert("Attenzione",
                "Se sei in possesso di una scheda rilasciata da un punto vendita questa non è la procedura corretta.",
                "Ho la scheda di plastica", "Non ho la scheda di plastica");

            if (hasPlasticCard)
            {
                ShowCameraScanner();
            }
            else
            {
                await Navigation.PushAsync(new Login.Registration.WellcomePage(new CoreTransmission.Entities.NewUserRequest()));
            }
        }

        private void BRegistered_Clicked(object sender, EventArgs e)
        {
            if (!CheckLoginCount())
                return;

            ShowCameraScanner();
        }

        /// <summary>
        /// Checks the camera permission and, if it is not granted, explains why and asks once. If
        /// it is still denied, the user goes to manual entry on LoginShopCard marked as a physical
        /// card. Otherwise the user goes to the camera scanner.
        /// </summary>
        private async void ShowCameraScanner()
        {
            //Controllo permesso Fotocamere
            var stat = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
            if (stat != Xamarin.Essentials.PermissionStatus.Granted)
            {
                await DisplayAlert("Abilita permesso", "E' necessario consentire l'accesso alla fotocamera per poter eseguire la scansione della carta", "OK");
                stat = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
            }
            //Se non è possibile Utilizzare la Fotocamera, passa il controllo del numero della carta.
            if (stat != Xamarin.Essentials.PermissionStatus.Granted)
            {
                await DisplayAlert("Abilita permesso", "Ci dispiace che non hai abilitato la fotocamera, puoi accedere all'app inserendo il numero della scheda manualmente se hai già registrato la scheda nel punto vendita", "OK");
                CoreTransmission.Entities.Responses.CardPreRegistration req = new CoreTransmission.Entities.Responses.CardPreRegistration
                {
                    IsPhysicalCard = true
                };
                await Navigation.PushAsync(new LoginShopCard(req));
                return;
            }

            await Navigation.PushAsync(new Login.DetectCardNumberPage());
        }

        /// <summary>
        /// Opens the same LoginShopCard page as the camera-denied path, differing only in
        /// IsPhysicalCard being false.
        /// </summary>
        private void vVirtualLogin_Clicked(object sender, EventArgs e)
        {
            if (!CheckLoginCount())
                return;

            CoreTransmission.Entities.Responses.CardPreRegistration request = new CoreTransmission.Entities.Responses.CardPreRegistration
            {
                IsPhysicalCard = false
            };

            Navigation.PushAsync(new LoginShopCard(request));
        }

        /// <summary>
        /// Unlike the login paths, help is reachable even while login is locked.
        /// </summary>
        private async void bHelp_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Login.LoginHelp());
        }
    }
}
