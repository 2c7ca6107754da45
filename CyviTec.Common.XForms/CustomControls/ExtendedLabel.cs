/*
 * A label that names its custom font (the font file and the family name the platforms know it by)
 * and can be underlined; the platform renderers apply these values.
 */
using Xamarin.Forms;

namespace CyviTec.Common.XForms.CustomControls
{
    public class ExtendedLabel : Label
    {
        public static readonly BindableProperty FontNameProperty = BindableProperty.Create("FontName", typeof(string), typeof(ExtendedLabel), string.Empty);
        public string FontName
        {
            get { return (string)GetValue(FontNameProperty); }
            set { SetValue(FontNameProperty, value); }
        }

        public static readonly BindableProperty FriendlyFontNameProperty = BindableProperty.Create("FriendlyFontName", typeof(string), typeof(ExtendedLabel), string.Empty);
        public string FriendlyFontName
        {
            get { return (string)GetValue(FriendlyFontNameProperty); }
            set { SetValue(FriendlyFontNameProperty, value); }
        }

        public static readonly BindableProperty IsUnderlineProperty = BindableProperty.Create("IsUnderline", typeof(bool), typeof(ExtendedLabel), false);
        public bool IsUnderline
        {
            get { return (bool)GetValue(IsUnderlineProperty); }
            set { SetValue(IsUnderlineProperty, value); }
        }
    }
}
