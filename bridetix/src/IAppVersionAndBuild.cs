/*
 * Platform contract that reports the installed app's version and build numbers.
 */
namespace bridetix
{
    public interface IAppVersionAndBuild
    {
        string GetVersionNumber();
        string GetBuildNumber();
    }
}
