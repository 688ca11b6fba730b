/*
 * A registration step collects one text entry, enables the next button only for input longer than
 * two trimmed characters, then saves it as the request's nickname and passes the request on to the
 * personal-info page.
 */
using CoreTransmission.Entities;
using System;
using Xamarin.Forms;

namespace Telvitra.Views.Login.Registration
{
    public partial class RegInfoPage : BaseRegistration
    {
        private NewUserRequest UserRequest;
        public RegInfoPage(NewUserRequest UserRequest) : base()
        {
            InitializeComponent();
            SetNavigationTitle("Identificativo");
            this.UserRequest = UserRequest;
        }

        private void Cognome_TextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, "  Al " trims to "Al", whose length of 2 leaves the button disabled.
            bNextName.IsEnabled = Cognome.Text.Trim().Length > 2;
            SwitchColor(bNextName);
        }

        private void bNextName_Clicked(object sender, EventArgs e)
        {
            UserRequest.Nickname = Cognome.Text.Trim();
            Navigation.PushAsync(new PersonalInfoPage(UserRequest));
        }
    }
}
