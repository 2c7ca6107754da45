/*
 * Backs the app's sliding side menu: LoadData decides which entries are visible from the stored
 * country and the application identifier, fills the version and logout state, and loads the
 * localized disclaimer texts. Each command first closes the menu and then navigates, either to a
 * module page named by an assembly-qualified type string or to a local page type, often passing
 * the country ISO code as a navigation parameter. The social commands pick per-country app and web
 * links and hand them to a platform launcher service. Logout asks for confirmation and then clears
 * the token, the stored credentials and the cached card data.
 */
using TalraNix.Communication.Classes;
using TalraNix.Communication.Exceptions;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using System;
using Xamarin.Forms;
using System.Windows.Input;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.Common.Services;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Views;
using CyviTec.Views;
using TalraNix.Infrastructure.Enums;
using CyviTec.Common.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.ViewModels
{
    public class SlidingMenuViewModel : TalraNix.Infrastructure.Classes.BaseViewModel
    {
        /// <summary>
        /// Compared against ShellViewModel.GetApplicationIdentifier(): a match turns on permanent
        /// parking, booking and YouTube, hides favorite parkings, and sends the card command to a
        /// separate account view.
        /// </summary>
        private const int PartnerApplicationIdentifier = 1;

        #region Properties
        /// <summary>
        /// The Show* flags start false and are assigned only by the Determine methods that LoadData
        /// calls, so they keep their defaults until LoadData runs.
        /// </summary>
        private bool _showPriceSimulator;
        public bool ShowPriceSimulator
        {
            get
            {
                return _showPriceSimulator;
            }
            set
            {
                SetField(ref _showPriceSimulator, value);
            }
        }

        private bool _showAccount;
        public bool ShowAccount
        {
            get
            {
                return _showAccount;
            }
            set
            {
                SetField(ref _showAccount, value);
            }
        }

        private bool _showFavoriteParkings;
        public bool ShowFavoriteParkings
        {
            get
            {
                return _showFavoriteParkings;
            }
            set
            {
                SetField(ref _showFavoriteParkings, value);
            }
        }

        private bool _showYoutube;
        public bool ShowYoutube
        {
            get
            {
                return _showYoutube;
            }
            set
            {
                SetField(ref _showYoutube, value);
            }
        }

        private bool _showPermanentParking;
        public bool ShowPermanentParking
        {
            get
            {
                return _showPermanentParking;
            }
            set
            {
                SetField(ref _showPermanentParking, value);
            }
        }

        private bool _showBooking; 
        public bool ShowBooking
        {
            get
            {
                return _showBooking;
            }
            set
            {
                SetField(ref _showBooking, value);
            }
        }

        /// <summary>
        /// Filled in LoadData from the platform utility's GetVersion().
        /// </summary>
        private string _versionumber;
        public string Versionumber
        {
            get
            {
                return _versionumber;
            }
            set
            {
                SetField(ref _versionumber, value);
            }
        }

        /// <summary>
        /// Reset in LoadData from the presence of a user token, and cleared again once a confirmed
        /// logout has run.
        /// </summary>
        private bool _logoutVisible;
        public bool LogoutVisible
        {
            get
            {
                return _logoutVisible;
            }
            set
            {
                SetField(ref _logoutVisible, value);
            }
        }

        private string _disclaimerText;
        public string DisclaimerText
        {
            get
            {
                return _disclaimerText;
            } 
            set
            {
                SetField(ref _disclaimerText, value);
            }
        }

        /// <summary>
        /// Assigned only in the German/English plus DE/AU branch of SetTextDisclaimer. In every
        /// other case it keeps its earlier value, which is null on a fresh instance.
        /// </summary>
        private string _privacyPolicyText;
        public string PrivacyPolicyText
        {
            get
            {
                return _privacyPolicyText;
            }
            set
            {
                SetField(ref _privacyPolicyText, value);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Every command getter builds a new Command each time it is read, and none of them
        /// supplies a CanExecute, so the commands are always executable.
        /// </summary>
        public ICommand NewsCommand
        {
            get 
            {
                return new Command(NewsCommandExecute); 
            }
        }

        public ICommand PriceSimulatorCommand
        {
            get 
            {
                return new Command(PriceSimulatorCommandExecute); 
            }
        }

        public ICommand SaveLocationCommand
        {
            get 
            {
                return new Command(SaveLocationCommandExecute); 
            }
        }

        public ICommand FeedbackCommand
        {
            get 
            { 
                return new Command(FeedbackCommandExecute); 
            }
        }

        public ICommand WhatsNewCommand
        {
            get 
            { 
                return new Command(WhatsNewCommandExecute); 
            }
        }

        public ICommand SettingsCommand
        {
            get 
            { 
                return new Command(SettingsCommandExecute); 
            }
        }

        public ICommand MyFavoriteParkingsCommand
        {
            get 
            { 
                return new Command(MyFavoriteParkingsCommandExecute); 
            }
        }

        public ICommand DisclaimerCommand
        {
            get 
            { 
             
                // Forwards the binding's CommandParameter as the string argument. A non-empty
                // parameter opens the privacy policy text, and an empty or null one opens the
                // disclaimer.
                return new Command<string>(DisclaimerCommandExecute); 
            }
        }

        public ICommand MyPcardCommand
        {
            get 
            { 
                return new Command(MyPcardCommandExecute); 
            }
        }

        public ICommand PermanentParkingCommand
        {
            get 
            { 
                return new Command(PermanentParkingCommandExecute); 
            }
        }
        
        public ICommand BookingCommand
        {
            get 
            { 
                return new Command(BookingCommandExecute); 
            }
        }

        public ICommand FacebookCommand
        {
            get 
            { 
                return new Command(FacebookCommandExecute); 
            }
        }

        public ICommand TwitterCommand
        {
            get 
            { 
                return new Command(TwitterCommandExecute); 
            }
        }

        public ICommand YoutubeCommand
        {
            get 
            { 
                return new Command(YoutubeCommandExecute); 
            }
        }

        public ICommand LogoutCommand
        {
            get 
            { 
                return new Command(LogoutCommandExecute); 
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Only forwards to the base class; no menu state is computed until LoadData is called.
        /// </summary>
        public SlidingMenuViewModel(IUnityContainer container, IShellViewModel shellViewModel)
            : base(container, shellViewModel)
        {

        }
        #endregion

        #region Private Members

        /// <summary>
        /// Reads the stored country and the current language. Only when the language is German or
        /// English and the country ISO is "DE" or "AU" does it load the imprint and data-protection
        /// texts. Every other case, including a missing country or a missing ISO, falls back to the
        /// disclaimer text alone. All loaded texts are upper-cased.
        /// </summary>
        private async System.Threading.Tasks.Task SetTextDisclaimer()
        {
            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            var langage = TranslatorManager.GetLanguage();
            if (country != null)
            {
                if (country.ISO != null)
                {
                    // For example, English with "AU" takes the imprint branch, while French with
                    // "DE", or English with "BE", only sets the disclaimer.
                    if ((langage == (int)Common.Language.DE || langage == (int)Common.Language.EN) && (country.ISO.Equals("DE") || country.ISO.Equals("AU")))
                    {
                        DisclaimerText = (await TranslatorManager.GetTranslation("imprint")).ToUpper();
                        PrivacyPolicyText = (await TranslatorManager.GetTranslation(TranslationKeys.dataProtection)).ToUpper();
                    }
                    else
                    {
                        DisclaimerText = (await TranslatorManager.GetTranslation(TranslationKeys.disclaimer)).ToUpper();
                    }
                }
                else
                {
                    DisclaimerText = (await TranslatorManager.GetTranslation(TranslationKeys.disclaimer)).ToUpper();
                }
            }
            else
            {
                DisclaimerText = (await TranslatorManager.GetTranslation(TranslationKeys.disclaimer)).ToUpper();
            }
        }

        /// <summary>
        /// Shows the account entry only when the stored country's ISO code is one of six listed
        /// codes; a missing country or a null ISO hides it.
        /// </summary>
        private void DetermineShowAccount(IShellViewModel shellViewModel)
        {
            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            if (country != null)
            {
                if (country.ISO != null && (country.ISO.Equals(CountryServices.iso_BE) 
                                           || country.ISO.Equals(CountryServices.iso_FR) 
                                           || country.ISO.Equals(CountryServices.iso_DE)
                                           || country.ISO.Equals(CountryServices.iso_AU)
                                           || country.ISO.Equals(CountryServices.iso_NL)
                                           || country.ISO.Equals(CountryServices.iso_PO)))
                {
                    ShowAccount = true;
                }
                else
                {
                    ShowAccount = false;
                }
            }
            else
            {
                ShowAccount = false;
            }
        }

        private void DetermineShowFavoriteParkings(IShellViewModel shellViewModel)
        {
            Country country = ShellViewModel.GetApplicationProperty("Country") as Country;

            // The application identifier is checked first, so the partner app hides favorites
            // regardless of the country; otherwise the same six-country list as
            // DetermineShowAccount applies.
            if (shellViewModel.GetApplicationIdentifier() == PartnerApplicationIdentifier)
            {
                ShowFavoriteParkings = false;
            }
            else
            {
                if (country != null)
                {
                    if (country.ISO != null && (country.ISO.Equals(CountryServices.iso_BE)
                                               || country.ISO.Equals(CountryServices.iso_FR)
                                               || country.ISO.Equals(CountryServices.iso_DE)
                                               || country.ISO.Equals(CountryServices.iso_AU)
                                               || country.ISO.Equals(CountryServices.iso_NL)
                                               || country.ISO.Equals(CountryServices.iso_PO)))
                    {
                        ShowFavoriteParkings = true;
                    }
                    else
                    {
                        ShowFavoriteParkings = false;
                    }
                }
                else
                {
                    ShowFavoriteParkings = false;
                }
            }
        }

        /// <summary>
        /// Shows the price simulator only for the BE country code.
        /// </summary>
        private void DetermineShowPriceSimulator(IShellViewModel shellViewModel)
        {
            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            if (country != null)
            {
                if (country.ISO != null && country.ISO.Equals(CountryServices.iso_BE))
                {
                    ShowPriceSimulator = true;
                }
                else
                {
                    ShowPriceSimulator = false;
                }
            }
            else
            {
                ShowPriceSimulator = false;
            }
        }

        private void DetermineShowYoutube(IShellViewModel shellViewModel)
        {
            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            // True for the partner app in any country, or for any app whose country is DE; the
            // null checks let a missing country simply fall through to false.
            if (shellViewModel.GetApplicationIdentifier() == PartnerApplicationIdentifier ||
               (country != null && country.ISO != null && country.ISO.Equals(CountryServices.iso_DE)))
            {
                ShowYoutube = true;
            }
            else
            {
                ShowYoutube = false;
            }
        }
        
        /// <summary>
        /// Depends only on the application identifier, as DetermineShowBooking does; the country is
        /// ignored.
        /// </summary>
        private void DetermineShowPermanentParking(IShellViewModel shellViewModel)
        {
            if (shellViewModel.GetApplicationIdentifier() == PartnerApplicationIdentifier)
            {
                ShowPermanentParking = true;
            }
            else
            {
                ShowPermanentParking = false;
            }
        }

        private void DetermineShowBooking(IShellViewModel shellViewModel)
        {
            if (shellViewModel.GetApplicationIdentifier() == PartnerApplicationIdentifier)
            {
                ShowBooking = true;
            }
            else
            {
                ShowBooking = false;
            }
        }

        #region Commands execution

        /// <summary>
        /// Each navigation command sets IsPresented to false before navigating, so the side menu
        /// closes instead of staying open over the new page.
        /// </summary>
        private void NewsCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            ShellViewModel.NavigateToModulePage("CyviTec.News.Views.MainPage, CyviTec.News",
                false, null);
        }

        private void PriceSimulatorCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            ShellViewModel.NavigateToModulePage("CyviTec.PriceSimulator.Views.MainPage, CyviTec.PriceSimulator",
                false);
        }

        /// <summary>
        /// Looks for the car location in the in-memory application properties first and only then
        /// in persistent storage, with null as the default. A location found in either place opens
        /// the edit page with that location passed in, and otherwise the module's main page opens.
        /// </summary>
        private async void SaveLocationCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            var carLocation = ShellViewModel.GetApplicationProperty("CarLocation") as CarLocation;
            
            if (carLocation == null)
            {
                carLocation = await ShellViewModel.LoadPersistentPropertyAsync<CarLocation>("CarLocation", null);
            }
            
            if (carLocation != null)
            {
                var parameters = new NavigationParameters();
                parameters.Parameters.Add("CarLocation", carLocation);
                ShellViewModel.NavigateToModulePage("CyviTec.SaveLocation.Views.EditCarLocationPage, CyviTec.SaveLocation",
                    false, parameters);
            }
            else
            {
                ShellViewModel.NavigateToModulePage("CyviTec.SaveLocation.Views.MainPage, CyviTec.SaveLocation",
                    false);
            }
        }

        private void FeedbackCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            ShellViewModel.NavigateToModulePage("CyviTec.Feedback.Views.MainPage, CyviTec.Feedback",
                false);
        }

        private void WhatsNewCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            ShellViewModel.NavigateToModulePage("CyviTec.WhatsNew.Views.MainPage, CyviTec.WhatsNew",
                 false);
        }

        private void SettingsCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            ShellViewModel.NavigateToModulePage("CyviTec.Settings.Views.MainPage, CyviTec.Settings",
                 false);
        }

        private void MyFavoriteParkingsCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            ShellViewModel.NavigateToModulePage("CyviTec.Account.Views.MyFavoriteParkings, CyviTec.Account",
                 false);
        }

        /// <summary>
        /// Both branches open the same DisclaimerPage under the same "DisclaimerTextKey" key. A
        /// non-empty argument sends PrivacyPolicyText there and also passes the argument itself as
        /// "PrivacyPolicy", while an empty or null argument sends DisclaimerText.
        /// </summary>
        private void DisclaimerCommandExecute(string s)
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            if (!string.IsNullOrEmpty(s))
            {
                var parameters = new NavigationParameters();
                parameters.Parameters.Add("PrivacyPolicy", s);
                parameters.Parameters.Add("DisclaimerTextKey", PrivacyPolicyText);
                ShellViewModel.NavigateToPage(typeof(DisclaimerPage), false, parameters);
            }
            else
            {
                var parameters = new NavigationParameters();
                parameters.Parameters.Add("DisclaimerTextKey", DisclaimerText);
                ShellViewModel.NavigateToPage(typeof(DisclaimerPage), false, parameters);
            }
        }

        /// <summary>
        /// The partner app goes straight to its own card view, with the country ISO added when a
        /// country is stored. Other apps show a popup on first connection, and otherwise go to
        /// login or to the card page depending on whether a user token exists.
        /// </summary>
        private async void MyPcardCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            if (ShellViewModel.GetApplicationIdentifier() == PartnerApplicationIdentifier)
            {
                var parameters = new NavigationParameters();
                if (country != null)
                {
                    parameters.Parameters.Add("Country", country.ISO);
                }
                ShellViewModel.NavigateToModulePage("CyviTec.Account.Views.MyPCardMiritorView, CyviTec.Account", false, parameters);
            }
            else
            {
				// The default of true means that a flag never stored counts as a first connection,
				// so the popup appears until something persists false.
				var firstConnection = await ShellViewModel.LoadPersistentPropertyAsync<bool?>(PropertiesKeys.FirstConnection, true);
				if (firstConnection != null && firstConnection.Value)
				{
					ShellViewModel.NavigateToPage(typeof(PCardPopup), true, null, false);
				}
				else
				{
	                if (ShellViewModel.GetUserToken(true) == null)
	                {
	                    ShellViewModel.NavigateToModulePage("CyviTec.Account.Views.LoginPage, CyviTec.Account", false);
	                }
	                else
	                {
	                    ShellViewModel.NavigateToModulePage("CyviTec.Account.Views.MyPCardPage, CyviTec.Account", false);
	                }
				}
            }
        }

        /// <summary>
        /// Adds the "Country" parameter only when a country is stored; without one, the page
        /// receives an empty parameter set. BookingCommandExecute follows the same pattern.
        /// </summary>
        private void PermanentParkingCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            var parameters = new NavigationParameters();
            if (country != null)
            {
                parameters.Parameters.Add("Country", country.ISO);
            }
            ShellViewModel.NavigateToPage(typeof(PermanentParkingPage), false, parameters);
        }

        private void BookingCommandExecute()
        {
            ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            var parameters = new NavigationParameters();
            if (country != null)
            {
                parameters.Parameters.Add("Country", country.ISO);
            }
            ShellViewModel.NavigateToPage(typeof(BookingPage), false, parameters);
        }

        /// <summary>
        /// Picks a Facebook app link and web link per country ISO code and passes them, together
        /// with the Android package name, to the platform launcher.
        /// </summary>
        private void FacebookCommandExecute()
        {
            string iosUrl = "";
            string webUrl = "";

            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            if (country != null)
            {
                // AU and DE share one entry; every unlisted code, including a null ISO, takes the
                // default, which matches the BE entry.
                switch (country.ISO)
                {
                    case CountryServices.iso_AU:
                    case CountryServices.iso_DE:
                        iosUrl = "fb://page/100000000000001";
                        webUrl = "https://www.facebook.com/parkingoperator.de/";
                        break;
                    case CountryServices.iso_BE:
                        iosUrl = "fb://page/100000000000002";
                        webUrl = "https://www.facebook.com/ParkingOperator";
                        break;
                    case CountryServices.iso_FR:
                        iosUrl = "fb://page/100000000000003";
                        webUrl = "https://www.facebook.com/ParkingOperatorFrance";
                        break;
                    case CountryServices.iso_IT:
                        iosUrl = "fb://page/100000000000004";
                        webUrl = "https://www.facebook.com/StationParking.Operator/";
                        break;
                    case CountryServices.iso_NL:
                        iosUrl = "fb://page/100000000000005";
                        webUrl = "https://www.facebook.com/ParkingOperatorNederland/";
                        break;
                    case CountryServices.iso_PO:
                        iosUrl = "fb://page/100000000000006";
                        webUrl = "https://www.facebook.com/ParkingOperatorPolska";
                        break;
                    case CountryServices.iso_RO:
                        iosUrl = "fb://page/100000000000007";
                        webUrl = "https://www.facebook.com/pages/ParkingOperator/100000000000007";
                        break;
                    case CountryServices.iso_ES:
                    	iosUrl = "fb://page/100000000000008";
                        webUrl = "https://www.facebook.com/ParkingOperatorHispania";
                        break;
                    default:
                        iosUrl = "fb://page/100000000000002";
                        webUrl = "https://www.facebook.com/ParkingOperator";
                        break;
                }
            } 

            // When no country is stored, the switch is skipped and both links are passed as empty
            // strings.
            DependencyService.Get<IThirdPartyApplicationLauncher>().LaunchThirdPartyApplication("com.facebook.katana", iosUrl, webUrl);
        }

        /// <summary>
        /// Same structure as FacebookCommandExecute: AU shares the DE entry, and RO, BE and the
        /// default use the same account.
        /// </summary>
        private void TwitterCommandExecute()
        {
            string iosUrl = "";
            string webUrl = "";
            var country = ShellViewModel.GetApplicationProperty("Country") as Country;
            if (country != null)
            {
                switch (country.ISO)
                {
                    case CountryServices.iso_AU:
                    case CountryServices.iso_DE:
                        iosUrl = "twitter://user?screen_name=operator_de";
                        webUrl = "https://twitter.com/operator_de";
                        break;
                    case CountryServices.iso_BE:
                        iosUrl = "twitter://user?screen_name=parkingoperator";
                        webUrl = "https://twitter.com/parkingoperator";
                        break;
                    case CountryServices.iso_FR:
                        iosUrl = "twitter://user?screen_name=ParkingOperator_FR";
                        webUrl = "https://twitter.com/ParkingOperator_FR";
                        break;
                    case CountryServices.iso_IT:
                        iosUrl = "twitter://user?screen_name=ParkingOperator_PD";
                        webUrl = "https://twitter.com/ParkingOperator_PD";
                        break;
                    case CountryServices.iso_NL:
                        iosUrl = "twitter://user?screen_name=ParkingOperatorNL";
                        webUrl = "https://twitter.com/ParkingOperatorNL";
                        break;
                    case CountryServices.iso_PO:
                        iosUrl = "twitter://user?screen_name=parkingoperator_pl";
                        webUrl = "https://twitter.com/parkingoperator_pl";
                        break;
                    case CountryServices.iso_RO: 
                        iosUrl = "twitter://user?screen_name=parkingoperator";
                        webUrl = "https://twitter.com/parkingoperator";
                        break;
                    case CountryServices.iso_ES: 
                        iosUrl = "twitter://user?screen_name=ParkingOperator_ES";
                        webUrl = "https://twitter.com/ParkingOperator_ES";
                        break;
                    default:
                        iosUrl = "twitter://user?screen_name=parkingoperator";
                        webUrl = "https://twitter.com/parkingoperator";
                        break;
                }
            }

            DependencyService.Get<IThirdPartyApplicationLauncher>().LaunchThirdPartyApplication("com.twitter.android", iosUrl, webUrl);
        }

        private void YoutubeCommandExecute()
        {
            // Uses fixed links that do not depend on the country, unlike the Facebook and Twitter
            // commands.
            DependencyService.Get<IThirdPartyApplicationLauncher>().LaunchThirdPartyApplication("com.google.android.youtube", "vnd.youtube://user/channel/YOUR_CHANNEL_ID", "https://www.youtube.com/channel/YOUR_CHANNEL_ID");
        }

        /// <summary>
        /// Loads the four dialog strings one after another before showing the confirmation. The
        /// cleanup runs only inside the callback, so cancelling leaves the token and stored data
        /// untouched.
        /// </summary>
        private async void LogoutCommandExecute()
        {
			var warning = await TranslatorManager.GetTranslation(TranslationKeys.Warning);
			var wannaLogout = await TranslatorManager.GetTranslation(TranslationKeys.wannaLogout);
			var yes = await TranslatorManager.GetTranslation(TranslationKeys.Yes);
			var no = await TranslatorManager.GetTranslation(TranslationKeys.No);

			await ShellViewModel.ShowOkCancelDialog(warning,
				wannaLogout,
				yes,
				no,
				async () =>
				{					

					// Clears the token first, then the logged-in flag, the persisted contract id,
					// password and client number, and finally the cached cards and client number.
					// The cast requires the shell view model to also implement
					// IUserInfosViewModel, otherwise it throws here.
					ShellViewModel.SetUserToken(null);
					((IUserInfosViewModel)ShellViewModel).LoggedIn = false;
					await ShellViewModel.SavePersistentPropertyAsync("IdContract", null);
					await ShellViewModel.SavePersistentPropertyAsync(PropertiesKeys.Password, null, true);
					await ShellViewModel.SavePersistentPropertyAsync(PropertiesKeys.NumClientKey, null);
					ShellViewModel.SetApplicationProperty(PropertiesKeys.Cards, null);
					ShellViewModel.SetApplicationProperty(PropertiesKeys.NumClientKey, null);
					ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
					LogoutVisible = false;
					// Waits 1.5 seconds after closing the menu and hiding logout before showing
					// the success message.
					await System.Threading.Tasks.Task.Delay(1500);
					var thankyou = await TranslatorManager.GetTranslation(TranslationKeys.thankYou);
					var messageLogout = await TranslatorManager.GetTranslation(TranslationKeys.successfulLogout);
					await ShellViewModel.ShowMessage(thankyou, messageLogout, "Ok");
				});


        }

        #endregion

        #endregion

        #region Public Members

        /// <summary>
        /// Runs every Determine method, then the version and logout state, and awaits the
        /// disclaimer texts last. Because the method is async void, the caller does not wait for
        /// those texts, and they arrive after LoadData has returned.
        /// </summary>
        public override async void LoadData(NavigationParameters navigationParameters)
        {
            DetermineShowPriceSimulator(ShellViewModel);
            DetermineShowPermanentParking(ShellViewModel);
            DetermineShowBooking(ShellViewModel);
            DetermineShowAccount(ShellViewModel);
            DetermineShowYoutube(ShellViewModel);
            DetermineShowFavoriteParkings(ShellViewModel);
            Versionumber = DependencyService.Get<IPlatformSpecificUtils>().GetVersion();
            LogoutVisible = false;
			// Logout is shown only for a token that is not null, empty or whitespace; any other
			// token value leaves it hidden.
			if (!string.IsNullOrWhiteSpace(ShellViewModel.GetUserToken(true)))
			{
				LogoutVisible = true;
			}
            await SetTextDisclaimer();
        }

        /// <summary>
        /// This override and the two exception overrides below have empty bodies, so this view
        /// model adds no handling for connection, service or unhandled errors.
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
        #endregion
    }
}
