/*
 * The app's translator. The texts are the server's interface texts (one entry per key with a text
 * per language) that the application's TranslationDataManager holds; the current language is a
 * Language id, taken from the device at Init and persisted under "SettingsLanguage" on each change.
 * GetTranslation is awaited by view models and read with .Result on the UI thread by pages, so none
 * of its continuations runs on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CyviTec.Common.Interfaces;
using CyviTec.DataTransferObjects.DTO;
using TalraNix.Infrastructure.Interfaces;
using Xamarin.Forms;

namespace CyviTec.Common.XForms.Classes
{
    public static class TranslatorManager
    {
        #region Fields

        private const string SettingsLanguageKey = "SettingsLanguage";

        /// <summary>
        /// Indexed by the Language id.
        /// </summary>
        private static readonly string[] LanguageCodes = { "en", "nl", "fr", "de", "it", "pl", "es", "nl-NL", "ro" };

        private static readonly Func<Translation, string>[] Texts =
        {
            t => t.TextEN, t => t.TextNL, t => t.TextFR, t => t.TextDE, t => t.TextIT,
            t => t.TextPL, t => t.TextES, t => t.TextNLNL, t => t.TextRO
        };

        private static int _language;

        #endregion

        #region Language

        /// <summary>
        /// Takes the language of the device (e.g. "nl-NL", else "nl"); English if the app has not
        /// got it.
        /// </summary>
        public static void Init()
        {
            var culture = CultureInfo.CurrentUICulture;
            var language = Array.IndexOf(LanguageCodes, culture.Name);
            SetLanguage(language >= 0 ? language : Array.IndexOf(LanguageCodes, culture.TwoLetterISOLanguageName));
        }

        public static int GetLanguage()
        {
            return _language;
        }

        public static string GetLanguageString()
        {
            return LanguageCodes[_language];
        }

        /// <summary>
        /// An unknown id gives English.
        /// </summary>
        public static void ChangeLanguage(int language, IShellViewModel shellViewModel)
        {
            SetLanguage(language);
            shellViewModel.SavePersistentPropertyAsync(SettingsLanguageKey, _language);
        }

        private static void SetLanguage(int language)
        {
            _language = language >= 0 && language < LanguageCodes.Length ? language : (int)Common.Language.EN;
        }

        #endregion

        #region Translation

        /// <summary>
        /// The text of the key in the current language; the key itself when there is no such text
        /// or no texts could be loaded.
        /// </summary>
        public static async Task<string> GetTranslation(string key)
        {
            var translation = (await GetTranslations().ConfigureAwait(false))?.FirstOrDefault(t => t.Key == key);
            return translation == null ? key : GetTextToDisplay(translation.Value) ?? key;
        }

        /// <summary>
        /// The text in the current language, else the English one.
        /// </summary>
        public static string GetTextToDisplay(Translation translation)
        {
            var text = Texts[_language](translation);
            return string.IsNullOrEmpty(text) ? translation.TextEN : text;
        }

        /// <summary>
        /// The loaded texts; if there are none yet, the data manager loads them on a pool thread, so
        /// that its own awaits do not come back to the UI thread.
        /// </summary>
        private static async Task<IList<TranslationNonContent>> GetTranslations()
        {
            var dataManager = ((ITranslationDataManager)Application.Current).TranslationDataManager;
            return dataManager.Data ?? await Task.Run(() => dataManager.GetData(false, false, null, false)).ConfigureAwait(false);
        }

        #endregion
    }
}
