/*
 * Lets the user choose email or mobile phone as the registration contact, checks the entry while
 * it is typed and sends the registration request to the server. The toggle shows one entry and
 * clears the other. Each text change disables the next button, and only a passing check enables it
 * again. On click, the contact and a LoginWithEmail flag (1 for email, 0 for phone) go into the
 * shared UserRequest. On success, the request is saved and the page is replaced by SetCodePage
 * with the same request.
 */
using CoreTransmission.Entities;
using Telvitra.ClientWebSocket;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views.Login.Registration
{
    public partial class RegistrationTypePage : BaseRegistration
    {
        private NewUserRequest UserRequest;

        public RegistrationTypePage(NewUserRequest UserRequest)
        {
            InitializeComponent();

            SetNavigationTitle("Tipo Accesso");

            this.UserRequest = UserRequest;

        }


        private void EmailLogin_Toggled(object sender, ToggledEventArgs e)
        {
             Email.IsVisible = EmailLogin.IsToggled;
             EmailSuggestion.IsVisible = EmailLogin.IsToggled;

             Cellulare.IsVisible = !EmailLogin.IsToggled;


            // Both branches read visibility that was just set from the toggle, so exactly one
            // runs. Clearing the hidden entry can fire its TextChanged handler, which writes its
            // own text to lblCellulare, so the label is set after the clear to take its place.
            if (Email.IsVisible == true)
            {
                Cellulare.Text = "";
                LoginDescription.Text = "Con la mia e-mail";
                lblCellulare.Text = "Inserisci la tua email";
            }
            else if (Cellulare.IsVisible == true)
            {
                Email.Text = "";
                LoginDescription.Text = "Con il cellulare";
                lblCellulare.Text = "Inserisci il tuo cellulare";
            }

            // The newly shown entry has not been checked yet; its TextChanged handler enables the
            // button again once the input passes.
            bNextEmail.IsEnabled = false;

            SwitchColor(bNextEmail);

        }

        async void bNextEmail_Clicked(object sender, EventArgs e)
        {
            string Contatto;
            // The button stays hidden while the server call runs, so a second tap cannot send
            // another request; it is shown again after the reply is handled.
            bNextEmail.IsVisible = false;

            if (EmailLogin.IsToggled == false)
            {
                if (string.IsNullOrEmpty(Cellulare.Text))
                {
                    return;
                }

                // The phone number is trimmed, matching the trimmed value checked in
                // Cellulare_TextChanged, while the email is stored exactly as typed.
                Contatto = Cellulare.Text.Trim();
                UserRequest.Cellulare = Contatto;
                UserRequest.LoginWithEmail = 0;
            }
            else
            {
                if (string.IsNullOrEmpty(Email.Text))
                {
                    return;
                }

                Contatto = Email.Text;

                UserRequest.Email = Email.Text;
                UserRequest.LoginWithEmail = 1;
            }


            // The contact goes into PhoneNumber whether it is an email or a phone number.
            var ConnectionInfo = new ConnectionInfo
            {
                CardNumber = "0",
                PhoneNumber = Contatto,
                GoogleUUID = Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current.Token
            };


            // The using declaration disposes the connection only when the method ends, after the
            // alerts and the navigation.
            using var Connection = new RemoteConnectionMngr(ConnectionInfo);


            var Response = await Connection.RegistrationRequest(UserRequest);

            // A null response is reported as an unreachable server, while a false Result is a
            // refusal. Only a refusal that carries a reason is passed to LoginAttempt.
            if (Response == null)
            {
                await DisplayAlert("Attenzione", "Server non disponibile. Riprova più tardi", "OK");
            }
            else if (Response.Result == false)
            {
                if (!string.IsNullOrWhiteSpace(Response.ErrorReason))
                {
                    LoginAttempt.Instance.AddError();
                    await DisplayAlert("Attenzione", Response.ErrorReason, "OK");
                }
                else
                {
                    await DisplayAlert("Attenzione", "Errore di comunicazione. Riprova più tardi", "OK");
                }
            }
            else
            {
                Save(UserRequest);

                if (UserRequest.LoginWithEmail == 1)
                {
                    await DisplayAlert("Email inviata", "Ti è stata inviata un'email nella casella di posta indicata. Se non ricevi l'email controlla nella cartella spam o ripeti la registrazione.", "OK");
                }
                else
                {
                    await DisplayAlert("SMS inviato", "Ti è stato inviata un sms al numero da te indicato. Se non ricevi l'sms entro qualche minuto ripeti la registrazione.", "OK");
                }

                // This replaces MainPage instead of pushing a page, so there is no back navigation
                // to this page.
                App.Current.MainPage = new SetCodePage(UserRequest);

            }


            bNextEmail.IsVisible = true;



        }


        void Email_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The button is disabled before any check, so every early return leaves it disabled.
            if(bNextEmail.IsEnabled)
            {
                bNextEmail.IsEnabled = false;
            }

            SwitchColor(bNextEmail);

            // The only check is that an '@' and a '.' appear somewhere in the text, so "a.b@c"
            // passes.
            if (string.IsNullOrEmpty(Email.Text) || !Email.Text.Contains('@') || !Email.Text.Contains('.'))
            {
                lblCellulare.Text = "Email non valida";
                return;
            }


            lblCellulare.Text = "e-mail valida";

            bNextEmail.IsEnabled = true;
            SwitchColor(bNextEmail);
        }

        void Cellulare_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (bNextEmail.IsEnabled)
            {
                bNextEmail.IsEnabled = false;
            }

            SwitchColor(bNextEmail);

            if (String.IsNullOrEmpty(Cellulare.Text))
            {
                lblCellulare.Text = "Inserisci il numero del cellulare";
                return;
            }

            // The checks, like the request, take the number without the spaces a keyboard adds.
            var Contatto = Cellulare.Text.Trim();

            if (IsDigitsOnly(Contatto) == false)
            {
                lblCellulare.Text = "Numero di cellulare contiene dei caratteri non consentiti";
                return;
            }

            // For example, "3331234567" has 10 characters and starts with '3', so it passes.
            // "0612345678" fails on its first character, and "33312345" fails because it has only
            // 8.
            if (Contatto.Length < 9 || Contatto.Length > 11 || Contatto[0] != '3')
            {
                lblCellulare.Text = "Numero di cellulare non valido";
                return;
            }

            lblCellulare.Text = "Cellulare valido";

            bNextEmail.IsEnabled = true;
            SwitchColor(bNextEmail);
        }
    }
}
