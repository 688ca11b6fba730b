/*
 * Logs a user in with a card number plus either a phone number or an email address. The
 * constructor reads the stored token from the local database and shows the login frame at once
 * when it gets a usable physical card number. Otherwise the page first asks for the number, and
 * bSchedaSet_Clicked checks it with the server before showing the login frame. bAccedi_Clicked
 * runs the checks in order and calls Login, which sends the card, the contact and the token, then
 * acts on the response type. LoginAttempt counts failed attempts across pages.
 */
using Telvitra.Database;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Telvitra.ClientWebSocket;
using Telvitra.DependencyServices;

using CoreTransmission.Entities;
using CoreTransmission.Entities.Responses;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginShopCard : ContentPage
    {
        /// <summary>
        /// Never null after construction, because the constructor throws when given null.
        /// </summary>
        private CardPreRegistration CardInfo;
        /// <summary>
        /// Filled from the stored user record; while it is null or empty the main button closes the
        /// app instead of logging in.
        /// </summary>
        private string token = null;

        private readonly Color FidelaWhite;

        public LoginShopCard(CardPreRegistration CardInfo)
        {
            InitializeComponent();

            // Throws a plain Exception rather than ArgumentNullException, so callers catching the
            // latter will not see it.
            this.CardInfo = CardInfo ?? throw new Exception("CardInfo is null");
            FidelaWhite = new Color(249, 249, 249);

            // A virtual card, or a card number of 0 or below, falls to the manual entry frame. For
            // example, CardNumber 0 shows FrameCardNumber.
            if (CardInfo.IsPhysicalCard && CardInfo.CardNumber > 0)
            {
                Scheda.Text = CardInfo.CardNumber.ToString();
                lblNumScheda.Text = Scheda.Text;
                FrameLogin.IsVisible = true;
                
                // Exactly one of the phone and email groups is visible, chosen by LoginWithPhone.
                PhoneLogin.IsVisible = CardInfo.LoginWithPhone;
                EmailLoginGroup.IsVisible = !CardInfo.LoginWithPhone;
            }
            else
            {
                FrameCardNumber.IsVisible = true;
            }

            using (SqlLiteCtrl sql = new SqlLiteCtrl())
            {
                // GoogleUUID from the local user record becomes the token sent with every login
                // from this page.
                DBUser user = sql.GetUserInfo();
                token = user.GoogleUUID;
            }

            if( string.IsNullOrEmpty(token) )
            {
                ErrorMessage.IsVisible = true;
                ErrorMessage.Text = "Servizio di notifica non pronto. Riavvia l'applicazione";
                // The relabelled button matches the same empty-token check at the top of
                // bAccedi_Clicked, which closes the app.
                bAccedi.Text = "Chiudi";
            }
        }

        /// <summary>
        /// Applies one of two app-level styles so that a button's look follows its enabled state;
        /// each validator calls this right after setting IsEnabled.
        /// </summary>
        protected void SwitchColor(Button button)
        {
            if (button.IsEnabled)
            {
                button.Style = (Style)Application.Current.Resources["ButtonStyle"];
            }
            else
            {
                button.Style = (Style)Application.Current.Resources["WhiteButtonStyle"];
            }
        }

        private async void bSchedaSet_Clicked(object sender, EventArgs e)
        {
            lblNumScheda.Text = Scheda.Text;
            // The entry frame is hidden before the server call, and every failure below pops the
            // page, so the frame is never shown again here.
            FrameCardNumber.IsVisible = false;
            ConnectionInfo info = new ConnectionInfo()
            {
                CardNumber = Scheda.Text.Trim(),
                PhoneNumber = "0",
            };

            using (RemoteConnectionMngr connection = new RemoteConnectionMngr(info))
            {
                CardPreRegistration response = await connection.CheckCardNumber();
                if (response == null)
                {
                    // A null response pops the page without counting a failed attempt, unlike the
                    // invalid and unregistered cases.
                    DisplayMessage("Errore di comunicazione");
                    await Navigation.PopAsync();
                    return;
                }

                if (response.IsValid == false)
                {
                    DisplayMessage("Scheda non valida");
                    LoginAttempt.Instance.AddError();
                    await Navigation.PopAsync();
                    return;
                }

                if (response.IsRegistered == false)
                {
                    // A server message is preferred over the built-in text.
                    if (!string.IsNullOrEmpty(response.Message))
                    {
                        DisplayMessage(response.Message);
                    }
                    else
                    {
                        DisplayMessage("Scheda non registrata. Avvia la procedura che usa la fotocamera per registrare la scheda");
                    }
                    LoginAttempt.Instance.AddError();
                    await Navigation.PopAsync();
                    return;
                }

                // Reached only when the card is both valid and registered.
                FrameLogin.IsVisible = true;

                PhoneLogin.IsVisible = response.LoginWithPhone;
                EmailLoginGroup.IsVisible = !response.LoginWithPhone;
            }
        }

        /// <summary>
        /// Queues the alert on the main thread and returns at once, so callers go on to PopAsync
        /// without waiting for the user to dismiss it.
        /// </summary>
        private void DisplayMessage(string text)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await DisplayAlert("Attenzione", text, "OK");
            });
        }

        /// <summary>
        /// Being async void, it cannot be awaited by bAccedi_Clicked, and its errors surface on the
        /// UI thread.
        /// </summary>
        private async void Login(string CardNumber, string IDAccess)
        {
            ErrorMessage.IsVisible = false;
            if (string.IsNullOrEmpty(CardNumber) == true)
            {
                ErrorMessage.IsVisible = true;
                ErrorMessage.Text = "Numero scheda non valido";
                return;
            }

            if (string.IsNullOrEmpty(IDAccess) == true)
            {
                ErrorMessage.IsVisible = true;
                if( IDAccess.Contains('@'))
                    ErrorMessage.Text = "email non valida";
                else
                    ErrorMessage.Text = "Numero cellulare non valido";
                return;
            }

            // The token read in the constructor travels as GoogleUUID alongside the card and
            // contact.
            ConnectionInfo info = new ConnectionInfo()
            {
                CardNumber = CardNumber,
                PhoneNumber = IDAccess,
                GoogleUUID = token,
            };

            using ( RemoteConnectionMngr connection = new RemoteConnectionMngr(info) )
            {
                MessageObject response = await connection.DoLoginAsync();
                if (response != null)
                {
                    DBUser user;
                    // The concrete response type is picked by the ObjectName string and then cast,
                    // so these names must match the server's exactly.
                    switch (response.ObjectName)
                    {
                        case "UserResponse":
                            UserResponse loginData = (UserResponse)response;
                            user = DBUser.GetFrom(loginData, IDAccess, CardNumber, token);

                            // A blacklisted card only gets an alert: nothing is saved, the page
                            // stays open and no failed attempt is counted.
                            if (loginData.BlackList)
                            {
                                if (!string.IsNullOrWhiteSpace(loginData.Message) )
                                    await DisplayAlert("Attenzione", loginData.Message, "OK");
                                else
                                    await DisplayAlert("Attenzione", "La scheda e' bloccata", "OK");
                                break;
                            }

                            // Only a GDPR value of 1 saves the user locally, starts the update
                            // thread and swaps in the main page. The Google ID update then runs on
                            // the still-open connection.
                            if (loginData.GDPR == 1)
                            {
                                using (SqlLiteCtrl db = new SqlLiteCtrl())
                                {
                                    db.SaveUserInfo(user);
                                }

                                UpdateDataThread.Instance.Start(user);
                                Application.Current.MainPage = new MainPage();
                                await connection.UpdateGoogleIDAsync();
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(loginData.Message))
                                {
                                    await DisplayAlert("Attenzione", loginData.Message, "OK");
                                }
                                Application.Current.MainPage = new SetGDPRPage(user);
                            }
                            break;
                        case "LoginResponse":
                            LoginResponse data = (LoginResponse)response;

                            // The reason is shown even when Result is true. The input fields are
                            // cleared only on a false Result, yet the attempt is counted in both
                            // cases.
                            ErrorMessage.IsVisible = true;
                            ErrorMessage.Text = data.ErrorReason;
                            if (!data.Result)
                            {
                                Cellulare.Text = "";
                                Email.Text = "";
                                await DisplayAlert("Attenzione", data.ErrorReason, "OK");
                            }
                            LoginAttempt.Instance.AddError();
                            break;
                        default:
                            // An unknown response type counts as a failed attempt.
                            LoginAttempt.Instance.AddError();
                            break;
                    }
                }
                else
                {
                    ErrorMessage.IsVisible = true;
                    // A null response is split into server down and no internet by testing the
                    // connection; neither case counts as an attempt.
                    if( RemoteConnection.TestConnection() )
                    {
                        ErrorMessage.Text = "Server Telvitra.Cloud non disponibile";
                        await DisplayAlert("Attenzione", "Il server Telvitra.Cloud non e' al momento disponibile. Riprova piu' tardi", "OK");
                    }
                    else
                    {
                        ErrorMessage.Text = "Nessuna connessione ad internet rilevata";
                        await DisplayAlert("Attenzione", "Attiva la connessione ad internet", "OK");
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order: missing token, then the attempt limit, then the card
        /// number, so a locked-out user never reaches the server.
        /// </summary>
        private void bAccedi_Clicked(object sender, EventArgs e)
        {
            if( string.IsNullOrEmpty(token) )
            {
                DependencyService.Get<ICloseApplication>()?.closeApplication();
                return;
            }

            // Failed logins on this page count towards the same hourly limit as the login page.
            if (!LoginAttempt.Instance.CheckLoginCount())
            {
                ErrorMessage.IsVisible = true;
                ErrorMessage.Text = LoginAttempt.LockedMessage;
                return;
            }

            // Rejects empty text and numbers beyond the range of long, such as 20 digits.
            if (!long.TryParse(Scheda.Text, out _))
            {
                DisplayAlert("Attenzione", "Numero scheda non valido", "OK");
                return;
            }

            if (Cellulare.Text?.Length > 0)
            {
                Login(Scheda.Text, Cellulare.Text);
            }
            if (Email.Text?.Length > 0)
            {
                Login(Scheda.Text, Email.Text);
            }
        }

        private void Scheda_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;
            if (entry == null)
                return;

            if (entry.Text == null)
                return;

            // Keeps only ASCII digits. Setting Text raises this handler again, which then finds
            // nothing to strip. For example, "12a34" becomes "1234", which is long enough to
            // enable the button.
            string Filtered = "";
            foreach (var c in entry.Text)
            {
                if (c >= '0' && c <= '9')
                {
                    Filtered += c;
                }
            }
            entry.Text = Filtered;

            // The button stays disabled below four digits, so "123" cannot be submitted.
            bSchedaSet.IsEnabled = entry.Text.Length >= 4;
            SwitchColor(bSchedaSet);
        }
        
        private void Cellulare_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;
            if (entry == null)
                return;
            if (entry.Text == null)
                return;

            // A leading "+39" is dropped only when more follows it; "+39" alone is left for the
            // digit filter, which turns it into "39".
            // Forms defers a Text set made inside this handler, so the trim works on a local copy.
            string text = entry.Text;
            // Example: "+393331234" loses the prefix and becomes "3331234".
            if (text.StartsWith("+39"))
            {
                if (text.Length > 3)
                    text = text.Substring(3);
            }

            string Filtered = "";
            foreach (var c in text)
            {
                if (c >= '0' && c <= '9')
                {
                    Filtered += c;
                }
            }

            entry.Text = Filtered;
            // Requires at least seven digits starting with '3'. "3331234" enables the button,
            // while "4331234" or "333123" do not.
            bAccedi.IsEnabled = entry.Text.Length >= 7 && entry.Text[0] == '3';
            SwitchColor(bAccedi);
        }
        private void Email_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Enabled only when the text holds both '@' and '.', in any order. "a.b@c" passes and
            // "ab@c" does not.
            bAccedi.IsEnabled = true;

            if (!Email.Text.Contains('@'))
                bAccedi.IsEnabled = false;

            if (!Email.Text.Contains('.'))
                bAccedi.IsEnabled = false;

            SwitchColor(bAccedi);
        }


        private void bHelp_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before the help page appears.
            Navigation.PushAsync(new Login.LoginHelp());
        }
    }
}
