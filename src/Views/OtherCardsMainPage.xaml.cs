/*
 * Xamarin.Forms page whose layout comes entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace Telvitra.Views
{
	public partial class OtherCardsMainPage : ContentPage
	{
		public OtherCardsMainPage()
		{
			// Builds the XAML layout, so named elements exist only afterward.
			InitializeComponent();
		}
	}
}
