/*
 * Code-behind for a page that flips between a main card and a second card when MainPageViewModel
 * raises its events, and drives the search control and the date and time pickers from those
 * events. The constructor wires every handler once the XAML is loaded. Each flip swaps which card
 * is visible, animates both cards, then writes IsSecondCard and BackButtonText back to the view
 * model.
 */
using CyviTec.Common.Services;
using CyviTec.Common.XForms.Classes;
using CyviTec.PriceSimulator.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.PriceSimulator.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : ContentPage
	{
        /// <summary>
        /// Returns null when the binding context is not an IViewModel; the handlers below cast it
        /// further to MainPageViewModel.
        /// </summary>
        public IViewModel ViewModel
        {
            get
            {
                return BindingContext as IViewModel;
            }
            set
            {
                BindingContext = value;
            }
        }

        public MainPage(MainPageViewModel viewModel)
		{
            NavigationPage.SetHasNavigationBar(this, false);
            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Price simulator", "CyviTec.PriceSimulator.Views.MainPage");

            // Must run before the subscriptions and the RotateYTo call, because it creates
            // ArrivalDatePicker, SecondCard and the other named elements they use.
            InitializeComponent();
            
            ViewModel = viewModel;

            viewModel.PriceSimulatorExecuted += ViewModel_PriceSimulatorExecuted;
            viewModel.PriceSimulatorBackExecuted += ViewModel_PriceSimulatorBackExecuted;
            viewModel.ArrivalDatePickerFocus += ViewModel_ArrivalDatePickerFocus;
            viewModel.DepartureDatePickerFocus += ViewModel_DepartureDatePickerFocus;
            // When a date picker loses focus, focus moves to its matching time picker, so choosing
            // a date leads straight into choosing a time.
            ArrivalDatePicker.Unfocused += ArrivalDatePicker_Unfocused;
            DepartureDatePicker.Unfocused += DepartureDatePicker_Unfocused;
            viewModel.OpenSearchEvent += ViewModel_OpenSearchEvent;
            viewModel.CloseSearchEvent += ViewModel_CloseSearchEvent;
            
            // The second card starts turned to 180 degrees, so the first flip turns it to 360
            // while the main card turns to 180.
            SecondCard.RotateYTo(180);
        }

        private void ViewModel_CloseSearchEvent(object sender, EventArgs e)
        {
            searchControl.CloseSearchView();
            // Lets touches pass through the closed search control to the content beneath it.
            searchControl.InputTransparent = true;
        }

        private void ViewModel_OpenSearchEvent(object sender, EventArgs e)
        {
            searchControl.OpenSearchView();
            searchControl.InputTransparent = false;

            // On iOS only, the hidden entry is focused and at once unfocused, and the placeholder
            // is set from the translation, blocking until that task completes.
            if (Device.OS == TargetPlatform.iOS)
            {
                InvisibleEntry.Focus();
                InvisibleEntry.Unfocus();
                (ViewModel as MainPageViewModel).SearchBarPlaceholder = TranslatorManager.GetTranslation("searchParking").Result;
            }
        }

        private void ViewModel_PriceSimulatorBackExecuted(object sender, EventArgs e)
        {
            SecondCard.IsVisible = false;
            MainCard.IsVisible = true;

            // Both 350 ms animations start without being awaited, so they run together after the
            // visibility swap has already taken effect.
            SecondCard.RotateYTo(180, 350);
            MainCard.RotateYTo(360, 350);
            (ViewModel as MainPageViewModel).IsSecondCard = false;
            (ViewModel as MainPageViewModel).BackButtonText = TranslatorManager.GetTranslation("map").Result.ToUpper();
        }

        private void ViewModel_PriceSimulatorExecuted(object sender, EventArgs e)
        {
            MainCard.IsVisible = false;
            SecondCard.IsVisible = true;

            MainCard.RotateYTo(180, 350);
            SecondCard.RotateYTo(360, 350);
            (ViewModel as MainPageViewModel).IsSecondCard = true;
            (ViewModel as MainPageViewModel).BackButtonText = TranslatorManager.GetTranslation("priceSimulator").Result.ToUpper();
        }

        private void ViewModel_DepartureDatePickerFocus(object sender, EventArgs e)
        {
            DepartureDatePicker.Focus();
        }

        private void DepartureDatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            DepartureTimePicker.Focus();
        }

        private void ArrivalDatePicker_Unfocused(object sender, FocusEventArgs e)
        {
            ArrivalTimePicker.Focus();
        }

        private void ViewModel_ArrivalDatePickerFocus(object sender, EventArgs e)
        {
            ArrivalDatePicker.Focus();
        }
    }
}
