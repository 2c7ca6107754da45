/*
 * Entry point of the TalraNix.UI library, called first by the app before any page is built. The
 * controls of this library are plain Xamarin.Forms elements drawn by the stock renderers, so the
 * shared library has nothing to register; platform heads add their own renderers.
 */
namespace TalraNix.UI
{
    public static class XForms
    {
        public static void Init()
        {
        }
    }
}
