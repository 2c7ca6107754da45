/*
 * Backs the page where the user records where the car is parked: a parking chosen from a
 * searchable list sorted by distance, a level, an optional pictogram and a spot number. Commands
 * bound from the page change these values and raise events that the page answers with animations
 * and focus changes, so the view model never touches controls itself. LoadData resolves the
 * parking data manager and fills the prompt texts. NavigatedTo can then prefill every field from
 * an existing car location when the edit flow opens the page. Confirming stores the location as an
 * application property and as a persistent property, then may open a parking-card popup.
 */
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Helpers;
using CyviTec.Common.XForms.Views;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations.IxrevoApi;
using TalraNix.Communication.Classes;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using TalraNix.UI.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.SaveLocation.ViewModels
{
    public class MainPageViewModel : BaseViewModel, INavigated
    {
        #region Private Members

        /// <summary>
        /// Set only in NavigatedTo when the "FromEditCarLocation" key is present. When set, SetText
        /// shows the prefilled parking name, and both back commands drop the current page from the
        /// navigation stack before going back.
        /// </summary>
        private bool _fromEditCarLocation;
        /// <summary>
        /// Resolved in LoadData. LoadParkingList reads it without a null check, so the list can
        /// only be loaded after LoadData has run.
        /// </summary>
        private DataManager<IList<Parking>> _parkingManager;
        private string _selectedParkingText;
        private Color _selectedParkingTextColor;
        private string _selectedLevelText;
        private Color _selectedLevelTextColor;
        private string _selectedPictoText;
        private string _selectedPicto;
        private Color _selectedPictoTextColor;
        private string _spotNumber;
        /// <summary>
        /// Holds the full parking list, sorted by distance; search results are always built from
        /// it.
        /// </summary>
        private ObservableCollection<Parking> _parkingList;
        /// <summary>
        /// This is what the result list displays; it is replaced as a whole on every search or
        /// reset. Parking objects go into it directly, so each Parking is also a SearchResult.
        /// </summary>
        private ObservableCollection<SearchResult> _searchResultList;
        private Parking _selectedParking;
        private string _selectedLevel;
        /// <summary>
        /// Read once in the constructor; the page slides the pictogram panel down by this many
        /// units to move it off screen.
        /// </summary>
        private double _heightScreen;
        private string _searchText;
        private bool _hasNoResult;
        private string _searchBarPlaceholder;
        /// <summary>
        /// Font size of the spot-number prompt: 12 when the language is PL, 15 otherwise.
        /// </summary>
        private double _insertSpotNumberFontSize;

        #endregion

        #region Public Events

        /// <summary>
        /// These events let the page act on its own controls: open or close the search overlay,
        /// flip the cards after a confirm, slide the pictogram panel, and focus the level picker.
        /// Each one is raised with null EventArgs.
        /// </summary>
        public event EventHandler OpenSearchEvent;
        public event EventHandler CloseSearchEvent;
        public event EventHandler confirmLocationEvent;
        public event EventHandler OpenPictoControl;
        public event EventHandler ClosePictoControl;
        public event EventHandler FocusLevelPicker;

        #endregion

        #region Public Properties

        public string SelectedParkingText
        {
            get { return _selectedParkingText; }
            set { SetField(ref _selectedParkingText, value, "SelectedParkingText"); }
        }

        public Color SelectedParkingTextColor
        {
            get { return _selectedParkingTextColor; }
            set { SetField(ref _selectedParkingTextColor, value, "SelectedParkingTextColor"); }
        }

        public string SelectedLevelText
        {
            get { return _selectedLevelText; }
            set { SetField(ref _selectedLevelText, value, "SelectedLevelText"); }
        }

        public Color SelectedLevelTextColor
        {
            get { return _selectedLevelTextColor; }
            set { SetField(ref _selectedLevelTextColor, value, "SelectedLevelTextColor"); }
        }

        public string SelectedPictoText
        {
            get { return _selectedPictoText; }
            set { SetField(ref _selectedPictoText, value, "SelectedPictoText"); }
        }

        public string SelectedPicto
        {
            get { return _selectedPicto; }
            set { SetField(ref _selectedPicto, value, "SelectedPicto"); }
        }

        public Color SelectedPictoTextColor
        {
            get { return _selectedPictoTextColor; }
            set { SetField(ref _selectedPictoTextColor, value, "SelectedPictoTextColor"); }
        }

        public string SpotNumber
        {
            get { return _spotNumber; }
            set { SetField(ref _spotNumber, value, "SpotNumber"); }
        }

        public ObservableCollection<Parking> ParkingList
        {
            get { return _parkingList; }
            set { SetField(ref _parkingList, value, "ParkingList"); }
        }

        public ObservableCollection<SearchResult> SearchResultList
        {
            get { return _searchResultList; }
            set { SetField(ref _searchResultList, value, "SearchResultList"); }
        }

        public Parking SelectedParking
        {
            get { return _selectedParking; }
            set { SetField(ref _selectedParking, value, "SelectedParking"); }
        }

        public string SelectedLevel
        {
            get { return _selectedLevel; }
            // Besides storing the level, the setter copies it into the level label and switches
            // the label to the chosen-value color, replacing the placeholder prompt. These two
            // extra steps run even when SetField finds the value unchanged.
            set
            {
                SetField(ref _selectedLevel, value, "SelectedLevel");
                SelectedLevelText = value;
                SelectedLevelTextColor = Color.FromHex("#003975");
            }
        }

        public double HeightScreen
        {
            get { return _heightScreen; }
            set { SetField(ref _heightScreen, value, "HeightScreen"); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { SetField(ref _searchText, value, "SearchText"); }
        }

        public bool HasNoResult
        {
            get { return _hasNoResult; }
            set { SetField(ref _hasNoResult, value, "HasNoResult"); }
        }

        public string SearchBarPlaceholder
        {
            get { return _searchBarPlaceholder; }
            set { SetField(ref _searchBarPlaceholder, value, "SearchBarPlaceholder"); }
        }

        public double InsertSpotNumberFontSize
        {
            get { return _insertSpotNumberFontSize; }
            set { SetField(ref _insertSpotNumberFontSize, value, "InsertSpotNumberFontSize"); }
        }

        public IScreenSizeService ScreenSizeService { get; set; }

        /// <summary>
        /// Each getter builds a new Command on every read. None has a CanExecute, so they are
        /// always enabled.
        /// </summary>
        public ICommand BackCommand
        {
            get { return (new Command(BackCommandExecute)); }
        }

        public ICommand BackCommandWithParam
        {
            get { return (new Command(BackCommandWithParamExecute)); }
        }

        public ICommand ConfirmCommand
        {
            get { return (new Command(ConfirmCommandExecute)); }
        }

        public ICommand SelectParkingCommand
        {
            get { return (new Command(SelectParkingCommandExecute)); }
        }

        public ICommand SelectLevelCommand
        {
            get { return (new Command(SelectLevelCommandExecute)); }
        }

        public ICommand SelectPictoCommand
        {
            get { return (new Command(SelectPictoCommandExecute)); }
        }

        public ICommand ItemSelectedCommand
        {
            get { return (new Command<Parking>(ItemSelectedCommandExecute)); }
        }

        public ICommand ClosePictoControlCommand
        {
            get { return (new Command(ClosePictoControlCommandExecute)); }
        }

        public ICommand SelectPictoFromList
        {
            get { return (new Command<string>(SelectPictoFromListExecute)); }
        }

        public ICommand TextSearchCommand
        {
            get { return (new Command(TextSearchCommandExecute)); }
        }

        public ICommand SearchFocusCommand
        {
            get { return (new Command(SearchFocusCommandExecute)); }
        }

        public ICommand CancelSearchCommand
        {
            get { return (new Command(CancelSearchCommandExecute)); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Takes the screen height from the platform service and picks the prompt font size from
        /// the current language.
        /// </summary>
        public MainPageViewModel(IUnityContainer container, IShellViewModel shellViewModel)
            : base(container, shellViewModel)
        {
            Title = "MyModule Main Page";

            //Screen Size
            ScreenSizeService = DependencyService.Get<IScreenSizeService>();
            Size screenSize = ScreenSizeService.GetScreenSize();
            HeightScreen = screenSize.Height;

            if (TranslatorManager.GetLanguage() == (int)CyviTec.Common.Language.PL)
            {
                InsertSpotNumberFontSize = 12;
            }
            else
            {
                InsertSpotNumberFontSize = 15;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Prefills the form for the edit flow. SelectedParking must be set before SetText, because
        /// SetText reads it to show the parking's name. The level is set after SetText, because
        /// SetText resets the level label to its prompt and setting SelectedLevel writes the level
        /// back. A stored pictogram clears the pictogram prompt text, so only the image shows.
        /// </summary>
        public override async void NavigatedTo(NavigationParameters navigationParameters)
        {
            if (navigationParameters.Parameters.ContainsKey("FromEditCarLocation"))
            {
                _fromEditCarLocation = true;

                if (navigationParameters.Parameters.ContainsKey("CarLocation"))
                {
                    var carLocation = navigationParameters.Parameters["CarLocation"] as CyviTec.DataTransferObjects.DTO.CarLocation;

                    SelectedParking = carLocation.SelectedParking;
                    await SetText();

                    // An empty stored level leaves the prompt in place and SelectedLevel unset, so
                    // Confirm will still ask for a level.
                    if (!string.IsNullOrEmpty(carLocation.NumLevel))
                    {
                        SelectedLevel = carLocation.NumLevel;
                    }

                    SelectedPicto = carLocation.Pictogram;

                    if (!string.IsNullOrEmpty(SelectedPicto))
                    {
                        SelectedPictoText = "";
                    }

                    SpotNumber = carLocation.NumSpot;
                }
            }
        }

        public void NavigatedFrom()
        {
        }

        /// <summary>
        /// Resolves the data manager first, so the list can load later when the user opens the
        /// parking search.
        /// </summary>
        public override async void LoadData(NavigationParameters navigationParameters)
        {
            _parkingManager = Container.Resolve<DataManager<IList<Parking>>>();
            await SetText();
        }

        /// <summary>
        /// Resets the three labels to their translated, upper-cased prompts in the placeholder
        /// color. In the edit flow with a parking already chosen, it then shows that parking's name
        /// in the chosen-value color.
        /// </summary>
        private async Task SetText()
        {
            SearchBarPlaceholder = await TranslatorManager.GetTranslation("searchParking");
            SelectedParkingText = (await TranslatorManager.GetTranslation("selectParking")).ToUpper();
            SelectedParkingTextColor = Color.FromHex("#cacaca");
            SelectedLevelText = (await TranslatorManager.GetTranslation("selectLevel")).ToUpper();
            SelectedLevelTextColor = Color.FromHex("#cacaca");
            SelectedPictoText = (await TranslatorManager.GetTranslation("selectPicto")).ToUpper();
            SelectedPictoTextColor = Color.FromHex("#cacaca");

            if (_fromEditCarLocation && SelectedParking != null)
            {
                SelectedParkingText = SelectedParking.nameField;
                SelectedParkingTextColor = Color.FromHex("#003975");
            }
        }

        /// <summary>
        /// Uses the manager's cached data and fetches only when that cache is null. If nothing
        /// comes back, both lists keep their earlier contents.
        /// </summary>
        private async void LoadParkingList()
        {
            IList<Parking> parkings = _parkingManager.Data;

            if (parkings == null)
            {
                parkings = await _parkingManager.GetData(false);
            }

            if (parkings != null)
            {
                // The user's position is read from the shell's "UserPosition" application property
                // and passed to the helper that fills in each parking's distance.
                var location = (Position)ShellViewModel.GetApplicationProperty("UserPosition");

                // ToList copies only the list, not the Parking objects. So the properties the
                // helper sets are visible on the same objects, which the next line sorts.
                ParkingPropertiesHelper.AddParkingProperties(parkings.ToList(), location,
                    ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor);
                // Sorts nearest first, for example by distances 0.4, 1.2, 3.0, so both lists open
                // with the closest parking.
                parkings = parkings.OrderBy(p => p.DistanceParkingAsDouble).ToList();

                ParkingList = new ObservableCollection<Parking>(parkings);
                SearchResultList = new ObservableCollection<SearchResult>(parkings);
            }
        }

        #endregion

        #region Event Members

        #region Cancel Search

        private void CancelSearchCommandExecute()
        {
            RaiseCloseSearch();
        }

        #endregion

        #region Search Focus

        /// <summary>
        /// Clears the placeholder while the user types. RaiseCloseSearch and an empty search both
        /// restore it.
        /// </summary>
        private void SearchFocusCommandExecute()
        {
            SearchBarPlaceholder = string.Empty;
        }
        #endregion

        #region Text Search

        /// <summary>
        /// Does nothing until the list has loaded. Text of two or more characters starts a search.
        /// A single character leaves the previous results showing. Empty text restores the
        /// placeholder and the full list, and HasNoResult is cleared first so a stale message goes
        /// away.
        /// </summary>
        private async void TextSearchCommandExecute()
        {
            HasNoResult = false;
            if (ParkingList == null)
                return;

            string textToSearch = SearchText;

            if (!string.IsNullOrEmpty(textToSearch))
            {
                if (textToSearch.Length >= 2)
                {
                    // call search method async
                    Search(textToSearch);
                }
            }
            else
            {
                SearchBarPlaceholder = await TranslatorManager.GetTranslation("searchParking");
                SearchResultList = new ObservableCollection<SearchResult>(ParkingList);
            }
        }

        /// <summary>
        /// Filters on a worker thread. A parking matches when its lower-cased name or city name
        /// contains the trimmed, lower-cased text. For example, " Gare " becomes "gare" and matches
        /// "Gare du Nord". A parking with neither a name nor a city name is skipped.
        /// </summary>
        public async void Search(string text)
        {
            var listTemp = new List<Parking>();
            await Task.Run(() =>
            {
                foreach (Parking parking in ParkingList)
                {
                    // Get information into a string form for comparison
                    if (!string.IsNullOrEmpty(parking.nameField) || (parking.cityField != null && !string.IsNullOrEmpty(parking.cityField.nameField)))
                    {
                        string nameToCheck = (parking.nameField ?? string.Empty).ToLower();
                        string cityToCheck = string.Empty;

                        if (parking.cityField != null && parking.cityField.nameField != null)
                        {
                            cityToCheck = parking.cityField.nameField.ToLower();
                        }

                        string textToSearch = text.ToLower().Trim();

                        if (nameToCheck.Contains(textToSearch) || (!string.IsNullOrEmpty(cityToCheck) && cityToCheck.Contains(textToSearch)))
                        {
                            // The Contains checks keep each parking in the results at most once.
                            if (!listTemp.Contains(parking))
                            {
                                listTemp.Add(parking);
                            }
                        }
                        else
                        {
                            if (listTemp.Contains(parking))
                            {
                                listTemp.Remove(parking);
                            }
                        }
                    }
                }

                // Bound properties are changed on the UI thread only.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Drops results whose text no longer equals SearchText. For example, if "pa"
                    // finishes after the user has typed "par", its results are discarded and
                    // cannot overwrite the newer search.
                    if (text != SearchText)
                        return;
                    SearchResultList = new ObservableCollection<SearchResult>(listTemp);

                    // Check if the special message must be shown
                    if (SearchResultList == null || SearchResultList.Count == 0)
                    {
                        HasNoResult = true;
                    }
                    else
                    {
                        HasNoResult = false;
                    }
                });
            });
        }

        #endregion

        #region Back Command Action

        /// <summary>
        /// In the edit flow, the top page is removed from both the navigation stack and the shell's
        /// page list before NavigateToPrevious runs.
        /// </summary>
        private void BackCommandExecute()
        {
            if (_fromEditCarLocation)
            {
                var currentPage = ShellViewModel.PagesManager.NavigationPage.Navigation.NavigationStack[ShellViewModel.PagesManager.NavigationPage.Navigation.NavigationStack.Count - 1];
                ShellViewModel.PagesManager.NavigationPage.Navigation.RemovePage(currentPage);
                ShellViewModel.PagesManager.Pages.Remove(currentPage);
            }

            ShellViewModel.NavigateToPrevious();
        }

        #endregion

        #region Back Command With Param Action

        /// <summary>
        /// Goes back the same way as BackCommandExecute. It passes the chosen parking under
        /// "ParkingsSelected", and only when one has been picked.
        /// </summary>
        private void BackCommandWithParamExecute()
        {
            if (_fromEditCarLocation)
            {
                var currentPage = ShellViewModel.PagesManager.NavigationPage.Navigation.NavigationStack[ShellViewModel.PagesManager.NavigationPage.Navigation.NavigationStack.Count - 1];
                ShellViewModel.PagesManager.NavigationPage.Navigation.RemovePage(currentPage);
                ShellViewModel.PagesManager.Pages.Remove(currentPage);
            }

            var navParam = new NavigationParameters();

            if (SelectedParking != null)
            {
                navParam.Parameters.Add("ParkingsSelected", SelectedParking);
            }

            ShellViewModel.NavigateToPrevious(false, navParam);
        }

        #endregion

        #region Confirm Command Action

        /// <summary>
        /// A parking and a level are required; the pictogram and spot number are optional and may
        /// be null. Each missing requirement shows its own warning, checking the parking first.
        /// </summary>
        private async void ConfirmCommandExecute()
        {
            if (SelectedParking == null)
            {
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoParkingSelected"), "Ok");
            }
            else if (string.IsNullOrEmpty(SelectedLevel))
            {
                await ShellViewModel.ShowMessage(await TranslatorManager.GetTranslation("Warning"), await TranslatorManager.GetTranslation("NoLevelSelected"), "Ok");
            }
            else
            {
                var carLocation = new CyviTec.DataTransferObjects.DTO.CarLocation();
                carLocation.SelectedParking = SelectedParking;
                carLocation.NumLevel = SelectedLevel;
                carLocation.Pictogram = SelectedPicto;
                carLocation.NumSpot = SpotNumber;
                // The same CarLocation object is stored as an application property and saved as a
                // persistent property under the same key.
                ShellViewModel.SetApplicationProperty("CarLocation", carLocation);

                ShellViewModel.SavePersistentPropertyAsync("CarLocation", carLocation);

                // The page flips its cards on this event.
                if (confirmLocationEvent != null)
                {
                    confirmLocationEvent(this, null);
                }

                await CallAuthorizedService(async () =>
                {
                    // When the user's token does not test as valid and the current country's ISO
                    // code is BE, FR, DE or AU, the parking-card popup opens after a 750 ms wait.
                    // It receives a null "SaveLocationPageKey" parameter.
                    bool parkingCardConnected = await IxrevoApiOperations.TestTokenIsValid(ShellViewModel.GetUserToken());
                    var country = ShellViewModel.GetApplicationProperty("Country") as Country;

                    if (!parkingCardConnected && country != null && country.ISO != null)
                    {
                        if (country.ISO.Equals("BE") || country.ISO.Equals("FR") || country.ISO.Equals("DE") || country.ISO.Equals("AU"))
                        {
                            await Task.Delay(750);
                            var navigationParameters = new NavigationParameters();
                            navigationParameters.Parameters.Add("SaveLocationPageKey", null);
                            ShellViewModel.NavigateToPage(typeof(PCardPopup), true, navigationParameters);
                        }
                    }
                });
            }
        }

        #endregion

        #region Select Parking Command Action

        /// <summary>
        /// Raises the event that opens the search overlay, then waits 500 ms before loading the
        /// list.
        /// </summary>
        private async void SelectParkingCommandExecute()
        {
            if (OpenSearchEvent != null)
            {
                OpenSearchEvent(this, null);
            }

            await Task.Delay(500);
            LoadParkingList();
        }

        #endregion

        #region Select Level Command Action

        private void SelectLevelCommandExecute()
        {
            FocusLevelPicker?.Invoke(this, null);
        }

        #endregion

        #region Select Pictogram Command Action

        private void SelectPictoCommandExecute()
        {
            if (OpenPictoControl != null)
            {
                OpenPictoControl(this, null);
            }
        }

        #endregion

        #region Close Picto Control Command Action

        private void ClosePictoControlCommandExecute()
        {
            RaiseClosePictoControl();
        }

        #endregion

        #region Item Selected Command Action

        /// <summary>
        /// Shows the chosen parking's name in the chosen-value color, then closes the search.
        /// </summary>
        private void ItemSelectedCommandExecute(Parking parking)
        {
            SelectedParking = parking;
            SelectedParkingText = parking.nameField;
            SelectedParkingTextColor = Color.FromHex("#003975");

            RaiseCloseSearch();
        }

        #endregion

        #region Select Pictogram From List Action

        /// <summary>
        /// Clears the prompt text so that only the chosen image shows.
        /// </summary>
        private void SelectPictoFromListExecute(string image)
        {
            RaiseClosePictoControl();
            SelectedPictoText = "";
            SelectedPicto = image;
        }

        #endregion

        #region Raise Event Functions

        private void RaiseClosePictoControl()
        {
            if (ClosePictoControl != null)
            {
                ClosePictoControl(this, null);
            }
        }

        /// <summary>
        /// Closes the overlay, then restores the placeholder that SearchFocusCommandExecute
        /// cleared.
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

        #region Generic Functions

        /// <summary>
        /// These base error hooks are overridden to do nothing on this page.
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



        #endregion
    }
}
