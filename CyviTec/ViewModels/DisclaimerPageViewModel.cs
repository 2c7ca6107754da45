/*
 * Shows a country-specific disclaimer, imprint or privacy page in a web view, together with
 * optional text passed in by the caller. NavigatedTo reads and removes the "PrivacyPolicy" and
 * "DisclaimerTextKey" parameters, then SetWebViewUrl chooses a hard-coded address. The choice uses
 * the "Country" application property, the current translator language and the privacy flag. The
 * exception-handler overrides are empty, so errors raised through them do nothing on this page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CyviTec.Common.XForms.Classes;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Microsoft.Practices.Unity;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Common.Constants;
using CyviTec.Common.Interfaces;
using CyviTec.Feedback.Views;
using CyviTec.Account.Views;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.ViewModels
{
    public class DisclaimerPageViewModel : BaseViewModel, INavigated
    {
        /// <summary>
        /// Set when "PrivacyPolicy" is present in the parameters. Nothing here sets it back to
        /// false, so it stays true for the life of this view model.
        /// </summary>
        private bool _isPrivacyPolicy;

        private string _disclaimerWebViewUrl;
        public string DisclaimerWebViewUrl { get => _disclaimerWebViewUrl; set => SetField(ref _disclaimerWebViewUrl, value); }

        /// <summary>
        /// Not assigned anywhere here; the page uses DisclaimerWebViewUrl instead.
        /// </summary>
        private WebViewSource _url;
        public WebViewSource Url { get => _url; set => SetField(ref _url, value); }

        private string _disclaimerText;
        public string DisclaimerText { get => _disclaimerText; set => SetField(ref _disclaimerText, value); }

        public ICommand BackCommand => new Command(BackCommandExecute);

        public DisclaimerPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
            
        }

        void BackCommandExecute()
        {
            ShellViewModel.NavigateToPrevious();
        }

        /// <summary>
        /// Left empty, so loss of connection, service errors and unhandled errors routed to these
        /// overrides produce no message on this page.
        /// </summary>
        public override void ActionNoConnexionException()
        {
            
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
        /// <summary>
        /// Each key is removed after it is read, so the same parameters object does not carry it to
        /// a later navigation.
        /// </summary>
        public void NavigatedTo(NavigationParameters navigationParameters)
        {
            if (navigationParameters.Parameters.ContainsKey("PrivacyPolicy"))
            {
                _isPrivacyPolicy = true;
                navigationParameters.Parameters.Remove("PrivacyPolicy");
            }
            if (navigationParameters.Parameters.ContainsKey("DisclaimerTextKey"))
            {
                // The value goes through "as string", so a value of any other type sets
                // DisclaimerText to null.
                DisclaimerText = navigationParameters.Parameters["DisclaimerTextKey"] as string;
                navigationParameters.Parameters.Remove("DisclaimerTextKey");
            }
            SetWebViewUrl();
        }

        /// <summary>
        /// Picks the address from country.ISO, and for some countries also from the language and
        /// privacy flag. For example, ISO "DE" with the privacy flag set and a language other than
        /// DE gives the English privacy address.
        /// </summary>
        void SetWebViewUrl()
        {
            int language = TranslatorManager.GetLanguage();
            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            // With no country stored, the URL is left unchanged, keeping whatever value it had
            // before.
            if (country != null)
            {
                switch (country.ISO)
                {
                    // BE chooses among French, Dutch and a fallback English page by language. The
                    // privacy flag is not used here.
                    case "BE":
                        if(language == (int)Common.Language.FR)
                            DisclaimerWebViewUrl = "http://www.operator-be.example/fr-BE/Disclaimer/";
                        else if (language == (int)Common.Language.NL)
                            DisclaimerWebViewUrl = "http://www.operator-be.example/nl-BE/Disclaimer/";
                        else
                            DisclaimerWebViewUrl = "http://www.operator-be.example/en/Disclaimer/";
                        break;
                    case "FR":
                        DisclaimerWebViewUrl = "http://www.operator-fr.example/fr-FR/Mentions%20Legales/";
                        break;
                    case "DE":
                        // For DE, and for AU below, the flag chooses the privacy page over the
                        // imprint page. The language then chooses the DE-localised or the English
                        // variant.
                        if (_isPrivacyPolicy)
                            if(language == (int)Common.Language.DE)
                                DisclaimerWebViewUrl = "https://www.operator-de.example/de-DE/datenschutz/";
                            else
                                DisclaimerWebViewUrl = "https://www.operator-de.example/en/datenschutz/";
                        else
                            if (language == (int)Common.Language.DE)
                                DisclaimerWebViewUrl = "https://www.operator-de.example/de-DE/impressum/";
                            else
                                DisclaimerWebViewUrl = "https://www.operator-de.example/en/impressum/";
                        break;
                    case "AU":
                        if (_isPrivacyPolicy)
                            if(language == (int)Common.Language.DE)
                                DisclaimerWebViewUrl = "http://www.operator-at.example/de-AT/datenschutz/";
                            else
                                DisclaimerWebViewUrl = "http://www.operator-at.example/en/datenschutz/";
                        else
                            if(language == (int)Common.Language.DE)
                                DisclaimerWebViewUrl = "http://www.operator-at.example/de-AT/impressum/";
                            else
                                DisclaimerWebViewUrl = "http://www.operator-at.example/en/impressum/";
                        break;
                    case "IT":
                        DisclaimerWebViewUrl = "http://www.operator-it.example/it-IT/Disclaimer/";
                        break;
                    case "NL":
                        DisclaimerWebViewUrl = "http://www.operator-nl.example/nl-NL/Disclaimer/";
                        break;
                    // The ISO codes are matched exactly as written, including "PO".
                    case "PO":
                        DisclaimerWebViewUrl = "http://prod.operator-pl.example/en/Disclaimer/";
                        break;
                    case "RO":
                        DisclaimerWebViewUrl = "http://www.operator-ro.example/en/Company/";
                        break;
                    case "ES":
                        DisclaimerWebViewUrl = "http://www.operator-es.example/es-ES/Disclaimer/";
                        break;
                    // Any other country code falls back to the English BE disclaimer page.
                    default:
                        DisclaimerWebViewUrl = "http://www.operator-be.example/en/Disclaimer/";
                        break;
                }
            }
        }
    }
}
