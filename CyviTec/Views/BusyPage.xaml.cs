/*
 * Page that receives its view model by constructor injection and exposes it through IView as the
 * BindingContext.
 */
using CyviTec.ViewModels;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusyPage : ContentPage, IView
    {
        public IViewModel ViewModel
        {
            // The as cast yields null if BindingContext isn't an IViewModel.
            get { return this.BindingContext as IViewModel; }
            set { this.BindingContext = value; }
        }

        public BusyPage(BusyPageModel busyPageModel)
        {
            this.ViewModel = busyPageModel;
            InitializeComponent();
        }
    }
}
