/*
 * Code-behind for the edit-location page. It hides the navigation bar, registers the screen with
 * the analytics service from DependencyService, and builds the XAML. It then sets the injected
 * view model as the BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyviTec.Common.Services;
using CyviTec.SaveLocation.ViewModels;

namespace CyviTec.SaveLocation.Views
{
    public partial class EditCarLocationPage : ContentPage
    {
        public TalraNix.Infrastructure.Interfaces.IViewModel ViewModel
        {
            get
            {
                // The explicit cast throws if BindingContext holds an object that does not
                // implement IViewModel; a null BindingContext yields null.
                return ((TalraNix.Infrastructure.Interfaces.IViewModel)BindingContext);
            }
            set
            {
                BindingContext = value;
            }
        }

        public EditCarLocationPage(EditCarLocationPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Edit my car location", GetType().FullName);

            InitializeComponent();

            // Set after InitializeComponent, so the bindings declared in XAML resolve against this
            // view model.
            ViewModel = viewModel;
        }
    }
}
