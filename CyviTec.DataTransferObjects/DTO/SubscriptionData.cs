/*
 * Defines product and status enums with extensions naming their members, and a SubscriptionData
 * record that carries product and status as plain strings together with customer, driver, payment,
 * agreement and newsletter data.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    public enum ProductEnum
    {
        Private,
        PrivatePlus,
        Business
    }

    public enum StatusEnum
    {
        Started,
        WaitingPaymentFeedback,
        PaymentFailed,
        PaymentAccepted,
        Success
    }

    public static class ProductEnumExtensions
    {
        public static string ProductString(this ProductEnum value)
        {
            switch(value)
            {
                case ProductEnum.Private:
                    return "Private";
                case ProductEnum.PrivatePlus:
                    return "PrivatePlus";
                case ProductEnum.Business:
                    return "Business";
            }
            // Undefined values such as (ProductEnum)3 fall back to "Private".
            return "Private";
        }
    }

    public static class StatusEnumExtensions
    {
        public static string StatusString(this StatusEnum value)
        {
            switch (value)
            {
                case StatusEnum.Started:
                    return "Started";
                case StatusEnum.WaitingPaymentFeedback:
                    return "WaitingPaymentFeedback";
                case StatusEnum.PaymentFailed:
                    return "PaymentFailed";
                case StatusEnum.PaymentAccepted:
                    return "PaymentAccepted";
                case StatusEnum.Success:
                    return "Success";
            }
            // Out-of-range values fall back to "Started", the first member.
            return "Started";
        }
    }

    /// <summary>
    /// Nothing here checks that Product or Status hold one of the enum names; any string, including
    /// null, is accepted.
    /// </summary>
    public class SubscriptionData
    {
        public string SubscriptionId { get; set; }

        public CustomerInfo CustomerInfo { get; set; }

        /// <summary>
        /// Arrays stay null unless assigned; one subscription can carry several drivers.
        /// </summary>
        public DriverInfo[] DriverInfos { get; set; }

        public string Product { get; set; }

        public string Status { get; set; }

        public string AccountPassword { get; set; }

        public string CobrandingPartnerCode { get; set; }

        public string PromoCode { get; set; }

        public string[] TermsAgreements { get; set; }

        public string[] Newsletters { get; set; }

        public PaymentInfo PaymentInfo { get; set; }
    }
}
