/*
 * Edits the signed-in customer's stored record, as either an individual or a company. The
 * constructor reads the record from the shell's "CustomerInfo" application property, and
 * InitCustomer copies it into bindable string properties. UpdateCustomerInfoCommand checks the
 * required fields, the email format and (for individuals) the birth date. It then builds a new
 * CustomerInfo, copying the fields the form cannot edit from the original record. It sends the
 * record to the API, stores it back under "CustomerInfo" and navigates back with it. Every
 * validation or connection warning is translated off the UI thread and then shown on the main
 * thread.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using Microsoft.Practices.Unity;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;

using CyviTec.Common.Helpers;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Common.XForms.Classes;
using CyviTec.Operations.IxrevoApi;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Account.ViewModels
{
    public class ChangeCustomerInfoViewModel : BaseViewModel, INavigated
    {
        /// <summary>
        /// Record read once in the constructor. InitCustomer uses it to fill the form, and the
        /// update command uses it to choose the individual or company branch and to copy the
        /// unedited billing, VAT and email-confirmation values.
        /// </summary>
        private CustomerInfo _customer;

        /// <summary>
        /// Plain auto-property, set only by InitCustomer. Unlike the fields below it raises no
        /// change notification, so a later change would not reach bound controls.
        /// </summary>
        public string CustomerType { get; set; }

        private string _customerGender;
        /// <summary>
        /// Each editable field below uses the same backing field and SetField pattern. Values start
        /// as null, and InitCustomer replaces any null coming from the record with "".
        /// </summary>
        public string CustomerGender
        {
            get { return _customerGender; }
            set { SetField(ref _customerGender, value, "CustomerGender", false); }
        }

        private string _customerLastName;
        public string CustomerLastName
        {
            get { return _customerLastName; }
            set { SetField(ref _customerLastName, value, "CustomerLastName", false); }
        }

        private string _customerFirstName;
        public string CustomerFirstName
        {
            get { return _customerFirstName; }
            set { SetField(ref _customerFirstName, value, "CustomerFirstName", false); }
        }

        private string _customerAddressNumber;
        public string CustomerAddressNumber
        {
            get { return _customerAddressNumber; }
            set { SetField(ref _customerAddressNumber, value, "CustomerAddressNumber", false); }
        }

        private string _customerAddress;
        public string CustomerAddress
        {
            get { return _customerAddress; }
            set { SetField(ref _customerAddress, value, "CustomerAddress", false); }
        }

        private string _customerPostalCode;
        public string CustomerPostalCode
        {
            get { return _customerPostalCode; }
            set { SetField(ref _customerPostalCode, value, "CustomerPostalCode", false); }
        }

        private string _customerCity;
        public string CustomerCity
        {
            get { return _customerCity; }
            set { SetField(ref _customerCity, value, "CustomerCity", false); }
        }

        private string _customerCountry;
        public string CustomerCountry
        {
            get { return _customerCountry; }
            set { SetField(ref _customerCountry, value, "CustomerCountry", false); }
        }

        private string _customerLanguage;
        public string CustomerLanguage
        {
            get { return _customerLanguage; }
            set { SetField(ref _customerLanguage, value, "CustomerLanguage", false); }
        }

        private string _customerPhone;
        public string CustomerPhone
        {
            get { return _customerPhone; }
            set { SetField(ref _customerPhone, value, "CustomerPhone", false); }
        }

        private string _customerGSM;
        public string CustomerGSM
        {
            get { return _customerGSM; }
            set { SetField(ref _customerGSM, value, "CustomerGSM", false); }
        }

        private string _customerFax;
        public string CustomerFax
        {
            get { return _customerFax; }
            set { SetField(ref _customerFax, value, "CustomerFax", false); }
        }

        private string _customerEmail;
        public string CustomerEmail
        {
            get { return _customerEmail; }
            set { SetField(ref _customerEmail, value, "CustomerEmail", false); }
        }

        private string _customerJob;
        public string CustomerJob
        {
            get { return _customerJob; }
            set { SetField(ref _customerJob, value, "CustomerJob", false); }
        }

        private string _customerBirthDate;
        /// <summary>
        /// Held as text in dd/MM/yyyy form, for example "07/03/1985". The update command parses it
        /// exactly and sends it as "1985-03-07".
        /// </summary>
        public string CustomerBirthDate
        {
            get { return _customerBirthDate; }
            set { SetField(ref _customerBirthDate, value, "CustomerBirthDate", false); }
        }

        //Company
        private string _customerCompanyName;
        /// <summary>
        /// Company fields are filled only when the record is not an individual. For individuals
        /// they stay null and are never read.
        /// </summary>
        public string CustomerCompanyName
        {
            get { return _customerCompanyName; }
            set { SetField(ref _customerCompanyName, value, "CustomerCompanyName", false); }
        }

        private string _customerContactPersonTitle;
        public string CustomerContactPersonTitle
        {
            get { return _customerContactPersonTitle; }
            set { SetField(ref _customerContactPersonTitle, value, "CustomerContactPersonTitle", false); }
        }

        private string _customerContactPersonEmail;
        public string CustomerContactPersonEmail
        {
            get { return _customerContactPersonEmail; }
            set { SetField(ref _customerContactPersonEmail, value, "CustomerContactPersonEmail", false); }
        }

        private string _customerContactPersonName;
        public string CustomerContactPersonName
        {
            get { return _customerContactPersonName; }
            set { SetField(ref _customerContactPersonName, value, "CustomerContactPersonName", false); }
        }

        private string _customerContactPersonPhone;
        public string CustomerContactPersonPhone
        {
            get { return _customerContactPersonPhone; }
            set { SetField(ref _customerContactPersonPhone, value, "CustomerContactPersonPhone", false); }
        }

        private string _customerContactPersonFax;
        public string CustomerContactPersonFax
        {
            get { return _customerContactPersonFax; }
            set { SetField(ref _customerContactPersonFax, value, "CustomerContactPersonFax", false); }
        }

        /// <summary>
        /// A new Command is built on every get, and it has no can-execute check. All validation
        /// happens inside the action, and each failed check shows one warning and sends nothing.
        /// </summary>
        public ICommand UpdateCustomerInfoCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Country, contract id and token are read from the shell when the command
                    // runs, not when the page opens. country.ISO is passed to the API below.
                    Country country = ShellViewModel.GetApplicationProperty("Country") as Country;

                    string token = ShellViewModel.GetUserToken();

                    string idContract = ShellViewModel.GetApplicationProperty("IdContract") as string;

                    // Individual
                    if (_customer.customerType == CustomerTypeEnum.Individual.CustomerTypeString())
                    {
                        // Phone, mobile, fax and occupation are optional. Every other individual
                        // field must contain a non-whitespace character, otherwise the
                        // "emptyDatas" warning is shown.
                        if (!String.IsNullOrWhiteSpace(CustomerGender)
                            && !String.IsNullOrWhiteSpace(CustomerLastName)
                            && !String.IsNullOrWhiteSpace(CustomerFirstName)
                            && !String.IsNullOrWhiteSpace(CustomerAddress)
                            && !String.IsNullOrWhiteSpace(CustomerAddressNumber)
                            && !String.IsNullOrWhiteSpace(CustomerCountry)
                            && !String.IsNullOrWhiteSpace(CustomerPostalCode)
                            && !String.IsNullOrWhiteSpace(CustomerCity)
                            && !String.IsNullOrWhiteSpace(CustomerEmail)
                            && !String.IsNullOrWhiteSpace(CustomerLanguage)
                            && !String.IsNullOrWhiteSpace(CustomerBirthDate))
                        {
                            // Passes when at least one character comes before an "@" and at least
                            // one after it. "a@b" passes and "@b" fails. The pattern is not
                            // anchored, so surrounding text is allowed.
                            if (System.Text.RegularExpressions.Regex.IsMatch(CustomerEmail, @".+@.+"))
                            {
                                DateTime datetime;
                                // The day and month must have exactly two digits. "7/3/1985" and
                                // "31/02/1990" both fail and lead to the InvalidBirthday warning
                                // below.
                                if (DateTime.TryParseExact(CustomerBirthDate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out datetime))
                                {
                                    // Builds a fresh record rather than changing _customer, with
                                    // the company part set to null. Billing address, billing
                                    // reference, the email-confirmed flag and the
                                    // alternate-billing flag are copied from the original because
                                    // the form does not edit them.
                                    CustomerInfo customer = new CustomerInfo
                                    {
                                        customerType = CustomerTypeEnum.Individual.CustomerTypeString(),
                                        companyCustomerInfo = null,
                                        individualCustomerInfo = new IndividualCustomerInfo{
                                            gender = CustomerGender,
                                            firstName = CustomerFirstName,
                                            lastName = CustomerLastName,
                                            address = new CustomerAddress{
                                                city = CustomerCity,
                                                countryIso2Code = CustomerCountry,
                                                houseNumber = CustomerAddressNumber,
                                                street = CustomerAddress,
                                                zipCode = CustomerPostalCode
                                            },
                                            billingAddress = _customer.individualCustomerInfo.billingAddress,
                                            billingReference = _customer.individualCustomerInfo.billingReference,
                                            dateOfBirth = datetime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                                            emailAddress = CustomerEmail,
                                            fax = CustomerFax,
                                            isEmailConfirmed = _customer.individualCustomerInfo.isEmailConfirmed,
                                            language = CustomerLanguage,
                                            mobile = CustomerGSM,
                                            occupation = CustomerJob,
                                            requiresAlternateBillingAddress = _customer.individualCustomerInfo.requiresAlternateBillingAddress,
                                            telephone = CustomerPhone
                                        }
                                    };

                                    // Both translations are fetched before the API call. The
                                    // stored property is replaced only after UpdateCustomerInfo
                                    // completes without throwing, so a failed call leaves
                                    // "CustomerInfo" as it was. Navigation waits for the awaited
                                    // ShowMessage task.
                                    CallAuthorizedService(async () =>
                                    {
                                        string title = await TranslatorManager.GetTranslation("thankYou");
                                        string message = await TranslatorManager.GetTranslation("changedCustomerInfo");

                                        // The user token is read again inside the service call
                                        // instead of using the value captured when the command
                                        // started.
                                        await IxrevoApiOperations.UpdateCustomerInfo(customer, idContract, country.ISO, ShellViewModel.GetUserToken());

                                        await ShellViewModel.ShowMessage(title, message, "Ok");

                                        // Saving the new record means the next read of
                                        // "CustomerInfo", including this class's constructor, sees
                                        // the edited values.
                                        ShellViewModel.SetApplicationProperty("CustomerInfo", customer);
										// The previous page receives the updated record as the
										// "CustomerInfo" navigation parameter.
										NavigationParameters navigationParameters = new NavigationParameters();
										navigationParameters.Parameters["CustomerInfo"] = customer;

                                        ShellViewModel.NavigateToPrevious(false, navigationParameters);
                                    });
                                }
                                else
                                {
                                    // Translations are awaited on a thread-pool task, and
                                    // ShowMessage is marshalled to the main thread because UI work
                                    // must run there. The task is not awaited, so the command
                                    // returns at once. The same pattern is used for every warning
                                    // in this class.
                                    Task.Run(async () =>
                                    {
                                        string title = await TranslatorManager.GetTranslation("Warning");
                                        string message = await TranslatorManager.GetTranslation("InvalidBirthday");

                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            ShellViewModel.ShowMessage(title, message, "Ok");
                                        });
                                    });
                                }
                            }
                            else
                            {
                                Task.Run(async () =>
                                {
                                    string title = await TranslatorManager.GetTranslation("Warning");
                                    string message = await TranslatorManager.GetTranslation("InvalidEmail");

                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        ShellViewModel.ShowMessage(title, message, "Ok");
                                    });
                                });
                            }
                        }
                        else
                        {
                            Task.Run(async () =>
                            {
                                string title = await TranslatorManager.GetTranslation("Warning");
                                string message = await TranslatorManager.GetTranslation("emptyDatas");

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ShellViewModel.ShowMessage(title, message, "Ok");
                                });
                            });
                        }
                    }
                    // Company
                    else
                    {
                        // Contact person title and fax are optional. All other listed company
                        // fields must contain a non-whitespace character.
                        if (!String.IsNullOrWhiteSpace(CustomerCompanyName)
                            && !String.IsNullOrWhiteSpace(CustomerLanguage)
                            && !String.IsNullOrWhiteSpace(CustomerPostalCode)
                            && !String.IsNullOrWhiteSpace(CustomerCity)
                            && !String.IsNullOrWhiteSpace(CustomerCountry)
                            && !String.IsNullOrWhiteSpace(CustomerAddress)
                            && !String.IsNullOrWhiteSpace(CustomerAddressNumber)
                            && !String.IsNullOrWhiteSpace(CustomerContactPersonName)
                            && !String.IsNullOrWhiteSpace(CustomerContactPersonEmail)
                            && !String.IsNullOrWhiteSpace(CustomerContactPersonPhone))
                        {
                            
                            // Only the contact person's email is checked for companies, using the
                            // same pattern as the individual branch. CustomerEmail is not read
                            // here.
                            if (System.Text.RegularExpressions.Regex.IsMatch(CustomerContactPersonEmail, @".+@.+"))
                            {
                                // Carries over billing address, billing reference, the
                                // email-confirmed flag, liability to VAT, the alternate-billing
                                // flag and the VAT number from the original company record, since
                                // the form does not edit them.
                                CustomerInfo customer = new CustomerInfo
                                {
                                    customerType = CustomerTypeEnum.Company.CustomerTypeString(),
                                    individualCustomerInfo = null,
                                    companyCustomerInfo = new CompanyCustomerInfo{
                                        address = new CustomerAddress
                                        {
                                            city = CustomerCity,
                                            countryIso2Code = CustomerCountry,
                                            houseNumber = CustomerAddressNumber,
                                            street = CustomerAddress,
                                            zipCode = CustomerPostalCode,
                                        },
                                        billingAddress = _customer.companyCustomerInfo.billingAddress,
                                        billingReference = _customer.companyCustomerInfo.billingReference,
                                        companyName = CustomerCompanyName,
                                        contactPersonEmail = CustomerContactPersonEmail,
                                        contactPersonFax = CustomerContactPersonFax,
                                        contactPersonName = CustomerContactPersonName,
                                        contactPersonTelephone = CustomerContactPersonPhone,
                                        contactPersonTitle = CustomerContactPersonTitle,
                                        isEmailConfirmed = _customer.companyCustomerInfo.isEmailConfirmed,
                                        language = CustomerLanguage,
                                        liableToVat = _customer.companyCustomerInfo.liableToVat,
                                        requiresAlternateBillingAddress = _customer.companyCustomerInfo.requiresAlternateBillingAddress,
                                        vatNumber = _customer.companyCustomerInfo.vatNumber
                                    }
                                };

                                // Same sequence as the individual branch: translate, send to the
                                // API, show the thank-you message, store the record, then navigate
                                // back.
                                CallAuthorizedService(async () =>
                                {
                                    string title = await TranslatorManager.GetTranslation("thankYou");
                                    string message = await TranslatorManager.GetTranslation("changedCustomerInfo");

                                    await IxrevoApiOperations.UpdateCustomerInfo(customer, idContract, country.ISO, ShellViewModel.GetUserToken());

                                    await ShellViewModel.ShowMessage(title, message, "Ok");

                                    ShellViewModel.SetApplicationProperty("CustomerInfo", customer);

                                    // Passes the new record back in the same way as the individual
                                    // branch, written as a collection initializer.
                                    ShellViewModel.NavigateToPrevious(false, new NavigationParameters { Parameters = { ["CustomerInfo"] = customer } });
                                });
                            }
                            else
                            {
                                Task.Run(async () =>
                                {
                                    string title = await TranslatorManager.GetTranslation("Warning");
                                    string message = await TranslatorManager.GetTranslation("InvalidEmail");

                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        ShellViewModel.ShowMessage(title, message, "Ok");
                                    });
                                });
                            }
                        }
                        else
                        {
                            Task.Run(async () =>
                            {
                                string title = await TranslatorManager.GetTranslation("Warning");
                                string message = await TranslatorManager.GetTranslation("emptyDatas");

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ShellViewModel.ShowMessage(title, message, "Ok");
                                });
                            });
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Navigates back without parameters. The edited values are simply dropped, since nothing
        /// is saved until the update command runs.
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

        /// <summary>
        /// The fields are filled here, before any view binds. If the property is missing or is not
        /// a CustomerInfo, _customer is null and InitCustomer leaves every field null.
        /// </summary>
        public ChangeCustomerInfoViewModel(IUnityContainer container, IShellViewModel shellViewModel)
            : base(container, shellViewModel)
        {
            _customer = ShellViewModel.GetApplicationProperty("CustomerInfo") as CustomerInfo;

            InitCustomer();
        }

        /// <summary>
        /// Shows the NoInternetConnectionMessage warning through the same thread-pool then
        /// main-thread pattern used for validation warnings.
        /// </summary>
        public override void ActionNoConnexionException()
        {
            Task.Run(async () =>
            {
                string title = await TranslatorManager.GetTranslation("Warning");
                string message = await TranslatorManager.GetTranslation("NoInternetConnectionMessage");

                Device.BeginInvokeOnMainThread(() =>
                {
                    ShellViewModel.ShowMessage(title, message, "Ok");
                });
            });
        }

        /// <summary>
        /// Empty, so a ServiceException passed to this handler shows nothing from this class.
        /// </summary>
        public override void ActionServiceException(ServiceException ex)
        {
        }

        public override void ActionUnHandledException(Exception ex)
        {

        }

        /// <summary>
        /// Empty. All loading happens in the constructor, so navigation parameters sent to this
        /// page are not read.
        /// </summary>
        public override void LoadData(NavigationParameters navigationParameters)
        {

        }

        /// <summary>
        /// Both navigation hooks are empty.
        /// </summary>
        public void NavigatedFrom()
        {
        }

        public void NavigatedTo(NavigationParameters navigationParameters)
        {
        }

        /// <summary>
        /// Does nothing when no record was found. Any customer type other than the individual
        /// string goes to the company branch, which matches the else branch of the update command.
        /// </summary>
        private void InitCustomer()
        {
            if (_customer != null)
            {
                CustomerType = _customer.customerType;

                if (_customer.customerType == CustomerTypeEnum.Individual.CustomerTypeString())
                {
                    if (_customer.individualCustomerInfo != null)
                    {
                        CustomerGender = (_customer.individualCustomerInfo.gender ?? "");
                        CustomerLastName = (_customer.individualCustomerInfo.lastName ?? "");
                        CustomerFirstName = (_customer.individualCustomerInfo.firstName ?? "");

                        // If the record has no address, the five address fields keep their
                        // previous value, null on first load. The update command then treats them
                        // as empty.
                        if (_customer.individualCustomerInfo.address != null)
                        {
                            CustomerAddress = (_customer.individualCustomerInfo.address.street ?? "");
                            CustomerAddressNumber = (_customer.individualCustomerInfo.address.houseNumber ?? "");
                            CustomerCity = (_customer.individualCustomerInfo.address.city ?? "");
                            CustomerPostalCode = (_customer.individualCustomerInfo.address.zipCode ?? "");
                            CustomerCountry = (_customer.individualCustomerInfo.address.countryIso2Code ?? "");
                        }

                        CustomerLanguage = (_customer.individualCustomerInfo.language ?? "");
                        CustomerPhone = _customer.individualCustomerInfo.telephone ?? "";
                        CustomerGSM = _customer.individualCustomerInfo.mobile ?? "";
                        CustomerFax = _customer.individualCustomerInfo.fax ?? "";
                        CustomerEmail = (_customer.individualCustomerInfo.emailAddress ?? "").ToLower();
                        CustomerJob = (_customer.individualCustomerInfo.occupation ?? "");

                        if (_customer.individualCustomerInfo.dateOfBirth != null)
                        {
                            // Parsed with the current culture, time of day dropped, then formatted
                            // as dd/MM/yyyy. For example "1985-03-07" becomes "07/03/1985", the
                            // exact format the update command expects.
                            CustomerBirthDate = DateTime.Parse(_customer.individualCustomerInfo.dateOfBirth).Date.ToString("dd/MM/yyyy", DateTimeFormatInfo.InvariantInfo);
                        }
                        else
                        {
                            CustomerBirthDate = "";
                        }
                    }
                }
                else
                {
                    if (_customer.companyCustomerInfo != null)
                    {
                        CustomerCompanyName = (_customer.companyCustomerInfo.companyName ?? "");
                        CustomerLanguage = (_customer.companyCustomerInfo.language ?? "");

                        if (_customer.companyCustomerInfo.address != null)
                        {
                            CustomerAddress = (_customer.companyCustomerInfo.address.street ?? "");
                            CustomerAddressNumber = (_customer.companyCustomerInfo.address.houseNumber ?? "");
                            CustomerCity = (_customer.companyCustomerInfo.address.city ?? "");
                            CustomerPostalCode = (_customer.companyCustomerInfo.address.zipCode ?? "");
                            CustomerCountry = (_customer.companyCustomerInfo.address.countryIso2Code ?? "");
                        }

                        CustomerContactPersonTitle = (_customer.companyCustomerInfo.contactPersonTitle ?? "");
                        // The contact person's email is lowercased on load in the same way as the
                        // individual email.
                        CustomerContactPersonEmail = (_customer.companyCustomerInfo.contactPersonEmail ?? "").ToLower();
                        CustomerContactPersonName = (_customer.companyCustomerInfo.contactPersonName ?? "");
                        CustomerContactPersonPhone = (_customer.companyCustomerInfo.contactPersonTelephone ?? "");
                        CustomerContactPersonFax = (_customer.companyCustomerInfo.contactPersonFax ?? "");
                    }
                }
            }
        }

    }
}
