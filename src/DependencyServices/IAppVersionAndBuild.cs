/*
 * Contract that exposes the app's version and build numbers as strings.
 */
namespace Telvitra.DependencyServices
{
    public interface IAppVersionAndBuild
    {
        string GetVersionNumber();
        string GetBuildNumber();
    }
}
