/*
 * Reads and writes one string in the platform settings store from CrossSettings.Current, under a
 * single fixed key, and returns an empty string when nothing has been stored yet.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace TalraNix.Infrastructure.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        private const string SettingsKey = "settings_key";
        private static readonly string SettingsDefault = string.Empty;

        #region Setting Constants

        /// <summary>
        /// This is read on every access instead of being cached, so each get and set goes to
        /// whatever CrossSettings.Current returns at that moment.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        #endregion

        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }
            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }

    }
}
