/*
 * Registration page that hides the navigation bar, builds its XAML and binds to the injected
 * RegisterPageViewModel. Through IView it exposes that view model via BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalraNix.Infrastructure.Interfaces;
using CyviTec.Account.ViewModels;

namespace CyviTec.Account.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage, IView
    {
        public IViewModel ViewModel
        {
            get { return (IViewModel)BindingContext; }
            set { BindingContext = value; }
        }

        public RegisterPage(RegisterPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            // Set after InitializeComponent so that the bindings created by the XAML resolve
            // against this view model.
            ViewModel = viewModel;
        }
    }
}
