/*
 * XAML markup extensions {i18n:Translate Text=key} and {i18n:TranslateUpperCase Text=key}: the
 * app's translation of the key, read at once as a string (upper-cased for the second).
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyviTec.Common.XForms.Classes
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return TranslatorManager.GetTranslation(Text).Result;
        }
    }

    [ContentProperty("Text")]
    public class TranslateUpperCaseExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return TranslatorManager.GetTranslation(Text).Result.ToUpper();
        }
    }
}
