/*
 * Contract with a boolean Check and a separate Show action.
 */
namespace Telvitra.DependencyServices
{
    public interface ICheckPowerManagment
    {
        bool Check();
        void Show();
    }
}
