/*
 * Keys of the server's interface texts used by the side menu.
 */
namespace CyviTec.Common.XForms.Classes
{
    public static class TranslationKeys
    {
        public const string dataProtection = "dataProtection";
        public const string disclaimer = "disclaimer";
        public const string Warning = "Warning";
        public const string wannaLogout = "wannaLogout";
        public const string Yes = "Yes";
        public const string No = "No";
        public const string thankYou = "thankYou";
        public const string successfulLogout = "successfulLogout";
    }
}
