/*
 * Sign-up pages derive from this class. They share a styled title, a button style that follows
 * IsEnabled, and one NewUserRequest stored as JSON under a single key in
 * Application.Current.Properties. Each page Loads what earlier pages Saved, and ClearUserRequest
 * drops it. CheckInput decides whether the request may be sent.
 */
using System;
using System.Linq;
using CoreTransmission.Entities;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Telvitra.Views.Login.Registration
{
    /// <summary>
    /// Base of the sign-up pages: title, button look and the sign-up request kept across restarts.
    /// </summary>
    public class BaseRegistration : ContentPage
    {
        const string UserRequestKey = "USERREQUEST";

        public BaseRegistration()
        {
        }

        protected void SetNavigationTitle(string title)
        {
            // The TelvitraWhite resource must exist in the app's resources, or the lookup throws.
            NavigationPage.SetTitleView(this, new Label
            {
                Text = title,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)Application.Current.Resources["TelvitraWhite"]
            });
        }

        protected void SwitchColor(Button button)
        {
            // The style follows the button's current state, so call this after changing IsEnabled.
            if (button.IsEnabled)
            {
                button.Style = (Style)Application.Current.Resources["ButtonStyle"];
            }
            else
            {
                button.Style = (Style)Application.Current.Resources["WhiteButtonStyle"];
            }
        }

        protected void Save(NewUserRequest userRequest)
        {
            // Xamarin.Forms persists Properties when the app goes to sleep or on
            // SavePropertiesAsync, so the request can outlive a restart.
            Application.Current.Properties[UserRequestKey] = JsonConvert.SerializeObject(userRequest);
        }

        protected NewUserRequest Load()
        {
            if (Application.Current.Properties.TryGetValue(UserRequestKey, out object value) && value != null)
            {
                return JsonConvert.DeserializeObject<NewUserRequest>(value as string);
            }
            return null;
        }

        protected void ClearUserRequest()
        {
            Application.Current.Properties.Remove(UserRequestKey);
        }

        /// <summary>
        /// False, with an alert about the first missing field, when the request cannot be sent.
        /// </summary>
        protected bool CheckInput(NewUserRequest userRequest)
        {
            string missing = null;
            // Checks run in order and only the first gap is reported: a request lacking both
            // Nickname and City reports only the nickname. LoginWithEmail 1 requires Email; any
            // other value requires Cellulare.
            if (userRequest == null || string.IsNullOrEmpty(userRequest.Nickname))
                missing = "Identificativo mancante";
            else if (userRequest.Year == 0)
                missing = "Anno di nascita mancante";
            else if (string.IsNullOrEmpty(userRequest.City))
                missing = "Comune mancante";
            else if (userRequest.LoginWithEmail == 1 ? string.IsNullOrEmpty(userRequest.Email) : string.IsNullOrEmpty(userRequest.Cellulare))
                missing = userRequest.LoginWithEmail == 1 ? "Email mancante" : "Cellulare mancante";

            if (missing == null)
                return true;

            // The alert is not awaited, so false returns while it is still showing.
            DisplayAlert("Attenzione", missing + ": ripeti la registrazione", "OK");
            return false;
        }

        protected bool IsDigitsOnly(string text)
        {
            // An empty string counts as all digits; a null text throws.
            return text.All(c => c >= '0' && c <= '9');
        }
    }
}
