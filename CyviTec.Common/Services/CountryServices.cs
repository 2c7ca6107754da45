/*
 * The country codes of the app, as Country.ISO holds them (AU is Austria, PO is Poland).
 */
namespace CyviTec.Common.Services
{
    public static class CountryServices
    {
        public const string iso_AU = "AU";
        public const string iso_BE = "BE";
        public const string iso_DE = "DE";
        public const string iso_ES = "ES";
        public const string iso_FR = "FR";
        public const string iso_IT = "IT";
        public const string iso_NL = "NL";
        public const string iso_PO = "PO";
        public const string iso_RO = "RO";
    }
}
