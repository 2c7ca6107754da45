/*
 * Chooses the address of a web page for a bound view when the screen is navigated to: a Country
 * parameter equal to "AU" selects one address, while any other value or no Country parameter
 * selects the other. LoadData does nothing, so the address is set only in NavigatedTo, and Back
 * returns to the previous page.
 */
using CyviTec.Common.Helpers;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Account.ViewModels;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using System.Windows.Input;
using Xamarin.Forms;
using CyviTec.Account.Views;
using CyviTec.Operations.IxrevoApi;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;

namespace CyviTec.Account.ViewModels
{
    public class MyPCardMiritorViewModel : BaseViewModel, INavigated
    {
        #region Properties

        private string _myPcardWebViewUrl;
        public string MyPcardWebViewUrl
        {
            get { return _myPcardWebViewUrl; }
            set { SetField(ref _myPcardWebViewUrl, value); }
        }

        #endregion

        #region ICommand

        public ICommand BackCommand => new Command(BackCommandExecute);

        #endregion

        #region Contstructor

        public MyPCardMiritorViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
        }

        #endregion

        #region Commands Execute
        private void BackCommandExecute()
        {
            ShellViewModel.NavigateToPrevious();
        }
        #endregion

        public override void LoadData(NavigationParameters navigationParameters)
        {
        }

        /// <summary>
        /// Without a Country key, or with any value other than "AU", the second address is used.
        /// </summary>
        public override void NavigatedTo(NavigationParameters navigationParameters)
        {
            if (navigationParameters.Parameters.ContainsKey("Country"))
            {
                if (navigationParameters.Parameters["Country"] as string == "AU")
                    MyPcardWebViewUrl = "https://www.my-parking-at.example/p-card";
                else
                    MyPcardWebViewUrl = "https://www.my-parking-de.example/p-card";
            }
            else
                MyPcardWebViewUrl = "https://www.my-parking-de.example/p-card";
        }
    }
}
