/*
 * Cell wrapper for a gift, built from its Clone(): the category is the title and the name and
 * description are the two text lines.
 */
using CoreTransmission.Entities.Responses;

namespace Telvitra.Models
{
    public class GiftView : IModelView
    {
        public Gift Gift { get; private set; }

        public GiftView(Gift gift)
        {
            Gift = gift.Clone() as Gift;
        }

        public string Title => Gift.Category;

        public string FirstLine => Gift.Name;

        public string SecondLine => Gift.Description;
    }
}
