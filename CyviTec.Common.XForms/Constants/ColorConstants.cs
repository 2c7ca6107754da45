/*
 * The colours of the app's brand.
 */
using Xamarin.Forms;

namespace CyviTec.Common.XForms.Constants
{
    /// <summary>
    /// The hex colours are parsed once, when the class is first used; White and Black only pass on
    /// the Xamarin.Forms built-ins.
    /// </summary>
    public static class ColorConstants
    {
        /// <summary>
        /// This is the text colour of the selected side on the login page.
        /// </summary>
        public static readonly Color RegalBlue = Color.FromHex("#003975");
        public static readonly Color BrightSun = Color.FromHex("#FECD3D");
        public static readonly Color Periwinkle = Color.FromHex("#CCCCFF");
        public static readonly Color WildBlueYonder = Color.FromHex("#7A89B8");
        public static readonly Color White = Color.White;
        public static readonly Color Black = Color.Black;
    }
}
