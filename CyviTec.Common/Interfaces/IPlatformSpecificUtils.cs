/*
 * Platform service (DependencyService) for what only the platform head knows, such as the app
 * version shown in the side menu.
 */
namespace CyviTec.Common.Interfaces
{
    public interface IPlatformSpecificUtils
    {
        string GetVersion();
    }
}
