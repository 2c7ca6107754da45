/*
 * Backs a page that shows a web view: on navigation it picks one of two URLs from the Country
 * parameter, and its back command returns to the previous page.
 */
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Helpers;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.Common.XForms.ViewModels;
using CyviTec.Operations.IxrevoApi;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Classes;
using TalraNix.UI.Helpers;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using CyviTec.Views;
using Xamarin.Forms;

namespace CyviTec.ViewModels
{
    public class PermanentParkingPageViewModel : BaseViewModel, INavigated
    {
        private string _permanentParkingWebViewUrl;
        public string PermanentParkingWebViewUrl
        {
            get { return _permanentParkingWebViewUrl; }
            // Raises a change notification, so the bound web view picks up the URL set in
            // NavigatedTo.
            set { SetField(ref _permanentParkingWebViewUrl, value, "PermanentParkingWebViewUrl", false); }
        }

        #region Commands

        public ICommand BackCommand
        {
            get
            {
                // A new Command is created on each read of the property.
                return new Command(BackCommandExecute);
            }
        }
        #endregion

        #region Constructor

        public PermanentParkingPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
        }

        #endregion

        #region Private Methods
        private void BackCommandExecute()
        {
            // The first argument is passed as false, so the navigation is not treated as modal.
            ShellViewModel.NavigateToPrevious(false, null, true);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Nothing is loaded here; the URL is set only in NavigatedTo.
        /// </summary>
        public override void LoadData(NavigationParameters navigationParameters)
        {

        }

        public override void NavigatedTo(NavigationParameters navigationParameters)
        {
            // Only a string value of exactly "AU" picks the first URL; a missing key, a non-string
            // value or any other country falls through to the second.
            if (navigationParameters.Parameters.ContainsKey("Country") && navigationParameters.Parameters["Country"] as string == "AU")
            {
                PermanentParkingWebViewUrl = "https://www.permanent-parking-at.example/dauerparken";
            }
            else
            {
                PermanentParkingWebViewUrl = "https://www.permanent-parking-de.example/dauerparken";
            }
        }
        #endregion
    }
}
