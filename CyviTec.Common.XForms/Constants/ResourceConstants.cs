/*
 * Shared XAML resources: SearchTemplateResource holds the "MySearchTemplate" style of the
 * SearchControl.
 */
using CyviTec.Common.XForms.Resources;
using Xamarin.Forms;

namespace CyviTec.Common.XForms.Constants
{
    public static class ResourceConstants
    {
        public static ResourceDictionary SearchTemplateResource { get; } = new SearchTemplateResource();
    }
}
