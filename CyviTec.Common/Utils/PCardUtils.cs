/*
 * Checks the form of a P-card number: sixteen digits.
 */
using System.Linq;

namespace CyviTec.Common.Utils
{
    public static class PCardUtils
    {
        public static bool IsNumberValid(string number)
        {
            return number != null && number.Length == 16 && number.All(char.IsDigit);
        }
    }
}
