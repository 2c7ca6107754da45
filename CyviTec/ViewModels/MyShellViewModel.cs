/*
 * Restores the app's session and drives top-level navigation for the shell. RefreshTokenAsync
 * reads the login mode, favourites and credentials from application properties, loads any missing
 * value from persisted storage, then requests a token with either a password grant or a
 * client-credentials grant. In the password branch, RefreshUserInfos then fetches contract,
 * customer, card and payment data into application properties. On every path out of
 * RefreshTokenAsync, DataRefreshed is set and DataRefreshedEvent is raised, so waiting views can
 * continue even after a failure. NavigateToLogin chooses the root page from deep-link data, and
 * NavigateToPage shows a popup overlay when it is given a view type rather than a page type.
 */
using CyviTec.Common.XForms;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Helpers;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.Common.XForms.ViewModels;
using CyviTec.Common.XForms.Views;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Views;
using CyviTec.Operations.IxrevoApi;
using Microsoft.Practices.Unity;
using TalraNix.Communication.Classes;
using TalraNix.Communication.Models;
using TalraNix.Core.Classes;
using TalraNix.Core.Interfaces;
using TalraNix.Infrastructure.Classes;
using TalraNix.UI.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.ViewModels
{
    public class MyShellViewModel : ShellViewModel, IPersistentDataManager, IRaiseTranslationReady, IUserInfosViewModel, IQRViewModel
    {
        /// <summary>
        /// Set to true on every path out of RefreshTokenAsync, including the exception path, just
        /// before DataRefreshedEvent fires, so code that subscribes late can still see that the
        /// refresh is finished.
        /// </summary>
        public bool DataRefreshed { get; set; }
        /// <summary>
        /// Set by RaiseShowQr before ShowQrEvent fires, for the same reason as DataRefreshed.
        /// </summary>
        public bool QrEventRaised { get; set; }
        /// <summary>
        /// Set only when RefreshTokenAsync obtains a token; nothing in this class resets it to
        /// false.
        /// </summary>
        public bool LoggedIn { get; set; }
        public event EventHandler TranslationReady;

        public event EventHandler DataRefreshedEvent;
        public event EventHandler ShowQrEvent;
        public MyShellViewModel(IUnityContainer container, ModulesManager modulesManager, PagesManager pagesManager, ThemesManager themesManager)
           : base(container, modulesManager, pagesManager, themesManager)
        {

        }

        public override T GetUser<T>()
        {
            return default(T);
        }

        public override async Task<LoginIdentityServiceResult> RefreshTokenAsync()
        {
            try
            {
                // The "as bool?" cast gives null when the property is absent, and null is what
                // triggers the load from storage below.
                var isPrivate = GetApplicationProperty("IsPrivate") as bool?;

                string token = null;

                if (!isPrivate.HasValue)
                {
                    isPrivate = await LoadPersistentPropertyAsync<bool?>("IsPrivate", null, false);
                    SetApplicationProperty("IsPrivate", isPrivate);
                }

                // Favourites are loaded and cached whatever the login mode; this method does not
                // use them further.
                var FavoriteParkings = GetApplicationProperty("FavoriteParkingsList");

                if (FavoriteParkings == null)
                {
                    FavoriteParkings = await LoadPersistentPropertyAsync<ObservableCollection<Parking>>("FavoriteParkingsList", null, false);
                    SetApplicationProperty("FavoriteParkingsList", FavoriteParkings);
                }

                // If storage also has no flag, no login mode is known, so the method reports the
                // refresh as done and returns null without requesting a token.
                if (!isPrivate.HasValue)
                {
                    DataRefreshed = true;
                    DataRefreshedEvent?.Invoke(this, null);
                    return null;
                }

                if (isPrivate.Value)
                {
                    // The contract id is cached back into application properties after loading, so
                    // later reads such as those in RefreshUserInfos find it.
                    string idContract = GetApplicationProperty("IdContract") as string;

                    if (idContract == null)
                    {
                        idContract = await LoadPersistentPropertyAsync<string>("IdContract", null, false);
                        SetApplicationProperty("IdContract", idContract);
                    }

                    string pass = GetApplicationProperty("Password") as string;

                    if (pass == null)
                    {
                        // This is the only load here that passes true as the last argument, and
                        // the loaded password is not stored back as an application property.
                        pass = await LoadPersistentPropertyAsync<string>("Password", null, true);
                    }
                    // Both branches store the account number under AccountNumberKey: here the
                    // contract id, below the client number.
                    SetApplicationProperty("AccountNumberKey", idContract);

                    token = await IxrevoApiOperations.GetToken("YOUR_PASSWORD_CLIENT_ID", "password", "manage-contracts manage-account view-parking-activity", idContract, pass);

                    // If any fetch in RefreshUserInfos throws, control jumps to the catch, so
                    // SetUserTokenAsync is skipped and the method returns null.
                    await RefreshUserInfos(token);
                }
                else // Not logged in with Account (logged in with PCard) !!
                {
                    // IsNullOrEmpty treats an empty string like a missing value, so "" is reloaded
                    // from storage too; values loaded in this branch are not cached back.
                    string idContract = GetApplicationProperty("NumClientKey") as string;

                    if (string.IsNullOrEmpty(idContract))
                    {
                        idContract = await LoadPersistentPropertyAsync<string>("NumClientKey", null, false);
                    }

                    string numPCard = GetApplicationProperty("NumPCardKey") as string;

                    if (string.IsNullOrEmpty(numPCard))
                    {
                        numPCard = await LoadPersistentPropertyAsync<string>("NumPCardKey", null, false);
                    }

                    // A token is requested only when both numbers exist. Otherwise token stays
                    // null and the method still returns a result, with a null access_token, rather
                    // than null.
                    if (!string.IsNullOrEmpty(idContract) && !string.IsNullOrEmpty(numPCard))
                    {
                        // Initialize AccountNumberKey with NumClient
                        SetApplicationProperty("AccountNumberKey", idContract);

                        // The client-credentials grant sends no user credentials, only the client
                        // id and the view-invoices scope.
                        token = await IxrevoApiOperations.GetToken("YOUR_CLIENT_CREDENTIALS_CLIENT_ID", "client_credentials", "view-invoices", null, null);
                    }
                }

                // The token is saved only when one was obtained, so a previously set token is left
                // as it was.
                if (token != null)
                {
                    LoggedIn = true;
                    await SetUserTokenAsync(token, true);
                }

                DataRefreshed = true;
                DataRefreshedEvent?.Invoke(this, null);

                return new LoginIdentityServiceResult { access_token = token };
            }
            catch (Exception)
            {
                DataRefreshed = true;
                DataRefreshedEvent?.Invoke(this, null);
            }
            return null;
        }

        public override bool IsLoggedIn()
        {
            // Returns false unconditionally; the LoggedIn property is not consulted.
            return false;
        }

        public override void NavigateToHome()
        {
            NavigateToRoot(null);
        }

        public override void NavigateToLogin()
        {
            // The country selection page is the default root unless a deep link names a known
            // country.
            var navigationPage = new NavigationPage(Container.Resolve<SelectCountryPage>());
            
            if (ContextHelper.DeepLinkData != null && ContextHelper.DeepLinkData.Country != null)
            {
                // Blocks on the task result, so the country list is fully available before the
                // match below.
                var countries = Container.Resolve<DataManager<IList<Country>>>().GetData(false, false, null, true).Result;
                // Matches the deep-link value against each country's ISO code; with no match, the
                // country selection root is kept.
                var country = countries.FirstOrDefault(c => c.ISO == ContextHelper.DeepLinkData.Country);

                if (country != null)
                {
                    SetApplicationProperty("Country", country);
                    // The save is not awaited, so the root page is replaced without waiting for
                    // storage.
                    SavePersistentPropertyAsync("Country", country, false);
                    navigationPage = new NavigationPage(Container.Resolve<MasterDetail>());
                }
            }

            SetRootPage(navigationPage, true);
        }

        public override void NavigateToPage(Type page, bool isModal = false, NavigationParameters parameters = null, bool animated = true)
        {
            // Page types go to the base navigation, ContentView types are shown as an overlay, and
            // any other type is ignored.
            var pageInfo = page.GetTypeInfo();
            if(typeof(Page).GetTypeInfo().IsAssignableFrom(pageInfo))
            {
                base.NavigateToPage(page, isModal, parameters, animated);
            }
            else if (typeof(ContentView).GetTypeInfo().IsAssignableFrom(pageInfo)) // Is view popup !
            {
                // The overlay is added only when the current page is a ContentPage whose content
                // is a Grid; otherwise nothing happens.
                var contentPage = PagesManager.CurrentPage as ContentPage;

                if (contentPage != null)
                {
                    if (contentPage.Content is Grid)
                    {
                        var grid = contentPage.Content as Grid;

                        // The popup added is always a PCardPopup, whichever ContentView type was
                        // passed in.
                        var pCardPopup = Container.Resolve<PCardPopup>();
                        var viewModel = pCardPopup.ViewModel as PCardPopupViewModel;
                        viewModel.PCardTitle = TranslatorManager.GetTranslation("needNewPCard").Result;

                        if(parameters!=null)
                        {
                            if (parameters.Parameters.ContainsKey("SaveLocationPageKey"))
                            {
                                // With SaveLocationPageKey present, the translated default title
                                // is replaced by an empty one.
                                viewModel.PCardTitle = "";
                            }

                            if (parameters.Parameters.ContainsKey("LoginRedirectKey"))
                            {
                                // The "as string" cast leaves RedirectTo null if the parameter
                                // holds a value that is not a string.
                                viewModel.RedirectTo = parameters.Parameters["LoginRedirectKey"] as string;
                            }
                        }

                        if (grid.RowDefinitions.Count>0)
                        {
                            // Spanning every row makes the popup cover the whole grid; with no row
                            // definitions, the default span of one row applies.
                            Grid.SetRowSpan(pCardPopup, grid.RowDefinitions.Count);
                        }

                        // Adding it as the last child draws it above the page's existing content.
                        grid.Children.Add(pCardPopup);
                    }
                }
            }
        }

        public override void SetUser<T>(T user)
        {
        }

        public void RaiseTranslationReady()
        {
            // Unlike the other events here, this one is raised with a null sender.
            TranslationReady?.Invoke(null, null);
        }

        public void RaiseShowQr()
        {
            QrEventRaised = true;
            ShowQrEvent?.Invoke(this, null);
        }

        public override void ActionNoConnexionException()
        {
            // Both translations are awaited synchronously before the message is shown.
            ShowMessage(TranslatorManager.GetTranslation("Warning").Result, TranslatorManager.GetTranslation("NoInternetConnectionMessage").Result, "OK");
        }

        public override void ActionServiceException(ServiceException ex)
        {
        }

        public override void ActionUnHandledException(Exception ex)
        {
        }

        /// <summary>
        /// Runs four requests one after another with the same contract id, country ISO code and
        /// token, storing each result under its own key; if a request throws, the later ones do not
        /// run.
        /// </summary>
        private async Task RefreshUserInfos(string token)
        {
            var country = GetApplicationProperty("Country") as Country;

            var contract = await IxrevoApiOperations.GetContract(GetApplicationProperty("IdContract") as string, country.ISO, token);

            SetApplicationProperty("Contract", contract);

            var customerInfo = await IxrevoApiOperations.GetCustomerInfo(GetApplicationProperty("IdContract") as string, country.ISO, token);

            SetApplicationProperty("CustomerInfo", customerInfo);


            var cards = await IxrevoApiOperations.GetCards(GetApplicationProperty("IdContract") as string, country.ISO, token);

            SetApplicationProperty("Cards", cards);


            var paymentInfo = await IxrevoApiOperations.GetPaymentInfo(GetApplicationProperty("IdContract") as string, country.ISO, token);

            SetApplicationProperty("PaymentInfoKey", paymentInfo);
        }
    }
}
