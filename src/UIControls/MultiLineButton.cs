/*
 * Button whose image sits to the left of its text on iOS and above it on other platforms, with
 * zero spacing between the image and the text.
 */
using Xamarin.Forms;

namespace Telvitra.UIControls
{
    public class MultiLineButton : Button
    {
        public MultiLineButton()
        {
            if (Device.RuntimePlatform == Device.iOS)
                this.ContentLayout = new ButtonContentLayout(ButtonContentLayout.ImagePosition.Left, 0);
            else
                this.ContentLayout = new ButtonContentLayout(ButtonContentLayout.ImagePosition.Top, 0);
        }
    }
}
