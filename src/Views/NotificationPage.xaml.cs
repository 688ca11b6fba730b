/*
 * Shows one notification bound to a NotificationView. From there the user can dismiss or delete
 * it, open a linked promotion or promo code, or follow an update link. With a previous model, the
 * page offers Delete and hides OK. Without one, it offers OK, hides Delete and sets its own title.
 * Every exit path calls SetView on the view model first.
 */
using CoreTransmission.Entities.Responses;
using Telvitra.ClientWebSocket;
using Telvitra.DependencyServices;
using Telvitra.Models;
using Telvitra.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Device;

namespace Telvitra.Views
{
    public partial class NotificationPage : ContentPage
    {
        private NotificationView viewModel;
        /// <summary>
        /// Only the two-argument constructor stores it; the single-argument one sets it to null,
        /// and no handler here reads it.
        /// </summary>
        private NotificationViewModel previousModel;
        private const string OpenPromoText = "Apri promozione";
        private const string OpenPromoCodeText = "Usa il codice";

        public NotificationPage(NotificationView viewModel, NotificationViewModel previousModel)
        {
            InitializeComponent();

            this.previousModel = previousModel;

            buttonOK.IsVisible = false;
            buttonDelete.IsVisible = true;
            buttonPromoID.IsVisible = false;

            // A positive promo ID wins over a promo code, so a notification with both shows the
            // promotion label.
            if (viewModel.OpenPromoID > 0)
            {
                buttonPromoID.IsVisible = true;
                buttonPromoID.Text = OpenPromoText;
            }
            else if (!string.IsNullOrEmpty(viewModel.OpenPromoCode))
            {
                buttonPromoID.IsVisible = true;
                buttonPromoID.Text = OpenPromoCodeText;
            }

            // The model is also kept in the field because the handlers read its promo and
            // navigation flags.
            BindingContext = this.viewModel = viewModel;
        }

        private void CloseHandling()
        {
            viewModel.SetView();
        }

        /// <summary>
        /// Runs the same SetView call as the buttons before the default back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            CloseHandling();

            return base.OnBackButtonPressed();
        }

        public NotificationPage(NotificationView viewModel)
        {
            InitializeComponent();

            Title = "Notifica";

            previousModel = null;

            buttonOK.IsVisible = true;
            buttonDelete.IsVisible = false;
            buttonPromoID.IsVisible = false;
            if (viewModel.OpenPromoID > 0)
            {
                buttonPromoID.IsVisible = true;
                buttonPromoID.Text = OpenPromoText;
            }
            else if (!string.IsNullOrEmpty(viewModel.OpenPromoCode))
            {
                buttonPromoID.IsVisible = true;
                buttonPromoID.Text = OpenPromoCodeText;
            }

            BindingContext = this.viewModel = viewModel;
        }

        /// <summary>
        /// Both branches can run: with an ID and a code, the promotion page is pushed first and the
        /// codes page on top of it.
        /// </summary>
        private async void OpenPromo(object sender, EventArgs args)
        {
            viewModel.SetView();

            if (viewModel.OpenPromoID > 0)
            {
                // Aggiorna le offerte sul backend
                await UpdateDataThread.Instance.UpdatePromotions(true);

                var promoBackEnd = UpdateDataThread.Instance.Promotions.Find(x => x.ID == viewModel.OpenPromoID);
                if (promoBackEnd != null)
                {
                    PromotionView promo = new PromotionView(promoBackEnd);
                    await Navigation.PushAsync(new PromoDetailPage(promo));
                }
                else
                {
                    // If the ID is not in the refreshed list, falls back to the general promotions
                    // page.
                    await Navigation.PushAsync(new PromoPage());
                }
            }
            if (!string.IsNullOrEmpty(viewModel.OpenPromoCode))
            {
                await Navigation.PushAsync(new CodiciPage(viewModel.OpenPromoCode));
            }
        }

        private void ReadOK(object sender, EventArgs args)
        {
            CloseHandling();

            // The update link is chosen by platform, with a web page for any platform other than
            // Android and iOS.
            if (viewModel.GoToUpdatePage)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    Launcher.OpenAsync("https://play.google.com/store/apps/details?id=example.loyaltyapp");
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    Launcher.OpenAsync("https://apps.apple.com/it/app/loyaltyapp/id0000000000");
                }
                else
                {
                    Launcher.OpenAsync("https://www.loyaltyapp.example/app");
                }
            }

            // Closing the app is tried only on Android. Elsewhere CanClose is ignored: the page
            // pops when MainPage is the root, otherwise the root is replaced by the user's main
            // page.
            if (viewModel.CanClose && Device.RuntimePlatform == Device.Android)
            {
                // If no ICloseApplication service is registered, the null-conditional call does
                // nothing and the page stays open.
                DependencyService.Get<ICloseApplication>()?.closeApplication();
            }
            else if (Application.Current.MainPage is MainPage)
            {
                Navigation.PopAsync();
            }
            else
            {
                Application.Current.MainPage = UserModel.Instance.MainPage;
            }
        }

        private void Delete(object sender, EventArgs args)
        {
            CloseHandling();
            // SetView runs before the deletion, and the page is popped afterwards without
            // awaiting.
            UpdateDataThread.Instance.DeleteNotification(viewModel.Notification);
            Navigation.PopAsync();
        }
    }
}
