/*
 * Shows a welcome screen for a new-user request, choosing the physical-card or virtual panel by
 * whether a card number is present, and passes the same request on to the privacy page when the
 * user continues.
 */
using System;
using CoreTransmission.Entities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views.Login.Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WellcomePage : BaseRegistration
    {
        NewUserRequest UserRequest;
        public WellcomePage (NewUserRequest UserRequest)
		{
			InitializeComponent ();
            SetNavigationTitle("Benvenuto");
            this.UserRequest = UserRequest;
            // A null or empty card number takes the virtual path, where a non-null result from
            // Load replaces the application's main page and the constructor returns early.
            if (string.IsNullOrEmpty(UserRequest.PhysicalCardNumber))
            {
                InfoPhysic.IsVisible = false;
                InfoVirtual.IsVisible = true;
                var loadedUserRequest = Load();
                if(loadedUserRequest != null)
                { 
                    Application.Current.MainPage = new SetCodePage(loadedUserRequest);
                    return;
                }
                
            }
            else
            {
                CardNumber.Text = UserRequest.PhysicalCardNumber;
                ClearUserRequest();
            }


        }

        private void bNext_Clicked(object sender, EventArgs e)
        {

            Navigation.PushAsync(new PrivacyPage(UserRequest));
        }
    }
}
