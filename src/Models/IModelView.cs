/*
 * Read-only title and two text lines for a model shown in views.
 */
namespace Telvitra.Models
{
    public interface IModelView
    {
        string Title { get; }
        string FirstLine { get; }
        string SecondLine { get; }
    }

}
