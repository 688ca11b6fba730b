/*
 * Contract that reports whether the app came from a valid store.
 */
namespace Telvitra.DependencyServices
{
    public interface ICheckStore
    {
        bool InstalledFromValidStore();
    }
}
