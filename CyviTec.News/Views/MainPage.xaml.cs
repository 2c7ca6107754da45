/*
 * News page that hides its navigation bar, records a screen view with the Firebase analytics
 * service, builds its XAML and then binds the view model it is given.
 */
using CyviTec.News.ViewModels;
using CyviTec.Common.Services;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;

using Xamarin.Forms;
using TalraNix.Core;

namespace CyviTec.News.Views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Hides the base member; the getter casts BindingContext, so a context that is not an
        /// IViewModel throws.
        /// </summary>
        public new IViewModel ViewModel
        {
            get { return (IViewModel)this.BindingContext; }
            set { this.BindingContext = value; }
        }

        public MainPage(MainPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("News", "CyviTec.News.Views.MainPage");

            InitializeComponent();
            ViewModel = viewModel;
        }
    }
}
