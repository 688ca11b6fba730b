/*
 * Abstract base that implements IModelView with empty strings, so a subclass overrides only the
 * lines it shows.
 */
using Telvitra.Services;
using Xamarin.Forms;

namespace Telvitra.Models
{
    public abstract class ModelView : IModelView
    {
        public virtual string Title => "";

        public virtual string FirstLine => "";

        public virtual string SecondLine => "";
    }
}
