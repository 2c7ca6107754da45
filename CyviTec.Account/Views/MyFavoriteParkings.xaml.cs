/*
 * Page listing favourite parkings: it registers itself with the analytics service, binds the
 * injected view model and turns a tap on a list row into navigation to that parking's details
 * through the view model.
 */
using CyviTec.Account.ViewModels;
using CyviTec.Common.Services;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace CyviTec.Account.Views
{
    public partial class MyFavoriteParkings : ContentPage,IView
    {
		public IViewModel ViewModel
		{
			get { return (IViewModel)BindingContext; }
			set { BindingContext = value; }
		}

		public MyFavoriteParkings(MyFavoriteParkingsViewModel viewModel)
		{
            NavigationPage.SetHasNavigationBar(this, false);
            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("My favorite parkings", "CyviTec.Account.Views.MyFavoriteParkings");
            InitializeComponent();
            ViewModel = viewModel;
            MyFavoritesList.ItemSelected += MyFavoritesList_ItemSelected;
		}

        /// <summary>
        /// Clearing SelectedItem at the end lets the same row be tapped again; that reset raises
        /// ItemSelected once more with a null selection, which the null check skips.
        /// </summary>
        void MyFavoritesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if ((sender as ListView).SelectedItem != null)
            {
                var item = (sender as ListView).SelectedItem as Parking;
                (ViewModel as MyFavoriteParkingsViewModel).NavigateToDetailParking(item);
                
            }
            (sender as ListView).SelectedItem = null;
        }

    }
}
