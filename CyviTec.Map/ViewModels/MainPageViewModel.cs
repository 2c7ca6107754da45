/*
 * View model of the map home page. It loads the car parks (with their distance from the user) and the
 * news from the app's data managers, and tells the page through events when to put the pins on the
 * map (once the map exists), show the news, centre the map, close the search or the car-park resume,
 * show the pop-ups, filter the pins and show the route from the car park closest to a chosen place.
 * It searches car parks and places, keeps the facility and payment filters chosen on the filter page,
 * the favourites of a signed-in user, the saved car location and the P-card number of a deep link,
 * and opens the navigation apps, the booking page and the price simulator.
 */
using CyviTec.Common.Enums;
using CyviTec.Common.Helpers;
using CyviTec.Common.Interfaces;
using CyviTec.Common.Utils;
using CyviTec.Common.XForms.Enumeration;
using CyviTec.Common.XForms.Helpers;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.Common.XForms.Views;
using CyviTec.DataTransferObjects.Classes;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Map.Models;
using CyviTec.Operations.Account;
using CyviTec.Operations.IxrevoApi;
using CyviTec.Operations.MapGoogleApi;
using Microsoft.Practices.Unity;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Map.ViewModels
{
    public class MainPageViewModel : BaseViewModel, IPopupViewModel
    {
        #region Private Members

        private DataManager<IList<Parking>> _parkingManager;
        private DataManager<IList<News>> _newsManager;
        private List<Parking> _parkings;
        private List<string> _selectedFacilities;
        private List<string> _selectedPaymentMethods;
        private bool _centerOnUserPosition;
        private bool _pinsAdded;
        private bool _isMapNotReady = true;
        private Parking _parkingSelected;
        private Parking _parkingShowingRoute;
        private bool _isShowingRoutes;
        private bool _showPriceSimulator;
        private string _burgerMenuIcon = "burger.png";
        private double _yTranslationNewsPopup;
        private string _pcardFilterImage = "filter_pcard.png";
        private string _dbFilterImage = "filter_db.png";
        private string _searchText;
        private string _searchBarPlaceholder;
        private ObservableCollection<SearchResult> _searchResultList;
        private bool _hasNoResult;
        private View _filterPopup;

        #endregion

        #region Public Events

        public event EventHandler NewsReadyEvent;
        public event EventHandler ChangeParkingSaveLocationImage;
        public event EventHandler HidePopupNews;
        public event EventHandler HideRoutesEvent;
        public event EventHandler AddPinsEvent;
        /// <summary>
        /// The sender is a boxed bool: whether the map shows the user.
        /// </summary>
        public event EventHandler IsShowingUser;
        /// <summary>
        /// The sender is the chosen search result, a Parking or a PointOfInterest.
        /// </summary>
        public event EventHandler ShowPoiRouteOnMapEvent;
        public event EventHandler CenterMapEvent;
        public event EventHandler CloseParkingResumeEvent;
        public event EventHandler CloseSearchEvent;
        public event EventHandler ShowGpsChooseAppEvent;
        public event EventHandler HideGpsChooseAppEvent;
        public event EventHandler FilterPinsEvent;
        public event EventHandler ShowQrEvent;
        public event EventHandler HideQrEvent;

        #endregion

        #region Public Properties

        public MainPageModel Model { get; } = new MainPageModel();

        private Position _userPosition;
        /// <summary>
        /// The device's position (the first car park's until the GPS gives one): the car parks' distances
        /// and the order of ParkingList follow it.
        /// </summary>
        public Position UserPosition
        {
            get { return _userPosition; }
            set
            {
                _userPosition = value;
                if (_parkings != null && ParkingList != null)
                {
                    ParkingPropertiesHelper.AddParkingProperties(_parkings, value, ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor);
                    ParkingList = new ObservableCollection<Parking>(ParkingList.OrderBy(p => p.DistanceParkingAsDouble));
                }
            }
        }

        /// <summary>
        /// The car parks on the map: those that pass the filters of the filter page, nearest first.
        /// </summary>
        public ObservableCollection<Parking> ParkingList { get; set; }

        public ObservableCollection<News> NewsList { get; set; }

        /// <summary>
        /// The car park the resume shows.
        /// </summary>
        public Parking ParkingSelected
        {
            get { return _parkingSelected; }
            set { SetField(ref _parkingSelected, value); }
        }

        public Parking ParkingShowingRoute
        {
            get { return _parkingShowingRoute; }
            set { SetField(ref _parkingShowingRoute, value); }
        }

        public bool IsShowingRoutes
        {
            get { return _isShowingRoutes; }
            set { SetField(ref _isShowingRoutes, value); }
        }

        public Parking ParkingSaveLocation { get; set; }

        public CarLocation SavedCarLocation { get; set; }

        public bool PcardFilterActivate { get; set; }

        public bool DbFilterActivate { get; set; }

        public bool ShowPriceSimulator
        {
            get { return _showPriceSimulator; }
            set { SetField(ref _showPriceSimulator, value); }
        }

        /// <summary>
        /// True until the page has put the map on the screen; then the pins and the news are shown.
        /// </summary>
        public bool IsMapNotReady
        {
            get { return _isMapNotReady; }
            set
            {
                SetField(ref _isMapNotReady, value);
                if (!value)
                {
                    RaiseAddPins();
                    RaiseNewsReady();
                }
            }
        }

        public string BurgerMenuIcon
        {
            get { return _burgerMenuIcon; }
            set { SetField(ref _burgerMenuIcon, value); }
        }

        /// <summary>
        /// Where the news pop-up waits below the screen.
        /// </summary>
        public double YTranslationNewsPopup
        {
            get { return _yTranslationNewsPopup; }
            set { SetField(ref _yTranslationNewsPopup, value); }
        }

        public string PcardFilterImage
        {
            get { return _pcardFilterImage; }
            set { SetField(ref _pcardFilterImage, value); }
        }

        public string DbFilterImage
        {
            get { return _dbFilterImage; }
            set { SetField(ref _dbFilterImage, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { SetField(ref _searchText, value); }
        }

        public string SearchBarPlaceholder
        {
            get { return _searchBarPlaceholder; }
            set { SetField(ref _searchBarPlaceholder, value); }
        }

        public ObservableCollection<SearchResult> SearchResultList
        {
            get { return _searchResultList; }
            set { SetField(ref _searchResultList, value); }
        }

        public bool HasNoResult
        {
            get { return _hasNoResult; }
            set { SetField(ref _hasNoResult, value); }
        }

        /// <summary>
        /// The filter pop-up shown over the map, if any.
        /// </summary>
        public View FilterPopup
        {
            get { return _filterPopup; }
            set { SetField(ref _filterPopup, value); }
        }

        #endregion

        #region Commands

        public ICommand OpenMenuCommand => new Command(OpenMenuCommandExecute);
        public ICommand CenterMapCommand => new Command(CenterMapCommandExecute);
        public ICommand PcardFilterCommand => new Command(PcardFilterCommandExecute);
        public ICommand FilterDbCommand => new Command(FilterDbCommandExecute);
        public ICommand GoToFilterPageCommand => new Command(GoToFilterPageCommandExecute);
        public ICommand TextSearchCommand => new Command(TextSearchCommandExecute);
        public ICommand CancelSearchCommand => new Command(() =>
        {
            HasNoResult = false;
            CloseSearchEvent?.Invoke(this, EventArgs.Empty);
        });
        public ICommand ItemSelectedCommand => new Command<SearchResult>(ItemSelectedCommandExecute);
        public ICommand CloseParkingResumeCommand => new Command(() => CloseParkingResumeEvent?.Invoke(this, EventArgs.Empty));
        public ICommand FavoriteCommand => new Command(FavoriteCommandExecute);
        public ICommand OpenGpsChooseAppPopupCommand => new Command(() => ShowGpsChooseAppEvent?.Invoke(this, EventArgs.Empty));
        public ICommand CloseGpsChooseAppPopupCommand => new Command(() => HideGpsChooseAppEvent?.Invoke(this, EventArgs.Empty));
        public ICommand OpenGpsAppCommand => new Command<OperatingSystemMapsScheme>(OpenGpsAppCommandExecute);
        public ICommand PriceSimulatorCommand => new Command(PriceSimulatorCommandExecute);
        public ICommand BookingCommand => new Command(() => Device.OpenUri(new Uri(ParkingSelected.ParkingsBookable.Values.First())));
        public ICommand HideRoutesCommand => new Command(() => HideRoutesEvent?.Invoke(this, EventArgs.Empty));
        public ICommand CloseNewsCommand => new Command(() => HidePopupNews?.Invoke(this, EventArgs.Empty));
        public ICommand OpenNewsUrlCommand => new Command<string>(url =>
        {
            if (url != null)
            {
                Device.OpenUri(new Uri(url));
            }
        });
        public ICommand ShowQrCommand => new Command(() => ShowQrEvent?.Invoke(this, EventArgs.Empty));
        public ICommand HideQrCommand => new Command(() => HideQrEvent?.Invoke(this, EventArgs.Empty));

        #endregion

        #region Constructor

        public MainPageViewModel(IUnityContainer container, IShellViewModel shellViewModel)
            : base(container, shellViewModel)
        {
        }

        #endregion

        #region Load And Navigation

        public override async void LoadData(NavigationParameters navigationParameters)
        {
            object position = ShellViewModel.GetApplicationProperty("UserPosition");
            if (position != null)
            {
                UserPosition = (Position)position;
            }
            YTranslationNewsPopup = DependencyService.Get<IScreenSizeService>().GetScreenSize().Height;

            _parkingManager = Container.Resolve<DataManager<IList<Parking>>>();
            _parkingManager.DataUpdated += (sender, e) => Device.BeginInvokeOnMainThread(() => SetParkings(sender as IList<Parking>));
            _newsManager = Container.Resolve<DataManager<IList<News>>>();
            // The page centres the map on UserPosition when it first appears.
            StartOnFirstParking(_parkingManager.Data);
            ShellViewModel.SetApplicationProperty("UserPosition", UserPosition);

            SearchBarPlaceholder = await TranslatorManager.GetTranslation("searchParking");

            SavedCarLocation = ShellViewModel.GetApplicationProperty("CarLocation") as CarLocation ?? await ShellViewModel.LoadPersistentPropertyAsync<CarLocation>("CarLocation", null);
            ShellViewModel.SetApplicationProperty("CarLocation", SavedCarLocation);
            ParkingSaveLocation = SavedCarLocation?.SelectedParking;

            string pcardNumber = ShellViewModel.GetApplicationProperty("NumPCardKey") as string ?? await ShellViewModel.LoadPersistentPropertyAsync<string>("NumPCardKey", null);
            if (!string.IsNullOrEmpty(pcardNumber))
            {
                Model.PcardNumber = pcardNumber;
                Model.IsQrBtnVisible = true;
            }

            SetParkings(await _parkingManager.GetData(false));
            SetNews(await _newsManager.GetData(false));
        }

        /// <summary>
        /// Takes what the pages opened from the map send back, once: the filters of the filter page, the
        /// saved car location (a new one, or the car found) and a P-card number.
        /// </summary>
        public override void NavigatedTo(NavigationParameters navigationParameters)
        {
            // The page subscribes to most events when it appears, which may come after this call.
            Device.BeginInvokeOnMainThread(() =>
            {
                Dictionary<string, object> parameters = navigationParameters.Parameters;
                if (parameters.ContainsKey("SelectedFacilities"))
                {
                    // Facilities (by image, as the filter page tells them apart), or facility codes for VALVABEX.
                    _selectedFacilities = (parameters["SelectedFacilities"] as List<Facility>)?.Select(f => f.ImageName).ToList()
                        ?? parameters["SelectedFacilities"] as List<string>;
                    _selectedPaymentMethods = parameters.ContainsKey("SelectedPaymentMethods") ? parameters["SelectedPaymentMethods"] as List<string> : null;
                    parameters.Remove("SelectedFacilities");
                    parameters.Remove("SelectedPaymentMethods");
                    if (_parkings != null)
                    {
                        ShowParkings();
                    }
                }
                if (parameters.ContainsKey("ParkingsSelected"))
                {
                    parameters.Remove("ParkingsSelected");
                    ShowSavedCarLocation(ShellViewModel.GetApplicationProperty("CarLocation") as CarLocation);
                }
                if (parameters.ContainsKey("FindMyCarLocation"))
                {
                    parameters.Remove("FindMyCarLocation");
                    ShowSavedCarLocation(null);
                }
                if (parameters.ContainsKey("NumPCardKey"))
                {
                    ShowPcardQr(parameters["NumPCardKey"] as string);
                    parameters.Remove("NumPCardKey");
                }
                if (parameters.ContainsKey("MustReloadData"))
                {
                    parameters.Remove("MustReloadData");
                    parameters.Remove("BackFromSettings");
                    ReloadData();
                }
            });
        }

        /// <summary>
        /// Back from a change of language or country in the settings: the texts, car parks and news
        /// are loaded again for it.
        /// </summary>
        private async void ReloadData()
        {
            SearchBarPlaceholder = await TranslatorManager.GetTranslation("searchParking");
            SetParkings(await _parkingManager.GetData(true));
            SetNews(await _newsManager.GetData(true));
        }

        #endregion

        #region Car Parks And News

        private void SetParkings(IList<Parking> parkings)
        {
            if (parkings == null)
            {
                return;
            }
            _parkings = parkings.ToList();
            ShellViewModel.SetApplicationProperty("ParkingsListAppPropertiesKey", _parkings);
            StartOnFirstParking(_parkings);
            ShowParkings();
        }

        /// <summary>
        /// With no position of the user yet, the map starts on the first car park.
        /// </summary>
        private void StartOnFirstParking(IList<Parking> parkings)
        {
            Parking first = parkings?.FirstOrDefault(p => Math.Abs(p.latFieldAsDouble) > 0);
            if (UserPosition == default(Position) && first != null)
            {
                UserPosition = new Position(first.latFieldAsDouble, first.lonFieldAsDouble);
                ShellViewModel.SetApplicationProperty("UserPosition", UserPosition);
                _centerOnUserPosition = true;
            }
        }

        /// <summary>
        /// Puts on the map the car parks that have every facility and one of the payment methods chosen
        /// on the filter page.
        /// </summary>
        private void ShowParkings()
        {
            List<Parking> parkings = _parkings
                .Where(p => _selectedFacilities == null || _selectedFacilities.All(f => p.Facilities != null && p.Facilities.Any(pf => pf.ImageName == f || pf.Code == f)))
                .Where(p => _selectedPaymentMethods == null || _selectedPaymentMethods.Count == 0 || p.PaymentMethods?.Methods != null && p.PaymentMethods.Methods.Any(m => _selectedPaymentMethods.Contains(m.Code)))
                .ToList();
            ParkingPropertiesHelper.AddParkingProperties(parkings, UserPosition, ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor);
            ParkingList = new ObservableCollection<Parking>(parkings.OrderBy(p => p.DistanceParkingAsDouble));
            Model.SetPromptPins(LoadPinsState.AddingNew);
            RaiseAddPins();
        }

        private void RaiseAddPins()
        {
            if (IsMapNotReady || ParkingList == null)
            {
                return;
            }
            if (_centerOnUserPosition)
            {
                _centerOnUserPosition = false;
                CenterMapEvent?.Invoke(this, EventArgs.Empty);
            }
            AddPinsEvent?.Invoke(this, EventArgs.Empty);
            _pinsAdded = true;
            if (PcardFilterActivate || DbFilterActivate)
            {
                FilterPinsEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recomputes the distances from the user's position and lists the car parks nearest first.
        /// </summary>
        public void OrderParkingByDistance()
        {
            if (ParkingList == null)
            {
                return;
            }
            List<Parking> parkings = ParkingList.ToList();
            ParkingPropertiesHelper.AddParkingProperties(parkings, UserPosition, ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor);
            ParkingList = new ObservableCollection<Parking>(parkings.OrderBy(p => p.DistanceParkingAsDouble));
            SearchResultList = new ObservableCollection<SearchResult>(ParkingList);
        }

        /// <summary>
        /// A copy of the car park of the map closest to the position, which the page may change.
        /// </summary>
        public Parking FindClosestParkingPositionFromPosition(Position position)
        {
            Parking closest = ParkingList.Where(p => Math.Abs(p.latFieldAsDouble) > 0)
                .OrderBy(p => DistanceHelper.CalculateDistanceInKm(position.Latitude, position.Longitude, p.latFieldAsDouble, p.lonFieldAsDouble))
                .FirstOrDefault();
            return ObjectCopier.Clone(closest);
        }

        /// <summary>
        /// Asks Google the walking time from the car park to the place and shows it on the car park of
        /// the route.
        /// </summary>
        public async void GetTimeToGoFromGoogle(Position parking, Position poi)
        {
            Parking route = ParkingShowingRoute;
            await CallAuthorizedService(async () =>
            {
                GoogleMatrixDistance matrix = await MapGoogleApiOperations.GetMatrixDistance("origins=" + Coordinates(parking) + "&destinations=" + Coordinates(poi));
                GoogleElement element = matrix?.rows?.FirstOrDefault()?.elements?.FirstOrDefault();
                if (element?.duration != null)
                {
                    route.TimeToGo = element.duration.text;
                    route.ShowTimeToGo = true;
                }
            }, false);
        }

        private void SetNews(IList<News> news)
        {
            if (news == null)
            {
                return;
            }
            double width = DependencyService.Get<IScreenSizeService>().GetScreenSize().Width;
            foreach (News item in news)
            {
                item.Height = (width - 20) / (item.Ratio == 0 ? 1 : item.Ratio);
            }
            // The page builds its news strip once, on this collection: it follows the language and country.
            NewsList = NewsList ?? new ObservableCollection<News>();
            NewsList.Clear();
            foreach (News item in news)
            {
                NewsList.Add(item);
            }
            RaiseNewsReady();
        }

        private void RaiseNewsReady()
        {
            if (!IsMapNotReady && NewsList != null)
            {
                NewsReadyEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        private static string Coordinates(Position position)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", position.Latitude, position.Longitude);
        }

        #endregion

        #region Saved Car Location And P-card

        /// <summary>
        /// Shows the saved car location (null: none) with the green pin. The page turns the pin of
        /// ParkingSaveLocation on or off, so the pin of an earlier location is turned off first.
        /// </summary>
        private void ShowSavedCarLocation(CarLocation carLocation)
        {
            if (carLocation?.SelectedParking?.idField == ParkingSaveLocation?.idField)
            {
                return;
            }
            if (ParkingSaveLocation != null)
            {
                ChangeParkingSaveLocationImage?.Invoke(this, EventArgs.Empty);
            }
            SavedCarLocation = carLocation;
            ParkingSaveLocation = carLocation?.SelectedParking;
            if (ParkingSaveLocation != null)
            {
                ChangeParkingSaveLocationImage?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ShowPcardQr(string pcardNumber)
        {
            Model.PcardNumber = pcardNumber;
            Model.IsQrBtnVisible = true;
            ShowQrEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The app was opened by a link with a P-card number: it is kept and its QR code shown.
        /// </summary>
        public async void DeepLinkEventRaised(object sender, EventArgs e)
        {
            ((IQRViewModel)ShellViewModel).QrEventRaised = false;
            string pcardNumber = ContextHelper.DeepLinkData?.PCardNumber;
            if (string.IsNullOrEmpty(pcardNumber))
            {
                return;
            }
            if (PCardUtils.IsNumberValid(pcardNumber))
            {
                ShellViewModel.SetApplicationProperty("NumPCardKey", pcardNumber);
                await ShellViewModel.SavePersistentPropertyAsync("NumPCardKey", pcardNumber);
                ShowPcardQr(pcardNumber);
            }
            else
            {
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("PcardFormatError"), "Ok");
            }
        }

        #endregion

        #region Command Actions

        private void OpenMenuCommandExecute()
        {
            MasterDetailPage menu = ShellViewModel.PagesManager.MasterDetailPage;
            menu.IsPresented = !menu.IsPresented;
        }

        private async void CenterMapCommandExecute()
        {
            if (await Permissions.CheckStatusAsync<Permissions.LocationAlways>() == PermissionStatus.Granted)
            {
                IsShowingUser?.Invoke(true, EventArgs.Empty);
            }
            CenterMapEvent?.Invoke(this, EventArgs.Empty);
        }

        private void PcardFilterCommandExecute()
        {
            PcardFilterActivate = !PcardFilterActivate;
            PcardFilterImage = PcardFilterActivate ? "filter_pcard_on.png" : "filter_pcard.png";
            if (PcardFilterActivate)
            {
                FilterPopup = new FilterPCardPopup();
            }
            if (_pinsAdded)
            {
                FilterPinsEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        private void FilterDbCommandExecute()
        {
            DbFilterActivate = !DbFilterActivate;
            DbFilterImage = DbFilterActivate ? "filter_db_on.png" : "filter_db.png";
            if (DbFilterActivate)
            {
                FilterPopup = new FilterDbPopup();
            }
            if (_pinsAdded)
            {
                FilterPinsEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Closes the filter pop-up (its OK button).
        /// </summary>
        public void HidePopUp()
        {
            FilterPopup = null;
        }

        private void GoToFilterPageCommandExecute()
        {
            string page = ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor ? "CyviTec.Views.FilterPageMiritor, CyviTec" : "CyviTec.Views.FilterPage, CyviTec";
            ShellViewModel.NavigateToModulePage(page);
        }

        /// <summary>
        /// Lists the car parks whose name or city holds the text, then the places Google finds for it
        /// around the user.
        /// </summary>
        private async void TextSearchCommandExecute()
        {
            HasNoResult = false;
            if (ParkingList == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(SearchText))
            {
                SearchResultList = new ObservableCollection<SearchResult>(ParkingList);
                return;
            }
            if (SearchText.Length < 2)
            {
                return;
            }

            string text = SearchText.ToLower().Trim();
            var results = new List<SearchResult>(ParkingList.Where(p => (p.nameField ?? "").ToLower().Contains(text) || (p.cityField?.nameField ?? "").ToLower().Contains(text)));
            await CallAuthorizedService(async () =>
            {
                foreach (PointOfInterest place in await MapGoogleApiOperations.GetPointOfInterestAsync(SearchText, Coordinates(UserPosition)))
                {
                    place.Image = "pinpoi.png";
                    place.DistanceAsString = DistanceHelper.CalculateDistanceInKm(UserPosition.Latitude, UserPosition.Longitude, place.geometry.location.lat, place.geometry.location.lng) + " km";
                    results.Add(place);
                }
            });
            SearchResultList = new ObservableCollection<SearchResult>(results);
            HasNoResult = results.Count == 0;
        }

        private void ItemSelectedCommandExecute(SearchResult item)
        {
            if (item == null)
            {
                return;
            }
            CloseSearchEvent?.Invoke(this, EventArgs.Empty);
            // A new choice takes the place of the route shown.
            if (IsShowingRoutes)
            {
                HideRoutesEvent?.Invoke(this, EventArgs.Empty);
            }
            if (item is Parking parking)
            {
                ShowPriceSimulator = parking.countryField?.codeField == "BE";
            }
            ShowPoiRouteOnMapEvent?.Invoke(item, EventArgs.Empty);
        }

        /// <summary>
        /// Adds the car park of the resume to the signed-in user's favourites, or removes it; a user who
        /// is not signed in is offered the P-card pop-up (sign up or log in).
        /// </summary>
        private async void FavoriteCommandExecute()
        {
            Parking parking = ParkingSelected;
            await CallAuthorizedService(async () =>
            {
                if (await IxrevoApiOperations.TestTokenIsValid(ShellViewModel.GetUserToken()))
                {
                    var favorites = ShellViewModel.GetApplicationProperty("FavoriteParkingsList") as ObservableCollection<Parking> ?? new ObservableCollection<Parking>();
                    string accountNumber = ShellViewModel.GetApplicationProperty("AccountNumberKey") as string;
                    Parking favorite = favorites.FirstOrDefault(p => p.idField == parking.idField);
                    if (favorite != null)
                    {
                        await AccountOperations.RemoveFavoriteParking(accountNumber, int.Parse(parking.idField));
                        favorites.Remove(favorite);
                        parking.FavoriteIcon = "favorite.png";
                    }
                    else
                    {
                        await AccountOperations.AddFavoriteParking(accountNumber, int.Parse(parking.idField));
                        favorite = _parkings.First(p => p.idField == parking.idField);
                        favorite.FavoriteIcon = "favoriteadded.png";
                        favorites.Add(favorite);
                        parking.FavoriteIcon = "favoriteadded.png";
                    }
                    ShellViewModel.SetApplicationProperty("FavoriteParkingsList", favorites);
                    await ShellViewModel.SavePersistentPropertyAsync("FavoriteParkingsList", favorites);
                }
                else
                {
                    var navigationParameters = new NavigationParameters();
                    navigationParameters.Parameters.Add("LoginRedirectKey", "RedirectToFavoriteParkings");
                    ShellViewModel.NavigateToPage(typeof(PCardPopup), true, navigationParameters);
                }
            });
        }

        /// <summary>
        /// Opens the navigation app to the car park of the resume.
        /// </summary>
        private void OpenGpsAppCommandExecute(OperatingSystemMapsScheme application)
        {
            OpenGpsApp(ParkingSelected, application);
            HideGpsChooseAppEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the navigation app to the car park (also from its Details page).
        /// </summary>
        public static void OpenGpsApp(Parking parking, OperatingSystemMapsScheme application)
        {
            string destination = Coordinates(new Position(parking.latFieldAsDouble, parking.lonFieldAsDouble));
            var launcher = DependencyService.Get<IThirdPartyApplicationLauncher>();
            switch (application)
            {
                case OperatingSystemMapsScheme.Waze:
                    launcher.LaunchThirdPartyApplication("com.waze", "waze://?ll=" + destination + "&navigate=yes", "https://waze.com/ul?ll=" + destination + "&navigate=yes");
                    break;
                case OperatingSystemMapsScheme.GoogleMaps:
                    launcher.LaunchThirdPartyApplication("com.google.android.apps.maps", "comgooglemaps://?daddr=" + destination, "https://www.google.com/maps/dir/?api=1&destination=" + destination);
                    break;
                default:
                    launcher.LaunchThirdPartyApplication(null, "http://maps.apple.com/?daddr=" + destination, "http://maps.apple.com/?daddr=" + destination);
                    break;
            }
        }

        private void PriceSimulatorCommandExecute()
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Parameters.Add("ParkingsSelected", ParkingSelected);
            ShellViewModel.NavigateToModulePage("CyviTec.PriceSimulator.Views.MainPage, CyviTec.PriceSimulator", false, navigationParameters);
        }

        #endregion
    }
}
