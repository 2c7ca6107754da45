/*
 * The ViewModel property reads and writes BindingContext, so the constructor's assignment after
 * InitializeComponent connects the markup's bindings to the injected view model.
 */
using CyviTec.Account.ViewModels;
using Xamarin.Forms;

namespace CyviTec.Account.Views
{
	public partial class ChangePasswordPage : ContentPage
    {
        public TalraNix.Infrastructure.Interfaces.IViewModel ViewModel
        {
            // A null context returns null, but a context of another type throws
            // InvalidCastException.
            get { return (TalraNix.Infrastructure.Interfaces.IViewModel)this.BindingContext; }
            set { this.BindingContext = value; }
        }

		public ChangePasswordPage(ChangePasswordViewModel viewModel)
		{
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            this.ViewModel = viewModel;
        }
	}
}
