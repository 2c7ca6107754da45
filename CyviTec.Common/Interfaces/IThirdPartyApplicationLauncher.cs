/*
 * Platform service (DependencyService) that opens another app (Facebook, Twitter, YouTube …) on a
 * page of its own, or the web address when that app is not installed.
 */
namespace CyviTec.Common.Interfaces
{
    public interface IThirdPartyApplicationLauncher
    {
        void LaunchThirdPartyApplication(string androidPackageName, string iosUrl, string webUrl);
    }
}
