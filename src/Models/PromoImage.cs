/*
 * Holds one promotion image URL as a bindable list element.
 */
namespace Telvitra.Models
{
    public class PromoImage
    {

        public string URLImage { get; set; }

        public PromoImage()
        {
        }
    }
}
