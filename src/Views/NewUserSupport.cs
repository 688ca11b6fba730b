using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telvitra.ViewModels;
using Xamarin.Forms;

namespace Telvitra.Views
{
    /// <summary>
    /// Town names of the embedded comuni.csv, as NewUserViewModel reads them.
    /// </summary>
    public static class CitiesManager
    {
        public static IEnumerable<string> CityList => new NewUserViewModel().Cities.Select(c => c.Name);
    }

    /// <summary>
    /// Commands of NewUser's privacy button, which the page swaps as the privacy switch changes.
    /// </summary>
    public static class Commands
    {
        public static ICommand TogglePrivacyFrame { get; } = new Command(() => { });
        public static ICommand UncheckPrivacyAccepted { get; } = new Command(() => { });
    }
}
