/*
 * Country selection page that hides the navigation bar, logs the screen to analytics through a
 * platform service, then binds its injected view model.
 */
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyviTec.Common.Services;
using CyviTec.ViewModels;

namespace CyviTec.Views
{
    public partial class SelectCountryPage : ContentPage, IView
    {
        public IViewModel ViewModel
        {
            // The direct cast throws if BindingContext holds an object that is not an IViewModel;
            // null passes through.
            get { return (IViewModel)BindingContext; }
            set { BindingContext = value; }
        }

        public SelectCountryPage(SelectCountryPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Select country", "CyviTec.Views.SelectCountryPage");

            ViewModel = viewModel;

            InitializeComponent();
        }
    }
}
