/*
 * Pairs a two-member customer type enum with an extension that names it, and a CustomerInfo
 * holding the type as text plus separate individual and company detail objects.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    public enum CustomerTypeEnum
    {
        Individual,
        Company
    }

    public static class CustomerTypeEnumExtensions
    {
        public static string CustomerTypeString(this CustomerTypeEnum value)
        {
            switch (value)
            {
                case CustomerTypeEnum.Individual:
                    return "Individual";
                case CustomerTypeEnum.Company:
                    return "Company";
            }
            // Undefined values, e.g. (CustomerTypeEnum)4, fall back to "Individual".
            return "Individual";
        }
    }

    public class CustomerInfo
    {
        public string customerType { get; set; }

        public IndividualCustomerInfo individualCustomerInfo { get; set; }

        public CompanyCustomerInfo companyCustomerInfo { get; set; }
    }
}
