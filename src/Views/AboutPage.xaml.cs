/*
 * Fills the About page's labels with the version and build numbers from the platform's registered
 * IAppVersionAndBuild implementation, plus a platform tag.
 */
using Telvitra.DependencyServices;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Telvitra.Views
{
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {

        public AboutPage()
        {
            // Must run first so the named labels exist before their Text is set.
            InitializeComponent();
            VersionNumber.Text = DependencyService.Get<IAppVersionAndBuild>().GetVersionNumber();
            BuildNumber.Text = DependencyService.Get<IAppVersionAndBuild>().GetBuildNumber();
            if (Device.RuntimePlatform == Device.iOS) 
            {
                OSVersion.Text = "(iOS)";
            }
            else if(Device.RuntimePlatform == Device.Android) 
            {
                OSVersion.Text = "(Android)";
            }
            else
            {
                // Other platforms show the raw platform name, or an empty label when it is null.
                OSVersion.Text = Device.RuntimePlatform??"";
            }
        }


    }

}
