/*
 * Turns a bound translation key into translated text, switching to a key with a "_miritor" suffix
 * when the running application is identified as Miritor. Conversion back is not supported.
 */
using System;
using System.Globalization;
using CyviTec.Common.XForms.Classes;
using TalraNix.Infrastructure.Classes;
using Xamarin.Forms;
using TranslatorManager = CyviTec.Common.XForms.Classes.TranslatorManager;

namespace CyviTec.Common.XForms.Converters
{
    public class LanguageKeyToLabelTextConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // A null bound value (a view model not populated yet) shows no text. For example, under
            // Miritor the key "Cancel" is looked up as "Cancel_miritor".
            if (value == null)
                return string.Empty;
            var key = value.ToString();

            if (TalraNixApplication.ShellViewModel.GetApplicationIdentifier() == ApplicationIdentifier.Miritor)
            {
                return TranslatorManager.GetTranslation(key + "_miritor").Result;
            }

            return TranslatorManager.GetTranslation(key).Result;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
