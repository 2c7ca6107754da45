/*
 * Lets the user pick one of eight fixed languages and apply it. The constructor fills
 * LanguagesList, copies the current language id from TranslatorManager into Language and marks the
 * matching item; the page then calls SelectLanguageItem on each tap. Confirming the language
 * already in use just goes back. Any other choice switches the translation, stores and sends the
 * language and country as parameters, signals that translations are ready and navigates to the
 * root page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyviTec.Common.XForms.Classes;
using CyviTec.DataTransferObjects.DTO;
using CyviTec.Operations;
using TalraNix.Communication.Classes;
using TalraNix.Infrastructure.Classes;
using TalraNix.Infrastructure.Interfaces;
using Microsoft.Practices.Unity;
using Xamarin.Forms;
using System.Windows.Input;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Settings.ViewModels
{
    public class ChangeLanguagePageViewModel : BaseViewModel, INavigated
    {
        /// <summary>
        /// Id that SelectLanguageItem matches against; -1 is used to force the index fallback
        /// there.
        /// </summary>
        private int _language = -1;

        public int Language
        {
            get
            {
                return _language;
            }
            set
            {
                SetField(ref _language, value, nameof(Language));
            }
        }

        private ObservableCollection<Language> _languagesList;

        public ObservableCollection<Language> LanguagesList
        {
            get
            {
                return _languagesList;
            }
            set
            {
                SetField(ref _languagesList, value, nameof(LanguagesList));
            }
        }

        private Language _selectedLanguage;

        public Language SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }
            set
            {
                SetField(ref _selectedLanguage, value, nameof(SelectedLanguage));
            }
        }

        public ICommand ConfirmCommand
        {
            get
            {
                return new Command(ConfirmCommandExecute);
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return new Command(BackCommandExecute);
            }
        }

        public ChangeLanguagePageViewModel(IUnityContainer container, IShellViewModel shellViewModel)
            : base(container, shellViewModel)
        {
            LoadLanguagesList();
            _language = TranslatorManager.GetLanguage();
            // An index of -1 turns off the fallback, so an item is marked only if its Id equals
            // the current language; if none matches, SelectedLanguage stays null.
            SelectLanguageItem(-1);
        }

        public void NavigatedFrom()
        {
        }

        public void NavigatedTo(NavigationParameters navigationParameters)
        {
        }

        /// <summary>
        /// Each Id is the integer value of a CyviTec.Common.Language member, the same kind of id
        /// that TranslatorManager.GetLanguage returns and that the selection code compares with.
        /// </summary>
        private void LoadLanguagesList()
        {
            var languages = new List<Language>();
            languages.Add(new Language() { Name = "Deutsch", Id = (int)CyviTec.Common.Language.DE });
            languages.Add(new Language() { Name = "English", Id = (int)CyviTec.Common.Language.EN });
            languages.Add(new Language() { Name = "Español", Id = (int)CyviTec.Common.Language.ES });
            languages.Add(new Language() { Name = "Français",Id = (int)CyviTec.Common.Language.FR });
            languages.Add(new Language() { Name = "Italiano", Id = (int)CyviTec.Common.Language.IT });
            languages.Add(new Language() { Name = "Nederlands", Id = (int)CyviTec.Common.Language.NL });
            languages.Add(new Language() { Name = "Polski", Id = (int)CyviTec.Common.Language.PL });
            languages.Add(new Language() { Name = "Română", Id = (int)CyviTec.Common.Language.RO });

            LanguagesList = new ObservableCollection<Language>(languages);
        }

        /// <summary>
        /// Clears IsSelected on every item except one whose Id equals Language, which becomes
        /// SelectedLanguage. The item at index is chosen only when nothing matched and index is not
        /// negative. For example, the page sets Language to -1 and passes 4 for a tap on Italiano,
        /// so the loop clears all eight items and item 4 is selected. With no match and index -1,
        /// SelectedLanguage keeps its previous value.
        /// </summary>
        public void SelectLanguageItem(int index)
        {
            bool found = false;
            foreach (var item in LanguagesList)
            {
                if (item.Id == Language)
                {
                    SelectedLanguage = item;
                    item.IsSelected = true;
                    found = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }

            if (!found && index >= 0)
            {
                SelectedLanguage = LanguagesList[index];
                LanguagesList[index].IsSelected = true;
            }
        }

        async void ConfirmCommandExecute()
        {
            if (SelectedLanguage != null)
            {
                // Picking the language already in use skips every update below.
                if (TranslatorManager.GetLanguage() == SelectedLanguage.Id)
                {
                    ShellViewModel.NavigateToPrevious();
                    return;
                }
                else
                {
                    // Update desired language
                    TranslatorManager.ChangeLanguage(SelectedLanguage.Id, ShellViewModel);
                    // Read after ChangeLanguage, so it gives the string of the newly chosen
                    // language.
                    var lang = TranslatorManager.GetLanguageString();
                    //Update preferences
                    Dictionary<object, object> parameters = new Dictionary<object, object>();
                    parameters.Add("Language", lang.ToUpper());

                    // The country is optional; without a stored one, only the language goes into
                    // the parameters.
                    var country = await ShellViewModel.LoadPersistentPropertyAsync<Country>("Country", null);
                    if (country != null)
                    {
                        parameters.Add("Country", country.ISO);
                    }


                    ShellViewModel.SetApplicationProperty("NewsParametersKey", parameters);

                    // Sends the same dictionary with the guid read from persistent storage; the
                    // call is not awaited here, so navigation below does not wait for it.
                    CallAuthorizedService(async () => { var guid = await ShellViewModel.LoadPersistentPropertyAsync<string>("GuidKey", null); await NotificationsOperations.SendCustomParameters(guid, parameters); }, true, true, null, null, null);

                    NavigationParameters param = new NavigationParameters();
                    param.Parameters.Add("MustReloadData", true);
                    param.Parameters.Add("BackFromSettings", true);

                    ((CyviTec.Common.XForms.Interfaces.IRaiseTranslationReady)ShellViewModel).RaiseTranslationReady();
                    // Runs last, after the language change, the stored parameters and the
                    // translation-ready signal.
                    ShellViewModel.NavigateToRoot(param);
                }
            }
        }

        /// <summary>
        /// Leaves the page without applying the selection.
        /// </summary>
        private void BackCommandExecute()
        {
            ShellViewModel.NavigateToPrevious();
        }

        /// <summary>
        /// The list is built in the constructor, so this override does nothing.
        /// </summary>
        public override void LoadData(NavigationParameters navigationParameters)
        {
        }

        /// <summary>
        /// These error hooks take no action for this page.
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
