/*
 * Backs an information page with commands that open outside targets through Xamarin.Essentials: a
 * web page, a prefilled email, a phone dial and two social pages. Each command is created once in
 * the constructor and exposed as a read-only ICommand for binding. The email command reads the
 * stored user from the local SQLite store each time it runs, so the subject carries the card
 * number current at tap time.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Telvitra.Database;

namespace Telvitra.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        [System.Obsolete]
        public AboutViewModel()
        {
            Title = "Info App";
            OpenWebCommand = new Command(() => Launcher.OpenAsync(new Uri("https://www.loyaltyapp.example")));
            SendEmail = new Command(() =>
            {
                // Despite its name, this list is used as the To recipients of the message.
                List<string> ccList = new List<string>();
                ccList.Add("info@loyaltyapp.example");

                DBUser user;
                // The controller is disposed right after the read; only the returned user is used
                // below.
                using (SqlLiteCtrl sqLite = new SqlLiteCtrl())
                {
                    user = sqLite.GetUserInfo();
                }

                try
                {
                    var message = new EmailMessage
                    {
                        Subject = "Richiesta informazioni scheda " + user.SchedaNumber,
                        Body = "<Scrivi qui la tua richiesta>",
                        To = ccList
                    };
                    // The compose task is started and discarded, so the catches below only see
                    // exceptions thrown before ComposeAsync returns its task.
                    _ = Email.ComposeAsync(message);
                }
                catch (FeatureNotSupportedException)
                {
                }
                catch (Exception)
                {
                }
            });

            CallCentralino = new Command(() => Launcher.OpenAsync("tel:0123456789"));
            OpenFacebook = new Command(() => Launcher.OpenAsync(new Uri("https://it-it.facebook.com/loyaltyappcard/")));
            OpenInstagram = new Command(() => Launcher.OpenAsync(new Uri("https://www.instagram.com/loyaltyapp"))); ;
        }

        public ICommand OpenWebCommand { get; }

        public ICommand SendEmail { get; }
        public ICommand CallCentralino { get; }
        public ICommand OpenFacebook { get; }
        public ICommand OpenInstagram { get; }
    }
}
