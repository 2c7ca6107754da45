/*
 * Permanent-parking page that hides the navigation bar, registers the screen with analytics and
 * binds to its PermanentParkingPageViewModel.
 */
using CyviTec.Common.Services;
using CyviTec.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Views
{
    public partial class PermanentParkingPage : ContentPage, IView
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

        public PermanentParkingPage(PermanentParkingPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("PermanentParkingPage", "CyviTec.Views.PermanentParkingPage");

            InitializeComponent();

            // The view model is set after InitializeComponent, so XAML bindings resolve against
            // it.
            this.ViewModel = viewModel;
        }
    }
}
