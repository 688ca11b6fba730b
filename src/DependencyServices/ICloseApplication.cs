/*
 * Contract for a platform service that closes the running application.
 */
namespace Telvitra.DependencyServices
{
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
