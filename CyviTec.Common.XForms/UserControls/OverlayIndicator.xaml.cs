/*
 * Overlay whose bindable flag tells its XAML whether the busy spinner is active; the flag defaults
 * to false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Common.XForms.UserControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverlayIndicator : ContentView
    {
        public static readonly BindableProperty IsActivityIndicatorActivatedProperty = BindableProperty.Create("IsActivityIndicatorActivated", typeof(bool), typeof(OverlayIndicator), false, BindingMode.OneWay);

        /// <summary>
        /// Stores the value in the bindable property so that code and XAML bindings read the same
        /// value.
        /// </summary>
        public bool IsActivityIndicatorActivated { get => (bool)GetValue(IsActivityIndicatorActivatedProperty); set => SetValue(IsActivityIndicatorActivatedProperty, value); }

        public OverlayIndicator()
        {
            InitializeComponent();
        }
    }
}
