/*
 * Collects birth year and sex during registration, writes them into the request passed in, then
 * pushes the city page carrying that same request and view model.
 */
using System;
using CoreTransmission.Entities;
using Telvitra.ViewModels;
using Xamarin.Forms;

namespace Telvitra.Views.Login.Registration
{
    public partial class PersonalInfoPage : BaseRegistration
    {
        private NewUserRequest UserRequest;
        private NewUserViewModel viewModel;

        public PersonalInfoPage (NewUserRequest UserRequest)
		{
            InitializeComponent();
            BindingContext = viewModel = new NewUserViewModel();

            this.UserRequest = UserRequest;
            this.SetNavigationTitle("Info");

        }

        void Anno_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 while a picker has no choice, so the button stays disabled until
            // both pickers are set.
            bNextYear.IsEnabled = Anno.SelectedIndex < 0 || Sesso.SelectedIndex < 0 ? false : true;
            this.SwitchColor(bNextYear);
        }

        void bNextYear_Clicked(object sender, EventArgs e)
        {
            UserRequest.Year = Int32.Parse(Anno.SelectedItem.ToString());
            // Picker labels map to codes: Maschio 1, Femmina 0, Altro 2; any other text leaves Sex
            // unchanged.
            switch (Sesso.SelectedItem.ToString())
            {
                case "Maschio":
                    UserRequest.Sex = 1;
                    break;
                case "Femmina":
                    UserRequest.Sex = 0;
                    break;
                case "Altro":
                    UserRequest.Sex = 2;
                    break;
                default:
                    break;
            }

            UserRequest.Promotions = 1;

            // The same request and view model objects go to the city page.
            Navigation.PushAsync(new CityPage(UserRequest, viewModel));
        }
    }
}
