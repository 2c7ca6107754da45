/*
 * NavigationPage subclass that passes its root page to the base constructor and adds nothing else.
 */
namespace TalraNix.UI.CustomControls
{
    using System;
    using Xamarin.Forms;

    [Obsolete("Use Xamarin.Forms NavigationPage instead")]
    public class NavigationPageExtended : NavigationPage
    {
        public NavigationPageExtended(Page root)
            : base(root)
        {
        }
    }
}
