/*
 * Map pin extended with a shop type, a note and an icon string.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Telvitra.UIControls
{
    public class CustomPin : Pin
    {
        public string ShopType { get; set; }
        public string Note { get; set; }
        public string Icon { get; set; }
    }
}
