//---- Inner classes for SubscriptionInfo ------

namespace CyviTec.DataTransferObjects.DTO
{
    /// <summary>
    /// Four ways to pay; PaymentMethodString below returns each member's name as text.
    /// </summary>
    public enum PaymentMethod
    {
        DirectCreditCard,
        DirectDebit,
        OgoneCreditCard,
        Invoices
    }

    public static class PaymentMethodExtensions
    {
        public static string PaymentMethodString(this PaymentMethod value)
        {
            switch (value)
            {
                case PaymentMethod.DirectCreditCard:
                    return "DirectCreditCard";
                case PaymentMethod.DirectDebit:
                    return "DirectDebit";
                case PaymentMethod.OgoneCreditCard:
                    return "OgoneCreditCard";
                case PaymentMethod.Invoices:
                    return "Invoices";
            }
            // Undefined values, e.g. (PaymentMethod)9, fall back to "DirectCreditCard".
            return "DirectCreditCard";
        }
    }

    /// <summary>
    /// Holds the method as text plus card and direct debit detail objects; nothing here requires
    /// the filled object to match paymentMethod.
    /// </summary>
    public class PaymentInfo
    {
        public string paymentMethod { get; set; }

        public CreditCardInfo creditCardInfo { get; set; }

        public DirectDebitInfo directDebitInfo { get; set; }
    }
}
