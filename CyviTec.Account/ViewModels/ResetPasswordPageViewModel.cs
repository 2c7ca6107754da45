/*
 * View model for a page that either resets a forgotten password or signs a user up, with the mode
 * chosen in NavigatedTo from the navigation parameters. ResetPasswordCommand checks the four input
 * fields and then runs ResetPassword. That method gets a client token, calls the reset endpoint
 * and logs in again with the new password. It then stores the contract id, credentials and token
 * in application and persistent properties, and builds the favourite parking list. Finally it
 * loads contract, customer, card and payment data and navigates to MyPCardPage. NavigatedTo should
 * run before the commands are used, because it sets the title, the button text, the prefilled
 * IdContract and _redirectTo.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations.Account;
using CyviTec.Operations.IxrevoApi;
using Microsoft.Practices.Unity;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;
using Contract = CyviTec.DataTransferObjects.DTO.Contract;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

#endregion

namespace CyviTec.Account.ViewModels
{
    public class ResetPasswordPageViewModel : BaseViewModel, INavigated
    {
        #region Parameters

        private const string _USERNAME_APPLICATION = "W000000";
        private const string _PASSWORD_APPLICATION = "password";
        /// <summary>
        /// Set only in NavigatedTo when a LoginRedirectKey parameter is present, and handed back to
        /// the login page by ToLoginPageCommand; it stays null if no such parameter was ever
        /// received.
        /// </summary>
        private string _redirectTo;

        #endregion

        #region Properties

        private string _titlePage;

        public string TitlePage
        {
            get { return _titlePage; }
            set { SetField(ref _titlePage, value); }
        }

        private string _confirmButtonText;

        public string ConfirmButtonText
        {
            get { return _confirmButtonText; }
            set { SetField(ref _confirmButtonText, value); }
        }

        private string _idContract;

        /// <summary>
        /// Can be prefilled from the IdContract navigation parameter in forgot-password mode;
        /// ResetPassword trims it before every API call and writes the trimmed value back.
        /// </summary>
        public string IdContract
        {
            get { return _idContract; }
            set { SetField(ref _idContract, value); }
        }

        private string _pCardNumber;

        public string PCardNumber
        {
            get { return _pCardNumber; }
            set { SetField(ref _pCardNumber, value); }
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set { SetField(ref _password, value); }
        }

        private string _confirmPassword;

        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetField(ref _confirmPassword, value); }
        }

        public ICommand ResetPasswordCommand
        {
            get
            {
                // Each read of the property builds a new Command. The blank checks come first, so
                // four filled fields are needed before the two passwords are compared.
                return new Command(async () =>
                {
                    // The user must have enter his login and password.
                    if (!string.IsNullOrWhiteSpace(IdContract) && !string.IsNullOrWhiteSpace(Password) && !string.IsNullOrWhiteSpace(PCardNumber) && !string.IsNullOrWhiteSpace(ConfirmPassword))
                    {
                        // Plain string equality with no trimming: "abc" and "abc " pass the blank
                        // check but differ here, so passwordsNotMatching is shown and no API call
                        // is made.
                        if (Password == ConfirmPassword)
                        {
                            await ResetPassword();
                        }
                        else
                        {
                            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("passwordsNotMatching"), "Ok");
                        }
                    }
                    else
                    {
                        await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("emptyLoginOrPassword"), "Ok");
                    }
                });
            }
        }

        public ICommand ToPreviousCommand
        {
            get { return new Command(() => { ShellViewModel.NavigateToPrevious(); }); }
        }

        public ICommand ToLoginPageCommand
        {
            get
            {
                return new Command(() =>
                {
                    var navigationParameters = new NavigationParameters();
                    // Forwards the redirect target received on arrival, possibly null, so the
                    // login page gets the same LoginRedirectKey this page was given.
                    navigationParameters.Parameters.Add("LoginRedirectKey", _redirectTo);
                    ShellViewModel.NavigateToPage(typeof(Views.LoginPage), false, navigationParameters);
                });
            }
        }

        #endregion

        #region Constructor

        public ResetPasswordPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
        }

        #endregion

        #region BaseViewModel implementation

        public async override void ActionNoConnexionException()
        {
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
        public void NavigatedFrom()
        {
        }

        /// <summary>
        /// The presence of the ForgotPassword key picks the mode; without it, both the title and
        /// the button use the Signup translation. A null parameters object leaves every property
        /// unchanged.
        /// </summary>
        public async override void NavigatedTo(NavigationParameters navigationParameters)
        {
            if (navigationParameters != null)
            {
                if (navigationParameters.Parameters.ContainsKey("ForgotPassword"))
                {
                    TitlePage = (await TranslatorManager.GetTranslation("forgotPasswordTitle")).ToUpper();
                    ConfirmButtonText = (await TranslatorManager.GetTranslation("ResetPassword")).ToUpper();

                    // The consumed keys are removed from the shared parameters object, so a later
                    // reader of the same object no longer sees them; LoginRedirectKey is read but
                    // left in place.
                    navigationParameters.Parameters.Remove("ForgotPassword");

                    if (navigationParameters.Parameters.ContainsKey("IdContract"))
                    {
                        // The as cast yields null when the stored value is not a string, which
                        // clears IdContract.
                        IdContract = navigationParameters.Parameters["IdContract"] as string;

                        navigationParameters.Parameters.Remove("IdContract");
                    }
                }
                else
                {
                    TitlePage = (await TranslatorManager.GetTranslation("Signup")).ToUpper();
                    ConfirmButtonText = (await TranslatorManager.GetTranslation("Signup")).ToUpper();
                }
                if (navigationParameters.Parameters.ContainsKey("LoginRedirectKey"))
                {
                    _redirectTo = navigationParameters.Parameters["LoginRedirectKey"] as string;
                }
            }
        }

        #endregion

        #region Methods

        private async Task ResetPassword()
        {
            await CallAuthorizedService(async () =>
            {
                string token;
                try
                {
                    // Obtenir un token.
                    token = await IxrevoApiOperations.GetToken("YOUR_CLIENT_ID", "client_credentials", "manage-account", null, null); // Username and Password are not required.

                    // Appel au RESET PASSWORD pour mettre à jour le mot de passe.
                    var country = ShellViewModel.GetApplicationProperty("Country") as Country;
                    // Uses the trimmed contract id, but PCardNumber is sent as typed; the country
                    // comes from the application property set elsewhere.
                    var updated = await IxrevoApiOperations.ResetPassword(IdContract.Trim(), PCardNumber, Password, country.ISO, token);
                    // A null or empty reply counts as a rejected reset and stops here, before any
                    // login or state change.
                    if (string.IsNullOrEmpty(updated))
                    {
                        await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("wrongInformations"), "Ok");
                        return;
                    }

                    // Obtenir un nouveau token avec le nouveau mot de passe.
                    IdContract = IdContract.Trim();
                    var accountScopes = "manage-contracts manage-account view-parking-activity";
                    // Second token, requested with the contract id and the new password, carrying
                    // the account, contract and parking scopes; _PASSWORD_APPLICATION sits in the
                    // position where the first call passes client_credentials.
                    token = await IxrevoApiOperations.GetToken("YOUR_PASSWORD_CLIENT_ID", _PASSWORD_APPLICATION, accountScopes, IdContract, Password);

                    // An unset FirstConnection reads as true, so the first successful reset flips
                    // it to false.
                    var firstConnectionProperty = await ShellViewModel.LoadPersistentPropertyAsync<bool?>("FirstConnection", true);
                    if (firstConnectionProperty.Value)
                    {
                        await ShellViewModel.SavePersistentPropertyAsync("FirstConnection", false);
                    }

                    // Sauvegarde l'id contract dans la persistence.
                    ShellViewModel.SetApplicationProperty("IdContract", IdContract);
                    // The id is stored under both IdContract and AccountNumberKey;
                    // LoadFavoriteParkingList looks the account up through AccountNumberKey, so
                    // this must come before that call.
                    ShellViewModel.SavePersistentPropertyAsync("IdContract", IdContract);

                    ShellViewModel.SetApplicationProperty("AccountNumberKey", IdContract);
                    ShellViewModel.SavePersistentPropertyAsync("AccountNumberKey", IdContract);

                    ShellViewModel.SavePersistentPropertyAsync("Password", Password, true);

                    ShellViewModel.SetApplicationProperty("IsPrivate", true);
                    ShellViewModel.SavePersistentPropertyAsync("IsPrivate", true);

                    // The token from the password login replaces any earlier user token before the
                    // account and API calls below.
                    ShellViewModel.SetUserToken(token);



                    var account = await AccountOperations.GetAccount(IdContract);
                    // An account whose number is blank is filled with the contract id and added
                    // through AddAccount.
                    if (string.IsNullOrWhiteSpace(account.AccountNumber))
                    {
                        account.AccountNumber = IdContract;
                        await AccountOperations.AddAccount(account);
                    }
                    await LoadFavoriteParkingList();

                    var contract = await IxrevoApiOperations.GetContract(IdContract, country.ISO, token);
                    // A missing contract shows BadCountryError and stops, but the token, id and
                    // password stored above stay in place.
                    if (contract == null)
                    {
                        await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("BadCountryError"), "Ok");
                        return;
                    }
                    ShellViewModel.SetApplicationProperty("Contract", contract);

                    // Save customer Informations in the application state
                    var customerInfo = await IxrevoApiOperations.GetCustomerInfo(IdContract, country.ISO, token);
                    ShellViewModel.SetApplicationProperty("CustomerInfo", customerInfo);

                    // Get and save user Card(s)
                    var cards = await IxrevoApiOperations.GetCards(IdContract, country.ISO, token);
                    ShellViewModel.SetApplicationProperty("Cards", cards);

                    // Get and save user payment Information
                    var paymentInfo = await IxrevoApiOperations.GetPaymentInfo(IdContract, country.ISO, token);
                    ShellViewModel.SetApplicationProperty("PaymentInfoKey", paymentInfo);

                    ((IUserInfosViewModel)ShellViewModel).LoggedIn = true;
                    ((IRaiseTranslationReady)ShellViewModel).RaiseTranslationReady();

                    // Reached only when every step above succeeded; the user lands on MyPCardPage.
                    ShellViewModel.NavigateToPage(typeof(Views.MyPCardPage), false, null, false);
                }
                catch (Exception)
                {
                    {
                        // Any exception in the block, whether from either token request, the reset
                        // or a later fetch, ends in the same wrongInformations message.
                        await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("wrongInformations"), "Ok");
                    }
                }
            });
        }

        /// <summary>
        /// Builds the favourite parking list for the account under AccountNumberKey by matching its
        /// favourite ids against the cached list of all parkings. For example, favourites [3, 7]
        /// against parkings with idField "3" and "5" give a one-item list holding parking 3, marked
        /// with the favoriteadded icon.
        /// </summary>
        public async Task LoadFavoriteParkingList()
        {
            try
            {
                await CallAuthorizedService(async () =>
                {
                    // Create a blank list
                    var myFavoriteParkings = new ObservableCollection<Parking>();

                    // List the Ids of Favorite Parkings
                    List<int> listIdFavoriteParkings = null;

                    // Get the Account
                    var account = await AccountOperations.GetAccount(ShellViewModel.GetApplicationProperty("AccountNumberKey") as string);
                    var listAllParkings = ShellViewModel.GetApplicationProperty("ParkingsListAppPropertiesKey") as List<Parking>;

                    // A missing account or favourites list leaves listIdFavoriteParkings null, so
                    // nothing below is saved.
                    if (account != null && account.FavoriteParkings != null)
                    {
                        listIdFavoriteParkings = new List<int>(account.FavoriteParkings);
                    }

                    // If there are favorite Parkings for this account/user
                    if (listIdFavoriteParkings != null && listIdFavoriteParkings.Count > 0)
                    {
                        // Add the Parkings to list
                        foreach (var id in listIdFavoriteParkings)
                        {
                            // idField is parsed as an integer for each comparison; ids with no
                            // matching parking are skipped.
                            var parking = listAllParkings.FirstOrDefault(o => int.Parse(o.idField) == id);

                            if (parking != null)
                            {
                                parking.FavoriteIcon = "favoriteadded.png";
                                myFavoriteParkings.Add(parking);
                            }
                        }

                        // Save the Parkings
                        ShellViewModel.SetApplicationProperty("FavoriteParkingsList", myFavoriteParkings);
                        // Saved only when the account has at least one favourite id; otherwise any
                        // list stored earlier under FavoriteParkingsList is left untouched.
                        await ShellViewModel.SavePersistentPropertyAsync("FavoriteParkingsList", myFavoriteParkings);
                    }
                });
            }
            catch (Exception)
            {
                // Exceptions are swallowed, so ResetPassword carries on to the contract fetch even
                // if this step fails.
                return;
            }
        }

        #endregion
    }
}
