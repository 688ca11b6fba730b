/*
 * Finishes registration once the user enters the activation code they received. On send, the page
 * picks the phone number or email as the identifier and adds the push token to the connection
 * info. It then stores the trimmed code on the pending request and submits it over a remote
 * connection. On success it saves the user locally, starts the background update thread, switches
 * to the main page and sends the push token. A rejected result records a login error and shows the
 * server's reason, while cancelling discards the request and returns to login.
 */
using CoreTransmission.Entities;
using CoreTransmission.Entities.Responses;
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Plugin.FirebasePushNotification;
using System;
using Xamarin.Forms;

namespace Telvitra.Views.Login.Registration
{
    public partial class SetCodePage : BaseRegistration
    {
        /// <summary>
        /// Pending registration request handed over by the previous step; its activation code is
        /// set here just before submission.
        /// </summary>
        private NewUserRequest UserRequest;

        public SetCodePage(NewUserRequest UserRequest)
        {
            InitializeComponent();

            SetNavigationTitle("Codice Ricevuto");

            this.UserRequest = UserRequest;
        }

        private void CodiceRicevuto_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The send button is enabled once the trimmed code reaches two characters, and nothing
            // here disables it again if the text is later cleared.
            if (string.IsNullOrEmpty(CodiceRicevuto.Text) || CodiceRicevuto.Text.Trim().Length < 2)
                return;

            bNextSend.IsEnabled = true;
            SwitchColor(bNextSend);
        }

        private async void CancelRegistration_Clicked(object sender, EventArgs e)
        {
            var res = await DisplayAlert("Attenzione", "Vuoi ripetere l'intera procedura di registrazione?", "Si", "No");
            if (res)
            {
                ClearUserRequest();
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
        }

        private async void bNextSend_Clicked(object sender, EventArgs e)
        {
            if (CheckInput(UserRequest) == false)
                return;

            // Catches text emptied after the button was already enabled.
            if(string.IsNullOrEmpty(CodiceRicevuto.Text))
            {
                await DisplayAlert("Attenzione", "Codice non valido", "OK");
                return;
            }

            var phoneNumber = UserRequest.Cellulare;
            // With LoginWithEmail equal to 1 the email takes the place of the phone number, both
            // in PhoneNumber and in the stored user's Cellulare.
            if (UserRequest.LoginWithEmail == 1)
                phoneNumber = UserRequest.Email;

            var passInfo = new Telvitra.ClientWebSocket.ConnectionInfo
            {
                CardNumber = "0",
                PhoneNumber = phoneNumber,
                GoogleUUID = CrossFirebasePushNotification.Current.Token
            };

            UserRequest.ActivactionCode = CodiceRicevuto.Text.Trim();

            using (var connection = new RemoteConnectionMngr(passInfo))
            {
                var loginResp = await connection.FinalizeRegistrationRequest(UserRequest);
                // A null response ends the attempt silently, with no alert and no error recorded.
                if (loginResp != null)
                {
                    if (loginResp.Result)
                    {
                        //Salvataggio informazioni cliente
                        var user = new DBUser
                        {
                            Cellulare = phoneNumber,
                            BlackList = false,
                            AnnoNascita = UserRequest.Year,
                            Cognome = UserRequest.Nickname,
                            Comune = UserRequest.City,
                            Email = UserRequest.Email,
                            GDPR = loginResp.GDPR,
                            GoogleUUID = CrossFirebasePushNotification.Current.Token,
                            LastUpdate = loginResp.DateTime,
                            QRStringNumber = loginResp.Message,
                            SchedaNumber = loginResp.CardNumber.ToString(),
                            Sesso = UserRequest.Sex,
                            TotPoint = 0.00f
                        };

                        using (var DB = new SqlLiteCtrl())
                        {
                            DB.SaveUserInfo(user);
                        }

                        // Started with the same record just written to the local database.
                        UpdateDataThread.Instance.Start(user);

                        //Navigo verso la pagina principale
                        ClearUserRequest();

                        Application.Current.MainPage = new MainPage();

                        // Runs after the main page is replaced, while the connection is still open
                        // inside the using block.
                        await connection.UpdateGoogleIDAsync();
                    }
                    else
                    {
                        // Errors are counted only for an explicit rejection, not for a null
                        // response.
                        LoginAttempt.Instance.AddError();
                        await DisplayAlert("Attenzione", loginResp.ErrorReason, "OK");
                    }
                }
            }
        }
    }
}
