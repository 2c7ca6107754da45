/*
 * Page for booking, bound to its view model, that hides the navigation bar and reports itself to
 * analytics when created.
 */
using CyviTec.Common.Services;
using CyviTec.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Views
{
    public partial class BookingPage : ContentPage, IView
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

        public BookingPage(BookingPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("BookingPage", "CyviTec.Views.BookingPage");

            InitializeComponent();

            // The view model is assigned after InitializeComponent, so bindings built from XAML
            // resolve against it.
            this.ViewModel = viewModel;
        }
    }
}
