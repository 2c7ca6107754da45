/*
 * Plain postal address with lower-case property names; IndividualCustomerInfo uses it both for the
 * customer's own address and for the billing address.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    public class CustomerAddress
    {
        /// <remarks/>
        public string street { get; set; }

        /// <remarks/>
        public string houseNumber { get; set; }

        /// <remarks/>
        public string zipCode { get; set; }

        /// <remarks/>
        public string city { get; set; }

        /// <remarks/>
        public string countryIso2Code { get; set; }
    }
}
