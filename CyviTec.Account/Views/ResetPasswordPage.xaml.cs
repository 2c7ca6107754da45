/*
 * Hides the navigation bar, loads the XAML layout, then exposes the supplied view model as the
 * page's binding context.
 */
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace CyviTec.Account.Views
{
    public partial class ResetPasswordPage : ContentPage
    {

        public IViewModel ViewModel
        {
            // Cast throws if BindingContext holds a non-IViewModel object.
            get { return (IViewModel)BindingContext; }
            set { BindingContext = value; }
        }

        public ResetPasswordPage(ViewModels.ResetPasswordPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // Set after InitializeComponent, so the loaded XAML bindings resolve against this
            // model.
            ViewModel = viewModel;
        }
    }
}
