/*
 * Drives the login screen for two kinds of user: private users sign in with a contract id and
 * password, and business users with a client number and card number. NavigatedTo may force
 * business mode, records an optional redirect key and prefills fields from application properties,
 * falling back to persistent storage. LoginCommandExecute validates the fields for the current
 * mode and requests a token with a mode-specific grant and scopes. It then fills shared properties
 * and storage, loads favourite parkings, saves the token, marks the shell as logged in and
 * navigates on. The shell view model is the shared state every step reads and writes through
 * string keys.
 */
using CyviTec.Account.Views;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations.Account;
using CyviTec.Operations.IxrevoApi;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using Xamarin.Forms;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Account.ViewModels
{
    public class LoginPageViewModel : TalraNix.Infrastructure.Classes.BaseViewModel, INavigated
    {
        #region Private Fields

        /// <summary>
        /// Redirect target taken from the "LoginRedirectKey" navigation parameter. After login,
        /// "RedirectToFavoriteParkings" opens the favourite parkings page; any other value,
        /// including null, opens MyPCardPage.
        /// </summary>
        private string _redirectTo;
        #endregion

        #region Properties

        /// <summary>
        /// Raised with null event arguments when the mode switches to private or business. The
        /// null-conditional invoke means no subscriber is required.
        /// </summary>
        public event EventHandler SwitchToPrivateEvent;
        public event EventHandler SwitchToBusinessEvent;
        /// <summary>
        /// Contract id for private login. It is trimmed before the token request and then reused as
        /// the account number and as a stored key.
        /// </summary>
        private string _idContract;
        public string IdContract
        {
            get => _idContract;
            set => SetField(ref _idContract, value, "IdContract");
        }

        private string _password;
        public string Password
        {
            get => _password;
            set => SetField(ref _password, value, "Password");
        }

        /// <summary>
        /// Card number for business login, sent together with ClientNumber to fetch invoices.
        /// </summary>
        private string _pCardNumber;
        public string PCardNumber
        {
            get => _pCardNumber;
            set => SetField(ref _pCardNumber, value, "PCardNumber");
        }

        private string _clientNumber;
        public string ClientNumber
        {
            get => _clientNumber;
            set => SetField(ref _clientNumber, value, "ClientNumber");
        }
        /// <summary>
        /// Decides which credential pair LoginCommandExecute validates and which grant type it
        /// requests.
        /// </summary>
        private bool _isBusiness;
        public bool IsBusiness
        {
            get => _isBusiness;
            set => SetField(ref _isBusiness, value, "IsBusiness");
        }

        private int _boxSelected;
        public int BoxSelected
        {
            get => _boxSelected;
            set => SetField(ref _boxSelected, value, "BoxSelected");
        }

        private bool _isPrivateVisible = true;
        public bool IsPrivateVisible
        {
            get => _isPrivateVisible;
            set => SetField(ref _isPrivateVisible, value, "IsPrivateVisible");
        }
        #endregion

        #region Commands

        public ICommand PrivateCommand
        {
            get
            {
                return new Command(PrivateCommandExecute);
            }
        }

        public ICommand BusinessCommand
        {
            get
            {
                return new Command(BusinessCommandExecute);
            }
        }

        public ICommand LoginCommand
        {
            get
            {
                return new Command(LoginCommandExecute);
            }
        }

        public ICommand ToResetPasswordPageCommand
        {
            get
            {
                return new Command(() =>
                {
                    ShellViewModel.NavigateToPage(typeof(ResetPasswordPage));
                });
            }
        }

        public ICommand ToPreviousCommand
        {
            get
            {
                return new Command(() => ShellViewModel.NavigateToPrevious());
            }
        }

        public ICommand ForgotPasswordCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Hands the reset page a ForgotPassword flag and whatever contract id is
                    // currently entered, which may be null or empty.
                    NavigationParameters parameters = new NavigationParameters();
                    parameters.Parameters.Add("ForgotPassword", true);
                    parameters.Parameters.Add("IdContract", IdContract);
                    ShellViewModel.NavigateToPage(typeof(ResetPasswordPage), isModal: false, parameters, true);
                });
            }
        }

        public ICommand ToSubscribePageCommand
        {
            get
            {
                return new Command(() =>
                {
                    ShellViewModel.NavigateToPage(typeof(RegisterPage));
                });
            }
        }

        #endregion

        #region Constructors
        public LoginPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {

        }
        #endregion

        #region Override Methods
        public override void LoadData(NavigationParameters navigationParameters)
        {
        }

        /// <summary>
        /// Being async void, this returns to the navigation caller at the first await, so the
        /// fields are filled in after navigation has already continued.
        /// </summary>
        public async void NavigatedTo(NavigationParameters navigationParameters)
        {
            // Runs even when no parameters are passed, so the switch to business mode for the "PO"
            // country happens on every arrival.
            DeterminePrivateVisible();

            if (navigationParameters != null)
            {
                if (navigationParameters.Parameters.ContainsKey("LoginRedirectKey"))
                {
                    _redirectTo = navigationParameters.Parameters["LoginRedirectKey"] as string;
                    // The key is removed once read, so reusing the same parameters object does not
                    // redirect a second time.
                    navigationParameters.Parameters.Remove("LoginRedirectKey");
                }

                // Prefilling happens only when a parameters object is supplied.
                await GetSavedIdContract();
                await GetInfosBusiness();
            }
        }

        public override async void ActionNoConnexionException()
        {
            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoInternetConnectionMessage"), "Ok");
        }

        public override void ActionServiceException(ServiceException ex)
        {
        }

        public override void ActionUnHandledException(Exception ex)
        {
        }
        #endregion

        /// <summary>
        /// Prefers the in-memory application property and falls back to the persisted value only
        /// when that is null or empty. If both are absent, IdContract becomes null.
        /// </summary>
        private async Task GetSavedIdContract()
        {
            string idContract = ShellViewModel.GetApplicationProperty("IdContract") as string;

            if (string.IsNullOrEmpty(idContract))
            {
                idContract = await ShellViewModel.LoadPersistentPropertyAsync<string>("IdContract", null);
            }
            IdContract = idContract;

        }

        /// <summary>
        /// The client number and card number are resolved independently, so one can come from
        /// memory while the other comes from storage.
        /// </summary>
        private async Task GetInfosBusiness()
        {
            string clientNumber = ShellViewModel.GetApplicationProperty("NumClientKey") as string;

            if (String.IsNullOrEmpty(clientNumber))
            {
                clientNumber = await ShellViewModel.LoadPersistentPropertyAsync<string>("NumClientKey", null);
            }

            ClientNumber = clientNumber;

            string numcard = ShellViewModel.GetApplicationProperty("NumPCardKey") as string;

            if (String.IsNullOrEmpty(numcard))
            {
                numcard = await ShellViewModel.LoadPersistentPropertyAsync<string>("NumPCardKey", null);
            }

            PCardNumber = numcard;
        }

        /// <summary>
        /// Looks the account up by AccountNumberKey and matches each favourite id against the
        /// cached parkings list, parsing each parking's idField as an integer. Each match is marked
        /// with the added icon and the collection is published in memory and persistently. Example:
        /// favourites [3, 7] where only parking "3" exists yields one entry. With no favourites
        /// nothing is saved, so any earlier list stays. Every exception is swallowed here, so a
        /// failure does not stop the login that calls it.
        /// </summary>
        public async Task LoadFavoriteParkingList()
        {
            try
            {
                await CallAuthorizedService(async () =>
                {
                    ObservableCollection<Parking> myFavoriteParkings = new ObservableCollection<Parking>();
                    List<int> listIdFavoriteParkings = null;

                    DataTransferObjects.DTO.Account account = await AccountOperations.GetAccount(ShellViewModel.GetApplicationProperty("AccountNumberKey") as string);
                    List<Parking> parkingsList = ShellViewModel.GetApplicationProperty("ParkingsListAppPropertiesKey") as List<Parking>;

                    if (account != null && account.FavoriteParkings != null)
                    {
                        listIdFavoriteParkings = new List<int>(account.FavoriteParkings);
                    }

                    if (listIdFavoriteParkings != null && listIdFavoriteParkings.Count > 0)
                    {
                        foreach (int id in listIdFavoriteParkings)
                        {
                            Parking favoriteParking = parkingsList.FirstOrDefault(o => int.Parse(o.idField) == id);
                            if (favoriteParking != null)
                            {
                                favoriteParking.FavoriteIcon = "favoriteadded.png";
                                myFavoriteParkings.Add(favoriteParking);
                            }
                        }
                        ShellViewModel.SetApplicationProperty("FavoriteParkingsList", myFavoriteParkings);
                        await ShellViewModel.SavePersistentPropertyAsync("FavoriteParkingsList", myFavoriteParkings);
                    }

                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switches to business mode when the stored country's ISO is "PO"; for any other country
        /// the current mode is left unchanged.
        /// </summary>
        public void DeterminePrivateVisible()
        {
            Country country = ShellViewModel.GetApplicationProperty("Country") as Country;
            if (country.ISO == "PO")
            {
                BusinessCommandExecute();
            }
        }

        /// <summary>
        /// For "PO" only a warning is shown and the mode stays as it was. Elsewhere private mode is
        /// selected and SwitchToPrivateEvent is raised.
        /// </summary>
        private async void PrivateCommandExecute()
        {
            Country country = ShellViewModel.GetApplicationProperty("Country") as Country;
            if (country.ISO.Equals("PO"))
            {
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("PrivatePcardNotAvailable"), "Ok");
            }
            else
            {
                IsBusiness = false;
                SwitchToPrivateEvent?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Has no country check, so business mode can be chosen for every country.
        /// </summary>
        private void BusinessCommandExecute()
        {
            IsBusiness = true;
            SwitchToBusinessEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Private mode needs a contract id and password; business mode needs card and client
        /// numbers. Each must be non-null and not whitespace, otherwise a warning is shown and
        /// nothing is sent. Example: IsBusiness false, IdContract "  123 ", Password "x" gives
        /// private mode with IdContract "123".
        /// </summary>
        private async void LoginCommandExecute()
        {
            bool isPrivate = false;
            string scopes = "";
            if (!IsBusiness && !string.IsNullOrWhiteSpace(IdContract) && !string.IsNullOrWhiteSpace(Password))
            {
                isPrivate = true;
                IdContract = IdContract.Trim();
                // Private login requests contract, account and parking-activity scopes; business
                // login requests only the invoice scope.
                scopes = "manage-contracts manage-account view-parking-activity";
            }
            else if (IsBusiness && !string.IsNullOrWhiteSpace(PCardNumber) && !string.IsNullOrWhiteSpace(ClientNumber))
            {
                isPrivate = false;
                scopes = "view-invoices";
            }
            else
            {
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("emptyLoginOrPassword"), "Ok");
                return;
            }

            await CallAuthorizedService(async () =>
            {
                Country country = ShellViewModel.GetApplicationProperty("Country") as Country;
                // Private users get a password grant carrying their contract id and password.
                // Business users get a client-credentials grant carrying no user data. A null or
                // whitespace token is treated as wrong credentials.
                string token = isPrivate ? await IxrevoApiOperations.GetToken("levelapp_password", "password", scopes, IdContract, Password) : await IxrevoApiOperations.GetToken("levelapp_client", "client_credentials", scopes);
                if (!string.IsNullOrWhiteSpace(token))
                {
                    // Defaults to true when nothing is stored, so after any valid token the
                    // first-connection flag ends up saved as false.
                    bool? isFirst = await ShellViewModel.LoadPersistentPropertyAsync<bool?>("FirstConnection", true);
                    if (isFirst.Value == true)
                    {
                        await ShellViewModel.SavePersistentPropertyAsync("FirstConnection", false);
                    }

                    // Local account record keyed by the contract id or the client number. When it
                    // comes back without an account number, the key is filled in and the record is
                    // added.
                    var account = await AccountOperations.GetAccount(isPrivate ? IdContract : ClientNumber);
                    if (string.IsNullOrWhiteSpace(account.AccountNumber))
                    {
                        account.AccountNumber = isPrivate ? IdContract : ClientNumber;
                        await AccountOperations.AddAccount(account);
                    }

                    if (isPrivate)
                    {
                        // A null contract for this country stops the login with a country warning,
                        // before anything is stored or the token is saved.
                        Contract contract = await IxrevoApiOperations.GetContract(IdContract, country.ISO, token);

                        if (contract == null)
                        {
                            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("BadCountryError"), "Ok");
                            return;
                        }
                        // Each value is written under the same key both to the in-memory
                        // properties read by other pages and to persistent storage.
                        // AccountNumberKey is what LoadFavoriteParkingList reads later.
                        ShellViewModel.SetApplicationProperty("IdContract", IdContract);
                        ShellViewModel.SavePersistentPropertyAsync("IdContract", IdContract);

                        ShellViewModel.SetApplicationProperty("AccountNumberKey", IdContract);
                        ShellViewModel.SavePersistentPropertyAsync("AccountNumberKey", IdContract);

                        ShellViewModel.SavePersistentPropertyAsync("Password", Password, true);

                        ShellViewModel.SetApplicationProperty("IsPrivate", true);
                        ShellViewModel.SavePersistentPropertyAsync("IsPrivate", true);

                        ShellViewModel.SetApplicationProperty("Contract", contract);

                        // Customer, card and payment data are fetched one after another with the
                        // same token and kept only in memory.
                        CustomerInfo customerInfo = await IxrevoApiOperations.GetCustomerInfo(IdContract, country.ISO, token);
                        ShellViewModel.SetApplicationProperty("CustomerInfo", customerInfo);

                        List<Card> cards = await IxrevoApiOperations.GetCards(IdContract, country.ISO, token);
                        ShellViewModel.SetApplicationProperty("Cards", cards);

                        PaymentInfo paymentInfo = await IxrevoApiOperations.GetPaymentInfo(IdContract, country.ISO, token);
                        ShellViewModel.SetApplicationProperty("PaymentInfoKey", paymentInfo);
                    }
                    else
                    {
                        // A null invoice result stops the login before the card or client numbers
                        // are stored.
                        var invoices = await IxrevoApiOperations.GetInvoices(ClientNumber, PCardNumber, country.ISO, token);

                        if (invoices == null)
                        {
                            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("wrongInformations"), "Ok");
                            return;
                        }

                        ShellViewModel.SetApplicationProperty("NumPCardKey", PCardNumber);
                        ShellViewModel.SavePersistentPropertyAsync("NumPCardKey", PCardNumber);
                        ShellViewModel.SetApplicationProperty("NumClientKey", ClientNumber);
                        ShellViewModel.SavePersistentPropertyAsync("NumClientKey", ClientNumber);

                        // Here AccountNumberKey holds the client number, so the favourite parkings
                        // load for the business account.
                        ShellViewModel.SetApplicationProperty("AccountNumberKey", ClientNumber);
                        ShellViewModel.SavePersistentPropertyAsync("AccountNumberKey", ClientNumber);

                        ShellViewModel.SetApplicationProperty("IsPrivate", false);
                        ShellViewModel.SavePersistentPropertyAsync("IsPrivate", false);

                    }

                    // Must come after AccountNumberKey is set above, since the account lookup goes
                    // through that property.
                    await LoadFavoriteParkingList();

                    // Saved only after the mode-specific checks have passed, so an aborted login
                    // leaves no stored token.
                    ShellViewModel.SetUserToken(token, saveToPersistent: true);

                    ((IUserInfosViewModel)ShellViewModel).LoggedIn = true;
                    ((IRaiseTranslationReady)ShellViewModel).RaiseTranslationReady();

                    // Picks the destination from the redirect captured in NavigatedTo; the last
                    // argument is passed to the shell as false in both cases.
                    switch (_redirectTo)
                    {
                        case "RedirectToFavoriteParkings":
                            ShellViewModel.NavigateToPage(typeof(MyFavoriteParkings), false, null, false);
                            break;
                        default:
                            ShellViewModel.NavigateToPage(typeof(MyPCardPage), false, null, false);
                            break;
                    }
                }
                else
                {
                    // Reached when GetToken returns null, empty or whitespace.
                    await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("wrongLoginOrPassword"), "Ok");
                }
            });
        }
    }
}
