/*
 * Code-behind for the sliding menu panel. It binds the SlidingMenuViewModel and keeps
 * LogoutVisible in step with the shell's logged-in state. If user data is already refreshed when
 * the panel appears, the flag is copied at once. Otherwise the panel subscribes to
 * DataRefreshedEvent and unsubscribes on disappearing. On iOS screens at least 812 tall, the
 * version and footer get a 20-unit bottom margin.
 */
using CyviTec.Common.XForms.Interfaces;
using CyviTec.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Services;
using TalraNix.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Views
{
	public partial class SlidingMenu : SlidingContentPanel, IView
	{
		public IViewModel ViewModel
		{
			get { return (IViewModel) BindingContext; }
			set { BindingContext = value; }
		}

		public SlidingMenu(SlidingMenuViewModel viewModel)
		{
			InitializeComponent();
			ViewModel = viewModel;
			AdjustMargin();
		}

		protected override void OnAppearing()
		{
			// The handler is added only when data is not yet refreshed. OnDisappearing removes it,
			// so repeated appear and disappear cycles do not stack handlers.
			if ((ViewModel.ShellViewModel as IUserInfosViewModel).DataRefreshed)
				(ViewModel as SlidingMenuViewModel).LogoutVisible = (ViewModel.ShellViewModel as IUserInfosViewModel).LoggedIn;
			else 
				(ViewModel.ShellViewModel as IUserInfosViewModel).DataRefreshedEvent += this.SlidingMenu_DataRefreshedEvent;
		}

		protected override void OnDisappearing()
		{
			(ViewModel.ShellViewModel as IUserInfosViewModel).DataRefreshedEvent -= this.SlidingMenu_DataRefreshedEvent;
		}

		void SlidingMenu_DataRefreshedEvent(object sender, System.EventArgs e)
		{
			(ViewModel as SlidingMenuViewModel).LogoutVisible = (ViewModel.ShellViewModel as IUserInfosViewModel).LoggedIn;
		}

	    void AdjustMargin()
	    {
	        if (Device.RuntimePlatform == Device.iOS)
	        {
	            var height = DependencyService.Get<IScreenSizeService>().GetScreenSize().Height;
	            // Only iOS is checked. For a height of 812 or more, 20 units are added below both
	            // the version label and the footer.
	            if (height >= 812)
	            {
	                version.Margin = new Thickness(0, 0, 0, 20);
	                footer.Margin = new Thickness(0, 0, 0, 20);
	            }
	        }
	    }

    }
}
