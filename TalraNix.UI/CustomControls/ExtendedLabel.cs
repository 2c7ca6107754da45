/*
 * A Label subclass that adds styling and layout settings as bindable properties with defaults. The
 * class only stores these values, and none of them changes how the label behaves in the code here.
 * Each property wraps GetValue and SetValue on its static field, so values can come from bindings,
 * styles or plain assignment.
 */
namespace TalraNix.UI.CustomControls
{
    using Xamarin.Forms;

    public class ExtendedLabel : Label
    {
        #region BINDABLE PROPERTIES

        /// <summary>
        /// Each property is registered under a literal name, and that string must match the CLR
        /// property name. Renaming a property therefore means changing its string too. The default
        /// here is -1, which is distinct from any count of zero or more.
        /// </summary>
        public static readonly BindableProperty LinesProperty = BindableProperty.Create("Lines", typeof(int), typeof(ExtendedLabel), -1);
        public int Lines
        {
            get { return (int)GetValue(LinesProperty); }
            set { SetValue(LinesProperty, value); }
        }

        /// <summary>
        /// Unlike the other flags, this one defaults to true.
        /// </summary>
        public static readonly BindableProperty FontSizeFixedProperty = BindableProperty.Create("FontSizeFixed", typeof(bool), typeof(ExtendedLabel), true);
        public bool FontSizeFixed
        {
            get { return (bool)GetValue(FontSizeFixedProperty); }
            set { SetValue(FontSizeFixedProperty, value); }
        }

        /// <summary>
        /// FontName and FontFileName default to the empty string rather than null, so readers get a
        /// non-null string until one is set.
        /// </summary>
        public static readonly BindableProperty FontNameProperty = BindableProperty.Create("FontName", typeof(string), typeof(ExtendedLabel), string.Empty);
        public string FontName
        {
            get { return (string)GetValue(FontNameProperty); }
            set { SetValue(FontNameProperty, value); }
        }

        public static readonly BindableProperty FontFileNameProperty = BindableProperty.Create("FontFileName", typeof(string), typeof(ExtendedLabel), string.Empty);
        public string FontFileName
        {
            get { return (string)GetValue(FontFileNameProperty); }
            set { SetValue(FontFileNameProperty, value); }
        }

        public static readonly BindableProperty IsUnderlineProperty = BindableProperty.Create("IsUnderline", typeof(bool), typeof(ExtendedLabel), false);
        public bool IsUnderline
        {
            get { return (bool)GetValue(IsUnderlineProperty); }
            set { SetValue(IsUnderlineProperty, value); }
        }

        public static readonly BindableProperty IsStrikeThroughProperty = BindableProperty.Create("IsStrikeThrough", typeof(bool), typeof(ExtendedLabel), false);
        public bool IsStrikeThrough
        {
            get { return (bool)GetValue(IsStrikeThroughProperty); }
            set { SetValue(IsStrikeThroughProperty, value); }
        }

        public static readonly BindableProperty IsDropShadowProperty = BindableProperty.Create("IsDropShadow", typeof(bool), typeof(ExtendedLabel), false);
        public bool IsDropShadow
        {
            get { return (bool)GetValue(IsDropShadowProperty); }
            set { SetValue(IsDropShadowProperty, value); }
        }

        public static readonly BindableProperty BorderVerticalProperty = BindableProperty.Create("BorderVertical", typeof(int), typeof(ExtendedLabel), 0);
        public int BorderVertical
        {
            get { return (int)GetValue(BorderVerticalProperty); }
            set { SetValue(BorderVerticalProperty, value); }
        }

        /// <summary>
        /// RawText is a separate property from the inherited Text, and setting one does not change
        /// the other here.
        /// </summary>
        public static readonly BindableProperty RawTextProperty = BindableProperty.Create("RawText", typeof(string), typeof(ExtendedLabel), string.Empty);
        public string RawText
        {
            get { return (string)GetValue(RawTextProperty); }
            set { SetValue(RawTextProperty, value); }
        }
        #endregion

        /// <summary>
        /// The constructor is empty, and every default comes from the property registrations.
        /// </summary>
        public ExtendedLabel()
        {

        }

    }
}
