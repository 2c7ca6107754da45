/*
 * View model for a country-selection screen that shows nine country flags, highlights the chosen
 * one and saves the choice. LoadData resolves a country data manager and starts an asynchronous
 * load that fills CountriesList, puts each country's name into the matching per-flag text property
 * and restores any country already stored in the shell. Tapping a flag sends an ISO code to
 * SelectCountryCommandExecute, which sets SelectedCountry and gives that flag full opacity while
 * dimming the rest. ConfirmCommandExecute then stores the country, sends it to a notification
 * service and either resets the session and returns to root (when opened from settings) or
 * replaces the root page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CyviTec.Common.XForms.Classes;
using CyviTec.Common.XForms.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations;
using CyviTec.Views;
using TalraNix.Core.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Collections.ObjectModel;
using TalraNix.Communication.Classes;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.ViewModels
{
    /// <summary>
    /// Class that represents the Select country page view's view model.
    /// </summary> 
    public class SelectCountryPageViewModel : BaseViewModel, INavigated
    {
        #region Fields
        /// <summary>
        /// Resolved from the container in LoadData, so LoadCountriesList must run after that
        /// assignment or GetData would be called on null.
        /// </summary>
        private DataManager<IList<Country>> _countryManager;
        /// <summary>
        /// Set once in the constructor when the navigation parameters carry "FromSettings"; it
        /// decides which branch ConfirmCommandExecute takes after saving.
        /// </summary>
        private bool _fromSettings = false;
        /// <summary>
        /// Starts true and is only cleared by the constructor (settings path) or by
        /// LoadCountriesList's finally block; while true, the load waits before fetching.
        /// </summary>
        private bool _isScreenNotReady = true;
        /// <summary>
        /// Mirrors IsScreenNotReady on the other path: the constructor clears it for a normal
        /// launch, otherwise it stays true until the country list has loaded.
        /// </summary>
        private bool _isCountryTextNotReady = true;
        #endregion

        #region Events
        /// <summary>
        /// Called when a country is selected.
        /// </summary>
        public event EventHandler SelectCountryEvent;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the countries list.
        /// </summary>
        private ObservableCollection<Country> _countriesList;
        /// <summary>
        /// Stays null until LoadCountriesList gets a non-null result, so members that read it must
        /// tolerate or avoid a null list.
        /// </summary>
        public ObservableCollection<Country> CountriesList
        {
            get => _countriesList;
            set => SetField(ref _countriesList, value);
        }

        /// <summary>
        /// Gets or sets the color of the confirm text
        /// </summary>
        private string _confirmTextColor;
        public string ConfirmTextColor
        {
            get => _confirmTextColor;
            set => SetField(ref _confirmTextColor, value);
        }

        /// <summary>
        /// Gets or sets the confirm command background color.
        /// </summary>
        private string _confirmBackgroundColor;
        public string ConfirmBackgroundColor
        {
            get => _confirmBackgroundColor;
            set => SetField(ref _confirmBackgroundColor, value);
        }

        /// <summary>
        /// Gets or sets whether a country is selected from the picker
        /// </summary>
        private bool _isCountrySelected;
        /// <summary>
        /// Becomes true as soon as a non-null ISO code is chosen, even if that code matched no
        /// country, so ConfirmCommandExecute also checks SelectedCountry.
        /// </summary>
        public bool IsCountrySelected
        {
            get => _isCountrySelected;
            set => SetField(ref _isCountrySelected, value);
        }

        /// <summary>
        /// Gets or sets the selected country.
        /// </summary>
        private Country _selectedCountry;
        /// <summary>
        /// Holds the list entry matched by ISO code; it is null when the list is not loaded yet or
        /// no entry has that code.
        /// </summary>
        public Country SelectedCountry
        {
            get => _selectedCountry;
            set => SetField(ref _selectedCountry, value);
        }

        /// <summary>
        /// Gets or sets whether to show the back button or not.
        /// </summary>
        private bool _showBackButton;
        public bool ShowBackButton
        {
            get => _showBackButton;
            set => SetField(ref _showBackButton, value);
        }

        /// <summary>
        /// Bound to the view; see _isScreenNotReady for when it turns false.
        /// </summary>
        public bool IsScreenNotReady
        {
            get => _isScreenNotReady;
            set => SetField(ref _isScreenNotReady, value);
        }

        /// <summary>
        /// Bound to the view; see _isCountryTextNotReady for when it turns false.
        /// </summary>
        public bool IsCountryTextNotReady
        {
            get => _isCountryTextNotReady;
            set => SetField(ref _isCountryTextNotReady, value);
        }

        /// <summary>
        /// One opacity per flag image; each holds 0.4 (dimmed) or 1 (highlighted), and at most one
        /// is set to 1 by a single selection.
        /// </summary>
        private double _opacityAustriaImage;
        public double OpacityAustriaImage
        {
            get => _opacityAustriaImage;
            set => SetField(ref _opacityAustriaImage, value);
        }

        private double _opacityBelgiumImage;
        public double OpacityBelgiumImage
        {
            get => _opacityBelgiumImage;
            set => SetField(ref _opacityBelgiumImage, value);
        }

        private double _opacityFranceImage;
        public double OpacityFranceImage
        {
            get => _opacityFranceImage;
            set => SetField(ref _opacityFranceImage, value);
        }

        private double _opacityGermanyImage;
        public double OpacityGermanyImage
        {
            get => _opacityGermanyImage;
            set => SetField(ref _opacityGermanyImage, value);
        }

        private double _opacityItalyImage;
        public double OpacityItalyImage
        {
            get => _opacityItalyImage;
            set => SetField(ref _opacityItalyImage, value);
        }

        private double _opacityNetherlandsImage;
        public double OpacityNetherlandsImage
        {
            get => _opacityNetherlandsImage;
            set => SetField(ref _opacityNetherlandsImage, value);
        }

        private double _opacityPolandImage;
        public double OpacityPolandImage
        {
            get => _opacityPolandImage;
            set => SetField(ref _opacityPolandImage, value);
        }

        private double _opacityRomaniaImage;
        public double OpacityRomaniaImage
        {
            get => _opacityRomaniaImage;
            set => SetField(ref _opacityRomaniaImage, value);
        }

        private double _opacitySpainImage;
        public double OpacitySpainImage
        {
            get => _opacitySpainImage;
            set => SetField(ref _opacitySpainImage, value);
        }

        /// <summary>
        /// One display name per flag, filled from Country.Name by SetCountryNameText; a flag whose
        /// ISO code is missing from the loaded list keeps a null text.
        /// </summary>
        private string _austriaText;
        public string AustriaText
        {
            get => _austriaText;
            set => SetField(ref _austriaText, value);
        }
        private string _belgiumText;

        public string BelgiumText
        {
            get => _belgiumText;
            set => SetField(ref _belgiumText, value);
        }

        private string _franceText;
        public string FranceText
        {
            get => _franceText;
            set => SetField(ref _franceText, value);
        }

        private string _germanyText;
        public string GermanyText
        {
            get => _germanyText;
            set => SetField(ref _germanyText, value);
        }

        private string _italyText;
        public string ItalyText
        {
            get => _italyText;
            set => SetField(ref _italyText, value);
        }

        private string _netherlandsText;
        public string NetherlandsText
        {
            get => _netherlandsText;
            set => SetField(ref _netherlandsText, value);
        }

        private string _polandText;
        public string PolandText
        {
            get => _polandText;
            set => SetField(ref _polandText, value);
        }

        private string _romaniaText;
        public string RomaniaText
        {
            get => _romaniaText;
            set => SetField(ref _romaniaText, value);
        }

        private string _spainText;
        public string SpainText
        {
            get => _spainText;
            set => SetField(ref _spainText, value);
        }
        #endregion

        #region Commands Properties
        /// <summary>
        /// Gets the confirm command.
        /// </summary>
        public ICommand ConfirmCommand => new Command(ConfirmCommandExecute);

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public ICommand BackCommand => new Command(BackCommandExecute);

        /// <summary>
        /// Gets the select country command.
        /// </summary>
        public ICommand SelectCountryCommand => new Command<string>(SelectCountryCommandExecute);
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the SelectCountryPageViewModel class.
        /// </summary>
        /// <param name="container">Unity container.</param>
        /// <param name="shellViewModel">Shell view model.</param>
        /// <param name="navigationParameters">Navigation parameters.</param>
        public SelectCountryPageViewModel(IUnityContainer container, IShellViewModel shellViewModel, NavigationParameters navigationParameters)
            : base(container, shellViewModel)
        {
            // Starting colors for the confirm button; SelectCountryItem swaps them for a second
            // pair once an item is picked.
            ConfirmTextColor = "#ffffff";
            ConfirmBackgroundColor = "#afafaf";

            // Every flag begins dimmed until a country is selected or restored from the shell.
            SetOpacityFlags();

            // On the settings path the wait in LoadCountriesList is skipped because
            // IsScreenNotReady becomes false here; the country texts stay marked not ready until
            // loading ends.
            if (navigationParameters.Parameters.ContainsKey("FromSettings"))
            {
                _fromSettings = true;
                IsScreenNotReady = false;
                // Removing the key means later readers of this same parameters object no longer
                // see the flag.
                navigationParameters.Parameters.Remove("FromSettings");
            }
            else
            {
                // On a normal launch the texts are marked ready at once while the screen itself
                // stays not ready through the delayed load.
                IsCountryTextNotReady = false;
            }
        }

        #endregion

        #region INavigated Implementation
        /// <summary>
        /// Go to the view associated with its view model.
        /// </summary>
        /// <param name="navigationParameters">Parameters of navigation.</param>
        public void NavigatedTo (NavigationParameters navigationParameters)
        {
        }

        /// <summary>
        /// View model leaving.
        /// </summary>
        public void NavigatedFrom ()
        {
        }
        #endregion

        #region BaseViewModel Implementation
        /// <summary>
        /// Prepare the data to show on this screen if necessary.
        /// </summary>
        /// <param name="navigationParameters">Navigation parameters.</param>
        public override void LoadData(NavigationParameters navigationParameters)
        {
            // Must precede LoadCountriesList, which reads _countryManager.
            _countryManager = Container.Resolve<DataManager<IList<Country>>>();

            // Not awaited: LoadCountriesList is async void, so LoadData returns before the
            // countries arrive.
            LoadCountriesList();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Puts every flag into the dimmed 0.4 state, the same state each selection branch gives
        /// the flags that are not chosen.
        /// </summary>
        private void SetOpacityFlags()
        {
            OpacityAustriaImage = 0.4;
            OpacityBelgiumImage = 0.4;
            OpacityFranceImage = 0.4;
            OpacityGermanyImage = 0.4;
            OpacityItalyImage = 0.4;
            OpacityNetherlandsImage = 0.4;
            OpacityPolandImage = 0.4;
            OpacityRomaniaImage = 0.4;
            OpacitySpainImage = 0.4;
        }

        /// <summary>
        /// Action on select button.
        /// </summary>
        /// <param name="ISO">Country ISO code.</param>
        private void SelectCountryCommandExecute(string ISO)
        {
            // A null code is ignored entirely, leaving the previous selection and opacities
            // unchanged.
            if (ISO == null)
                return;

            IsCountrySelected = true;
            // Matching is by exact ISO string; with no loaded list or no match SelectedCountry
            // becomes null even though IsCountrySelected was just set.
            SelectedCountry = CountriesList?.FirstOrDefault(x => x.ISO == ISO);

            // Exactly one branch raises its flag to 1 and resets the other eight to 0.4; for
            // example "FR" gives OpacityFranceImage 1 and all others 0.4. A code none of the nine
            // branches recognize changes no opacity, so the previous highlight remains.
            if (ISO.Equals("AU"))
            {
                OpacityAustriaImage = 1;
                OpacityBelgiumImage = 0.4;
                OpacityFranceImage = 0.4;
                OpacityGermanyImage = 0.4;
                OpacityItalyImage = 0.4;
                OpacityNetherlandsImage = 0.4;
                OpacityPolandImage = 0.4;
                OpacityRomaniaImage = 0.4;
                OpacitySpainImage = 0.4;
            }

            else if (ISO.Equals("BE"))
            {
                OpacityAustriaImage = 0.4;
                OpacityBelgiumImage = 1;
                OpacityFranceImage = 0.4;
                OpacityGermanyImage = 0.4;
                OpacityItalyImage = 0.4;
                OpacityNetherlandsImage = 0.4;
                OpacityPolandImage = 0.4;
                OpacityRomaniaImage = 0.4;
                OpacitySpainImage = 0.4;
            }
            else if (ISO.Equals("FR"))
            {
                OpacityAustriaImage = 0.4;
                OpacityBelgiumImage = 0.4;
                OpacityFranceImage = 1;
                OpacityGermanyImage = 0.4;
                OpacityItalyImage = 0.4;
                OpacityNetherlandsImage = 0.4;
                OpacityPolandImage = 0.4;
                OpacityRomaniaImage = 0.4;
                OpacitySpainImage = 0.4;
            }
            else if (ISO.Equals("DE"))
            {
                OpacityAustriaImage = 0.4;
                OpacityBelgiumImage = 0.4;
                OpacityFranceImage = 0.4;
                OpacityGermanyImage = 1;
                OpacityItalyImage = 0.4;
                OpacityNetherlandsImage = 0.4;
                OpacityPolandImage = 0.4;
                OpacityRomaniaImage = 0.4;
                OpacitySpainImage = 0.4;
            }
            else if (ISO.Equals("IT"))
            {
                OpacityAustriaImage = 0.4;
                OpacityBelgiumImage = 0.4;
                OpacityFranceImage = 0.4;
                OpacityGermanyImage = 0.4;
                OpacityItalyImage = 1;
                OpacityNetherlandsImage = 0.4;
                OpacityPolandImage = 0.4;
                OpacityRomaniaImage = 0.4;
                OpacitySpainImage = 0.4;
            }
            else if (ISO.Equals("NL"))
            {
                OpacityAustriaImage = 0.4;
                OpacityBelgiumImage = 0.4;
                OpacityFranceImage = 0.4;
                OpacityGermanyImage = 0.4;
                OpacityItalyImage = 0.4;
                OpacityNetherlandsImage = 1;
                OpacityPolandImage = 0.4;
                OpacityRomaniaImage = 0.4;
                OpacitySpainImage = 0.4;
            }
            else if (ISO.Equals("PO"))
            {
                OpacityAustriaImage = 0.4;
                OpacityBelgiumImage = 0.4;
                OpacityFranceImage = 0.4;
                OpacityGermanyImage = 0.4;
                OpacityItalyImage = 0.4;
                OpacityNetherlandsImage = 0.4;
                OpacityPolandImage = 1;
                OpacityRomaniaImage = 0.4;
                OpacitySpainImage = 0.4;
            }
            else if (ISO.Equals("RO"))
            {
                OpacityAustriaImage = 0.4;
                OpacityBelgiumImage = 0.4;
                OpacityFranceImage = 0.4;
                OpacityGermanyImage = 0.4;
                OpacityItalyImage = 0.4;
                OpacityNetherlandsImage = 0.4;
                OpacityPolandImage = 0.4;
                OpacityRomaniaImage = 1;
                OpacitySpainImage = 0.4;
            }
            else if (ISO.Equals("ES"))
            {
                OpacityAustriaImage = 0.4;
                OpacityBelgiumImage = 0.4;
                OpacityFranceImage = 0.4;
                OpacityGermanyImage = 0.4;
                OpacityItalyImage = 0.4;
                OpacityNetherlandsImage = 0.4;
                OpacityPolandImage = 0.4;
                OpacityRomaniaImage = 0.4;
                OpacitySpainImage = 1;
            }
        }

        /// <summary>
        /// Runs on its own after LoadData returns; callers never observe its completion except
        /// through the ready flags and bound properties.
        /// </summary>
        private async void LoadCountriesList()
        {
            try
            {
                // Only on the normal-launch path, where IsScreenNotReady is still true, the fetch
                // waits 1500 ms first.
                if (IsScreenNotReady)
                    await Task.Delay(1500);
                // A null result leaves CountriesList, the texts and the flag state untouched, but
                // the finally block still marks the screen ready.
                var countries = await _countryManager.GetData(false);

                if (countries != null)
                {
                    // The list is wrapped in a new collection, so any earlier IsSelected marks set
                    // on the old collection's items are not carried over.
                    CountriesList = new ObservableCollection<Country>(countries);

                    foreach (var item in CountriesList)
                    {
                        // Fills the per-flag label for each country whose ISO code is among the
                        // nine handled cases; other entries are skipped.
                        SetCountryNameText(item);
                    }

                    // FLAG position
                    var selectedCountry = ShellViewModel.GetApplicationProperty("Country") as Country;

                    // A country stored earlier in the shell is reselected by its ISO code, which
                    // both sets SelectedCountry from the new list and highlights its flag.
                    if (selectedCountry != null)
                    {
                        SelectCountryCommandExecute(selectedCountry.ISO);
                    }
                }
            }
            finally
            {
                // In finally so both flags are cleared whether the fetch succeeds, returns null or
                // throws.
                IsScreenNotReady = false;
                IsCountryTextNotReady = false;
            }
        }

        /// <summary>
        /// Maps one country to its label property by ISO code; if the list holds two entries with
        /// the same code, the later one's name wins.
        /// </summary>
        private void SetCountryNameText(Country country)
        {
            switch (country.ISO)
            {
                case "AU":
                    AustriaText = country.Name;
                    break;
                case "BE":
                    BelgiumText = country.Name;
                    break;
                case "FR":
                    FranceText = country.Name;
                    break;
                case "DE":
                    GermanyText = country.Name;
                    break;
                case "IT":
                    ItalyText = country.Name;
                    break;
                case "NL":
                    NetherlandsText = country.Name;
                    break;
                case "PO":
                    PolandText = country.Name;
                    break;
                case "RO":
                    RomaniaText = country.Name;
                    break;
                case "ES":
                    SpainText = country.Name;
                    break;
                // Countries outside the nine shown flags get no label.
                default:
                    break;
            }
        }

        /// <summary>
        /// Action on confirm command.
        /// </summary>
        private void ConfirmCommandExecute()
        {
            // Both checks are needed because IsCountrySelected can be true while SelectedCountry
            // is null when the chosen code matched no list entry.
            if (IsCountrySelected && SelectedCountry != null)
            {
                var country = ShellViewModel.GetApplicationProperty("Country") as Country;
                // Confirming the country that is already stored only goes back, skipping the
                // service call, storage, news parameters and any session reset.
                if (country != null && country.ISO == SelectedCountry.ISO)
                {
                    ShellViewModel.NavigateToPrevious(false);
                    return;
                }

                // The service call is passed as a lambda and not awaited here, so the storage and
                // navigation below proceed without waiting for it; the lambda reads
                // SelectedCountry when it runs.
                CallAuthorizedService(async () =>
                {
                    var param = new Dictionary<object, object> { { "Country", SelectedCountry.ISO } };
                    // The country's ISO code is sent as a custom parameter keyed by the persisted
                    // "GuidKey" value.
                    await NotificationsOperations.SendCustomParameters(await ShellViewModel.LoadPersistentPropertyAsync<string>("GuidKey"), param);

                }, true, true);

                // Stored both in the in-memory shell properties and persistently, so
                // LoadCountriesList can restore it next time through GetApplicationProperty.
                ShellViewModel.SetApplicationProperty("Country", SelectedCountry);
                ShellViewModel.SavePersistentPropertyAsync("Country", SelectedCountry, false);

                // Reads SelectedCountry, so it must run while that property still holds the
                // confirmed country.
                SetNewsManager();

                // Coming from settings, changing country drops the login state: the user token,
                // contract, password and client key are cleared and the cards removed before
                // returning to root with reload flags set.
                if (_fromSettings)
                {
                    NavigationParameters navigationParameters = new NavigationParameters();
                    navigationParameters.Parameters.Add("MustReloadData", true);
                    navigationParameters.Parameters.Add("BackFromSettings", true);
                    ShellViewModel.SetUserToken(null, true);
                    (ShellViewModel as IUserInfosViewModel).LoggedIn = false;
                    ShellViewModel.SavePersistentPropertyAsync("IdContract", null, false);
                    ShellViewModel.SavePersistentPropertyAsync("Password", null, true);
                    ShellViewModel.SavePersistentPropertyAsync("NumClientKey", null, false);
                    ShellViewModel.SetApplicationProperty("Cards", null);
                    ShellViewModel.SetApplicationProperty("NumClientKey", null);
                    ((IRaiseTranslationReady)ShellViewModel).RaiseTranslationReady();
                    ShellViewModel.NavigateToRoot(navigationParameters);
                    return;
                }

                // On first selection the whole root is replaced by a new navigation page around
                // the resolved MasterDetail page.
                NavigationPage newPage = new NavigationPage(Container.Resolve<MasterDetail>());
                ShellViewModel.SetRootPage(newPage, true);
            }
        }

        /// <summary>
        /// Builds the parameter set stored under "NewsParametersKey": the current language
        /// upper-cased plus the selected ISO code, e.g. a language of "fr" with Belgium selected
        /// gives { Language: "FR", Country: "BE" }.
        /// </summary>
        private void SetNewsManager()
        {
            var param = new Dictionary<object, object>();

            string language = TranslatorManager.GetLanguageString();
            param.Add("Language", language.ToUpper());

            Country selectCountry = SelectedCountry;
            // Without a selected country the dictionary carries only the language entry.
            if (selectCountry != null)
            {
                param.Add("Country", selectCountry.ISO);
            }

            ShellViewModel.SetApplicationProperty("NewsParametersKey", param);
        }

        /// <summary>
        /// Action on back command.
        /// </summary>
        private void BackCommandExecute()
        {
            // Leaves this page without storing anything, so any pending selection is discarded.
            ShellViewModel.NavigateToPrevious(false);
        }

        /// <summary>
        /// CountriesList must already be loaded; this marks as selected the item whose Name equals
        /// SelectedCountry's Name and clears all others.
        /// </summary>
        public void SelectCountryItem(int index)
        {
            foreach (var item in CountriesList)
            {
                if (SelectedCountry != null && SelectedCountry.Name.Equals(item.Name))
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
            // The index is used only when nothing is selected yet, and it must lie within the list
            // or the indexer throws ArgumentOutOfRangeException.
            if (SelectedCountry == null)
            {
                SelectedCountry = CountriesList[index];
                CountriesList[index].IsSelected = true;
            }

            // Swaps the confirm button to its second color pair; SelectCountryCommandExecute alone
            // never changes these colors.
            ConfirmTextColor = "#003974";
            ConfirmBackgroundColor = "#ffdc37";
            // Set after the colors so the view sees the selection flag together with the updated
            // button colors.
            IsCountrySelected = true;
        }

        #endregion
        /// <summary>
        /// Actions if connection exception.
        /// </summary>
        public override void ActionNoConnexionException()
        {
        }

        /// <summary>
        /// Actions if service exception.
        /// </summary>
        /// <param name="ex">Service exception.</param>
        public override void ActionServiceException(ServiceException ex)
        {
        }

        /// <summary>
        /// Actions if exception.
        /// </summary>
        /// <param name="ex">Exception.</param>
        public override void ActionUnHandledException(Exception ex)
        {
        }
    }
}
