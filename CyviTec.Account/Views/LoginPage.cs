/*
 * Login page with a private/business switch: when the view model raises SwitchToPrivateEvent or
 * SwitchToBusinessEvent, the page moves the BoxSelected highlight to grid column 0 or 1, gives the
 * chosen label RegalBlue text and gives the other label white text. The page's BindingContext is
 * its view model.
 */
using System;
using CyviTec.Account.ViewModels;
using CyviTec.Common.XForms.Constants;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Account.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage, IView
    {
        public IViewModel ViewModel
        {
            get { return (IViewModel)BindingContext; }
            set { BindingContext = value; }
        }

        public LoginPage(LoginPageViewModel viewModel)
	    {
	        NavigationPage.SetHasNavigationBar(this, false);
            
            // Set before InitializeComponent, so the bindings the XAML creates resolve against
            // this view model from the start.
            ViewModel = viewModel;

	        InitializeComponent();

            viewModel.SwitchToPrivateEvent += ViewModel_SwitchToPrivateEvent;

            viewModel.SwitchToBusinessEvent += ViewModel_SwitchToBusinessEvent;
        }

        private void ViewModel_SwitchToBusinessEvent(object sender, EventArgs e)
        {
            Grid.SetColumn(BoxSelected, 1);

            LabelPrivate.TextColor = Color.White;
            LabelBusiness.TextColor = ColorConstants.RegalBlue;
        }

        private void ViewModel_SwitchToPrivateEvent(object sender, EventArgs e)
        {
            Grid.SetColumn(BoxSelected, 0);
            
            LabelPrivate.TextColor = ColorConstants.RegalBlue;
            LabelBusiness.TextColor = Color.White;
        }
    }
}
