/*
 * The framework's translator (TalraNixApplication.TranslatorManager, set by the application in
 * SetTranslatorManager) for this app: it hands every lookup on to the app's TranslatorManager, so
 * framework code and the app show the same server texts.
 */
using System;
using System.Globalization;

namespace CyviTec.Common.XForms.Classes
{
    public class AppTranslatorManager : TalraNix.Infrastructure.Classes.TranslatorManager
    {
        public AppTranslatorManager() : base(null)
        {
        }

        public override void Init()
        {
            TranslatorManager.Init();
        }

        public override CultureInfo GetCulture()
        {
            return new CultureInfo(TranslatorManager.GetLanguageString());
        }

        /// <summary>
        /// The language changes through TranslatorManager.ChangeLanguage, which also persists it.
        /// </summary>
        public override void SetCulture(CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public override string GetTranslation(string key)
        {
            return TranslatorManager.GetTranslation(key).Result;
        }
    }
}
