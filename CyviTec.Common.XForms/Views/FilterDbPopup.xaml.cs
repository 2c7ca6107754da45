/*
 * Loads the pop-up's XAML, makes a new FilterDbPopupViewModel its binding context, then starts
 * that model's open animation.
 */
using CyviTec.Common.XForms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Common.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterDbPopup : ContentView
    {
        public FilterDbPopupViewModel ViewModel { get => (FilterDbPopupViewModel)BindingContext; set => BindingContext = value; }

        public FilterDbPopup()
        {
            InitializeComponent();
            ViewModel = new FilterDbPopupViewModel();
            // Must come after the view model is assigned, because the animation object belongs to
            // it.
            ViewModel.PopUpAnimation.Animate();
        }
    }
}
