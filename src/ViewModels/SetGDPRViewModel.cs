/*
 * Backs a privacy page with a command that opens the privacy policy web page and a ButtonVisible
 * flag that is the inverse of PrivacySet.
 */
using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Telvitra.ViewModels
{
    public class SetGDPRViewModel : BaseViewModel
    {
        public bool PrivacySet { get; set; } = false;
        /// <summary>
        /// Computed on read; setting PrivacySet raises no change notification here, so a bound view
        /// sees the new value only when it reads again.
        /// </summary>
        public bool ButtonVisible { get => !PrivacySet; }
        public ICommand OpenWebPrivacyCommand { get; }

        [System.Obsolete]
        public SetGDPRViewModel()
        {
            Title = "Privacy";
            OpenWebPrivacyCommand = new Command(() => Launcher.OpenAsync(new Uri("https://www.loyaltyapp.example/informativa-privacy.php")));
        }
    }
}
