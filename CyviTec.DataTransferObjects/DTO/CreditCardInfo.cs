/*
 * Defines three card brands, an extension turning a brand into its member name, and a card record
 * whose type, number and expiration are all stored as strings rather than as the enum.
 */
using System.Xml.Serialization;

namespace CyviTec.DataTransferObjects.DTO
{
    public enum CreditCardType
    {
        Visa,
        MasterCard,
        AmericanExpress
    }

    public static class CreditCardTypeExtensions
    {
        public static string CreditCardTypeString(this CreditCardType value)
        {
            switch (value)
            {
                case CreditCardType.Visa:
                    return "Visa";
                case CreditCardType.MasterCard:
                    return "MasterCard";
                case CreditCardType.AmericanExpress:
                    return "AmericanExpress";
            }
            // Reached only for values outside the three members, e.g. (CreditCardType)5, which
            // yields "Visa".
            return "Visa";
        }
    }

    public class CreditCardInfo
    {
        public string creditCardType { get; set; }

        public string creditCardNumber { get; set; }

        public string creditCardExpiration { get; set; }
    }
}
