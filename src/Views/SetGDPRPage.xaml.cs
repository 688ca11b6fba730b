/*
 * Sends a received code to the server to record the user's acceptance of the privacy notice, then
 * saves the user locally and moves the app to the main page. Both button handlers open a
 * short-lived RemoteConnectionMngr built from the same connection details. They pick the reply's
 * handling by its ObjectName and fall back to ShowConnectionError when the call returns null. On
 * success the shared user object is marked with GDPR set to 1 before it is saved.
 */
using Telvitra.ClientWebSocket;
using Telvitra.Database;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CoreTransmission.Entities.Responses;
using System;

namespace Telvitra.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetGDPRPage : ContentPage
    {
        /// <summary>
        /// Built once in the constructor from the stored user, so every request from this page
        /// sends the same card number, phone number and device id.
        /// </summary>
        readonly ConnectionInfo connectionInfo;
        /// <summary>
        /// This is the instance passed in by the caller, and a successful confirmation changes it
        /// directly.
        /// </summary>
        readonly DBUser user;

        public SetGDPRPage(DBUser user)
        {
            InitializeComponent();
            this.user = user;

            this.connectionInfo = new ConnectionInfo {
                CardNumber = user.SchedaNumber,
                PhoneNumber = user.Cellulare,
                GoogleUUID = user.GoogleUUID
            };
        }

        /// <summary>
        /// Checks run in order: first the code field must not be empty, then the privacy switch
        /// must be on, and only then is the server called.
        /// </summary>
        public async void OnConferma(object sender, EventArgs args)
        {
            // Hides any message left over from an earlier attempt before the checks run.
            ErrorMessage.IsVisible = false;
            if (string.IsNullOrEmpty(this.CodiceRicevuto.Text))
            {
                ErrorMessage.IsVisible = true;
                ErrorMessage.Text = "Codice non valido";
                return;
            }
            // An empty code only shows the inline message, while an unaccepted notice also shows
            // an alert.
            if (!this.SwitchPrivacy.IsToggled)
            {
                ErrorMessage.IsVisible = true;
                ErrorMessage.Text = "Informativa privacy non accettata";
                await DisplayAlert("Attenzione", ErrorMessage.Text, "OK");
                return;
            }
            
            // The connection is disposed when the block ends, which is after the main page has
            // been set on success.
            using (var connection = new RemoteConnectionMngr(connectionInfo))
            {
                var ret = await connection.SetGDPR(CodiceRicevuto.Text);
                if (ret != null)
                {
                    // The reply's ObjectName decides which response type it is cast to.
                    switch (ret.ObjectName)
                    {
                        case "LoginResponse":
                            var response = ret as LoginResponse;
                            // When Result is false, ErrorReason is shown and the user is neither
                            // changed nor saved.
                            if (!response.Result)
                            {
                                ErrorMessage.IsVisible = true;
                                ErrorMessage.Text = response.ErrorReason;
                                return;
                            }
                            // The flag is set before saving so the stored record shows the
                            // acceptance. Background updates then start, and replacing MainPage
                            // leaves this page.
                            user.GDPR = 1;
                            using (var db = new SqlLiteCtrl())
                                db.SaveUserInfo(user);
                            
                            UpdateDataThread.Instance.Start(user);
                            Application.Current.MainPage = new MainPage();
                            break;
                        // On success this follows the same steps as a successful LoginResponse. On
                        // failure, Message is shown both inline and in an alert.
                        case "GDPRResponse":
                            var gResp = ret as GDPRResponse;
                            if (gResp.Success)
                            {
                                user.GDPR = 1;
                                using (var db = new SqlLiteCtrl()) 
                                    db.SaveUserInfo(user);
                                UpdateDataThread.Instance.Start(user);
                                Application.Current.MainPage = new MainPage();
                                break;
                            }
                            else
                            {
                                ErrorMessage.IsVisible = true;
                                ErrorMessage.Text = gResp.Message;
                                await DisplayAlert("Attenzione", gResp.Message, "OK");
                                break;
                            }
                        // Any other ObjectName gets a generic inline message and no alert.
                        default:
                            ErrorMessage.IsVisible = true;
                            ErrorMessage.Text = "Risposta server errata";
                            break;
                    }
                }
                else
                {
                    await ShowConnectionError();
                }
            } 
        }

        public async void OnNuovoCodice(object sender, EventArgs args)
        {
            // A new code also needs the privacy switch to be on, but not the code field.
            if (!this.SwitchPrivacy.IsToggled)
            {
                ErrorMessage.IsVisible = true;
                ErrorMessage.Text = "Informativa privacy non accettata";
                return;
            }
            using (var connection = new RemoteConnectionMngr(connectionInfo))
            {
                var ret = await connection.GetNewActivationSMS();
                if (ret != null)
                {
                    // The label shows the server's message whether the request succeeded or
                    // failed.
                    ErrorMessage.IsVisible = true;
                    if(ret.ObjectName == "GDPRResponse")
                    {
                        var gdpr = ret as GDPRResponse;
                        ErrorMessage.Text = gdpr.Message;
                        // Once disabled, the button stays off for as long as this page instance
                        // exists.
                        if (gdpr.Success) 
                            this.bNuovoSMS.IsEnabled = false;
                    }
                    else
                        ErrorMessage.Text = "Risposta server errata";
                }
                else
                    await ShowConnectionError();
            }
        }

        /// <summary>
        /// Tells the two failures apart with TestConnection: true means the server is unreachable,
        /// and false means there is no internet.
        /// </summary>
        private async System.Threading.Tasks.Task ShowConnectionError()
        {
            ErrorMessage.IsVisible = true;
            if (RemoteConnection.TestConnection())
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
