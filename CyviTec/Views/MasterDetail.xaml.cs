/*
 * Root master-detail page: it registers itself with the shared PagesManager, fills the menu and
 * detail panes from the Unity container, and rebuilds the menu when the shell view model raises
 * TranslationReady.
 */
using Microsoft.Practices.Unity;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalraNix.Infrastructure.Classes;
using CyviTec.ViewModels;

namespace CyviTec.Views
{

    public partial class MasterDetail : MasterDetailPage
    {

        /// <summary>
        /// Kept so the TranslationReady handler can resolve a new menu later.
        /// </summary>
        private IUnityContainer _container;
        public MasterDetail(IUnityContainer container, IShellViewModel shellViewModel)

        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // here, we initialize navigation page with our master-detail page
            TalraNixApplication.ShellViewModel.PagesManager.InitNavigation(this);


            this.Master = container.Resolve<SlidingMenu>();
            this.Detail = container.Resolve<CyviTec.Map.Views.MainPage>();
            _container = container;
            (shellViewModel as MyShellViewModel).TranslationReady += ShellViewModel_TranslationReady;
        }

        /// <summary>
        /// Resolving a fresh SlidingMenu replaces the old instance, so the menu is built again once
        /// translations are available.
        /// </summary>
        void ShellViewModel_TranslationReady(object sender, System.EventArgs e)
        {
            this.Master = _container.Resolve<SlidingMenu>();
        }
    }
}
