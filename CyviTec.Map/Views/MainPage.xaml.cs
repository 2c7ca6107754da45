/*
 * Code-behind of the map home page. On its first appearance it builds a clustered map, asks for
 * location permission, and then fades in the controls. View model events drive most of the work:
 * turning ParkingList into pins, selecting a pin and filling the parking resume, drawing a route
 * from the closest car park to a chosen point of interest, filtering pins and animating popups.
 * _customsPins holds every pin. Each pin's image file name records its state (green for the saved
 * car location, red for DE/AT car parks, and "_db" and "_pcard" suffixes), and the selection,
 * reset and filter code reads those flags back with Contains. OnAppearing and OnDisappearing add
 * and remove the same handlers, and _firstLaunch makes CreateMapView run only once.
 */
using CarouselView.FormsPlugin.Abstractions;
using CyviTec.Common.Constants;
using CyviTec.Common.EventArguments;
using CyviTec.Common.Helpers;
using CyviTec.Common.Interfaces;
using CyviTec.Common.Services;
using CyviTec.Common.Utils;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Constants;
using CyviTec.Common.XForms.CustomControls;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.Classes;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Map.Classes;
using CyviTec.Map.ViewModels;
using TalraNix.Map.CustomControls;
using TalraNix.UI.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TK.CustomMap;
using TK.CustomMap.Overlays;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using ApplicationIdentifier = TalraNix.Infrastructure.Classes.ApplicationIdentifier;
using IViewModel = TalraNix.Infrastructure.Interfaces.IViewModel;
using ImageButton = TalraNix.UI.UserControls.ImageButton;

namespace CyviTec.Map.Views
{
    #region Partial class Main Page
	public partial class MainPage : ContentPage
	{
        /// <summary>
        /// Map (using TK Plugin as base
        /// </summary>
        private TKCustomMapExtended _mapView;

        /// <summary>
        /// Map region when using the map with the default values at the start (before having geoloc values and pins)
        /// </summary>
        private MapSpan _initMapSpan;

        /// <summary>
        /// News carousel
        /// </summary>
        private CarouselViewControl _carouselNews;

        /// <summary>
        /// The last pin selected
        /// </summary>
        private CustomMapPin _previousPinSelected;

        /// <summary>
        /// The last POI displayed on the map
        /// </summary>
        private CustomMapPin _previousPoiShown;

        /// <summary>
        /// The last parking save location pin
        /// </summary>
        private CustomMapPin _previousSaveLocationPin;

        /// <summary>
        /// Indicates if we have shown the routes on the map
        /// </summary>
        private bool _isShowingRoutes;

        /// <summary>
        ///  the closest parking from the position of the POI
        /// </summary>
        private Parking _closestParking;

        /// <summary>
        ///  All the pins of the map
        /// </summary>
        private ObservableCollection<CustomMapPin> _customsPins;

        /// <summary>
        /// The last hour to refresh geolocalisation
        /// </summary>
        private TimeSpan _timeLastRefreshGeoloc;

        /// <summary>
        /// To know if this is the first time we launch the map
        /// </summary>
        private bool _firstLaunch = true;

        /// <summary>
        /// To know if user location has changed on map (using TK Plugin)
        /// </summary>
        private bool _hasLocationChanged = false;

        /// <summary>
        /// Gets or sets the information of the view model
        /// </summary>
        /// <value>
        /// The information of the view model
        /// </value>
        public IViewModel ViewModel
        {
            // Every "ViewModel as MainPageViewModel" in this page relies on the constructor having
            // assigned a MainPageViewModel here.
            get { return (IViewModel)BindingContext; }
            set { BindingContext = value; }
        }

		public MainPage (MainPageViewModel viewModel)
		{
            NavigationPage.SetHasNavigationBar(this, false);

            DependencyService.Get<IFireBaseAnalyticsService>().RegisterScreen("Map (home page)", "CyviTec.Map.Views.MainPage");

            // InitializeComponent must run before any named XAML element (the popup backgrounds,
            // RightButtonsGrid, CarouselContainer) is touched below, or those references are still
            // null.
            InitializeComponent();

            // Setting ViewModel replaces BindingContext, so every XAML binding on the page
            // resolves against this view model.
            ViewModel = viewModel;

            // The popup backgrounds start hidden. ShowNewsPopup and ShowGpsChooseAppPopup make
            // them visible again, and the hide animations hide them when they finish.
            BackgroundPopupNews.IsVisible = false;
            BackgroundPopupGpsChooseApp.IsVisible = false;

            // OnAppearing calls CreateMapView only while this flag is true, so the first
            // appearance builds the map.
            _firstLaunch = true;

            #region Code to choose regards to application identifier        
            // Only the Miritor application gets a fourth right-hand button bound to the view
            // model's database filter.
            if (viewModel.ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor)
            {
                // With four buttons the background is 54 × 4 + 20 = 236 units high.
                RightButtonsBackground.HeightRequest = 54 * 4 + 20; // 54 button height * 4 + 20
                RightButtonsBackground.Source = "roundedbutton_conti.png";

                RightButtonsGrid.HeightRequest = 220;

                var dbButton = new ImageButton
                {
                    Padding = new Thickness(17, 17, 17, 17),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Scale = 1,
                    Command = viewModel.FilterDbCommand
                };
                // The image follows the DbFilterImage property, so the view model can change the
                // icon when the filter toggles.
                dbButton.SetBinding(ImageButton.SourceProperty, "DbFilterImage");
                // The binding context is set explicitly because the button is created in code
                // rather than inherited from the XAML tree at this point.
                dbButton.BindingContext = viewModel;

                RightButtonsGrid.Children.Add(dbButton);
                // Grid rows are zero-based, so row 3 places the button below the three buttons
                // declared in XAML.
                Grid.SetRow(dbButton, 3);
            }
            #endregion

            // The carousel is built once, on the first NewsReadyEvent that brings at least one
            // news item. Later events find _carouselNews set and do nothing, and an empty or null
            // list builds nothing.
            viewModel.NewsReadyEvent += (sender, e) =>
            {
                if (_carouselNews == null && viewModel.NewsList != null && viewModel.NewsList.Count > 0)
                {
                    _carouselNews = new CarouselViewControl
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        PageIndicators = true,
                        PageIndicatorTintColor = Color.FromHex("#80003975"),
                        CurrentPageIndicatorTintColor = ColorConstants.RegalBlue,
                        TranslationY = -25,
                    };
                    // The template comes from the page resources, and the as cast gives null if
                    // that key holds something else.
                    _carouselNews.ItemTemplate = Resources["NewsCarouselTemplate"] as DataTemplate;
                    _carouselNews.ItemsSource = viewModel.NewsList;
                    // Adding the carousel to CarouselContainer puts it inside the news popup
                    // before the popup slides in.
                    CarouselContainer.Children.Add(_carouselNews);

                    //Show news
                    ShowNewsPopup();
                }
            };

            // These two subscriptions are made once in the constructor, not in OnAppearing, so
            // they remain active while the page is off screen.
            viewModel.ShellViewModel.PagesManager.MasterDetailPage.IsPresentedChanged += MasterDetailPage_IsPresentedChanged;
            viewModel.ChangeParkingSaveLocationImage += ViewModel_ChangeParkingSaveLocationImage;
        }

        /// <summary>
        /// Executed wehn Hiding Choose App Popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ViewModel_HideGpsChooseAppEvent(object sender, EventArgs e)
        {
            // Forwards the view model's request to the hide animation of the navigation app popup.
            HideGpsChooseAppPopup();
        }

        /// <summary>
        /// Executed wehn Showing Choose App Popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ViewModel_ShowGpsChooseAppEvent(object sender, EventArgs e)
        {
            // Forwards the view model's request to the show animation of the navigation app popup.
            ShowGpsChooseAppPopup();
        }

        /// <summary>
        /// Executed when Opening search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewModel_OpenSearchEvent(object sender, SearchEventArgs e)
        {
            // Every state opens the search view. Only TypeSearch first asks the view model to sort
            // the car parks by distance, so the list appears ordered by nearness.
            switch (e.State)
            {
                case Common.Enums.SearchState.TypeSearch:
                    (ViewModel as MainPageViewModel).OrderParkingByDistance();
                    searchControl.OpenSearchView();
                    break;
                case Common.Enums.SearchState.TypeSearchWithResult:
                    searchControl.OpenSearchView();
                    break;
                default:
                    searchControl.OpenSearchView();
                    break;
            }
        }

        /// <summary>
        /// Executed with changing save parking location image
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewModel_ChangeParkingSaveLocationImage(object sender, EventArgs e)
        {
            // The view model sets ParkingSaveLocation before raising this event. A null value
            // leaves every pin unchanged.
            Parking parkingSelected = (ViewModel as MainPageViewModel).ParkingSaveLocation;
            if (parkingSelected != null)
            {
                if (_customsPins != null)
                {
                    #region find the pin by the name of the parking
                    // The pin is matched on its ID, which Map_AddPinsEventExecuteAsync copies from
                    // the parking's idField.
                    CustomMapPin mapPin = _customsPins.FirstOrDefault(x => x.ID == parkingSelected.idField);
                    #endregion
                    if (mapPin != null)
                    {
                        // The event toggles the mark. An unmarked pin becomes the saved car
                        // location, while a pin already marked loses the mark and the saved
                        // location is cleared.
                        if (!mapPin.HasSavedLocationCar)
                        {
                            //Reset the precedent pin
                            if (_previousSaveLocationPin != null) //reset the previous pin
                            {
                                // The previous pin gets its unsaved base name back: red when
                                // HasSpecificImage is set, otherwise "parkingpin". Its "_db" and
                                // "_pcard" flags are then read from its current image; for
                                // example, "parkingGreen_db_pcard.png" with HasSpecificImage
                                // becomes "parkingRed_db_pcard.png".
                                string previousPinName = _previousSaveLocationPin.HasSpecificImage ? "parkingRed" : "parkingpin";
                                if (_previousSaveLocationPin.Image.ToString().Contains("db"))
                                {
                                    previousPinName += "_db";
                                }
                                if (_previousSaveLocationPin.Image.ToString().Contains("pcard"))
                                {
                                    previousPinName += "_pcard";
                                }
                                _previousSaveLocationPin.Image = previousPinName + ".png";
                                _previousSaveLocationPin.HasSavedLocationCar = false;
                            }
                            // Only one pin at a time carries the saved location, so the next
                            // toggle knows which pin to restore.
                            _previousSaveLocationPin = mapPin;

                            // Only the colour changes and the suffixes carry over; for example,
                            // "parkingRed_pcard.png" becomes "parkingGreen_pcard.png".
                            string pinName = "parkingGreen";
                            if (mapPin.Image.ToString().Contains("db"))
                            {
                                pinName += "_db";
                            }
                            if (mapPin.Image.ToString().Contains("pcard"))
                            {
                                pinName += "_pcard";
                            }
                            mapPin.Image = pinName + ".png";
                            mapPin.HasSavedLocationCar = true;
                        }
                        else
                        {
                            // Unmarking rebuilds the base name the same way as the previous-pin
                            // reset above, keeping the suffix order "_db" then "_pcard" that
                            // GetParkingPinName produces.
                            string pinName = mapPin.HasSpecificImage ? "parkingRed" : "parkingpin";
                            _previousSaveLocationPin = null;
                            if (mapPin.Image.ToString().Contains("db"))
                            {
                                pinName += "_db";
                            }
                            if (mapPin.Image.ToString().Contains("pcard"))
                            {
                                pinName += "_pcard";
                            }
                            mapPin.Image = pinName + ".png";
                            // Clearing both view model values below removes the saved location
                            // itself, not only the green icon.
                            mapPin.HasSavedLocationCar = false;

                            //Remove the save location
                            (ViewModel as MainPageViewModel).ParkingSaveLocation = null;
                            (ViewModel as MainPageViewModel).SavedCarLocation = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Executed when Closing search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewModel_CloseSearchEvent(object sender, EventArgs e)
        {
            // Closes the search view on every platform; the focus step that follows runs only on
            // iOS.
            searchControl.CloseSearchView();
            if (Device.OS == TargetPlatform.iOS)
            {
                //Unfreeze the page
                InvisibleEntry.Focus();
                InvisibleEntry.Unfocus();
            }
        }

        /// <summary>
        /// Executed when MasterDetailPage is state has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MasterDetailPage_IsPresentedChanged(object sender, EventArgs e)
        {
            // Only on iOS does the burger icon follow the menu state: "burger_close.png" while the
            // menu is shown and "burger.png" once it is hidden.
            if (Device.OS == TargetPlatform.iOS)
            {
                MainPageViewModel mainPageVM = ViewModel as MainPageViewModel;
                bool isPresented = mainPageVM.ShellViewModel.PagesManager.MasterDetailPage.IsPresented;
                if (isPresented)
                {
                    mainPageVM.BurgerMenuIcon = "burger_close.png";
                }
                else
                {
                    mainPageVM.BurgerMenuIcon = "burger.png";
                }
            }
        }

        /// <summary>
        /// Executed when MasterDetailPage disappears
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MasterDetailPage_Disappearing(object sender, EventArgs e)
        {
            (ViewModel as MainPageViewModel).BurgerMenuIcon = "burger.png";
        }

        /// <summary>
        /// Executed when MasterDetailPage appears
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MasterDetailPage_Appearing(object sender, EventArgs e)
        {
            MainPageViewModel mainPageVM = ViewModel as MainPageViewModel;
            // Shows the close icon while the menu page is on screen.
            mainPageVM.BurgerMenuIcon = "burger_close.png";
        }

        /// <summary>
        /// Executed when popup news hides
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ViewModel_HidePopupNews(object sender, EventArgs e)
        {
            // Hiding plays over 500 ms. The background alpha falls from 0.8 to 0 in the first 30 %
            // (150 ms), and the popup then slides to YTranslationNewsPopup in the remaining 350
            // ms.
            Animation storyboard = new Animation();
            var translateAnimation = new Animation(d => popupNews.TranslationY = d, popupNews.TranslationY, (ViewModel as MainPageViewModel).YTranslationNewsPopup, Easing.CubicOut);
            var backgroundAnimation = new Animation(a => BackgroundPopupNews.BackgroundColor = Color.FromHsla(0, 0, 0, a), 0.8, 0, Easing.CubicOut);

            // fade the background first, then slide the popup
            storyboard.Add(0, 0.3, backgroundAnimation);
            storyboard.Add(0.3, 1, translateAnimation);

            Device.BeginInvokeOnMainThread(() =>
            {
                // The completion callback makes the background input-transparent and invisible so
                // touches reach the map again.
                storyboard.Commit(this, "FadeIn", 16, 500, null, (action, b) => { BackgroundPopupNews.InputTransparent = true; BackgroundPopupNews.IsVisible = false; });
            });
        }

        /// <summary>
        /// Display map
        /// </summary>
        private async void CreateMapView()
        {
            // The map is first centred on whatever UserPosition holds before any location fix,
            // with a 2.5 km radius. MoveMapToPosition uses the same radius as its default.
            MainPageViewModel mainPageVM = ViewModel as MainPageViewModel;
            Position position = mainPageVM.UserPosition;
            _initMapSpan = MapSpan.FromCenterAndRadius(position, Distance.FromKilometers(2.5));
            _mapView = new TKCustomMapExtended(_initMapSpan)
            {
                ClusterTextColor = Color.FromHex("#014180"),
                ShowCompas = false,
            };
            // Clustering groups nearby pins into one marker whose count is drawn in
            // ClusterTextColor.
            _mapView.IsClusteringEnabled = true; // activate Map grouping

            _mapView.MapCenter = position;
            // The user's dot stays off unless location permission is granted below.
            _mapView.IsShowingUser = false;
            // Only the time of day is kept, and _mapView_UserLocationChanged compares against it.
            _timeLastRefreshGeoloc = new TimeSpan(System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
            // Location updates drive _firstLaunch recentring and _hasLocationChanged, which the
            // Android branch at the end of this method checks.
            _mapView.UserLocationChanged += _mapView_UserLocationChanged;
            _mapView.IsRegionChangeAnimated = true;

            #region Get permission of localization
            bool isFirstLaunch = await ViewModel.ShellViewModel.LoadPersistentPropertyAsync<bool>("IsFirstLaunch", true, false);
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
            // Permission is requested when its status is unknown, or when it is denied and
            // IsFirstLaunch is still true. After asking, the status is read again and
            // IsFirstLaunch is stored as false, so a later denial is not asked about on next
            // launches.
            if (status == PermissionStatus.Unknown || (status == PermissionStatus.Denied && isFirstLaunch))
            {
                await Permissions.RequestAsync<Permissions.LocationAlways>();
                status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
                ViewModel.ShellViewModel.SavePersistentPropertyAsync("IsFirstLaunch", false, false);
            }
            // user allow track position
            if (status == PermissionStatus.Granted)
            {
                // The user's position is shown only when the re-read status is Granted.
                _mapView.IsShowingUser = true;
            }
            #endregion

            _mapView.HorizontalOptions = LayoutOptions.FillAndExpand;
            _mapView.VerticalOptions = LayoutOptions.FillAndExpand;

            // The prompt state goes to Launched here and to Loaded in Map_AddPinsEventExecuteAsync
            // once pins exist.
            mainPageVM.Model.SetPromptPins(Common.Enums.LoadPinsState.Launched);

            // Taps on pins go to Map_PinSelected, which ignores the point-of-interest pin.
            _mapView.PinSelectedCommand = new Command<CustomMapPin>((pin) =>
            {
                this.Map_PinSelected(pin);
            });

            // The map joins the layout on the main thread and IsMapNotReady is cleared. After a
            // 2.5 s pause, the sliding panel button, right buttons and QR button fade in one after
            // another at 250 ms each, and the search control then fades and slides in together
            // over 1 s.
            Device.BeginInvokeOnMainThread(async () =>
            {
                #region UI Animations management
                _baseLayout.Children.Add(_mapView);
                mainPageVM.IsMapNotReady = false;
                await Task.Delay(2500);
                //Show slide button top left
                await OpenSlidingPanel.FadeTo(1, 250);
                //Show right btns
                await RightButtonsPanel.FadeTo(1, 250);
                //Show Qr code btn
                await QRButton.FadeTo(1, 250);
                //Show search control
                await Task.WhenAll(
                    searchControl.FadeTo(1, 1000),
                    searchControl.TranslateTo(0, 0, 1000, Easing.CubicOut)
                );
                //check if app open with Qr code
                if (((IQRViewModel)mainPageVM.ShellViewModel).QrEventRaised)
                {
                    // A QR deep link that arrived before the page was ready is handled only after
                    // these animations end.
                    mainPageVM.DeepLinkEventRaised(this, null);
                }
                #endregion
            });

            // A long press anywhere on the map closes the parking resume and restores the selected
            // pin's icon.
            _mapView.MapLongPressCommand = new Command<Position>((pressedPosition) =>
            {
                this.CloseParkingResumeEventExecute(null, null);
            });
            // On Android, if no location update has arrived, the method waits 2 s and then moves
            // the map back to the initial span.
            if (Device.RuntimePlatform == Device.Android && !_hasLocationChanged) // bug Android
            {
                await Task.Delay(2000);
                // The flag is tested again after the delay because _mapView_UserLocationChanged
                // may have run during the wait, and its recentring must not be undone.
                if (!_hasLocationChanged)
                {
                    _mapView.MoveToMapRegion(_initMapSpan, true);
                }
            }
        }

        /// <summary>
        /// Executed when user position change on map.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">User position</param>
        void _mapView_UserLocationChanged(object sender, TK.CustomMap.TKGenericEventArgs<Position> e)
        {
            // This flag cancels the Android fallback move in CreateMapView.
            _hasLocationChanged = true;
            TimeSpan timeNow = new TimeSpan(System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);

            //manage user position
            var position = e.Value;
            // An update equal to default(Position), latitude and longitude 0, is ignored.
            if (position != default(Position))
            {
                MainPageViewModel mainPageVM = ViewModel as MainPageViewModel;
                // The position is stored both on the view model and as the "UserPosition"
                // application property, which Map_CenterMapEventExecute reads back.
                mainPageVM.UserPosition = PositionMapper.Map(position);
                mainPageVM.ShellViewModel.SetApplicationProperty("UserPosition", mainPageVM.UserPosition);

                //if our fist launch, center map on user position
                if (_firstLaunch)
                {
                    // Clearing the flag here means only the first valid fix recentres the map,
                    // with the default 2.5 km radius.
                    _firstLaunch = false;
                    MoveMapToPosition(mainPageVM.UserPosition, false);
                }

                //Remember the last refresh time, at most every 5 minutes
                if (_timeLastRefreshGeoloc.Add(new TimeSpan(0, 5, 0)) < timeNow)
                {
                    // The stored time moves only when more than five minutes have passed. For
                    // example, with a last value of 10:00:00, an update at 10:05:01 replaces it
                    // and one at 10:04:59 does not.
                    _timeLastRefreshGeoloc = timeNow;
                }
            }
        }
       
        /// <summary>
        /// Get the custom map pin item
        /// </summary>
        /// <param name="parking"></param>
        /// <param name="saveLocationParkingId"></param>
        /// <returns></returns>
        private string GetParkingPinName(Parking parking, string saveLocationParkingId)
        {
            // The default icon depends only on AcceptPCard. The checks below may replace it, and
            // the saved location check runs last, so green wins over red.
            string pinName = parking.AcceptPCard ? "parkingpin_pcard.png" : "parkingpin.png";

            #region CODE TO USE ACCORDING TO APPLICATION IDENTIFIER
            // Car parks whose country code is exactly "DE" or "AT" get red icons. A missing
            // country or an empty code keeps the default.
            if (parking.countryField != null && !string.IsNullOrEmpty(parking.countryField.codeField) && (parking.countryField.codeField.Equals("DE") || parking.countryField.codeField.Equals("AT")))
            {
                // Only under Miritor does a DE/AT car park also get the "_db" flag, set when one
                // of PaymentMethods.Methods has the code compared below after lowercasing.
                if (ViewModel.ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor)
                {
                    if (parking.AcceptPCard)
                    {
                        // Example: a Miritor DE car park that accepts the card and has that method
                        // gets "parkingRed_db_pcard.png".
                        if (parking.PaymentMethods.Methods.FirstOrDefault(met => met.Code.ToLower() == "servipark app") != null)// Accepts Servipark App
                        {
                            pinName = "parkingRed_db_pcard.png";
                        }
                        else // Does not accepts Servipark App
                        {
                            pinName = "parkingRed_pcard.png";
                        }
                    }
                    else
                    {
                        if (parking.PaymentMethods.Methods.FirstOrDefault(met => met.Code.ToLower() == "servipark app") != null)// Accepts Servipark App
                        {
                            pinName = "parkingRed_db.png";
                        }
                        else // Does not accept Servipark App
                        {
                            pinName = "parkingRed.png";
                        }
                    }
                }
                else
                {
                    // Outside Miritor, DE/AT car parks never carry "_db", so
                    // FilterPinsEventExecute's db filter matches none of their pins.
                    pinName = parking.AcceptPCard ? "parkingRed_pcard.png" : "parkingRed.png";
                }
            }
            #endregion
            //Save location parking
            if (parking.idField == saveLocationParkingId)
            {
                #region CODE TO USE ACCORDING TO APPLICATION IDENTIFIER
                // The saved location icon repeats the rule above in green. The Miritor DE/AT "_db"
                // test is the same, so the example above becomes "parkingGreen_db_pcard.png".
                if (ViewModel.ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor && parking.countryField != null && !string.IsNullOrEmpty(parking.countryField.codeField) && (parking.countryField.codeField.Equals("DE") || parking.countryField.codeField.Equals("AT")))
                {
                    if (parking.AcceptPCard)
                    {
                        if (parking.PaymentMethods.Methods.FirstOrDefault(met => met.Code.ToLower() == "servipark app") != null)// Accepts Servipark App
                        {
                            pinName = "parkingGreen_db_pcard.png";
                        }
                        else // Does not accepts Servipark App
                        {
                            pinName = "parkingGreen_pcard.png";
                        }
                    }
                    else
                    {
                        if (parking.PaymentMethods.Methods.FirstOrDefault(met => met.Code.ToLower() == "servipark app") != null)// Accepts Servipark App
                        {
                            pinName = "parkingGreen_db.png";
                        }
                        else // Does not accept Servipark App
                        {
                            pinName = "parkingGreen.png";
                        }
                    }
                }
                else
                {
                    // Every other saved car park shows green with at most the "_pcard" flag, even
                    // when its red icon would have had "_db".
                    pinName = parking.AcceptPCard ? "parkingGreen_pcard.png" : "parkingGreen.png";
                }
                #endregion
            }
            // The returned name always ends in ".png", and "_db" always comes before "_pcard".
            return pinName;
        }

        /// <summary>
        /// Show or hide the user position on the map
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Map_IsShowingUser(object sender, EventArgs e)
        {
            // The view model can raise this before CreateMapView has built the map, so there may
            // be no map to update.
            if (_mapView != null)
            {
                // The view model passes the new value as the sender, so anything other than a
                // boxed bool fails this cast.
                bool showUser = (bool)sender;
                _mapView.IsShowingUser = showUser;
            }
        }

        /// <summary>
        /// Executed when Add pins event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        async void Map_AddPinsEventExecuteAsync(object sender, EventArgs e)
        {
            //Hold the parkings to display on the map
            ObservableCollection<Parking> parkingsSelected = (ViewModel as MainPageViewModel).ParkingList;
            //Hold the pins to display on the map
            ObservableCollection<CustomMapPin> customPins = new ObservableCollection<CustomMapPin>();
            // Holds the id of the saved location's parking, and stays at this initial value when
            // no car location is saved.
            string idParkingSavePosition = "";
            //Check if there is a save location parking in DB.
            if ((ViewModel as MainPageViewModel).SavedCarLocation != null)
            {
                idParkingSavePosition = (ViewModel as MainPageViewModel).SavedCarLocation.SelectedParking.idField;
            }
            foreach (Parking parking in parkingsSelected)
            {
                //If latitude or longitude of a parking is bad, do not add the parking on the map
                if (Math.Abs(parking.latFieldAsDouble) > 0)
                {
                    // The anchor (0.5, 1) puts the bottom centre of the icon on the position.
                    // Callouts stay off because the parking resume shows the details.
                    CustomMapPin customPin = new CustomMapPin
                    {
                        Position = new Position(parking.latFieldAsDouble, parking.lonFieldAsDouble),
                        Title = parking.nameField,
                        Image = GetParkingPinName(parking, idParkingSavePosition),
                        HasSpecificImage = HasSpecificImage(parking),
                        HasSavedLocationCar = HasSavedLocationCar(parking, idParkingSavePosition),
                        ID = parking.idField,
                        ShowCallout = false,
                        Anchor = new Point(0.5, 1),
                    };
                    customPins.Add(customPin);
                }
            }
            // Each load replaces the whole pin collection. _previousPinSelected and
            // _previousSaveLocationPin keep pointing at pins of the earlier collection.
            this._customsPins = new ObservableCollection<CustomMapPin>(customPins);
            // The map shows the full new set, even if a filter was active before.
            _mapView.CustomPins = this._customsPins;

            //Need to show searchControl again in case it has been hidden with no result.
            var vmMainPage = ViewModel as MainPageViewModel;
            // ShowSearchControl grows the search control back to 90 whenever it is shorter, for
            // example after a search that found nothing shrank it.
            if (searchControl.HeightRequest < 90)
            {
                ShowSearchControl();
            }
            // Once pins exist, the prompt moves to the Loaded state.
            vmMainPage.Model.SetPromptPins(Common.Enums.LoadPinsState.Loaded);
        }

        /// <summary>
        /// Executed when filtering pins
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void FilterPinsEventExecute(object sender, EventArgs e)
        {
            MainPageViewModel vmMainPage = ViewModel as MainPageViewModel;
            // Filters read flags only from pin image names. With both flags on, a pin must contain
            // "pcard" and "db"; for example, "parkingRed_db.png" passes the db filter alone but
            // not both.
            if (vmMainPage.PcardFilterActivate && vmMainPage.DbFilterActivate)
            {
                // The map's pins are cleared before each filtered sequence is assigned. The Where
                // query is lazy and reads _customsPins when the map enumerates it.
                _mapView.CustomPins = null;
                _mapView.CustomPins = _customsPins.Where(p => p.Image.ToString().Contains("pcard") && p.Image.ToString().Contains("db"));
            }
            else if (vmMainPage.PcardFilterActivate)
            {
                _mapView.CustomPins = null;
                _mapView.CustomPins = _customsPins.Where(p => p.Image.ToString().Contains("pcard"));
            }
            else if (vmMainPage.DbFilterActivate)
            {
                _mapView.CustomPins = null;
                _mapView.CustomPins = _customsPins.Where(p => p.Image.ToString().Contains("db"));
            }
            else
            {
                // With no filter, the map gets the full collection back, including any
                // point-of-interest pin.
                _mapView.CustomPins = _customsPins;
            }
        }

        /// <summary>
        /// Check if a parking has a save location on the map
        /// </summary>
        /// <param name="parking"></param>
        /// <param name="saveLocationParkingId"></param>
        /// <returns></returns>
        private bool HasSavedLocationCar(Parking parking, string saveLocationParkingId)
        {
            // The pin creation code uses this test for HasSavedLocationCar, the same one
            // GetParkingPinName uses to choose a green icon.
            return parking.idField == saveLocationParkingId;
        }

        /// <summary>
        /// Check if a parking has a specific image on the map
        /// </summary>
        /// <param name="parking"></param>
        /// <returns></returns>
        private bool HasSpecificImage(Parking parking)
        {
            // Uses the same DE/AT test as GetParkingPinName; ResetPreviousPinIcon relies on this
            // flag to choose red over the plain icon.
            return parking.countryField != null && !string.IsNullOrEmpty(parking.countryField.codeField) && (parking.countryField.codeField.Equals("DE") || parking.countryField.codeField.Equals("AT"));
        }

        /// <summary>
        /// Executed when Close parking resume event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void CloseParkingResumeEventExecute(object sender, EventArgs e)
        {
            // This runs for the view model's event, the map long press and the back button. It
            // slides the resume out, restores the last selected pin's icon and clears the map's
            // selection.
            HideParkingResume();
            //Reset state of the precedent pin if a parking was selected
            ResetPreviousPinIcon();
            _mapView.SelectedPin = null;
        }

        /// <summary>
        /// Executed when Hide routes event is raised.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void ViewModel_HideRoutesEventExecute(object sender, EventArgs e)
        {
            // Removing routes also removes the point-of-interest pin, taking it out of
            // _customsPins, and clears every value Map_ShowPoiRouteOnMapEventExecute set.
            MainPageViewModel vmMainPage = ViewModel as MainPageViewModel;
            //Delete routes from the map
            _mapView.Routes = null;
            //Delete the POI picked from the map
            if (_previousPoiShown != null)
            {
                // Removing the pin from the collection takes it off the map while _customsPins is
                // the map's collection.
                _customsPins.Remove(_previousPoiShown);
                _previousPoiShown = null;
            }
            //We are not showing routes anymore
            vmMainPage.ParkingShowingRoute = null;
            _closestParking = null;
            vmMainPage.IsShowingRoutes = false;
        }

        /// <summary>
        /// Executed when Pin seleceted from TK Map.
        /// </summary>
        /// <param name="pinSelected">The <see cref="CustomMapPin"/> instance containing the event data.</param>
        void Map_PinSelected(CustomMapPin pinSelected)
        {
            MainPageViewModel vmMainPage = ViewModel as MainPageViewModel;
            // The point-of-interest pin carries the ID "ID_POI" from AddPoiPinOnMap, and tapping
            // it does nothing.
            if (!pinSelected.ID.Equals("ID_POI")) // ID for POI (Point Of interest)
            {
                // The previous pin's icon is restored before the lookup, so tapping an unknown pin
                // still clears the old highlight.
                ResetPreviousPinIcon();
                #region Get parking selected information
                // A pin id with no matching entry in ParkingList leaves the resume unchanged.
                Parking parkingselected = vmMainPage.ParkingList.FirstOrDefault(x => x.idField == pinSelected.ID);
                #endregion
                if (parkingselected != null)
                {
                    #region Check if the user clicked on a parking that it is the destination
                    bool showTimeToGo = false;
                    string timeToGo = "";
                    // The travel time is copied only when the tapped car park is the current route
                    // destination.
                    if (vmMainPage.IsShowingRoutes && vmMainPage.ParkingShowingRoute != null && parkingselected.idField == vmMainPage.ParkingShowingRoute.idField)
                    {
                        showTimeToGo = vmMainPage.ParkingShowingRoute.ShowTimeToGo;
                        timeToGo = vmMainPage.ParkingShowingRoute.TimeToGo;
                    }

                    // The clone takes the display changes in SetResumeFieldParking, which appends
                    // to capacityField and mainAdressField, so the list's parking is not changed
                    // on each tap.
                    Parking parkingselectedCopy = ObjectCopier.Clone<Parking>(parkingselected);
                    if (showTimeToGo)
                    {
                        parkingselectedCopy.ShowTimeToGo = showTimeToGo;
                        parkingselectedCopy.TimeToGo = timeToGo;
                    }
                    #endregion
                    #region check if pin has book button
                    // The Book button is shown only when ParkingsBookable is set.
                    parkingselectedCopy.ShowBooking = false;
                    if (parkingselectedCopy != null && parkingselectedCopy.ParkingsBookable != null)
                    {
                        parkingselectedCopy.ShowBooking = true;
                    }
                    #endregion
                    #region check if pin has isOpen true
                    parkingselectedCopy.IsOpen = false;
                    // A status of "1" marks the car park open. .Result waits synchronously for the
                    // translated text.
                    if (parkingselectedCopy != null && parkingselectedCopy.availabilityField != null && parkingselectedCopy.availabilityField.statusField == "1")
                    {
                        parkingselectedCopy.OpenCloseTxt = TranslatorManager.GetTranslation("NowOpen").Result;
                        parkingselectedCopy.IsOpen = true;
                    }
                    #endregion

                    #region Display simulator for Belgian parkings
                    // Only Belgian car parks, with country code "BE", show the price simulator.
                    if (parkingselected.countryField != null && parkingselected.countryField.codeField == "BE") //Belgium
                    {
                        vmMainPage.ShowPriceSimulator = true;
                    }
                    else
                    {
                        vmMainPage.ShowPriceSimulator = false;
                    }
                    #endregion

                    // Passing true gives the tapped pin the selected icon.
                    SetResumeFieldParking( pinSelected,  parkingselectedCopy, true);

                    ShowParkingResume();
                }
            }
        }

        /// <summary>
        /// Gives the pin selected before its own icon back.
        /// </summary>
        private void ResetPreviousPinIcon()
        {
            #region  Reset the last pin arrow icon
            // The restored colour follows a priority: green for the saved location, then plain,
            // then red for DE/AT. The flags are then read from the current, selected image; for
            // example, "parkingpinSelected_db_pcard.png" with HasSpecificImage and no saved
            // location becomes "parkingRed_db_pcard".
            if (_previousPinSelected != null)
            {
                string previousPinName;
                if (_previousPinSelected.HasSavedLocationCar)
                {
                    previousPinName = "parkingGreen";
                }
                else if (!_previousPinSelected.HasSpecificImage)
                {
                    previousPinName = "parkingpin";
                }
                else
                {
                    previousPinName = "parkingRed";
                }
                if (_previousPinSelected.Image.ToString().Contains("db"))
                {
                    previousPinName += "_db";
                }
                if (_previousPinSelected.Image.ToString().Contains("pcard"))
                {
                    previousPinName += "_pcard";
                }
                // The name set here is exactly the string built above.
                _previousPinSelected.Image = previousPinName;
            }
            #endregion
        }

        /// <summary>
        /// Fills the car park resume with the fields of parkingselectedCopy and, if asked, gives its pin the selected icon
        /// </summary>
        /// <param name="parkingselectedCopy"></param>
        private void SetResumeFieldParking(CustomMapPin pinSelected, Parking parkingselectedCopy, bool changeParkingSelectedIcon)
        {
            // Callers pass the clone from Map_PinSelected or the pin branch of
            // Map_ShowPoiRouteOnMapEventExecute, or _closestParking itself from the
            // point-of-interest branch.
            MainPageViewModel vmMainPage = ViewModel as MainPageViewModel;
            if (parkingselectedCopy != null)
            {
                // The old highlight is cleared before the new pin is changed, so at most one pin
                // shows a selected icon.
                ResetPreviousPinIcon();
                #region Change icon of pin selected
                //Change icon of pin selected
                if (changeParkingSelectedIcon)
                {
                    #region CODE TO USE ACCORDING TO APPLICATION IDENTIFIER
                    // Under Miritor, a car park whose country code is set but is neither DE nor AT
                    // keeps only its "_pcard" flag in the selected icon.
                    if (vmMainPage.ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor && parkingselectedCopy.countryField != null && !string.IsNullOrEmpty(parkingselectedCopy.countryField.codeField) && !parkingselectedCopy.countryField.codeField.Equals("DE") && !parkingselectedCopy.countryField.codeField.Equals("AT")) //Ixrevo parking
                    {
                        pinSelected.Image = pinSelected.Image.ToString().Contains("pcard") ? "parkingpinSelectedIxrevo_pcard.png" : "parkingpinSelectedIxrevo.png";
                    }
                    else if (vmMainPage.ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor) //Miritor parking
                    {
                        // A Miritor car park from DE or AT, or with no country code, keeps both
                        // flags; for example, "parkingRed_db_pcard.png" becomes
                        // "parkingpinSelected_db_pcard.png".
                        if (pinSelected.Image.ToString().Contains("pcard"))
                        {
                            if (pinSelected.Image.ToString().Contains("db"))
                            {
                                pinSelected.Image = "parkingpinSelected_db_pcard.png";
                            }
                            else
                            {
                                pinSelected.Image = "parkingpinSelected_pcard.png";
                            }
                        }
                        else
                        {
                            if (pinSelected.Image.ToString().Contains("db"))
                            {
                                pinSelected.Image = "parkingpinSelected_db.png";
                            }
                            else
                            {
                                pinSelected.Image = "parkingpinSelected.png";
                            }
                        }
                    }
                    else
                    {
                        // Other applications only keep the "_pcard" flag in the selected icon.
                        pinSelected.Image = pinSelected.Image.ToString().Contains("pcard") ? "parkingpinSelected_pcard.png" : "parkingpinSelected.png";
                    }
                    #endregion
                }
                #endregion
                #region Set fields informations concerning the parking

                // Appends a space and the translated unit to the capacity text; for example, "120"
                // becomes "120 " followed by the translated unit.
                parkingselectedCopy.capacityField += " ";
                parkingselectedCopy.capacityField += TranslatorManager.GetTranslation("parkingspots").Result;
                // modif story AD-906 afficher la capacité rechargement VE à coté du batiment du parking pour tous les pays
                if (!string.IsNullOrWhiteSpace(parkingselectedCopy.evCapacityField))
                {
                    // EV capacity is wrapped in parentheses with its translated unit, and blank
                    // values are left alone.
                    parkingselectedCopy.evCapacityField = "(" + parkingselectedCopy.evCapacityField + " " + TranslatorManager.GetTranslation("evparkingspots").Result + ")";
                }
                // The address becomes "street, zip city". A null zip or city name is dropped, but
                // the comma is always added.
                parkingselectedCopy.mainAdressField += ", ";
                parkingselectedCopy.mainAdressField += parkingselectedCopy.cityField.zipField != null ? parkingselectedCopy.cityField.zipField + " " : "";
                parkingselectedCopy.mainAdressField += parkingselectedCopy.cityField.nameField != null ? parkingselectedCopy.cityField.nameField : "";

                // The distance from the stored user position is shown in kilometres, as computed
                // by DistanceHelper.
                parkingselectedCopy.DistanceParkingAsString = DistanceHelper.CalculateDistanceInKm(vmMainPage.UserPosition.Latitude, vmMainPage.UserPosition.Longitude, parkingselectedCopy.latFieldAsDouble, parkingselectedCopy.lonFieldAsDouble).ToString() + " km";

                // The favourites list comes from the "FavoriteParkingsList" application property.
                // A null or empty list, or a car park not in it by id, gets the plain icon.
                ObservableCollection<Parking> favoriteParkingListUser = vmMainPage.ShellViewModel.GetApplicationProperty("FavoriteParkingsList") as ObservableCollection<Parking>;
                if (favoriteParkingListUser != null && favoriteParkingListUser.Count > 0)
                {
                    if (favoriteParkingListUser.FirstOrDefault(o => o.idField == parkingselectedCopy.idField) != null)
                        parkingselectedCopy.FavoriteIcon = "favoriteadded.png";
                    else
                        parkingselectedCopy.FavoriteIcon = "favorite.png";
                }
                else
                    parkingselectedCopy.FavoriteIcon = "favorite.png";
                #endregion

                // The resume binds to ParkingSelected. _previousPinSelected lets the next reset
                // restore this pin's icon.
                vmMainPage.ParkingSelected = parkingselectedCopy;
                _previousPinSelected = pinSelected;

                //Init size of parking resume
                ParkingResume.HeightRequest = 270; //normal
                if (parkingselectedCopy.ShowTimeToGo) //have TimeToGo
                {
                    ParkingResume.HeightRequest = 300;
                }
                if (parkingselectedCopy.IsOpen) //have isOpen
                {
                    ParkingResume.HeightRequest = 300;
                }
                if (parkingselectedCopy.ShowTimeToGo && parkingselectedCopy.IsOpen) //have TimeToGo and isOpen
                {
                    ParkingResume.HeightRequest = 330;
                }
            }
        }

    /// <summary>
    /// Executed when show route on map.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    void Map_ShowPoiRouteOnMapEventExecute(object sender, EventArgs e)
        {
            MainPageViewModel vmMainPage = ViewModel as MainPageViewModel;
            // The sender is the chosen search result. Only the exact Parking and PointOfInterest
            // types are handled, so subtypes and null do nothing.
            SearchResult poiSelected = (SearchResult)sender;
            Position mapCenter = new Position(0.0, 0.0);

            if (poiSelected != null)
            {
                if (poiSelected.GetType() == typeof(Parking))
                {
                    Parking parkingSelected = (Parking)poiSelected;
                    CustomMapPin pinselected = _customsPins.FirstOrDefault(x => x.ID == parkingSelected.idField);
                    // A car park with no pin, for example one skipped for its zero latitude,
                    // produces no resume and no move.
                    if(pinselected == null)
                    {
                        return; 
                    }
                    // The same open and booking checks as Map_PinSelected run on a clone, but no
                    // travel time is copied.
                    Parking parkingselectedCopy = ObjectCopier.Clone<Parking>(parkingSelected);
                    parkingselectedCopy.IsOpen = false;
                    if (parkingselectedCopy != null && parkingselectedCopy.availabilityField != null && parkingselectedCopy.availabilityField.statusField == "1")
                    {
                        parkingselectedCopy.OpenCloseTxt = TranslatorManager.GetTranslation("NowOpen").Result;
                        parkingselectedCopy.IsOpen = true;
                    }
                    //check if button book parking needs to be displayed
                    parkingselectedCopy.ShowBooking = false;
                    if (parkingselectedCopy != null && parkingselectedCopy.ParkingsBookable != null)
                    {
                        parkingselectedCopy.ShowBooking = true;
                    }

                    SetResumeFieldParking(pinselected, parkingselectedCopy, true);
                    //Move to current climits then zoom
                    mapCenter = new Position(parkingSelected.latFieldAsDouble, parkingSelected.lonFieldAsDouble);
                    // The map zooms to a 0.8 km radius around the car park.
                    MoveMapToPosition(mapCenter, true, 0.8);
                    ShowParkingResume();
                }
                else if (poiSelected.GetType() == typeof(PointOfInterest))
                {
                    if(vmMainPage.ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor)
                    {
                        // Under Miritor, HideRoutesTranslationY is set to 305.
                        vmMainPage.Model.HideRoutesTranslationY = 305;
                    }
                    // The route state is set before the pin lookup below, so it holds even if that
                    // lookup stops the method.
                    vmMainPage.IsShowingRoutes = true;
                    PointOfInterest pointOfInterestSelected = (PointOfInterest)poiSelected;
                    Position positionPointOfInterest = new Position(pointOfInterestSelected.geometry.location.lat, pointOfInterestSelected.geometry.location.lng);

                    //Find the closest parking from POI (Point Of Interest)
                    _closestParking = vmMainPage.FindClosestParkingPositionFromPosition(positionPointOfInterest);
                    vmMainPage.ParkingShowingRoute = _closestParking;
                    // A car park with no country gives false through the null-conditional.
                    vmMainPage.ShowPriceSimulator = _closestParking.countryField?.codeField == "BE";
                    //Instantiate the pin to show the closest parking
                    CustomMapPin pinselected = _customsPins.FirstOrDefault(x => x.ID.Equals(_closestParking.idField));
                    // If no pin has the closest car park's id, no route, point-of-interest pin or
                    // map move follows.
                    if (pinselected == null)
                    {
                        return;
                    }
                    // Passing false leaves the pin's icon unchanged. This branch does not call
                    // ShowParkingResume.
                    SetResumeFieldParking(pinselected, _closestParking, false);

                    Position positionParking = new Position(_closestParking.latFieldAsDouble, _closestParking.lonFieldAsDouble);

                    //Map center: the middle between POI and closest Parking
                    mapCenter = new Position((positionPointOfInterest.Latitude + positionParking.Latitude) / 2, (positionPointOfInterest.Longitude + positionParking.Longitude) / 2);
                    //Distance between parking point & POI + offset
                    double dist = (DistanceHelper.CalculateDistanceInKm(positionPointOfInterest.Latitude, positionPointOfInterest.Longitude, positionParking.Latitude, positionParking.Longitude)) * 0.9;

                    //Get time to go from google API
                    vmMainPage.GetTimeToGoFromGoogle(positionParking, positionPointOfInterest);
                    //Add a pin on the POI so the user can see it
                    AddPoiPinOnMap(pointOfInterestSelected);

                    //Add routes on map
                    SetRouteOnMap(new Position(positionParking.Latitude, positionParking.Longitude), new Position(positionPointOfInterest.Latitude, positionPointOfInterest.Longitude));
                    //Move to current climits then zoom
                    MoveMapToPosition(mapCenter, true, dist);
                }
            }
        }
        
        /// <summary>
        /// Executed when center map on user position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Map_CenterMapEventExecute(object sender, EventArgs e)
        {
            // Reads the position stored by _mapView_UserLocationChanged, so the map centres on the
            // last valid fix rather than on the view model's value.
            Position userPosition = (Position)(ViewModel as MainPageViewModel).ShellViewModel.GetApplicationProperty("UserPosition");
            MoveMapToPosition(userPosition, false);
        }

        /// <summary>
        /// Adds the poi pin on map.
        /// </summary>
        /// <param name="poiSelected">The point of interest.</param>
        void AddPoiPinOnMap(PointOfInterest poiSelected)
        {
            // A point of interest with latitude 0 gets no pin, and _previousPoiShown keeps its
            // earlier value.
            if (Math.Abs(poiSelected.geometry.location.lat) > 0)
            {
                CustomMapPin customPin = new CustomMapPin
                {
                    Position = new Position(poiSelected.geometry.location.lat, poiSelected.geometry.location.lng),
                    Title = poiSelected.Name,
                    Subtitle = poiSelected.formatted_address,
                    Image = "pinpoi.png",
                    ID = "ID_POI"
                };
                // This is the only pin that shows its callout, with the name and formatted
                // address.
                customPin.ShowCallout = true;
                // Keeping a reference lets ViewModel_HideRoutesEventExecute remove this pin later.
                _previousPoiShown = customPin;
                _customsPins.Add(customPin);
            }
        }

        /// <summary>
        /// Sets the route on map.
        /// </summary>
        /// <remarks>According to the driving status, we get and set the routes on the map.</remarks>
        /// <param name="src">The SRC.</param>
        /// <param name="dest">The dest.</param>
        void SetRouteOnMap(Position src, Position dest)
        {
            // Each call replaces all routes on the map with one driving route, 4 units wide.
            List<TKRoute> routes = new List<TKRoute>();
            TKRoute route = new TKRoute();
            route.TravelMode = TKRouteTravelMode.Driving;
            route.Source = new Position(src.Latitude, src.Longitude);
            route.Destination = new Position(dest.Latitude, dest.Longitude);
            route.Color = Color.FromHex("1b81f8");
            route.LineWidth = 4;
            routes.Add(route);

            _mapView.Routes = routes;
        }

        /// <summary>
        /// Centers the map to user position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="zoomToPin"> zoom or irections to pin ?</param>
        /// <param name="radiusKm">The radius km.</param>
        void MoveMapToPosition(Position position, bool zoomToPin, double radiusKm = 2.5)
        {
            // Every move is animated, and the radius defaults to 2.5 km.
            _mapView.MoveToMapRegion(MapSpan.FromCenterAndRadius(position, Distance.FromKilometers(radiusKm)), true);
        }

        /// <summary>
        /// Grows the search control back to its full height
        /// </summary>
        private void ShowSearchControl()
        {
            Animation storyboard = new Animation();
            // Animates the height from its current value to 90 over 500 ms at 16 ms steps.
            var heightAnimation = new Animation(d => searchControl.HeightRequest = d, searchControl.HeightRequest, 90, Easing.CubicOut);

            storyboard.Add(0, 1, heightAnimation);

            Device.BeginInvokeOnMainThread(() =>
            {
                storyboard.Commit(searchControl, "FadeIn", 16, 500, null, (action, b) => { });
            });
        }

        /// <summary>
        /// Shows the news popup
        /// </summary>
        private void ShowNewsPopup()
        {
            // A popup already at TranslationY 0 is taken as open, so calling again does nothing.
            if (popupNews.TranslationY != 0)
            {
                // The background must be visible and take input before the animation, so touches
                // behind the popup are blocked while it opens.
                BackgroundPopupNews.InputTransparent = false;
                BackgroundPopupNews.IsVisible = true;

                Animation storyboard = new Animation();
                // The popup slides to 0 during the first 70 % (350 ms), then the background alpha
                // rises from 0 to 0.8 over the last 150 ms.
                var translateAnimation = new Animation(d => popupNews.TranslationY = d, popupNews.TranslationY, 0, Easing.CubicOut);
                var backgroundAnimation = new Animation(a => BackgroundPopupNews.BackgroundColor = Color.FromHsla(0, 0, 0, a), 0, 0.8, Easing.CubicOut);

                // slide the popup first, then darken the background
                storyboard.Add(0, 0.7, translateAnimation);
                storyboard.Add(0.7, 1, backgroundAnimation);

                Device.BeginInvokeOnMainThread(() =>
                {
                    storyboard.Commit(this, "FadeIn", 16, 500, null, (action, b) => { });
                });
            }
        }

        /// <summary>
        /// Shows the popup to choose the navigation application
        /// </summary>
        private void ShowGpsChooseAppPopup()
        {
            // Same guard and timing as ShowNewsPopup, applied to the navigation app popup.
            if (popupGpsChooseApp.TranslationY != 0)
            {
                BackgroundPopupGpsChooseApp.InputTransparent = false;
                BackgroundPopupGpsChooseApp.IsVisible = true;

                Animation storyboard = new Animation();
                var translateAnimation = new Animation(d => popupGpsChooseApp.TranslationY = d, popupGpsChooseApp.TranslationY, 0, Easing.CubicOut);
                var backgroundAnimation = new Animation(a => BackgroundPopupGpsChooseApp.BackgroundColor = Color.FromHsla(0, 0, 0, a), 0, 0.8, Easing.CubicOut);

                // slide the popup first, then darken the background
                storyboard.Add(0, 0.7, translateAnimation);
                storyboard.Add(0.7, 1, backgroundAnimation);

                Device.BeginInvokeOnMainThread(() =>
                {
                    storyboard.Commit(this, "FadeIn", 16, 500, null, (action, b) => { });
                });
            }
        }

        /// <summary>
        /// Hides the popup to choose the navigation application
        /// </summary>
        private void HideGpsChooseAppPopup()
        {
            Animation storyboard = new Animation();
            // The background fades out over the first 150 ms, then the popup slides down to 300
            // over the remaining 350 ms.
            var translateAnimation = new Animation(d => popupGpsChooseApp.TranslationY = d, popupGpsChooseApp.TranslationY, 300, Easing.CubicOut);
            var backgroundAnimation = new Animation(a => BackgroundPopupGpsChooseApp.BackgroundColor = Color.FromHsla(0, 0, 0, a), 0.8, 0, Easing.CubicOut);

            // fade the background first, then slide the popup
            storyboard.Add(0, 0.3, backgroundAnimation);
            storyboard.Add(0.3, 1, translateAnimation);

            Device.BeginInvokeOnMainThread(() =>
            {
                // Only after the animation ends does the background stop taking input and
                // disappear.
                storyboard.Commit(this, "FadeIn", 16, 500, null, (action, b) => { BackgroundPopupGpsChooseApp.InputTransparent = true; BackgroundPopupGpsChooseApp.IsVisible = false; });
            });
        }

        /// <summary>
        /// Slides the parking resume into view
        /// </summary>
        private void ShowParkingResume()
        {
            Animation storyboard = new Animation();
            // The resume slides up to TranslationY 0; OnBackButtonPressed treats 0 or less as the
            // resume being open.
            var translateAnimation = new Animation(d => ParkingResume.TranslationY = d, ParkingResume.TranslationY, 0, Easing.CubicOut);

            storyboard.Add(0, 1, translateAnimation);

            Device.BeginInvokeOnMainThread(() =>
            {
                storyboard.Commit(ParkingResume, "FadeIn", 16, 500, null, (action, b) => { });
            });
        }

        /// <summary>
        /// Slides the parking resume out of view
        /// </summary>
        private void HideParkingResume()
        {
            Animation storyboard = new Animation();
            // Sliding down by the current HeightRequest moves the resume fully out of view.
            var translateAnimation = new Animation(d => ParkingResume.TranslationY = d, ParkingResume.TranslationY, ParkingResume.HeightRequest, Easing.CubicOut);

            storyboard.Add(0, 1, translateAnimation);

            Device.BeginInvokeOnMainThread(() =>
            {
                storyboard.Commit(ParkingResume, "FadeIn", 16, 500, null, (action, b) => { });
            });
        }

        /// <summary>
        /// Executed when the QR popup is shown
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowQrEventExecute(object sender, EventArgs e)
        {
            // The background must be visible before its opacity animates from 0.
            BackgroundPopupQR.IsVisible = true;

            Animation storyboard = new Animation();
            var translateAnimation = new Animation(d => PopupQR.TranslationY = d, PopupQR.TranslationY, 0, Easing.SinInOut);
            var opacityAnimation = new Animation(o => BackgroundPopupQR.Opacity = o, 0, 0.8, Easing.SinInOut);

            // The opacity runs over the whole 600 ms, while the popup slide starts at 30 % (180
            // ms).
            storyboard.Add(0.3, 1, translateAnimation);
            storyboard.Add(0, 1, opacityAnimation);

            Device.BeginInvokeOnMainThread(() =>
            {
                storyboard.Commit(this, "FadeIn", 16, 600);
            });
        }

        /// <summary>
        /// Executed when the QR popup is hidden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HideQrEventExecute(object sender, EventArgs e)
        {
            Animation storyboard = new Animation();
            var translateAnimation = new Animation(d => PopupQR.TranslationY = d, PopupQR.TranslationY, 450, Easing.SinInOut);
            var opacityAnimation = new Animation(o => BackgroundPopupQR.Opacity = o, 0.8, 0, Easing.SinInOut);

            // The popup slides to 450 over the whole 600 ms, while the background fades from 180
            // ms, and the completion hides it.
            storyboard.Add(0.3, 1, opacityAnimation);
            storyboard.Add(0, 1, translateAnimation);

            Device.BeginInvokeOnMainThread(() =>
            {
                storyboard.Commit(this, "FadeIn", 16, 600, null, (action, b) => { BackgroundPopupQR.IsVisible = false; });
            });
        }

        /// <summary>
        /// Closes the search or the parking resume before leaving the page
        /// </summary>
        /// <returns>True if the back button has been handled</returns>
        protected override bool OnBackButtonPressed()
        {
            // The back button first closes an open search, then an open parking resume. Only when
            // neither is open does it leave the page.
            if (searchControl.IsSearchOpen)
            {
                searchControl.CloseSearchView();
                return true;
            }
            if (ParkingResume.TranslationY <= 0)
            {
                CloseParkingResumeEventExecute(null, null);
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Called when the page appears.
        /// </summary>
        protected override void OnAppearing()
        {
            #region Events Subscription
            // Each handler added here is removed in OnDisappearing, so repeated appearances do not
            // stack duplicate handlers.
            MainPageViewModel vmMainPage = ViewModel as MainPageViewModel;
            vmMainPage.HidePopupNews += ViewModel_HidePopupNews;
            vmMainPage.HideRoutesEvent += ViewModel_HideRoutesEventExecute;
            vmMainPage.AddPinsEvent += Map_AddPinsEventExecuteAsync;
            vmMainPage.IsShowingUser += Map_IsShowingUser;
            vmMainPage.ShowPoiRouteOnMapEvent += Map_ShowPoiRouteOnMapEventExecute;
            vmMainPage.CenterMapEvent += Map_CenterMapEventExecute;
            vmMainPage.CloseParkingResumeEvent += CloseParkingResumeEventExecute;
            vmMainPage.CloseSearchEvent += ViewModel_CloseSearchEvent;
            //Search and Filter
            PopUpUtils.OpenSearchEvent += ViewModel_OpenSearchEvent;
            vmMainPage.ShowGpsChooseAppEvent += ViewModel_ShowGpsChooseAppEvent;
            vmMainPage.HideGpsChooseAppEvent += ViewModel_HideGpsChooseAppEvent;
            vmMainPage.FilterPinsEvent += FilterPinsEventExecute;
            //QR
            vmMainPage.ShowQrEvent += ShowQrEventExecute;
            ((IQRViewModel)vmMainPage.ShellViewModel).ShowQrEvent += vmMainPage.DeepLinkEventRaised; 
            vmMainPage.HideQrEvent += HideQrEventExecute;

            #endregion

            // CreateMapView is async void, so OnAppearing continues once the method reaches its
            // first await.
            if (_firstLaunch)
            {
                CreateMapView();
            }

            base.OnAppearing();
        }

        /// <summary>
        /// Executed when qr button display event
        /// </summary>
        private void DisplayQrButtonEventExecute(object sender, EventArgs e)
        {
            (ViewModel as MainPageViewModel).Model.IsQrBtnVisible = true;
        }

        /// <summary>
        /// Executed when qr button remove event
        /// </summary>
        private void RemoveQrButtonEventExecute(object sender, EventArgs e)
        {
            (ViewModel as MainPageViewModel).Model.IsQrBtnVisible = false;
        }

        /// <summary>
        /// Called when our view disappears
        /// </summary>
        protected override void OnDisappearing()
        {
            // Clearing the flag means returning to the page keeps the existing map instead of
            // building a new one.
            _firstLaunch = false;
            #region Events Unsubscription
            MainPageViewModel vmMainPage = ViewModel as MainPageViewModel;
            vmMainPage.HidePopupNews -= ViewModel_HidePopupNews;
            vmMainPage.HideRoutesEvent -= ViewModel_HideRoutesEventExecute;
            vmMainPage.AddPinsEvent -= Map_AddPinsEventExecuteAsync;
            vmMainPage.IsShowingUser -= Map_IsShowingUser;
            vmMainPage.ShowPoiRouteOnMapEvent -= Map_ShowPoiRouteOnMapEventExecute;
            vmMainPage.CenterMapEvent -= Map_CenterMapEventExecute;
            vmMainPage.CloseParkingResumeEvent -= CloseParkingResumeEventExecute;
            vmMainPage.CloseSearchEvent -= ViewModel_CloseSearchEvent;
            PopUpUtils.OpenSearchEvent -= ViewModel_OpenSearchEvent;
            vmMainPage.ShowGpsChooseAppEvent -= ViewModel_ShowGpsChooseAppEvent;
            vmMainPage.HideGpsChooseAppEvent -= ViewModel_HideGpsChooseAppEvent;
            vmMainPage.FilterPinsEvent -= FilterPinsEventExecute;
            vmMainPage.ShowQrEvent -= ShowQrEventExecute;
            vmMainPage.HideQrEvent -= HideQrEventExecute;
            ((IQRViewModel)vmMainPage.ShellViewModel).ShowQrEvent -= vmMainPage.DeepLinkEventRaised;
            #endregion

            base.OnDisappearing();
        }
    }
    #endregion
}
