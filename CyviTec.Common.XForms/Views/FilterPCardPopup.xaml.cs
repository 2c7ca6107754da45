/*
 * Builds the card filter pop-up the same way as the other filter pop-up, but hands its view model
 * the app's shared shell view model and that model's Container.
 */
using CyviTec.Common.XForms.ViewModels;
using TalraNix.Infrastructure.Classes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Common.XForms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPCardPopup : ContentView
    {
        public FilterPCardPopupViewModel ViewModel { get => (FilterPCardPopupViewModel)BindingContext; set => BindingContext = value; }

        public FilterPCardPopup()
        {
            InitializeComponent();
            // Relies on TalraNixApplication.ShellViewModel already being set when this view is
            // constructed.
            ViewModel = new FilterPCardPopupViewModel(TalraNixApplication.ShellViewModel.Container, TalraNixApplication.ShellViewModel);
            ViewModel.PopUpAnimation.Animate();
        }
    }
}
