/*
 * Login help page. One button swaps the help text for a contact form. A second button checks the
 * card number, phone-or-email and description fields in that order. It stops with an alert at the
 * first empty field; otherwise it opens the device's mail composer with a prefilled message to a
 * fixed recipient.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginHelp : ContentPage
    {
        public LoginHelp()
        {
            InitializeComponent();
        }

        void bHelp_Clicked(object sender, EventArgs e)
        {
            // Shows the form in place of the help text; nothing on this page switches it back.
            frameEmail.IsVisible = true;
            helpInfo.IsVisible = false;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // IsNullOrEmpty lets whitespace-only text pass as filled in.
            if (string.IsNullOrEmpty(cardNumber.Text))
            {
                await DisplayAlert("Attenzione", "Indica il tuo numero di scheda", "OK");
            }

            else if (string.IsNullOrEmpty(phone.Text))
            {
                await DisplayAlert("Attenzione", "Indica il tuo numero di cellulare o email utilizzato in fase di registrazione", "OK");
            }

            else if (string.IsNullOrEmpty(Description.Text))
            {
                await DisplayAlert("Attenzione", "Descrivi il problema che stai riscontrando in modo da poterti aiutare", "OK");
            }

            else
            {
                // Awaited, so the composer opens only after this alert is dismissed.
                await DisplayAlert("Attenzione", "Stai inviando un messaggio dalla tua email. Riceverai la risposta nella tua email.", "OK");

                var recipients = new List<string>
                {
                    "info@helpdesk.example"
                };

                try
                {
                    var message = new EmailMessage
                    {
                        Subject = "Richiesta di aiuto per l'utilizzo dell'app",
                        Body = $"Numero della scheda: {cardNumber.Text}\n\nCellulare o email usata durante la registrazione: {phone.Text}\n\nProblema riscontrato:\n{Description.Text}",
                        To = recipients,
                    };

                    // This only opens the mail app with the draft; the user still chooses whether
                    // to send it.
                    await Email.ComposeAsync(message);
                }
                catch (FeatureNotSupportedException fbsEx)
                {
                    // This clause must precede the general Exception catch, or C# rejects it as
                    // unreachable.
                    await DisplayAlert("Attenzione", "Nel tuo cellulare non è configurata un'email.", "OK");
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Attenzione", $"Si è verificato un problema con la tua email.", "OK");
                }
            }
        }
    }
}
