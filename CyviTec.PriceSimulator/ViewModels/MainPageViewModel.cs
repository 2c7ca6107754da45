/*
 * Drives a parking price simulator page. The user picks a parking, either from a search list or
 * through a navigation parameter, picks arrival and departure dates and times, and asks for a
 * price. LoadData must run first: it resolves the parking DataManager used by the search and seeds
 * the dates, labels, font sizes and search placeholder with translated text. Arrival and departure
 * each keep one DateTime that joins a date part to a separate TimeSpan; their setters call each
 * other to keep the two in step and refresh the display strings. Picker focus, opening and closing
 * the search, and the result card are left to the view, which is notified through events. The
 * search filters a cached, distance-sorted list of parkings whose country code is "BE", and the
 * matching runs off the main thread.
 */
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Helpers;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations.Parking;
using CyviTec.Operations.PriceSimulator;
using Microsoft.Practices.Unity;
using TalraNix.Communication.Classes;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.PriceSimulator.ViewModels
{
    public class MainPageViewModel : BaseViewModel, INavigated
    {
        private DataManager<IList<Parking>> _parkingManager;

        /// <summary>
        /// Set when navigation passes a FromDetailParkingView parameter. It makes BackCommand also
        /// drop the top page before going back.
        /// </summary>
        private bool _fromDetailParkingView;

        #region Properties

        private DateTime _arrivalDate;
        public DateTime ArrivalDate
        {
            get { return _arrivalDate; }
            // Only the date part of the given value is kept; the time always comes from
            // ArrivalTime. Example: setting day D at 15:40 while ArrivalTime is 09:00 stores day D
            // at 09:00. The label is then replaced by the formatted date, with font size 26.
            set
            {
                SetField(ref _arrivalDate, value.Date.Add(ArrivalTime), "ArrivalDate");
                ArrivalDateStr = ArrivalDate.ToString("MMM dd");
                ArrivalDateFontSize = 26;
            }
        }

        private string _arrivalDateStr;
        public string ArrivalDateStr
        {
            get { return _arrivalDateStr; }
            set { SetField(ref _arrivalDateStr, value, "ArrivalDateStr"); }
        }

        private TimeSpan _arrivalTime;
        public TimeSpan ArrivalTime
        {
            get { return _arrivalTime; }
            set
            {
                SetField(ref _arrivalTime, value, "ArrivalTime");
                // Reassigning the date through its setter re-adds the new ArrivalTime, so the
                // combined value follows the time picker. The time string is formatted after this
                // step, so it shows the new time.
                ArrivalDate = new DateTime(ArrivalDate.Year, ArrivalDate.Month, ArrivalDate.Day);
                ArrivalTimeStr = ArrivalDate.ToString("HH:mm");
                ArrivalTimeFontSize = 35;
            }
        }

        private string _arrivalTimeStr;
        public string ArrivalTimeStr
        {
            get { return _arrivalTimeStr; }
            set { SetField(ref _arrivalTimeStr, value, "ArrivalTimeStr"); }
        }

        private DateTime _departureDate;
        public DateTime DepartureDate
        {
            get { return _departureDate; }
            set
            {
                // Same rule as ArrivalDate: only the date part is kept, and the time part comes
                // from DepartureTime.
                SetField(ref _departureDate, value.Date.Add(DepartureTime), "DepartureDate");
                DepartureDateStr = DepartureDate.ToString("MMM dd");
                DepartureDateFontSize = 26;
            }
        }

        private string _departureDateStr;
        public string DepartureDateStr
        {
            get { return _departureDateStr; }
            set { SetField(ref _departureDateStr, value, "DepartureDateStr"); }
        }

        private TimeSpan _departureTime;
        public TimeSpan DepartureTime
        {
            get { return _departureTime; }
            set
            {
                SetField(ref _departureTime, value, "DepartureTime");
                // Rebuilds DepartureDate from its date part so that its setter adds the new
                // DepartureTime before the string below is formatted.
                DepartureDate = new DateTime(DepartureDate.Year, DepartureDate.Month, DepartureDate.Day);
                DepartureTimeStr = DepartureDate.ToString("HH:mm");
                DepartureTimeFontSize = 35;
            }
        }

        private string _departureTimeStr;
        public string DepartureTimeStr
        {
            get { return _departureTimeStr; }
            set { SetField(ref _departureTimeStr, value, "DepartureTimeStr"); }
        }

        private double _arrivalDateFontSize;
        
        public double ArrivalDateFontSize
        {
            get { return _arrivalDateFontSize; }
            set { SetField(ref _arrivalDateFontSize, value, "ArrivalDateFontSize"); }
        }

        private double _arrivalTimeFontSize;
        public double ArrivalTimeFontSize
        {
            get { return _arrivalTimeFontSize; }
            set { SetField(ref _arrivalTimeFontSize, value, "ArrivalTimeFontSize"); }
        }

        private double _departureDateFontSize;
        public double DepartureDateFontSize
        {
            get { return _departureDateFontSize; }
            set { SetField(ref _departureDateFontSize, value, "DepartureDateFontSize"); }
        }

        private double _departureTimeFontSize;
        public double DepartureTimeFontSize
        {
            get { return _departureTimeFontSize; }
            set { SetField(ref _departureTimeFontSize, value, "DepartureTimeFontSize"); }
        }

        /// <summary>
        /// Read by BackCommand to choose between returning to the input card and leaving the page.
        /// </summary>
        private bool _isSecondCard;
        public bool IsSecondCard
        {
            get { return _isSecondCard; }
            set { SetField(ref _isSecondCard, value, "IsSecondCard"); }
        }

        private string _backButtonText;
        public string BackButtonText
        {
            get { return _backButtonText; }
            set { SetField(ref _backButtonText, value, "BackButtonText"); }
        }

        /// <summary>
        /// Holds the simulated amount followed by " €" when the service returned a price.
        /// </summary>
        private string _calculatedPrice;
        public string CalculatedPrice
        {
            get { return _calculatedPrice; }
            set { SetField(ref _calculatedPrice, value, "CalculatedPrice"); }
        }

        private string _calculatedPriceWithPCard;
        public string CalculatedPriceWithPCard
        {
            get { return _calculatedPriceWithPCard; }
            set { SetField(ref _calculatedPriceWithPCard, value, "CalculatedPriceWithPCard"); }
        }

        private string _selectedParkingText;
        public string SelectedParkingText
        {
            get { return _selectedParkingText; }
            set { SetField(ref _selectedParkingText, value, "SelectedParkingText"); }
        }

        private Color _selectedParkingTextColor;
        public Color SelectedParkingTextColor
        {
            get { return _selectedParkingTextColor; }
            set { SetField(ref _selectedParkingTextColor, value, "SelectedParkingTextColor"); }
        }

        /// <summary>
        /// Starts at the full screen height, which LoadData reads from the screen-size service.
        /// </summary>
        private double _yTranslation;
        public double YTranslation
        {
            get { return _yTranslation; }
            set { SetField(ref _yTranslation, value, "YTranslation"); }
        }

        /// <summary>
        /// The full filtered and sorted list. Searches match against it, and an empty query shows
        /// it whole again.
        /// </summary>
        private ObservableCollection<Parking> _parkingList;
        public ObservableCollection<Parking> ParkingList
        {
            get { return _parkingList; }
            set { SetField(ref _parkingList, value, "ParkingList"); }
        }

        private Parking _selectedParking;
        public Parking SelectedParking
        {
            get { return _selectedParking; }
            set { SetField(ref _selectedParking, value, "SelectedParking"); }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetField(ref _isBusy, value, "IsBusy"); }
        }

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set { SetField(ref _searchText, value, "SearchText"); }
        }

        private ObservableCollection<SearchResult> _searchResultList;
        public ObservableCollection<SearchResult> SearchResultList
        {
            get { return _searchResultList; }
            set { SetField(ref _searchResultList, value, "SearchResultList"); }
        }

        private DateTime _minimumArrivalDate;
        public DateTime MinimumArrivalDate
        {
            get { return _minimumArrivalDate; }
            set { SetField(ref _minimumArrivalDate, value, "MinimumArrivalDate"); }
        }

        private bool _hasNoResult;
        public bool HasNoResult
        {
            get { return _hasNoResult; }
            set { SetField(ref _hasNoResult, value, "HasNoResult"); }
        }

        private string _searchBarPlaceholder;
        public string SearchBarPlaceholder
        {
            get { return _searchBarPlaceholder; }
            set { SetField(ref _searchBarPlaceholder, value, "SearchBarPlaceholder"); }
        }

        private string _priceNoAvailable;
        public string PriceNoAvailable
        {
            get { return _priceNoAvailable; }
            set { SetField(ref _priceNoAvailable, value, "PriceNoAvailable"); }
        }

        /// <summary>
        /// False when the service answered -1; in that case PriceNoAvailable holds the text to show
        /// instead of an amount.
        /// </summary>
        private bool _showPrice;
        public bool ShowPrice
        {
            get { return _showPrice; }
            set { SetField(ref _showPrice, value, "ShowPrice"); }
        }
        #endregion

        #region Events

        /// <summary>
        /// The view subscribes to these events. The view model raises them with null event args and
        /// does nothing when no handler is attached.
        /// </summary>
        public event EventHandler ArrivalDatePickerFocus;
        public event EventHandler DepartureDatePickerFocus;
        public event EventHandler PriceSimulatorExecuted;
        public event EventHandler PriceSimulatorBackExecuted;

        public event EventHandler OpenSearchEvent;
        public event EventHandler CloseSearchEvent;

        #endregion

        #region Commands

        /// <summary>
        /// Each command property builds a new Command on every read.
        /// </summary>
        public ICommand BackCommand => new Command(BackCommandExecute);

        public ICommand SelectArrivalCommand => new Command(SelectArrivalCommandExecute);

        public ICommand SelectDepartureCommand => new Command(SelectDepartureCommandExecute);

        public ICommand SimulateCommand => new Command(SimulateCommandExecute);

        public ICommand BackToMapCommand => new Command(BackToMapCommandExecute);

        public ICommand OpenSearchPage => new Command(OpenSearchPageExecute);

        public ICommand ItemSelectedCommand => new Command<Parking>(ItemSelectedCommandExecute);
        public ICommand TextSearchCommand => new Command(TextSearchCommandExecute);

        public ICommand SearchFocusCommand => new Command(SearchFocusCommandExecute);

        public ICommand CancelSearchCommand => new Command(CancelSearchCommandExecute);

        #endregion

        #region Constructors

        public MainPageViewModel(IUnityContainer container, IShellViewModel shellViewModel) : base(container, shellViewModel)
        {
        }

        #endregion

        #region Navigation
        public void NavigatedFrom()
        {
        }

        /// <summary>
        /// A parking passed under ParkingsSelected is applied the same way as a pick from the
        /// search list. The key is then removed, so a later NavigatedTo with the same parameters
        /// object does not apply it again.
        /// </summary>
        public void NavigatedTo(NavigationParameters navigationParameters)
        {
            if (navigationParameters.Parameters.ContainsKey("ParkingsSelected"))
            {
                SelectedParking = navigationParameters.Parameters["ParkingsSelected"] as Parking;
                // Needs the parameter value to be a Parking. Any other value makes the cast yield
                // null, and reading nameField then throws.
                SelectedParkingText = SelectedParking.nameField;
                SelectedParkingTextColor = Color.FromHex("#003975");
                navigationParameters.Parameters.Remove("ParkingsSelected");
            }

            if(navigationParameters.Parameters.ContainsKey("FromDetailParkingView"))
            {
                _fromDetailParkingView = true;
            }
        }
        #endregion

        #region Command execution

        private void CancelSearchCommandExecute()
        {
            RaiseCloseSearch();
        }

        private void SearchFocusCommandExecute()
        {
            SearchBarPlaceholder = string.Empty;
        }

        /// <summary>
        /// On the result card, the view is told to return to the input card. Otherwise the page is
        /// left.
        /// </summary>
        private void BackCommandExecute()
        {
            if (IsSecondCard)
            {
                if (PriceSimulatorBackExecuted != null)
                {
                    PriceSimulatorBackExecuted(this, null);
                }
            }
            else
            {
                if (_fromDetailParkingView)
                {           
                    // Takes the last entry of the navigation stack, which is the page currently
                    // shown, and removes it from both the Xamarin navigation stack and the shell's
                    // page list so the two stay aligned.
                    var currentPage = ShellViewModel.PagesManager.NavigationPage.Navigation.NavigationStack[ShellViewModel.PagesManager.NavigationPage.Navigation.NavigationStack.Count() - 1];
                    ShellViewModel.PagesManager.NavigationPage.Navigation.RemovePage(currentPage);
                    ShellViewModel.PagesManager.Pages.Remove(currentPage);
                }

                ShellViewModel.NavigateToPrevious(false, null, true);
            }
        }

        private void SelectArrivalCommandExecute()
        {
            if (ArrivalDatePickerFocus != null)
            {
                ArrivalDatePickerFocus(this, null);
            }
        }

        private void SelectDepartureCommandExecute()
        {
            if (DepartureDatePickerFocus != null)
            {
                DepartureDatePickerFocus(this, null);
            }
        }

        /// <summary>
        /// Called from the search list: stores the pick, shows its name in the selected-state color
        /// and closes the search.
        /// </summary>
        private void ItemSelectedCommandExecute(Parking parking)
        {
            SelectedParking = parking;
            SelectedParkingText = parking.nameField;
            SelectedParkingTextColor = Color.FromHex("#003975");
            RaiseCloseSearch();
        }


        /// <summary>
        /// Checks run in order: a parking must be chosen, then arrival must be strictly before
        /// departure, so equal times are rejected as well. Only after both pass is the request
        /// built and sent.
        /// </summary>
        private async void SimulateCommandExecute()
        {
            if (SelectedParking == null)
            {
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoParkingSelected"), "Ok");
            }
            else if (ArrivalDate.CompareTo(DepartureDate) >= 0)
            {
                    await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("IncorrectDate"), "Ok");
            }
            else
            {
                var language = TranslatorManager.GetLanguageString();

                var result = new CalculateResult();

                if (SelectedParking != null)
                {
                    result.CarParkCode = SelectedParking.Code;
                    result.DateIn = ArrivalDate;
                    result.DateOut = DepartureDate;
                    result.ProfileName = "IPK";
                    result.LanguageCode = language;
                }

                // The request runs inside CallAuthorizedService. IsBusy is set at the start of the
                // delegate, cleared at its end, and cleared again once the awaited call returns.
                await CallAuthorizedService(async delegate
                {
                    IsBusy = true;
                    decimal priceSimulated = await PriceSimulatorOperations.GetPriceSimulator(result);

                    // The service returns -1 when no price is available; in that case a translated
                    // message replaces the amount.
                    if (priceSimulated == -1)
                    {
                        ShowPrice = false;
                        PriceNoAvailable = await TranslatorManager.GetTranslation("PriceNoAvailable");
                    }
                    else
                    {
                        ShowPrice = true;
                        CalculatedPrice = priceSimulated + " €";
                    }

                    // The event fires in both branches, so the view is notified whether or not a
                    // price was found.
                    if (PriceSimulatorExecuted != null)
                    {
                        PriceSimulatorExecuted(this, null);
                    }

                    IsBusy = false;
                }, true, true, null, null, null);
                IsBusy = false;
                
            }
        }

        /// <summary>
        /// Raises the open event, waits 500 ms, then starts filling the list. LoadParkingList is
        /// async void, so this method does not wait for it to finish.
        /// </summary>
        private async void OpenSearchPageExecute()
        {
            if (OpenSearchEvent != null)
            {
                OpenSearchEvent(this, null);
            }
            await System.Threading.Tasks.Task.Delay(500);
            LoadParkingList();
        }

        private void BackToMapCommandExecute()
        {
            ShellViewModel.NavigateToPrevious(false, null, true);
        }

        /// <summary>
        /// Requires LoadData to have run so that _parkingManager is set. Uses data the manager
        /// already holds and calls GetData only when it holds none.
        /// </summary>
        private async void LoadParkingList()
        {
            IList<Parking> parkingFromDataManager = _parkingManager.Data;
            if (parkingFromDataManager == null)
            {
                parkingFromDataManager = await _parkingManager.GetData(false, false, null, true);
            }

            if (parkingFromDataManager != null)
            {
                // The UserPosition application property must hold a Position; unboxing null or a
                // value of another type throws.
                var userPosition = (Position)ShellViewModel.GetApplicationProperty("UserPosition");

                // Runs before filtering and sorting, on a new list holding the same items. The
                // last argument is true only for the Miritor application identifier.
                ParkingPropertiesHelper.AddParkingProperties(parkingFromDataManager.ToList(), userPosition, ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor);

                // Keeps only parkings with country code "BE" and orders them nearest first by
                // DistanceParkingAsDouble. ToList evaluates the result once, so both collections
                // below get the same items.
                IEnumerable<Parking> parkingWithPCardList = parkingFromDataManager.Where(x => x.countryField.codeField == "BE");
                parkingWithPCardList = parkingWithPCardList.OrderBy(p => p.DistanceParkingAsDouble).ToList();
                ParkingList = new ObservableCollection<Parking>(parkingWithPCardList);
                // The same items also seed the search results, so an opened search lists
                // everything before any typing.
                SearchResultList = new ObservableCollection<SearchResult>(parkingWithPCardList);
            }
        }

        /// <summary>
        /// A one-character query changes nothing, and two or more characters start a search. An
        /// empty query restores the placeholder and the full list. When ParkingList is null, only
        /// HasNoResult is cleared.
        /// </summary>
        private async void TextSearchCommandExecute()
        {
            HasNoResult = false;
            if (ParkingList == null)
                return;
            var queryText = SearchText;
            if (!string.IsNullOrEmpty(queryText))
            {
                if (queryText.Length >= 2)
                {
                    Search(queryText);
                }
            }
            else
            {
                SearchBarPlaceholder = await TranslatorManager.GetTranslation("searchParking");
                SearchResultList = new ObservableCollection<SearchResult>(ParkingList);
            }
        }

        /// <summary>
        /// Matching is a case-insensitive substring test against the parking name or its city name,
        /// using the trimmed query. Example: "  BRU " becomes "bru" and matches a city named
        /// Brussels. The loop runs on a worker thread, and the results are applied back on the main
        /// thread.
        /// </summary>
        public async void Search(string text)
        {
            var listTemp = new List<Parking>();

            await System.Threading.Tasks.Task.Run(() =>
            {
                foreach (var p in ParkingList)
                {
                    // Parkings with neither a name nor a city name are skipped.
                    if (!string.IsNullOrEmpty(p.nameField) || (p.cityField != null && !string.IsNullOrEmpty(p.cityField.nameField)))
                    {
                        string name = (p.nameField ?? string.Empty).ToLower();
                        var city = string.Empty;
                        if (p.cityField != null && p.cityField.nameField != null)
                        {
                            city = p.cityField.nameField.ToLower();
                        }
                        string query = text.ToLower().Trim();
                        if (name.Contains(query) || (!string.IsNullOrEmpty(city) && city.Contains(query)))
                        {
                            // The Contains checks keep a parking that appears twice in ParkingList
                            // from being listed twice.
                            if (!listTemp.Contains(p))
                            {
                                listTemp.Add(p);
                            }
                        }
                        else
                        {
                            if (listTemp.Contains(p))
                            {
                                listTemp.Remove(p);
                            }
                        }
                    }
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Discards stale results. If the user has typed more since this search began,
                    // SearchText no longer equals text, so only the newest search updates the
                    // list.
                    if (text != SearchText)
                        return;
                    SearchResultList = new ObservableCollection<SearchResult>(listTemp);

                    // True only when nothing matched; it drives the empty-result state.
                    if (SearchResultList == null || SearchResultList.Count == 0)
                        HasNoResult = true;
                    else
                        HasNoResult = false;
                });
            });
        }

       /// <summary>
       /// Tells the view to close the search and restores the translated placeholder that
       /// SearchFocusCommand clears.
       /// </summary>
       private async void RaiseCloseSearch()
       {
            if (CloseSearchEvent != null)
            {
                CloseSearchEvent(this, null);
            }
            SearchBarPlaceholder = await TranslatorManager.GetTranslation("searchParking");
        }

        #endregion

        #region Overriden methods

        /// <summary>
        /// Order matters here. ArrivalDate and DepartureDate are set first, while the times are
        /// still zero on first load, which stores midnight of each day; setting the times
        /// afterwards adds them. Example: at 23:30 the departure is 00:30 the next day, so
        /// DepartureDate first becomes next-day midnight and DepartureTime then makes it 00:30 on
        /// that day.
        /// </summary>
        public override async void LoadData(NavigationParameters navigationParameters)
        {
            _parkingManager = Container.Resolve<DataManager<IList<Parking>>>();

            Title = "MyModule Main Page";

            SelectedParkingText = await TranslatorManager.GetTranslation("selectParking");
            var departure = DateTime.Now.AddHours(1);
            ArrivalDate = DateTime.Now;
            DepartureDate = departure;

            ArrivalTime = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            DepartureTime = new TimeSpan(departure.Hour, departure.Minute, departure.Second);

            // These lines overwrite the formatted labels and font sizes the setters above just
            // produced. The page therefore shows prompt text and these font sizes until the user
            // picks values.
            ArrivalDateStr = (await TranslatorManager.GetTranslation("select")).ToUpper();
            ArrivalTimeStr = (await TranslatorManager.GetTranslation("arrival")).ToUpper();
            DepartureDateStr = (await TranslatorManager.GetTranslation("select")).ToUpper();
            DepartureTimeStr = (await TranslatorManager.GetTranslation("departure")).ToUpper();
            SearchBarPlaceholder = await TranslatorManager.GetTranslation("searchParking");

            ArrivalDateFontSize = 25;
            ArrivalTimeFontSize = 22;
            DepartureDateFontSize = 25;
            DepartureTimeFontSize = 16;

            MinimumArrivalDate = DateTime.Now;

            // Placeholder color, used until a parking is selected. Selecting one switches the text
            // to the selected-state color.
            SelectedParkingTextColor = Color.FromHex("#cacaca");

            BackButtonText = (await TranslatorManager.GetTranslation("map")).ToUpper();

            Size size = Xamarin.Forms.DependencyService.Get<IScreenSizeService>(DependencyFetchTarget.GlobalInstance).GetScreenSize();
            YTranslation = size.Height;
        }

        /// <summary>
        /// Action to be taken if network is unavailable
        /// </summary>
        public override async void ActionNoConnexionException()
        {
            // Shows a translated warning when no connection is available. Service errors and
            // unhandled exceptions are ignored by the handlers below.
            await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoInternetConnectionMessage"), "Ok");
        }

        /// <summary>
        /// Action to be taken if service unavailable
        /// </summary>
        public override void ActionServiceException(ServiceException ex)
        {
        }

        public override void ActionUnHandledException(Exception ex)
        {
        }

        #endregion
    }
}
