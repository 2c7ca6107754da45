/*
 * The languages of the app's interface; the value is the language id the translator keeps and
 * persists.
 */
namespace CyviTec.Common
{
    public enum Language
    {
        EN = 0,
        NL = 1,
        FR = 2,
        DE = 3,
        IT = 4,
        PL = 5,
        ES = 6,
        NLNL = 7,
        RO = 8
    }
}
