/*
 * Subclasses HtmlLabelConverterMain without adding members, so it behaves exactly as its base.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telvitra.ViewModels;

namespace Telvitra.Views
{
    public class HtmlLabelConverter : HtmlLabelConverterMain
    {
        public HtmlLabelConverter() : base()
        {
        }
    }
}
