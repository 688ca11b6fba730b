/*
 * Cell wrapper for a gift category, built from the category's Clone(); Title and FirstLine both
 * show the name, and SecondLine shows the note.
 */
using CoreTransmission.Entities.Responses;

namespace Telvitra.Models
{
    public class GiftCategoryView : IModelView
    {
        public GiftCategory GiftCategory { get; private set; }

        public GiftCategoryView(GiftCategory giftCategory)
        {
            GiftCategory = giftCategory.Clone() as GiftCategory;
        }

        public string Title => GiftCategory.Name;

        public string FirstLine => GiftCategory.Name;

        public string SecondLine => GiftCategory.Note;
    }
}
