/*
 * Chooses the subscription web page for a registration view and offers a command to go back. The
 * constructor reads the stored "Country" application property once and sets WebViewSource from
 * three inputs: the application identifier, the country's ISO code and, for one country, the
 * current language. The setter goes through SetField from the base view model. Back navigation and
 * the no-connection message both go through ShellViewModel, which the constructor hands to the
 * base.
 */
using CyviTec.Common.XForms.Classes;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Account.ViewModels
{
    public class RegisterPageViewModel : BaseViewModel, INavigated
    {
        /// <summary>
        /// This backing field stays null when no country is stored, because the constructor then
        /// assigns nothing.
        /// </summary>
        private string _webViewSource;
        public string WebViewSource
        {
            get { return _webViewSource; }
            set { this.SetField<string>(ref _webViewSource, value); }
        }

        /// <summary>
        /// Each read of this property builds a new Command, and running it asks the shell to
        /// navigate to the previous page.
        /// </summary>
        public ICommand ToPreviousCommand
        {
            get
            {
                return new Command(() =>
                {
                    ShellViewModel.NavigateToPrevious();
                });
            }
        }

        public RegisterPageViewModel(IUnityContainer container, IShellViewModel shellViewModel)
            : base(container, shellViewModel)
        {
            // The as cast gives null when the property is missing or holds another type, and in
            // that case the whole page selection is skipped.
            var country = ShellViewModel.GetApplicationProperty("Country") as CyviTec.DataTransferObjects.DTO.Country;
            if (country != null) {
                // The application identifier is checked before the country, so for Miritor the ISO
                // code is ignored and every country gets the same page.
                if (ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor) {
                    WebViewSource = "https://www.subscribe-de.example/p-card";
                } else {
                    // Matching on the ISO string is exact and case-sensitive, so for example "be"
                    // does not hit the BE case and falls to default.
                    switch (country.ISO) {
                        case "AU":
                            WebViewSource = "https://www.subscribe-at.example/at/";
                            break;
                        case "BE":
                            // The language is compared as an int against the enum values, and any
                            // language other than FR or NL takes the last branch.
                            if (TranslatorManager.GetLanguage() == (int)Common.Language.FR) {
                                WebViewSource = "https://www.subscribe-be.example/subscribe/fr/";
                            } else if (TranslatorManager.GetLanguage() == (int)Common.Language.NL) {
                                WebViewSource = "https://www.subscribe-be.example/subscribe/nl/";
                            } else {
                                WebViewSource = "https://www.subscribe-be.example/subscribe/en/";
                            }
                            break;
                        case "FR":
                            WebViewSource = "https://subscribe-fr.example/fr#subscription-section";
                            break;
                        case "DE":
                            WebViewSource = "https://www.subscribe-de.example/p-card";
                            break;
                        case "NL":
                            WebViewSource = "https://subscribe-nl.example/subscribe/nl/";
                            break;
                        case "PO":
                            WebViewSource = "https://subscribe-pl.example/subscribe/pl/";
                            break;
                        // Any ISO code not listed above, including a null one, lands here and gets
                        // the same page as the BE case's final branch.
                        default:
                            WebViewSource = "https://www.subscribe-be.example/subscribe/en/";
                            break;
                    }
                }
            }
        }

        // Redefine functions
        public async override void ActionNoConnexionException()
        {
            // The two translations are awaited one after the other before the message is shown,
            // and because the method is async void, callers cannot wait for it to finish.
            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoInternetConnectionMessage"), "Ok");
        }

        public override void ActionServiceException(ServiceException ex)
        {
        }

        public override void ActionUnHandledException(Exception ex)
        {
        }

        public override void LoadData(NavigationParameters navigationParameters)
        {
        }


        // Interface methods
        public void NavigatedFrom()
        {
        }

        public void NavigatedTo(NavigationParameters navigationParameters)
        {
        }
    }
}
