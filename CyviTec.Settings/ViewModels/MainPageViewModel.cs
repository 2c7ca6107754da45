/*
 * Backs the settings page: the country chosen for the app, the current interface language shown by
 * its native name, and a notifications switch. The constructor reads the country and the language
 * synchronously. The switch is filled only when LoadData runs, from the persisted
 * "AcceptNotifications" value. Every change of the switch, including the one made while loading,
 * persists the value and posts it as a custom push parameter for the app's guid. The country and
 * language buttons only open other pages.
 */
using System;
using CyviTec.Common;
using CyviTec.Common.XForms.Classes;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations;
using CyviTec.Settings.Views;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Collections.Generic;
using Language = CyviTec.Common.Language;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Settings.ViewModels
{
    public class MainPageViewModel : BaseViewModel, INavigated
    {
        /// <summary>
        /// Raw persisted string read by LoadAcceptNotifications; only its exact value "false" turns
        /// notifications off.
        /// </summary>
        private string _acceptNotifs;
        private Country _selectedCountry;

        public Country SelectedCountry
        {
            get
            {
                return _selectedCountry;
            }
            set
            {
                SetField(ref _selectedCountry, value, nameof(SelectedCountry));
            }
        }

        private string _selectedCountryNameTranslated;

        public string SelectedCountryNameTranslated
        {
            get
            {
                return _selectedCountryNameTranslated;
            }
            set
            {
                SetField(ref _selectedCountryNameTranslated, value, nameof(SelectedCountryNameTranslated));
            }
        }

        private string _selectedLanguage;

        public string SelectedLanguage
        {
            get { return _selectedLanguage; }
            set { SetField(ref _selectedLanguage, value, nameof(SelectedLanguage)); }
        }

        /// <summary>
        /// Backing field for the switch; assigning the property, not this field, is what triggers
        /// saving and sending.
        /// </summary>
        private bool _hasAcceptedNotifications;

        public bool HasAcceptedNotifications
        {
            get
            {
                return _hasAcceptedNotifications;
            }
            set
            {
                SetField(ref _hasAcceptedNotifications, value, nameof(HasAcceptedNotifications));
                // Called after every assignment, whatever SetField decided, so setting the same
                // value again still saves and sends it.
                SetNotificationsAcceptance();
            }
        }

        /// <summary>
        /// Like the other two commands, a new Command is built on each read, with no CanExecute
        /// check.
        /// </summary>
        public ICommand SelectCountryCommand
        {
            get
            {
                return new Command(SelectCountryCommandExecute);
            }
        }

        public ICommand SelectLanguageCommand
        {
            get
            {
                return new Command(SelectLanguageCommandExecute);
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new Command(BackCommandExecute);
            }
        }

        public MainPageViewModel(IUnityContainer container, IShellViewModel shellViewModel)
            : base(container, shellViewModel)
        {
            Title = "MyModule Main Page";
            // The "as" cast gives null when the shell has no Country under that key, and both
            // helpers below accept a null country.
            SelectedCountry = ShellViewModel.GetApplicationProperty("Country") as Country;

            InitSelectedCountryNameTranslated();

            SetSelectedLanguage();
        }

        public void NavigatedFrom()
        {
        }

        public void NavigatedTo(NavigationParameters navigationParameters)
        {
        }

        /// <summary>
        /// Prefers the translated country name; without a translation it shows the ISO code, and
        /// with no country at all the name stays null.
        /// </summary>
        private void InitSelectedCountryNameTranslated()
        {
            if (SelectedCountry != null && SelectedCountry.NameTranslation != null)
            {
                SelectedCountryNameTranslated = TranslatorManager.GetTextToDisplay(SelectedCountry.NameTranslation);
            }
            else
            {
                SelectedCountryNameTranslated = SelectedCountry?.ISO;
            }
        }

        private async Task LoadAcceptNotifications()
        {
            // Null is the default when nothing was ever saved, and that counts as accepted below.
            _acceptNotifs = await ShellViewModel.LoadPersistentPropertyAsync<string>("AcceptNotifications", null);
            // Only the exact string "false" means refused: null, "", "true" or any other text
            // reaches the else branch and switches notifications on.
            if (!string.IsNullOrEmpty(_acceptNotifs) && _acceptNotifs == "false")
            {
                HasAcceptedNotifications = false;
                ShellViewModel.SavePersistentPropertyAsync("AcceptNotifications", "false");
            }
            else
            {
                HasAcceptedNotifications = true;
                ShellViewModel.SavePersistentPropertyAsync("AcceptNotifications", "true");
            }
        }

        private void SetNotificationsAcceptance()
        {
            if (HasAcceptedNotifications)
            {
                ShellViewModel.SavePersistentPropertyAsync("AcceptNotifications", "true");
            }
            else
            {
                ShellViewModel.SavePersistentPropertyAsync("AcceptNotifications", "false");
            }

            // Holds only the AcceptNotifications entry, sent as a bool rather than the
            // "true"/"false" string stored locally.
            Dictionary<object, object> parameters = new Dictionary<object, object>();

            parameters.Add("AcceptNotifications", HasAcceptedNotifications);

            // The guid is read from persistent storage inside the callback, so the send uses
            // whatever "GuidKey" holds when the callback runs.
            CallAuthorizedService(async () => { var guid = await ShellViewModel.LoadPersistentPropertyAsync<string>("GuidKey", null); await NotificationsOperations.SendCustomParameters(guid, parameters); }, true, true, null, null, null);
        }

        private void SetSelectedLanguage()
        {
            // GetLanguage returns an int, which is compared with the Language enum values cast to
            // int.
            var lang = TranslatorManager.GetLanguage();

            switch (lang)
            {
                case (int)Language.FR:
                    SelectedLanguage = "Français";
                    break;
                case (int)Language.NL:
                    SelectedLanguage = "Nederlands";
                    break;
                case (int)Language.NLNL:
                    SelectedLanguage = "Nederlands (Nederland)";
                    break;
                case (int)Language.DE:
                    SelectedLanguage = "Deutsch";
                    break;
                case (int)Language.ES:
                    SelectedLanguage = "Español";
                    break;
                case (int)Language.IT:
                    SelectedLanguage = "Italiano";
                    break;
                case (int)Language.PL:
                    SelectedLanguage = "Polski";
                    break;
                case (int)Language.EN:
                    SelectedLanguage = "English";
                    break;
                case (int)Language.RO:
                    SelectedLanguage = "Română";
                    break;
                // Any value not matched above is also shown as English.
                default:
                    SelectedLanguage = "English";
                    break;
            }
        }

        private void SelectCountryCommandExecute()
        {
            NavigationParameters parameters = new NavigationParameters();
            parameters.Parameters.Add("FromSettings", true);
            // Opens a page of another assembly by its assembly-qualified type name and passes
            // FromSettings = true to it.
            ShellViewModel.NavigateToModulePage("CyviTec.Views.SelectCountryPage, CyviTec", false, parameters, true);
        }

        private void SelectLanguageCommandExecute()
        {
            ShellViewModel.NavigateToPage(typeof(ChangeLanguagePage));
        }

        private void BackCommandExecute()
        {
            ShellViewModel.NavigateToPrevious();
        }

        /// <summary>
        /// Loads the notification switch when the page loads; being async void, its caller does not
        /// wait for it.
        /// </summary>
        public async override void LoadData(NavigationParameters navigationParameters)
        {
            await LoadAcceptNotifications();
        }

        /// <summary>
        /// These three hooks are left empty, so this page takes no action of its own on a
        /// connection, service or unhandled error.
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
    }
}
