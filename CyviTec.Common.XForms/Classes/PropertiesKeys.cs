/*
 * Keys of application and persistent properties.
 */
namespace CyviTec.Common.XForms.Classes
{
    /// <summary>
    /// Each value equals its constant's name; changing a value loses data already saved under the
    /// old key.
    /// </summary>
    public static class PropertiesKeys
    {
        public const string FirstConnection = "FirstConnection";
        public const string Password = "Password";
        public const string NumClientKey = "NumClientKey";
        public const string Cards = "Cards";
    }
}
