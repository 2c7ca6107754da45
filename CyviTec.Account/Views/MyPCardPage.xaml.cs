/*
 * Hosts the card page with the navigation bar hidden and MyPCardViewModel as binding context. Two
 * buttons open the start and end date pickers. Picking either date reloads data: invoices for
 * business accounts, payment transactions otherwise.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyviTec.Account.ViewModels;
using TalraNix.Infrastructure.Interfaces;

namespace CyviTec.Account.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyPCardPage : ContentPage
    {
        /// <summary>
        /// Stored as the page's BindingContext, so XAML bindings and this property always refer to
        /// the same object.
        /// </summary>
        public IViewModel ViewModel
        {
            get { return (IViewModel)BindingContext; }
            set { BindingContext = value; }
        }

        public MyPCardPage(MyPCardViewModel viewModel)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            ViewModel = viewModel;

            StartDateButton.Clicked += StartDateButton_Clicked;
            EndDateButton.Clicked += EndDateButton_Clicked;
            DatePickerStartDate.DateSelected += DatePickerStartDate_DateSelected;
            DatePickerEndDate.DateSelected += DatePickerEndDate_DateSelected;
        }

        private void DatePickerEndDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // The cast assumes the binding context is still the MyPCardViewModel given to the
            // constructor.
            MyPCardViewModel viewmodel = ViewModel as MyPCardViewModel;

            if(viewmodel.IsBusiness)
            {
                // Both date pickers trigger the same reload, so changing either end of the range
                // refreshes the list.
                viewmodel.SetInvoices(false);
            }
            else
            {
                viewmodel.InitPaymentTransactionServices();
            }
        }

        private void DatePickerStartDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            MyPCardViewModel viewmodel = ViewModel as MyPCardViewModel;

            if (viewmodel.IsBusiness)
            {
                viewmodel.SetInvoices(false);
            }
            else
            {
                viewmodel.InitPaymentTransactionServices();
            }
        }

        private void EndDateButton_Clicked(object sender, EventArgs e)
        {
            // Focusing the picker opens its selector, so the button acts as the visible trigger
            // for a picker.
            DatePickerEndDate.Focus();
        }

        private void StartDateButton_Clicked(object sender, EventArgs e)
        {
            DatePickerStartDate.Focus();
        }
    }
}
