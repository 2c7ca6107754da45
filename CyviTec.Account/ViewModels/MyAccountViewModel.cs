/*
 * Backs an account summary screen by copying contract, payment, card and customer data out of
 * shared application properties into bindable display strings. LoadData, and NavigatedTo when its
 * parameters carry a CustomerInfo key, read the stored objects into private fields and then run
 * InitCard, InitContract and InitCustomer in that order. InitCard uses the customer to pick which
 * card to show, so the customer field must be filled before it runs. Missing values become "/" and
 * dates are reformatted for display. Commands open the password and customer edit pages, go back,
 * or log out after a confirmation dialog that clears the stored session.
 */
using CyviTec.Common.Helpers;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Account.ViewModels;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using CyviTec.Common.XForms.Classes;
using CyviTec.Account.Views;
using CyviTec.Operations.IxrevoApi;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Account.ViewModels
{
    /// <summary>
    /// Implements INavigated so that NavigatedTo can refresh the screen when the user comes back
    /// with updated customer data.
    /// </summary>
    public class MyAccountViewModel : BaseViewModel, INavigated
    {
        /// <summary>
        /// Plain auto-property set by InitCustomer from the customer's type string; unlike the
        /// display properties below it is not assigned through SetField.
        /// </summary>
        public string CustomerType { get; set; }




        /// <summary>
        /// Snapshots read from application properties in LoadData; NavigatedTo re-reads _customer
        /// but keeps the _contract read earlier.
        /// </summary>
        private Contract _contract;
        private CustomerInfo _customer;


        #region Card

        /// <summary>
        /// Card list read in LoadData; InitCard shows at most one of its entries, the one matched
        /// to the customer.
        /// </summary>
        private List<Card> _cards;

        /// <summary>
        /// The card display properties are filled by InitCard, with "/" standing for a missing
        /// value.
        /// </summary>
        private string _cardNumber;
        public string CardNumber
        {
            get { return _cardNumber; }
            set { SetField(ref _cardNumber, value); }
        }

        private string _cardStartDate;
        public string CardStartDate
        {
            get { return _cardStartDate; }
            set { SetField(ref _cardStartDate, value); }
        }

        private string _cardEndDate;
        public string CardEndDate
        {
            get { return _cardEndDate; }
            set { SetField(ref _cardEndDate, value); }
        }

        private string _cardStatus;
        public string CardStatus
        {
            get { return _cardStatus; }
            set { SetField(ref _cardStatus, value); }
        }

        #endregion

        #region Contract

        private string _contractNumber;

        public string ContractNumber
        {
            get { return _contractNumber; }
            set { SetField(ref _contractNumber, value); }
        }

        #region Payment info

        /// <summary>
        /// Read from the PaymentInfoKey application property; its credit card details are shown
        /// only for the direct credit card payment method.
        /// </summary>
        private PaymentInfo _paymentInfo;

        private string _creditCardNumber;
        public string CreditCardNumber
        {
            get { return _creditCardNumber; }
            set { SetField(ref _creditCardNumber, value); }
        }

        private string _creditCardExpirationDate;
        public string CreditCardExpirationDate
        {
            get { return _creditCardExpirationDate; }
            set { SetField(ref _creditCardExpirationDate, value); }
        }
        #endregion

        private string _contractStartDate;
        public string ContractStartDate
        {
            get { return _contractStartDate; }
            set { SetField(ref _contractStartDate, value); }
        }

        private string _contractEndDate;
        public string ContractEndDate
        {
            get { return _contractEndDate; }
            set { SetField(ref _contractEndDate, value); }
        }

        private string _contractStatus;
        public string ContractStatus
        {
            get { return _contractStatus; }
            set { SetField(ref _contractStatus, value); }
        }

        #endregion

        #region Customer

        #region Individual

        /// <summary>
        /// Individual fields are filled only when the customer type string equals the Individual
        /// value.
        /// </summary>
        private string _customerGender;
        public string CustomerGender
        {
            get { return _customerGender; }
            set { SetField(ref _customerGender, value); }
        }

        private string _customerLastName;
        public string CustomerLastName
        {
            get { return _customerLastName; }
            set { SetField(ref _customerLastName, value); }
        }

        private string _customerFirstName;
        public string CustomerFirstName
        {
            get { return _customerFirstName; }
            set { SetField(ref _customerFirstName, value); }
        }


        #endregion

        #region Common

        /// <summary>
        /// Common fields are written by both branches of InitCustomer, whatever the customer type.
        /// </summary>
        private string _customerAddress;
        public string CustomerAddress
        {
            get { return _customerAddress; }
            set { SetField(ref _customerAddress, value); }
        }

        private string _customerPostalCode;
        public string CustomerPostalCode
        {
            get { return _customerPostalCode; }
            set { SetField(ref _customerPostalCode, value); }
        }

        private string _customerCountry;
        public string CustomerCountry
        {
            get { return _customerCountry; }
            set { SetField(ref _customerCountry, value); }
        }

        private string _customerLanguage;
        public string CustomerLanguage
        {
            get { return _customerLanguage; }
            set { SetField(ref _customerLanguage, value); }
        }

        private string _customerPhone;
        public string CustomerPhone
        {
            get { return _customerPhone; }
            set { SetField(ref _customerPhone, value); }
        }

        private string _customerGSM;
        public string CustomerGSM
        {
            get { return _customerGSM; }
            set { SetField(ref _customerGSM, value); }
        }

        private string _customerFax;
        public string CustomerFax
        {
            get { return _customerFax; }
            set { SetField(ref _customerFax, value); }
        }


        private string _customerEmail;
        public string CustomerEmail
        {
            get { return _customerEmail; }
            set { SetField(ref _customerEmail, value); }
        }


        private string _customerJob;
        public string CustomerJob
        {
            get { return _customerJob; }
            set { SetField(ref _customerJob, value); }
        }


        private string _customerBirthDate;
        public string CustomerBirthDate
        {
            get { return _customerBirthDate; }
            set { SetField(ref _customerBirthDate, value); }
        }

        #endregion

        #region Company

        /// <summary>
        /// Company fields are filled by InitCustomer for any customer type other than Individual.
        /// </summary>
        private string _customerCompanyName;
        public string CustomerCompanyName
        {
            get { return _customerCompanyName; }
            set { SetField(ref _customerCompanyName, value); }
        }

        private string _customerContactPersonTitle;
        public string CustomerContactPersonTitle
        {
            get { return _customerContactPersonTitle; }
            set { SetField(ref _customerContactPersonTitle, value); }
        }

        private string _customerContactPersonEmail;
        public string CustomerContactPersonEmail
        {
            get { return _customerContactPersonEmail; }
            set { SetField(ref _customerContactPersonEmail, value); }
        }

        private string _customerContactPersonName;
        public string CustomerContactPersonName
        {
            get { return _customerContactPersonName; }
            set { SetField(ref _customerContactPersonName, value); }
        }

        private string _customerContactPersonPhone;
        public string CustomerContactPersonPhone
        {
            get { return _customerContactPersonPhone; }
            set { SetField(ref _customerContactPersonPhone, value); }
        }

        private string _customerContactPersonFax;
        public string CustomerContactPersonFax
        {
            get { return _customerContactPersonFax; }
            set { SetField(ref _customerContactPersonFax, value); }
        }



        #endregion

        #endregion

        /// <summary>
        /// Each command property builds a new Command on every read; the three navigation commands
        /// hand a page type to the shell or step back.
        /// </summary>
        public ICommand ToChangePasswordPage => new Command(() => ShellViewModel.NavigateToPage(typeof(ChangePasswordPage)));
        public ICommand ToChangeCustomerInfoPage => new Command(() => ShellViewModel.NavigateToPage(typeof(ChangeCustomerInfoPage)));
        public ICommand ToPreviousCommand => new Command(() => ShellViewModel.NavigateToPrevious());

        /// <summary>
        /// Logout first fetches the four translated strings, then shows a confirmation dialog whose
        /// action performs the sign-out.
        /// </summary>
        public ICommand LogoutCommand => new Command(async () =>
        {
            string warningTitle = await TranslatorManager.GetTranslation("Warning");
            string wannaLogoutMessage = await TranslatorManager.GetTranslation("wannaLogout");
            string yes = await TranslatorManager.GetTranslation("Yes");
            string no = await TranslatorManager.GetTranslation("No");

            await ShellViewModel.ShowOkCancelDialog(warningTitle, wannaLogoutMessage, yes, no, async () =>
            {
                // The shell is marked logged out and translation-ready is raised through interface
                // casts; if the shell did not implement these interfaces the as cast would give
                // null and throw here.
                ShellViewModel.SetUserToken(null);
                (ShellViewModel as IUserInfosViewModel).LoggedIn = false;
                (ShellViewModel as IRaiseTranslationReady).RaiseTranslationReady();
                // Stored IdContract, Password and NumClientKey are overwritten with null so they
                // cannot be reloaded from persistent storage; the in-memory Cards and NumClientKey
                // are cleared too.
                await ShellViewModel.SavePersistentPropertyAsync("IdContract", null);
                await ShellViewModel.SavePersistentPropertyAsync("Password", null, true);
                await ShellViewModel.SavePersistentPropertyAsync("NumClientKey", null);
                ShellViewModel.SetApplicationProperty("Cards", null);
                ShellViewModel.SetApplicationProperty("NumClientKey", null);
                // Closes the side menu before returning to the root page.
                ShellViewModel.PagesManager.MasterDetailPage.IsPresented = false;
                ShellViewModel.NavigateToRoot();
                // Waits 1.5 seconds after navigating before the translated thank-you message is
                // shown.
                await Task.Delay(1500);
                string thankYou = await TranslatorManager.GetTranslation("thankYou");
                string successfulLogout = await TranslatorManager.GetTranslation("successfulLogout");
                await ShellViewModel.ShowMessage(thankYou, successfulLogout, "Ok");
            });

        });



        /// <summary>
        /// Only forwards the container and shell to BaseViewModel.
        /// </summary>
        public MyAccountViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
        }

        /// <summary>
        /// async void override: the translated warning is fetched and shown without the caller
        /// waiting for it.
        /// </summary>
        public override async void ActionNoConnexionException()
        {
            string warningTitle = await TranslatorManager.GetTranslation("Warning");
            string noInternetConnectionMessage = await TranslatorManager.GetTranslation("NoInternetConnectionMessage");

            await ShellViewModel.ShowMessage(warningTitle, noInternetConnectionMessage, "Ok");
        }

        /// <summary>
        /// Does nothing, so service errors raise no message on this screen.
        /// </summary>
        public override void ActionServiceException(ServiceException ex)
        {
        }

        /// <summary>
        /// Unhandled exceptions are likewise ignored here.
        /// </summary>
        public override void ActionUnHandledException(Exception ex)
        {
        }

        /// <summary>
        /// Each object is read with an as cast, so a missing key or an object of another type
        /// leaves the field null, and the card and contract displays then fall back to "/".
        /// </summary>
        public override void LoadData(NavigationParameters navigationParameters)
        {
            _contract = ShellViewModel.GetApplicationProperty("Contract") as Contract;
            _customer = ShellViewModel.GetApplicationProperty("CustomerInfo") as CustomerInfo;
            _cards = ShellViewModel.GetApplicationProperty("Cards") as List<Card>;
            _paymentInfo = ShellViewModel.GetApplicationProperty("PaymentInfoKey") as PaymentInfo;

            // InitCard must run after _customer is set because it matches cards against the
            // customer's name.
            InitCard();
            InitContract();
            InitCustomer();
        }

        public void NavigatedFrom()
        {
            
        }

        public void NavigatedTo(NavigationParameters navigationParameters)
        {
            // Only parameters with a CustomerInfo key trigger a refresh; then only the customer is
            // re-read, while card and contract displays are rebuilt from the fields already held.
            if (navigationParameters != null && navigationParameters.Parameters.ContainsKey("CustomerInfo"))
            {
                _customer = ShellViewModel.GetApplicationProperty("CustomerInfo") as CustomerInfo;

                InitCard();
                InitContract();
                InitCustomer();
            }
        }

        #region Private

        /// <summary>
        /// Every display field is reset to "/" first, so values from an earlier call do not survive
        /// when the contract or payment info is now null.
        /// </summary>
        private void InitContract()
        {
            ContractNumber = "/";
            ContractStartDate = "/";
            ContractEndDate = "/";
            ContractStatus = "/";
            CreditCardNumber = "/";
            CreditCardExpirationDate = "/";

            if (_contract != null)
            {
                ContractNumber = _contract.contractNumber ?? "/";

                // Dates are parsed with DateTime.Parse in the current culture and shown in that
                // culture's short date pattern "d"; blank or whitespace text gives "/", and text
                // Parse cannot read throws FormatException.
                if (!string.IsNullOrWhiteSpace(_contract.dateStart))
                    ContractStartDate = DateTime.Parse(_contract.dateStart).Date.ToString("d");
                else
                    ContractStartDate = "/";

                if (!string.IsNullOrWhiteSpace(_contract.dateEnd))
                    ContractEndDate = DateTime.Parse(_contract.dateEnd).Date.ToString("d");
                else
                    ContractEndDate = "/";

                ContractStatus = _contract.contractStatus ?? "/";
            }

            if (_paymentInfo != null)
            {
                // Payment fields stay "/" unless the method string equals the DirectCreditCard
                // string and credit card info is present; number and expiry are then shown as
                // stored.
                if (_paymentInfo.paymentMethod == PaymentMethodExtensions.PaymentMethodString(PaymentMethod.DirectCreditCard))
                {
                    if (_paymentInfo.creditCardInfo != null)
                    {
                        CreditCardNumber = _paymentInfo.creditCardInfo.creditCardNumber ?? "/";
                        CreditCardExpirationDate = _paymentInfo.creditCardInfo.creditCardExpiration ?? "/";
                    }

                }
            }
        }

        /// <summary>
        /// Picks one card for the customer and fills the card display strings after resetting them
        /// to "/"; with a null card list the defaults stay.
        /// </summary>
        private void InitCard()
        {
            CardNumber = "/";
            CardStartDate = "/";
            CardEndDate = "/";
            CardStatus = "/";

            if (_cards != null)
            {
                // A blank Card is the starting choice, so with no customer or no matching info
                // block that blank card is displayed; a FirstOrDefault without a match yields null
                // instead and the "/" defaults remain.
                Card currentCustomerCard = new Card();
                if (_customer != null)
                {
                    // Individuals match on exact, case-sensitive equality of both first and last
                    // name.
                    if (_customer.customerType == CustomerTypeEnumExtensions.CustomerTypeString(CustomerTypeEnum.Individual))
                    {
                        if (_customer.individualCustomerInfo != null)
                        {
                            currentCustomerCard = _cards.FirstOrDefault(c => c.cardHolderFirstName == _customer.individualCustomerInfo.firstName && c.cardHolderLastName == _customer.individualCustomerInfo.lastName);
                        }
                    }
                    else
                    {
                        if (_customer.companyCustomerInfo != null)
                        {
                            // Companies match when the holder's last name occurs inside the
                            // contact person name; the ?. together with == true turns a null
                            // contact name into no match.
                            currentCustomerCard = _cards.FirstOrDefault(c => c.cardHolderLastName != null && _customer.companyCustomerInfo.contactPersonName?.Contains(c.cardHolderLastName) == true);
                        }
                    }
                }

                // Card dates follow the same parse and short-date rules as the contract dates.
                if (currentCustomerCard != null)
                {
                    CardNumber = currentCustomerCard.number ?? "/";

                    if (!string.IsNullOrWhiteSpace(currentCustomerCard.validityStart))
                        CardStartDate = DateTime.Parse(currentCustomerCard.validityStart).Date.ToString("d");
                    else
                        CardStartDate = "/";

                    if (!string.IsNullOrWhiteSpace(currentCustomerCard.validityEnd))
                        CardEndDate = DateTime.Parse(currentCustomerCard.validityEnd).Date.ToString("d");
                    else
                        CardEndDate = "/";

                    CardStatus = currentCustomerCard.cardStatus ?? "/";
                }
            }
        }

        /// <summary>
        /// Unlike the other Init methods nothing is reset first, so a null customer, a null info
        /// block or a null address leaves the earlier values in place.
        /// </summary>
        private void InitCustomer()
        {
            if (_customer != null)
            {
                CustomerType = _customer.customerType;

                // Any type string other than the Individual value is handled as a company.
                if (_customer.customerType == CustomerTypeEnumExtensions.CustomerTypeString(CustomerTypeEnum.Individual))
                {
                    if (_customer.individualCustomerInfo != null)
                    {
                        // Text fields have null replaced by "/" and then go through
                        // StringHelper.ToLowerExceptFirtLetter; phone, mobile and fax are shown
                        // unchanged.
                        CustomerGender = StringHelper.ToLowerExceptFirtLetter(_customer.individualCustomerInfo.gender ?? "/");

                        CustomerLastName = StringHelper.ToLowerExceptFirtLetter(_customer.individualCustomerInfo.lastName ?? "/");

                        CustomerFirstName = StringHelper.ToLowerExceptFirtLetter(_customer.individualCustomerInfo.firstName ?? "/");

                        if (_customer.individualCustomerInfo.address != null)
                        {
                            CustomerAddress = StringHelper.ToLowerExceptFirtLetter(_customer.individualCustomerInfo.address.street ?? "/");
                            // The house number is appended after a space even when it is null,
                            // which leaves a trailing space.
                            CustomerAddress += " " + _customer.individualCustomerInfo.address.houseNumber;

                            // Zip code and city each default to "/" separately, and only the city
                            // is passed through the formatting helper.
                            CustomerPostalCode = (_customer.individualCustomerInfo.address.zipCode ?? "/") + " " + StringHelper.ToLowerExceptFirtLetter(_customer.individualCustomerInfo.address.city ?? "/");

                            CustomerCountry = _customer.individualCustomerInfo.address.countryIso2Code ?? "/";
                        }

                        CustomerLanguage = StringHelper.ToLowerExceptFirtLetter(_customer.individualCustomerInfo.language ?? "/");

                        CustomerPhone = _customer.individualCustomerInfo.telephone ?? "/";

                        CustomerGSM = _customer.individualCustomerInfo.mobile ?? "/";

                        CustomerFax = _customer.individualCustomerInfo.fax ?? "/";

                        // E-mail is lower-cased with ToLower, which uses the current culture.
                        CustomerEmail = (_customer.individualCustomerInfo.emailAddress ?? "/").ToLower();

                        CustomerJob = StringHelper.ToLowerExceptFirtLetter(_customer.individualCustomerInfo.occupation ?? "/");

                        // Birth date uses the fixed pattern dd/MM/yyyy with invariant format info,
                        // so the separators stay slashes in every culture, unlike the culture
                        // short date used for contracts and cards.
                        if (!string.IsNullOrWhiteSpace(_customer.individualCustomerInfo.dateOfBirth))
                            CustomerBirthDate = DateTime.Parse(_customer.individualCustomerInfo.dateOfBirth).Date.ToString("dd/MM/yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                        else
                            CustomerBirthDate = "/";
                    }
                }
                else
                {
                    if (_customer.companyCustomerInfo != null)
                    {
                        // The company branch fills company name, language, address and contact
                        // person fields; individual-only fields keep whatever values they had.
                        CustomerCompanyName = StringHelper.ToLowerExceptFirtLetter(_customer.companyCustomerInfo.companyName ?? "/");

                        CustomerLanguage = StringHelper.ToLowerExceptFirtLetter(_customer.companyCustomerInfo.language ?? "/");

                        if (_customer.companyCustomerInfo.address != null)
                        {
                            CustomerAddress = StringHelper.ToLowerExceptFirtLetter(_customer.companyCustomerInfo.address.street ?? "/");
                            CustomerAddress += " " + _customer.companyCustomerInfo.address.houseNumber;

                            CustomerPostalCode = (_customer.companyCustomerInfo.address.zipCode ?? "/") + " " + StringHelper.ToLowerExceptFirtLetter(_customer.companyCustomerInfo.address.city ?? "/");

                            CustomerCountry = _customer.companyCustomerInfo.address.countryIso2Code ?? "/";
                        }

                        CustomerContactPersonTitle = StringHelper.ToLowerExceptFirtLetter(_customer.companyCustomerInfo.contactPersonTitle ?? "/");

                        // Contact e-mail is lower-cased the same way as the individual e-mail.
                        CustomerContactPersonEmail = (_customer.companyCustomerInfo.contactPersonEmail ?? "/").ToLower();

                        CustomerContactPersonName = StringHelper.ToLowerExceptFirtLetter(_customer.companyCustomerInfo.contactPersonName ?? "/");

                        CustomerContactPersonPhone = _customer.companyCustomerInfo.contactPersonTelephone ?? "/";

                        CustomerContactPersonFax = _customer.companyCustomerInfo.contactPersonFax ?? "/";
                    }
                }
            }
        }

        #endregion
    }
}
