/*
 * Abstract translator that looks strings up in a resource type for the culture the subclass
 * chooses, and falls back to the bracketed key when the lookup fails.
 */
using System;
using System.Globalization;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

#pragma warning disable CS1591 // Ignorer les erreurs de documentation

namespace TalraNix.Infrastructure.Classes
{
    public abstract class TranslatorManager
    {
        public Type ResourcesType;

        public TranslatorManager(Type resourcesType)
        {
            ResourcesType = resourcesType;
            // Init runs inside the base constructor, before any derived constructor body, so it
            // sees only ResourcesType and field initializers.
            Init();
        }

        public abstract void Init();
        public abstract CultureInfo GetCulture();
        public abstract void SetCulture(CultureInfo culture);

        public virtual string GetTranslation(string key)
        {
            if (string.IsNullOrEmpty(key)) { return "[ ]"; }
            ResourceManager rm;
            string result = null;
            rm = new ResourceManager(ResourcesType);
            if (rm != null)
            {
                try
                {
                    result = rm.GetString(key, GetCulture());
                }
                catch
                {
                }
            }

            // A lookup that fails or finds nothing returns the key in brackets, so "Title" becomes
            // "[Title]"; an empty key returns "[ ]".
            if (result == null)
            {
                result = "[" + key + "]";
            }
            return result;
        }
    }
}
