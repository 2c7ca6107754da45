/*
 * An entry that names its custom font (the font file and the family name the platforms know it by)
 * and the colour of its placeholder; the platform renderers apply these values.
 */
using Xamarin.Forms;

namespace CyviTec.Common.XForms.CustomControls
{
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty FontNameProperty = BindableProperty.Create("FontName", typeof(string), typeof(ExtendedEntry), string.Empty);
        public string FontName
        {
            get { return (string)GetValue(FontNameProperty); }
            set { SetValue(FontNameProperty, value); }
        }

        public static readonly BindableProperty FriendlyFontNameProperty = BindableProperty.Create("FriendlyFontName", typeof(string), typeof(ExtendedEntry), string.Empty);
        public string FriendlyFontName
        {
            get { return (string)GetValue(FriendlyFontNameProperty); }
            set { SetValue(FriendlyFontNameProperty, value); }
        }

        public static readonly BindableProperty PlaceholderTextColorProperty = BindableProperty.Create("PlaceholderTextColor", typeof(Color), typeof(ExtendedEntry), Color.Default);
        public Color PlaceholderTextColor
        {
            get { return (Color)GetValue(PlaceholderTextColorProperty); }
            set { SetValue(PlaceholderTextColorProperty, value); }
        }
    }
}
