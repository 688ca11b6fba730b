/*
 * Entry of the home menu, holding its menu type, title, an optional image and an icon URL made
 * from BaseURL.
 */
using Xamarin.Forms;

namespace Telvitra.Models
{
    public class HomeMenuItem
    {
        public const string BaseURL = "https://www.loyalty-app.example/app/images/icons/";
        public MenuItemType Id { get; set; }
        public string ImageName { get; set; }
        /// <summary>
        /// Built as BaseURL + ImageName + ".png", so ImageName is given without an extension.
        /// </summary>
        public string ImageUrl
        {
            get
            {
                return BaseURL + ImageName + ".png";
            }
        }
        public ImageSource Image { get; set; }

        public string Title { get; set; }
    }
}
