/*
 * List-cell model for one item of a buy list, filled by BuyListItemDataStore from the stored
 * items, with Completed setting the text colour.
 */
using System;
using Telvitra.Database;
using Xamarin.Forms;

namespace Telvitra.Models
{
    public class BuyListItem : IModelView
    {
        public BuyListItem()
        {
        }

        /// <summary>
        /// Kept as a string; BuyListItemDataStore gives its placeholder row a new Guid string here.
        /// </summary>
        public string ID { get; set; }

        public long IDShop { get; set; }

        public String Title { get; set; }

        public bool Completed { get; set; }

        /// <summary>
        /// Colour name for the cell text: Gray once the item is completed, Black otherwise.
        /// </summary>
        public string ItemColor
        {
            get
            {
                if (Completed)
                {
                    return "Gray";
                }
                else return "Black";
            }
        }

        public string FirstLine { get; set; }

        public string SecondLine { get; set; }

    }
}
