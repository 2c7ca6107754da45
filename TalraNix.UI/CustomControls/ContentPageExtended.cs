/*
 * A ContentPage subclass with no added members, marked obsolete.
 */
using System;
using Xamarin.Forms;

namespace TalraNix.UI.CustomControls
{
    [Obsolete("Use Xamarin.Forms ContentPage instead")]
    public class ContentPageExtended : ContentPage
    {
        public ContentPageExtended()
        {
        }
    }
}
