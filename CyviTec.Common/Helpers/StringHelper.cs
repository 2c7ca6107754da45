/*
 * Puts the first letter of a text in upper case and the rest in lower case ("DUPONT" -> "Dupont").
 */
namespace CyviTec.Common.Helpers
{
    public static class StringHelper
    {
        public static string ToLowerExceptFirtLetter(this string s)
        {
            if (s.Length == 0)
            {
                return s;
            }

            return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
        }
    }
}
