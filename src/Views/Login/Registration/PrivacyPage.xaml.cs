/*
 * Holds a pending new-user request, keeps the continue button disabled until a switch is turned
 * on, and then passes the same request to the next registration page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CoreTransmission.Entities;

namespace Telvitra.Views.Login.Registration
{
    public partial class PrivacyPage : BaseRegistration
    {
        NewUserRequest UserRequest;
        public PrivacyPage(NewUserRequest UserRequest)
        {
            SetNavigationTitle("Info Privacy");
            InitializeComponent();
            this.UserRequest = UserRequest;
        }

        void bPrivacy_Clicked(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new RegInfoPage(UserRequest));
        }

        void Switch_Toggled(System.Object sender, Xamarin.Forms.ToggledEventArgs args)
        {
            // The button follows the switch both ways, so turning the switch off disables it
            // again.
            bPrivacy.IsEnabled = args.Value;
            SwitchColor(bPrivacy);
        }
    }
}
