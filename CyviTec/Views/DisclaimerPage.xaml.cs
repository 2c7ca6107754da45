/*
 * Disclaimer page that hides the navigation bar, registers the screen with analytics and binds to
 * the view model it is given.
 */
using CyviTec.Common.Services;
using CyviTec.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Views
{
    public partial class DisclaimerPage : ContentPage, IView
    {
        public IViewModel ViewModel
        {
            get
            {
                // This cast throws if BindingContext holds something that is not an IViewModel.
                return (IViewModel)BindingContext;
            }
            set
            {
                BindingContext = value;
            }
        }

        public DisclaimerPage(DisclaimerPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Disclaimer", "CyviTec.Views.DisclaimerPage");

            InitializeComponent();

            // The binding context is set once the XAML tree exists, so its bindings pick it up.
            this.ViewModel = viewModel;
        }
    }
}
