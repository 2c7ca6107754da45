/*
 * Platform service that gives the screen size in Xamarin.Forms units; each platform head registers
 * its implementation with the DependencyService.
 */
namespace TalraNix.UI.Services
{
    using Xamarin.Forms;

    public interface IScreenSizeService
    {
        Size GetScreenSize();
    }
}
