/*
 * Drives the P-Card account screen. For private customers it groups payment-transaction services
 * into four status lists and loads loyalties; for business customers it filters invoices into a
 * date window. LoadData reads the contract, country and private/business flag from application
 * properties, with persisted storage as the fallback for the flag. It then starts either the
 * transaction and loyalty requests or the invoice request. Tab commands only swap which list or
 * highlight colours the view sees. TotalDebit is recomputed by whichever path ran last.
 */
using CyviTec.Common.XForms;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Constants;
using CyviTec.Common.XForms.Views;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations.IxrevoApi;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CyviTec.Account.Views;
using Xamarin.Forms;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Account.ViewModels
{
    public class MyPCardViewModel : BaseViewModel, INavigated
    {
        #region BACK FIELD
        /// <summary>
        /// Read from the "IdContract" application property in LoadData and sent with the
        /// transaction and loyalty requests.
        /// </summary>
        private string _contractId;
        /// <summary>
        /// Its ISO code is sent with every request; the transaction and loyalty calls tolerate a
        /// null country through the null-conditional operator.
        /// </summary>
        private Country _country;
        private string _token;
        /// <summary>
        /// Raw server result kept after InitPaymentTransactionServices has sorted its services into
        /// the four status lists.
        /// </summary>
        private List<PaymentTransaction> _paymentTransactions;
        /// <summary>
        /// Full invoice set from the server; SetInvoices filters it again by StartDate/EndDate
        /// without a new request.
        /// </summary>
        private List<InvoiceItem> _invoicesList;

        /// <summary>
        /// The four status lists are plain fields, so replacing them raises no change notice. The
        /// view sees them only through DisplayedServices, which the tab commands and
        /// InitPaymentTransactionServices reassign.
        /// </summary>
        public ObservableCollection<Service> WaitingServices;
        public ObservableCollection<Service> PaidServices;
        public ObservableCollection<Service> RejectedServices;
        public ObservableCollection<Service> InProgressServices;

        private ObservableCollection<Service> _displayedServices;
        private DateTime _startDate;
        private DateTime _endDate;
        private Xamarin.Forms.Color _waitingTextColor;
        private Xamarin.Forms.Color _paidTextColor;
        private Xamarin.Forms.Color _rejectedTextColor;
        private Xamarin.Forms.Color _inProgressTextColor;
        private double _totalDebit;
        private string _inProgressFontName;
        private string _inProgressFriendlyFontName;
        private string _waitingFontName;
        private string _waitingFriendlyFontName;
        private string _rejectedFontName;
        private string _rejectedFriendlyFontName;
        private string _paidFontName;
        private string _paidFriendlyFontName;

        private ContentView _mainContent;


        #endregion

        #region PROPERTIES

        public ObservableCollection<Service> DisplayedServices
        {
            get
            {
                return _displayedServices;
            }

            set
            {
                SetField<ObservableCollection<Service>>(ref _displayedServices, value);
            }
        }

        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }

            set
            {
                SetField<DateTime>(ref _startDate, value);
            }
        }

        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }

            set
            {
                SetField<DateTime>(ref _endDate, value);
            }
        }

        public Xamarin.Forms.Color WaitingTextColor
        {
            get
            {
                return _waitingTextColor;
            }

            set
            {
                SetField<Xamarin.Forms.Color>(ref _waitingTextColor, value);
            }
        }

        public Xamarin.Forms.Color PaidTextColor
        {
            get
            {
                return _paidTextColor;
            }

            set
            {
                SetField<Xamarin.Forms.Color>(ref _paidTextColor, value);
            }
        }

        public Xamarin.Forms.Color RejectedTextColor
        {
            get
            {
                return _rejectedTextColor;
            }

            set
            {
                SetField<Xamarin.Forms.Color>(ref _rejectedTextColor, value);
            }
        }

        public Xamarin.Forms.Color InProgressTextColor
        {
            get
            {
                return _inProgressTextColor;
            }

            set
            {
                SetField<Xamarin.Forms.Color>(ref _inProgressTextColor, value);
            }
        }

        /// <summary>
        /// Private path: sum of totalAmount over "Paid" services only. Business path: sum of Amount
        /// over the invoices inside the date window.
        /// </summary>
        public double TotalDebit
        {
            get
            {
                return _totalDebit;
            }

            set
            {
                SetField<double>(ref _totalDebit, value);
            }
        }

        public string InProgressFontName
        {
            get
            {
                return _inProgressFontName;
            }

            set
            {
                SetField<string>(ref _inProgressFontName, value);
            }
        }

        public string InProgressFriendlyFontName
        {
            get
            {
                return _inProgressFriendlyFontName;
            }

            set
            {
                SetField<string>(ref _inProgressFriendlyFontName, value);
            }
        }

        public string WaitingFontName
        {
            get
            {
                return _waitingFontName;
            }

            set
            {
                SetField<string>(ref _waitingFontName, value);
            }
        }

        public string WaitingFriendlyFontName
        {
            get
            {
                return _waitingFriendlyFontName;
            }

            set
            {
                SetField<string>(ref _waitingFriendlyFontName, value);
            }
        }

        public string RejectedFontName
        {
            get
            {
                return _rejectedFontName;
            }

            set
            {
                SetField<string>(ref _rejectedFontName, value);
            }
        }

        public string RejectedFriendlyFontName
        {
            get
            {
                return _rejectedFriendlyFontName;
            }

            set
            {
                SetField<string>(ref _rejectedFriendlyFontName, value);
            }
        }

        public string PaidFontName
        {
            get
            {
                return _paidFontName;
            }

            set
            {
                SetField<string>(ref _paidFontName, value);
            }
        }

        public string PaidFriendlyFontName
        {
            get
            {
                return _paidFriendlyFontName;
            }

            set
            {
                SetField<string>(ref _paidFriendlyFontName, value);
            }
        }

        public ContentView MainContent
        {
            get
            {
                return _mainContent;
            }

            set
            {
                SetField<ContentView>(ref _mainContent, value);
            }
        }

        private ObservableCollection<InvoiceItem> _invoices;
        private bool _isBusiness;
        private ObservableCollection<Loyalty> _loyaltiesList;

        public ObservableCollection<InvoiceItem> Invoices
        {
            get
            {
                return _invoices;
            }

            set
            {
                SetField<ObservableCollection<InvoiceItem>>(ref _invoices, value);
            }
        }

        /// <summary>
        /// Set by LoadData: true only when the "IsPrivate" flag is found and is false.
        /// </summary>
        public bool IsBusiness
        {
            get
            {
                return _isBusiness;
            }

            set
            {
                SetField<bool>(ref _isBusiness, value);
            }
        }

        public ObservableCollection<Loyalty> LoyaltiesList
        {
            get
            {
                return _loyaltiesList;
            }

            set
            {
                SetField<ObservableCollection<Loyalty>>(ref _loyaltiesList, value);
            }
        }

        /// <summary>
        /// The four tab colours and IsStatusVisible start in the same state TransactionsCommand
        /// sets, so the transactions tab appears selected before any tap.
        /// </summary>
        private Color _transactionsBgColor = ColorConstants.RegalBlue;
        public Color TransactionBgColor
        {
            get { return _transactionsBgColor; }
            set { this.SetField(ref _transactionsBgColor, value); }
        }

        private Color _loyaltiesBgColor = ColorConstants.White;
        public Color LoyaltiesBgColor
        {
            get { return _loyaltiesBgColor; }
            set { this.SetField(ref _loyaltiesBgColor, value); }
        }

        private Color _transactionsTxtColor = ColorConstants.White;
        public Color TransactionTxtColor
        {
            get { return _transactionsTxtColor; }
            set { this.SetField(ref _transactionsTxtColor, value); }
        }

        private Color _loyaltiesTxtColor = ColorConstants.RegalBlue;
        public Color LoyaltiesTxtColor
        {
            get { return _loyaltiesTxtColor; }
            set { this.SetField(ref _loyaltiesTxtColor, value); }
        }

        private bool _isStatusVisible = true;
        public bool IsStatusVisible
        {
            get { return _isStatusVisible; }
            set { this.SetField(ref _isStatusVisible, value); }
        }

        /// <summary>
        /// Starts true and is cleared as soon as the transaction request returns, before the
        /// services are sorted.
        /// </summary>
        private bool _transactionsLoading = true;
        public bool TransactionsLoading
        {
            get { return _transactionsLoading; }
            set { this.SetField(ref _transactionsLoading, value); }
        }

        private bool _loyaltiesLoading = true;
        public bool LoyaltiesLoading
        {
            get { return _loyaltiesLoading; }
            set { this.SetField(ref _loyaltiesLoading, value); }
        }

        #endregion

        #region COMMAND
        /// <summary>
        /// Each read of a command property builds a new Command instance.
        /// </summary>
        public ICommand ToMyAccountPage
        {
            get
            {
                return new Command(() =>
                {
                    ShellViewModel.NavigateToPage(typeof(MyAccountPage));
                });
            }
        }

        public ICommand ToPreviousCommand
        {
            get
            {
                return new Command(() =>
                {
                    ShellViewModel.NavigateToRoot();
                });
            }
        }

        /// <summary>
        /// The four status commands point DisplayedServices at one bucket and highlight its label.
        /// SetTextButtons takes its flags in the order in-progress, waiting, rejected, paid.
        /// </summary>
        public ICommand WaitingButtonCommand
        {
            get
            {
                return new Command(() =>
                {
                    DisplayedServices = WaitingServices;
                    SetTextButtons(false, true, false, false);
                });
            }
        }

        public ICommand PaidButtonCommand
        {
            get
            {
                return new Command(() =>
                {
                    DisplayedServices = PaidServices;
                    SetTextButtons(false, false, false, true);
                });
            }
        }

        public ICommand RejectedButtonCommand
        {
            get
            {
                return new Command(() =>
                {
                    DisplayedServices = RejectedServices;
                    SetTextButtons(false, false, true, false);
                });
            }
        }

        public ICommand InProgressButtonCommand
        {
            get
            {
                return new Command(() =>
                {
                    DisplayedServices = InProgressServices;
                    SetTextButtons(true, false, false, false);
                });
            }
        }

        /// <summary>
        /// The transactions and loyalties commands form a two-tab toggle: each swaps the background
        /// and text colours of both tabs and shows or hides the status row.
        /// </summary>
        public ICommand TransactionsCommand
        {
            get
            {
                return new Command(() =>
                {
                    TransactionBgColor = ColorConstants.RegalBlue;
                    TransactionTxtColor = ColorConstants.White;

                    LoyaltiesBgColor = ColorConstants.White;
                    LoyaltiesTxtColor = ColorConstants.RegalBlue;

                    IsStatusVisible = true;
                });
            }
        }

        public ICommand LoyaltiesCommand
        {
            get
            {
                return new Command(() =>
                {
                    TransactionBgColor = ColorConstants.White;
                    TransactionTxtColor = ColorConstants.RegalBlue;

                    LoyaltiesBgColor = ColorConstants.RegalBlue;
                    LoyaltiesTxtColor = ColorConstants.White;

                    IsStatusVisible = false;
                });
            }
        }


        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// The token check runs first, then empty lists are created so bindings never meet a null
        /// list, and the waiting tab is highlighted. MainContent is chosen from IsBusiness as it
        /// stands at construction; LoadData later sets IsBusiness but does not rebuild MainContent.
        /// </summary>
        public MyPCardViewModel(IUnityContainer container, IShellViewModel shellViewModel)
            : base(container, shellViewModel)
        {
            ShowPopupPCard();

            InProgressServices = new ObservableCollection<Service>();
            WaitingServices = new ObservableCollection<Service>();
            RejectedServices = new ObservableCollection<Service>();
            PaidServices = new ObservableCollection<Service>();
            DisplayedServices = new ObservableCollection<Service>();
            SetTextButtons(false, true, false, false);

            if (IsBusiness)
            {
                MainContent = new MyPCardBusinessView();
            }
            else
            {
                MainContent = new MyPCardPrivateView();
            }
        }
        #endregion


        #region PRIVATE METHODS

        /// <summary>
        /// Asks the API whether the stored user token is still valid. If it is not, waits one
        /// second and then opens PCardPopup.
        /// </summary>
        private void ShowPopupPCard()
        {
            CallAuthorizedService(async () =>
            {
                bool isValidToken = await IxrevoApiOperations.TestTokenIsValid(ShellViewModel.GetUserToken(true));
                if (!isValidToken)
                {
                    await Task.Delay(1000);
                    ShellViewModel.NavigateToPage(typeof(PCardPopup), true, null, false);
                }
            });
        }

        /// <summary>
        /// The first true flag wins, checked in the order in-progress, waiting, rejected, paid. The
        /// chosen label gets the first colour and the other three get the second. When every flag
        /// is false, no colour changes.
        /// </summary>
        private void SetTextButtons(bool inProgressSelected, bool waitingSelected, bool rejectedSelected, bool paidSelected)
        {
            if (inProgressSelected)
            {
                InProgressTextColor = Xamarin.Forms.Color.FromHex("#585858");
                WaitingTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
                RejectedTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
                PaidTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
            }
            else if (waitingSelected)
            {
                InProgressTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
                WaitingTextColor = Xamarin.Forms.Color.FromHex("#585858");
                RejectedTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
                PaidTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
            }
            else if (rejectedSelected)
            {
                InProgressTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
                WaitingTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
                RejectedTextColor = Xamarin.Forms.Color.FromHex("#585858");
                PaidTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
            }
            else if (paidSelected)
            {
                InProgressTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
                WaitingTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
                RejectedTextColor = Xamarin.Forms.Color.FromHex("#cacaca");
                PaidTextColor = Xamarin.Forms.Color.FromHex("#585858");
            }
        }

        #endregion

        #region REDEFINE METHODS
        /// <summary>
        /// Shows a translated warning with an "Ok" button when there is no connection.
        /// </summary>
        public override async void ActionNoConnexionException()
        {
            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoInternetConnectionMessage"), "Ok");
        }

        /// <summary>
        /// Both handlers are empty, so service and unhandled exceptions routed here show nothing
        /// from this view model.
        /// </summary>
        public override void ActionServiceException(ServiceException ex)
        {
        }

        public override void ActionUnHandledException(Exception ex)
        {
        }

        /// <summary>
        /// The default date window runs from the first day of the current month to now.
        /// </summary>
        public override async void LoadData(NavigationParameters navigationParameters)
        {
            _contractId = ShellViewModel.GetApplicationProperty("IdContract") as string;
            _country = ShellViewModel.GetApplicationProperty("Country") as Country;
            _token = ShellViewModel.GetUserToken(true);

            StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            EndDate = DateTime.Now;

            // The application property is tried first and persisted storage second. If both give
            // null, the private path is taken, because only an explicit false selects business.
            bool? isPrivate = ShellViewModel.GetApplicationProperty("IsPrivate") as bool?;
            if (isPrivate == null)
                isPrivate = await ShellViewModel.LoadPersistentPropertyAsync<bool?>("IsPrivate");

            if (isPrivate != null && !(bool)isPrivate)
            {
                IsBusiness = true;
                InitInvoicesService();
            }
            else
            {
                IsBusiness = false;
                InitPaymentTransactionServices();
            }
        }
        #endregion
        #region INTERFACE METHODS
        public void NavigatedFrom()
        {
        }

        public void NavigatedTo(NavigationParameters navigationParameters)
        {
        }
        #endregion

        #region SERVICES
        /// <summary>
        /// Issues two separate authorized calls: one for payment transactions in the
        /// StartDate–EndDate window and one for loyalties.
        /// </summary>
        public void InitPaymentTransactionServices()
        {
            CallAuthorizedService(async () =>
            {
                // Resets the total and replaces the buckets, so a reload does not add to earlier
                // results. DisplayedServices keeps pointing at the old waiting list until it is
                // reassigned at the end.
                this.TotalDebit = 0.0;
                this.WaitingServices = new ObservableCollection<Service>();
                this.PaidServices = new ObservableCollection<Service>();
                this.RejectedServices = new ObservableCollection<Service>();
                this.InProgressServices = new ObservableCollection<Service>();

                this._paymentTransactions = await IxrevoApiOperations.GetPaymentTransactions(this._contractId,
                    _country?.ISO, StartDate, EndDate, ShellViewModel.GetUserToken(true));

                TransactionsLoading = false;

                foreach (PaymentTransaction transaction in this._paymentTransactions)
                {
                    foreach (Service service in transaction.paidServices)
                    {
                        // The date fields are strings: each is parsed with Convert.ToDateTime and
                        // written back in display format. The service date also becomes the
                        // transaction's payment date.
                        service.DateTransactionText = Convert.ToDateTime(transaction.datePayment).ToString("dd/MM/yyyy");
                        service.dateStart = Convert.ToDateTime(service.dateStart).ToString("dd/MM/yyyy HH:mm");
                        service.dateEnd = Convert.ToDateTime(service.dateEnd).ToString("dd/MM/yyyy HH:mm");

                        // Every matched status computes totalAmount as initialAmount minus
                        // discount; for example, 50 with a discount of 5 gives 45. Only "Paid"
                        // adds to TotalDebit. A status that matches no case leaves the service in
                        // no list, with totalAmount untouched.
                        switch (transaction.status)
                        {
                            case "Waiting":
                                service.totalAmount = service.initialAmount - service.discount;
                                {
                                    service.StatusTextColor = Color.FromHex("#eb9c3f");
                                    this.WaitingServices.Add(service);
                                }
                                break;
                            case "Paid":
                                service.totalAmount = service.initialAmount - service.discount;
                                {
                                    TotalDebit += service.totalAmount;
                                    service.StatusTextColor = Color.FromHex("#3f84eb"); //Service is paid
                                    this.PaidServices.Add(service);
                                }
                                break;
                            case "Rejected":
                                service.totalAmount = service.initialAmount - service.discount;
                                {
                                    service.StatusTextColor = Color.FromHex("#ec526d");
                                    this.RejectedServices.Add(service);
                                }
                                break;
                            case "In progress":
                                service.totalAmount = service.initialAmount - service.discount;
                                {
                                    service.StatusTextColor = Color.FromHex("#34a363");
                                    this.InProgressServices.Add(service);
                                }
                                break;
                        }
                    }
                }

                // After sorting, the waiting list is shown and highlighted, matching the
                // constructor's default tab.
                DisplayedServices = WaitingServices;
                SetTextButtons(false, true, false, false);

            });

            // Fills LoyaltiesList and adds a display date taken from each item's StartDate.
            CallAuthorizedService(async () =>
            {
                var loyaltiesServiceResult = await IxrevoApiOperations.GetLoyalties(this._contractId,
                    _country?.ISO, ShellViewModel.GetUserToken(true));

                LoyaltiesList = new ObservableCollection<Loyalty>(loyaltiesServiceResult);

                LoyaltiesLoading = false;

                foreach (Loyalty item in LoyaltiesList)
                {
                    item.DateTransactionText = Convert.ToDateTime(item.StartDate).ToString("dd/MM/yyyy");
                }
            });
        }

        /// <summary>
        /// The client and card numbers come from application properties, each falling back to
        /// persisted storage on its own. SetInvoices(true) is then called so the date window may be
        /// widened.
        /// </summary>
        public void InitInvoicesService()
        {
            CallAuthorizedService(async () =>
            {
                string clientNumber = ShellViewModel.GetApplicationProperty("NumClientKey") as string;
                string pcardNumber = ShellViewModel.GetApplicationProperty("NumPCardKey") as string;

                if (clientNumber == null)
                    clientNumber = await ShellViewModel.LoadPersistentPropertyAsync<string>("NumClientKey");
                if (pcardNumber == null)
                    pcardNumber = await ShellViewModel.LoadPersistentPropertyAsync<string>("NumPCardKey");

                _invoicesList = await IxrevoApiOperations.GetInvoices(clientNumber, pcardNumber, _country.ISO, ShellViewModel.GetUserToken(true));

                SetInvoices(true);
            });
        }

        /// <summary>
        /// With _invoicesList null, nothing is changed and Invoices keeps its previous value.
        /// Without isFirstCall the loop body runs once, using the current StartDate and EndDate.
        /// </summary>
        public void SetInvoices(bool isFirstCall = false)
        {
            if (_invoicesList != null)
            {
                List<InvoiceItem> invoices = new List<InvoiceItem>();
                int i = -1;
                do
                {
                    // This month first; with no invoices to these dates,
                    // look for invoices month by month, a year back in all
                    if (isFirstCall)
                    {
                        // i starts at -1, so the first pass uses i = 0 (first day of this month).
                        // Each empty pass moves StartDate one month earlier. The window only
                        // grows, because EndDate stays fixed.
                        i++;
                        StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(-i);
                    }
                    // Reset on every pass, so the total covers only the window that finally ends
                    // the loop.
                    TotalDebit = 0;

                    foreach (var invoiceItem in _invoicesList)
                    {
                        // The lower bound compares the full date and time against StartDate, which
                        // falls at midnight. The upper bound compares dates only, so invoices
                        // later on EndDate's day are still included.
                        if (invoiceItem.DateIn.CompareTo(StartDate) >= 0)
                        {
                            if (invoiceItem.DateIn.Date.CompareTo(EndDate.Date) <= 0)
                            {
                                TotalDebit += invoiceItem.Amount;
                                invoices.Add(invoiceItem);
                            }
                        }
                    }

                } while (isFirstCall && (invoices == null || (invoices.Count == 0) && i < 12));

                // Newest DateOut first. A new collection is assigned so the property setter
                // publishes the change.
                invoices = invoices.OrderByDescending(o => o.DateOut).ToList();
                Invoices = new ObservableCollection<InvoiceItem>(invoices);
            }
        }
        #endregion
    }
}
