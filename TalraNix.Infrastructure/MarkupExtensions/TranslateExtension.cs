/*
 * XAML markup extensions that replace their Text key with the string returned by
 * TalraNixApplication.TranslatorManager, one returning it as is and one upper-cased.
 */
using TalraNix.Infrastructure.Classes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalraNix.Infrastructure.MarkupExtensions
{
    /// <summary>
    /// ContentProperty lets the key be written as the extension's content instead of as Text=.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public TranslateExtension()
        {

        }

        public string Text { get; set; }

        public virtual object ProvideValue(IServiceProvider serviceProvider)
        {
            return TalraNixApplication.TranslatorManager.GetTranslation(Text);
        }
    }

    [ContentProperty("Text")]
    public class TranslateUpperCaseExtension : IMarkupExtension
    {
        public TranslateUpperCaseExtension()
        {

        }

        public string Text { get; set; }

        public virtual object ProvideValue(IServiceProvider serviceProvider)
        {
            // ToUpper uses the current culture, and a null translation would throw
            // NullReferenceException here rather than return null.
            return TalraNixApplication.TranslatorManager.GetTranslation(Text).ToUpper();
        }
    }
}
