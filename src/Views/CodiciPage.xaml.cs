/*
 * Lets the user enter a promotional code, uppercasing it and inserting hyphens as they type, then
 * sends it through UpdateDataThread.Instance.SendPromoCode and shows the outcome. Each failed
 * attempt increments a counter that is reset whenever the page appears, and once it passes 3 the
 * send button is hidden.
 */
using System;
using CoreTransmission.Entities.Responses;
using Telvitra.ClientWebSocket;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views
{
    /*
     * Pagina per inserire un codice promozionale
     */
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CodiciPage : ContentPage
    {
        private int count;

        public CodiciPage(string code = "")
        {
            InitializeComponent();

            this.ButtonSend.IsVisible = true;
            Error.IsVisible = false;
            MessageResult.IsVisible = false;
            if (!string.IsNullOrEmpty(code))
            {
                this.CodicePromozionale.Text = code;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // With count starting at 0, four failed attempts are allowed, and the fifth tap is
            // refused by the check in OnUtilizza.
            this.count = 0;
            this.ButtonSend.IsVisible = true;
        }

        public async void OnUtilizza(Object sender, EventArgs args)
        {
            // The limit is checked before the attempt runs, so after four failures (count 4) the
            // tap only shows the error and hides the button.
            if (count > 3)
            {
                Error.Text = "Hai effettuato troppi tentativi";
                Error.IsVisible = true;
                ButtonSend.IsVisible = false;
                return;
            }

            Error.IsVisible = false;
            MessageResult.IsVisible = false;

            if (string.IsNullOrWhiteSpace(CodicePromozionale.Text))
            {
                Error.Text = "Codice non valido";
                Error.IsVisible = true;
                count++;
                return;
            }

            var result = await UpdateDataThread.Instance.SendPromoCode(CodicePromozionale.Text);
            // A null reply counts as a failed attempt, just like blank input.
            if (result == null)
            {
                Error.Text = "Codice non valido";
                Error.IsVisible = true;
                count++;
                return;
            }

            if (!result.Result)
            {
                Error.Text = result.Message;
                Error.IsVisible = true;
                count++;
                return;
            }

            Error.IsVisible = false;
            MessageResult.Text = result.Message;
            MessageResult.IsVisible = true;
            CodicePromozionale.Text = "";

            await DisplayAlert("Codice accettato", result.Message, "OK");
        }


        /// <summary>
        /// Holds the text as last written back, so the handler can tell a newly typed character
        /// from its own write or a deletion.
        /// </summary>
        private string previous = "";
        private void CodicePromozionale_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = CodicePromozionale.Text.ToUpper();

            // Setting Text below fires this handler again. Because previous then ends with '-', no
            // second hyphen is added. Example: typing E after "ABCD" gives "ABCDE-". Deleting back
            // from "ABCDE-" to "ABCDE" does not add the hyphen again, so the user can erase it.
            if(previous.Length > 1)
            {
                if( previous[previous.Length - 1] != '-')
                {
                    if (text.Length == 5 || text.Length == 11 || text.Length == 17)
                    {
                        text += "-";
                    }
                }
            }

            previous = text;
            CodicePromozionale.Text = text;
        }
    }
}
