/*
 * A tappable image: it shows Source and runs Command when tapped. ButtonPadding widens the
 * tappable area around the image.
 */
namespace TalraNix.UI.UserControls
{
    using System.Windows.Input;
    using Xamarin.Forms;

    /// <summary>
    /// A view only supplies these values; GenericPage reads them once, in RefreshPageProperties,
    /// each time the view becomes current through Navigate or a back press.
    /// </summary>
    public class ImageButton : ContentView
    {
        #region BINDABLE PROPERTIES

        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton));
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageButton));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The change callback writes the value into the view's own Padding, so the tappable
        /// ContentView extends around the image; a ButtonPadding of 10 makes it 20 units wider and
        /// taller than the image.
        /// </summary>
        public static readonly BindableProperty ButtonPaddingProperty = BindableProperty.Create(nameof(ButtonPadding), typeof(Thickness), typeof(ImageButton), default(Thickness),
            propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).Padding = (Thickness)newValue);
        public Thickness ButtonPadding
        {
            get { return (Thickness)GetValue(ButtonPaddingProperty); }
            set { SetValue(ButtonPaddingProperty, value); }
        }
        #endregion

        public ImageButton()
        {
            var image = new Image();
            // Both bindings use source: this, so they follow the control's own properties and not
            // the BindingContext, which stays free for binding Source and Command from outside.
            image.SetBinding(Image.SourceProperty, new Binding(nameof(Source), source: this));
            Content = image;

            // The recognizer sits on the ContentView, not the image, so taps in the padding also
            // run Command, with a null parameter since none is set.
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
        }
    }
}
