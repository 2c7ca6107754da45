/*
 * Page that hides the navigation bar, registers itself with the analytics service under a fixed
 * screen name and class path, then inflates its XAML and binds the injected view model as its
 * BindingContext.
 */
using CyviTec.Account.ViewModels;
using CyviTec.Common.Services;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace CyviTec.Account.Views
{
    public partial class MyPCardMiritorView : ContentPage,IView
    {
		public IViewModel ViewModel
		{
			get { return (IViewModel)BindingContext; }
			set { BindingContext = value; }
		}

		public MyPCardMiritorView(MyPCardMiritorViewModel viewModel)
		{
            NavigationPage.SetHasNavigationBar(this, false);
            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("MyPcardMiritor", "CyviTec.Account.Views.MyPCardMiritorView");
            InitializeComponent();
            ViewModel = viewModel;
		}
    }
}
