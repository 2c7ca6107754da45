/*
 * Filter page bound to a FilterPageViewModel. Tapping a row in the facilities list toggles that
 * facility's IsChecked flag and then clears the selection, so the list acts as a set of
 * checkboxes.
 */
using CyviTec.Common.Services;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Views
{
    public partial class FilterPage : ContentPage, IView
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

        public FilterPage(FilterPageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Filters", "CyviTec.Views.FilterPage");

            InitializeComponent();

            this.ViewModel = viewModel;

            // FacilitiesList comes from the XAML, so the handler is attached only after
            // InitializeComponent.
            this.FacilitiesList.ItemSelected += FacilitiesList_ItemSelected;
        }

        void FacilitiesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (((ListView)sender).SelectedItem != null)
            {
                // A selected item that is not a Facility makes f null.
                Facility f = ((ListView)sender).SelectedItem as Facility;

                f.IsChecked = !f.IsChecked;
            }
            ((ListView)sender).SelectedItem = null;
        }
    }
}
