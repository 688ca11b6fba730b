/*
 * Scans a card code with a camera view, checks it against a remote service and sends the user to
 * the next login step. Appearing asks for portrait-only via MessagingCenter and starts scanning;
 * disappearing stops scanning and allows landscape again. A scan result goes to CheckQRCardNumber
 * with its text and barcode format. Registered cards lead to a login page, unregistered ones to a
 * welcome page with a new-user request, and failures return to the root page with a message. Each
 * forward navigation runs on the main thread and removes this page afterwards, so going back skips
 * the scanner.
 */
using System;
using Telvitra.ClientWebSocket;
using CoreTransmission.Entities;
using CoreTransmission.Entities.Responses;
using Telvitra.Views.Login.Registration;

using Xamarin.Forms;


namespace Telvitra.Views.Login
{
    public partial class DetectCardNumberPage
    {
       
        public DetectCardNumberPage()
        {
            InitializeComponent();
        }
        protected override void OnDisappearing()
        {
            // Both scanning and analysis are switched off before leaving, so the view stops
            // working on frames once the page is gone.
            scanView.IsScanning = false;
            scanView.IsAnalyzing = false;
            MessagingCenter.Send<DetectCardNumberPage>(this, "allowLandScapePortrait");
            base.OnDisappearing();
        }
        protected override void OnAppearing()
        {
            MessagingCenter.Send<DetectCardNumberPage>(this, "preventLandScape");
            base.OnAppearing();
            try
            {
                // If enabling the scanner throws, the alert asks for camera permission and the
                // stack pops back to root.
                scanView.IsScanning = true;
            }
            catch(Exception ex)
            {
                DisplayAlert("Attenzione", "E' necessario dare il permesso della telecamera per poter fare la scansione della scheda", "OK");
                Navigation.PopToRootAsync();
            }
        }

        public async void scanView_OnScanResult(ZXing.Result result)
        {
            // Scanning stops first, so further frames do not start more card checks while this one
            // is awaited.
            scanView.IsScanning = false;
            ConnectionInfo info = new ConnectionInfo { CardNumber = "0", PhoneNumber = "0" };
            using (RemoteConnectionMngr connection = new RemoteConnectionMngr(info))
            {
                var resultCheckCard = await connection.CheckQRCardNumber(result.Text,result.BarcodeFormat.ToString());
                // A null reply is treated as a communication failure.
                if (resultCheckCard == null)
                {
                    GoToRootPage("Errore comunicazione");
                    return;
                }
                if (resultCheckCard.IsValid)
                {
                    if (resultCheckCard.IsRegistered)
                    {
                        //utente già registrato posso fare login
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PushAsync(new LoginShopCard(resultCheckCard));
                            // Removing the scanner after the push leaves the new page directly
                            // above the earlier one.
                            Navigation.RemovePage(this);
                        });

                    }
                    else
                    {
                        // An unregistered card starts registration, keeping its number as text and
                        // its shop ID.
                        NewUserRequest user = new NewUserRequest()
                        {
                            PhysicalCardNumber = resultCheckCard.CardNumber.ToString(),
                            IDShop = resultCheckCard.IDShop
                        };

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Navigation.PushAsync(new WellcomePage(user));
                            Navigation.RemovePage(this);
                        });

                    }
                }
                else
                {
                    // An invalid card shows the service's message, or a generic one when that
                    // message is empty.
                    if (String.IsNullOrEmpty(resultCheckCard.Message))
                        GoToRootPage("Scheda non valida");
                    else
                        GoToRootPage(resultCheckCard.Message);
                }

            }

        }

        void ManualEntry_Clicked(object sender, EventArgs e)
        {
            // Manual entry skips scanning and passes a pre-registration marked as a physical card.
            CardPreRegistration card = new CardPreRegistration { IsPhysicalCard = true };

            scanView.IsScanning = false;
            scanView.IsEnabled = false;
            Navigation.PushAsync(new LoginShopCard(card));
            Navigation.RemovePage(this);
        }

        /// <summary>
        /// Runs on the main thread because the scan callback may not; it pops to root first, then
        /// shows the alert only for a non-empty message.
        /// </summary>
        private void GoToRootPage(string message)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopToRootAsync();
                if (!String.IsNullOrEmpty(message))
                {
                    await DisplayAlert("Attenzione", message, "OK");
                }

            });

        }
    }

}
