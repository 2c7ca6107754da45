/*
 * Shows the language list bound to ChangeLanguagePageViewModel and turns list taps into selections
 * made by index through that view model. The page keeps the ListView's own highlight cleared after
 * each tap.
 */
using CyviTec.Common.Services;
using CyviTec.Common.XForms.Classes;
using CyviTec.Settings.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.ExtensionMethods;
using Xamarin.Forms;

namespace CyviTec.Settings.Views
{
    public partial class ChangeLanguagePage : ContentPage
    {
        public IViewModel ViewModel
        {
            get
            {
                return (IViewModel)BindingContext;
            }

            set
            {
                BindingContext = value;
            }
        }

        public ChangeLanguagePage(ChangeLanguagePageViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Change language", GetType().FullName);
            
            InitializeComponent();

            ViewModel = viewModel;

            languagesList.ItemSelected += LanguagesList_ItemSelected;
        }

        private void LanguagesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem back to null at the end raises this event again with null,
            // which this check ignores; it also lets the same row be tapped again.
            if (((ListView)sender).SelectedItem != null)
            {
                var viewModel =  ViewModel as ChangeLanguagePageViewModel;
                // Clearing Language makes the Id match in SelectLanguageItem fail, so the tapped
                // row is chosen by its index.
                viewModel.Language = -1;
                int index = viewModel.LanguagesList.IndexOf(((ListView)sender).SelectedItem);
                viewModel.SelectLanguageItem(index);
            }

            ((ListView)sender).SelectedItem = null;
        }
    }
}
