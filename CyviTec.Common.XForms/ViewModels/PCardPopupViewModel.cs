/*
 * View model for a popup that offers two account actions: registering, or signing in with a
 * redirect target passed on. The constructor reads the screen height through a dependency service
 * and stores it in TranslationY, which the popup view uses as the off-screen offset when it slides
 * out. Closing is not done here: ClosePopupCommand only raises ClosePopupEvent, and the subscribed
 * view runs the hide animation. Registering and signing in both navigate by type-name strings
 * through the shell view model, and only the sign-in path carries parameters.
 */
using System;
using System.Windows.Input;
using TalraNix.Infrastructure.Classes;
using TalraNix.UI.Services;
using Xamarin.Forms;
using Microsoft.Practices.Unity;
using CyviTec.Common.XForms.Classes;
using TalraNix.Infrastructure.Interfaces;
using CyviTec.Common.XForms.Interfaces;

namespace CyviTec.Common.XForms.ViewModels
{
    public class PCardPopupViewModel : BaseViewModel, INavigated
    {
        #region Events

        /// <summary>
        /// Raised with null EventArgs; PCardPopup subscribes to it and animates itself out.
        /// </summary>
        public event EventHandler ClosePopupEvent;

        #endregion

        #region Properties
        /// <summary>
        /// Sent to the login page under "LoginRedirectKey"; it stays null if never set.
        /// </summary>
        public string RedirectTo { get; set; }

        public IScreenSizeService ScreenSizeService { get; set; }

        /// <summary>
        /// Set once in the constructor to the screen height; the view reads it as the distance the
        /// popup moves down when closing.
        /// </summary>
        private double _translationY;
        public double TranslationY
        {
            get
            {
                return _translationY;
            }

            set
            {
                SetField(ref _translationY, value);
            }
        }

        private string _pCardTitle;
        public string PCardTitle
        {
            get { return _pCardTitle; }
            set
            {
                SetField(ref _pCardTitle, value);
            }
        }

        #endregion

        #region Constructor

        public PCardPopupViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
            ShellViewModel.GetApplicationProperty("Country");

            // The service is used on the next line, so an implementation of IScreenSizeService
            // must be registered with DependencyService.
            ScreenSizeService = DependencyService.Get<IScreenSizeService>();
            // For example, a height of 800 gives TranslationY 800, so the close animation moves
            // the popup grid from 0 to 800 units down.
            TranslationY = ScreenSizeService.GetScreenSize().Height;
        }

        #endregion

        #region Commands

        public ICommand ClosePopupCommand
        {
            get
            {
                return new Command(ClosePopupCommandExecute);
            }
        }

        public ICommand SubscribePCardCommand
        {
            get
            {
                return new Command(SubscribePCardCommandExecute);
            }
        }

        public ICommand LinkPCardCommand
        {
            get
            {
                return new Command(LinkPCardCommandExecute);
            }
        }

        private void ClosePopupCommandExecute()
        {
            // The null check means that raising the event with no subscriber does nothing instead
            // of throwing.
            if (ClosePopupEvent != null)
            {
                ClosePopupEvent(this, null);
            }
        }


        private void SubscribePCardCommandExecute()
        {
            // The string has the "Namespace.Type, Assembly" form of an assembly-qualified type
            // name.
            string strPage = "CyviTec.Account.Views.RegisterPage, CyviTec.Account";

            // No navigation parameters are passed here, unlike the login path below.
            ShellViewModel.NavigateToModulePage(strPage, false,null,true);
        }

        private void LinkPCardCommandExecute()
        {
            string strPage = "CyviTec.Account.Views.LoginPage, CyviTec.Account";
            NavigationParameters redirectToParameter = new NavigationParameters();
            // RedirectTo is added as it stands, including null.
            redirectToParameter.Parameters.Add("LoginRedirectKey", RedirectTo);
            ShellViewModel.NavigateToModulePage(strPage, false, redirectToParameter,true);
        }

        #endregion

        #region Override Methods

        public override void ActionNoConnexionException()
        {
            
        }

       
        public override void ActionServiceException(TalraNix.Communication.Classes.ServiceException ex)
        {
            
        }

        public override void ActionUnHandledException(Exception ex)
        {
         
        }

        public override void LoadData(NavigationParameters navigationParameters)
        {
            
        }

        #endregion

        #region Interface Methods

        public void NavigatedTo(NavigationParameters navigationParameters)
        {
            
        }

        public void NavigatedFrom()
        {
        
        }

        #endregion
    }
}
