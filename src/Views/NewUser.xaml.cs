/*
 * Code-behind for a sign-up page. A privacy switch changes the web view's page and the privacy
 * button's command. Text and selection handlers enable each step's next button once its input
 * qualifies. A tap broadcasts a login request through MessagingCenter.
 */
using Telvitra.Models;
using Telvitra.ViewModels;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Telvitra.Views
{
    public partial class NewUser : ContentPage
    {
        public NewUser()
        {
            InitializeComponent();
        }

        #region EVENT HANDLER
        private void OnPrivacyAccepted(object sender, ToggledEventArgs e)
        {
            if (e.Value)
            {
                // Accepting loads the privacy page and points the button at the frame toggle.
                // Unchecking blanks the view and switches the command.
                WebPrivacy.Source = "privacy.html";
                bPrivacy.Command = Commands.TogglePrivacyFrame;
            }
            else
            {
                WebPrivacy.Source = "about:blank";
                bPrivacy.Command = Commands.UncheckPrivacyAccepted;
            }
        }

        private void Cognome_TextChanged(object sender, TextChangedEventArgs e)
        {
            // At least three characters enable the button, so "Ros" does but "Ro" does not.
            bNextName.IsEnabled = (Cognome.Text.Length >= 3);
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue))
            {
                // StartsWith(string) is case-sensitive, so "Rom" matches "Roma" but "rom" does
                // not.
                List<string> locations = CitiesManager.CityList.Where(c => c.StartsWith(e.NewTextValue)).ToList();
                searchResults.ItemsSource = locations;
            }
            else
            {
                // An empty query clears the results instead of listing every city.
                searchResults.ItemsSource = new List<string>();
            }
        }

        private void searchResults_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A null selection, such as after a deselection, fails the pattern and leaves the
            // state unchanged.
            if (e.SelectedItem is string selection)
            {
                CityInfo.IsVisible = true;
                CityInfo.Text = $"Hai selezionato: {selection}";
                bNextCity.IsEnabled = true;
            }
        }

        private void CodiceRicevuto_TextChanged(object sender, TextChangedEventArgs e)
        {
            // "0042" parses to 42 and enables the button. "0", "-5" or "abc" keep it disabled.
            if (int.TryParse(CodiceRicevuto.Text, out int valore))
            {
                bNextSend.IsEnabled = (valore > 0);
            }
            else
            {
                bNextSend.IsEnabled = false;
            }
        }
        #endregion

        #region AUTOLISTENER
        private void GoToLogin(object sender, EventArgs e)
        {
            // The page itself is the sender, so only subscribers registered for NewUser messages
            // named "GoToLogin" receive it.
            MessagingCenter.Send(this, "GoToLogin");
        }
        #endregion


    }
}
