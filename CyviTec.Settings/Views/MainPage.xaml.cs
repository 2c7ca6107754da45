/*
 * Shows the settings page without a navigation bar, logs its screen view to analytics, then loads
 * the layout and binds the given view model.
 */
using CyviTec.Common.Services;
using CyviTec.Settings.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace CyviTec.Settings.Views {
    public partial class MainPage : ContentPage {
        public IViewModel ViewModel {
            // Throws InvalidCastException if BindingContext holds an object that is not an
            // IViewModel; a null context passes through as null.
            get => (IViewModel)this.BindingContext;
            set => this.BindingContext = value;
        }

        public MainPage(MainPageViewModel viewModel) {
            NavigationPage.SetHasNavigationBar(this, false);
            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Settings", typeof(MainPage).FullName);
            this.InitializeComponent();
            this.ViewModel = viewModel;
        }
    }
}
