//---- Inner classes for CustomerInfo ------
namespace CyviTec.DataTransferObjects.DTO
{
    
    /// <summary>
    /// Company-side customer details: name, VAT liability and number, language, contact person
    /// fields and a confirmed-email flag. It holds two CustomerAddress values, and billingAddress
    /// sits beside the requiresAlternateBillingAddress flag with nothing tying them, so a reader
    /// checks the flag and a writer sets both. No validation runs here, so vatNumber may be set
    /// whatever liableToVat says.
    /// </summary>
    public class CompanyCustomerInfo
    {
        /// <remarks/>
        public string companyName { get; set; }

        /// <remarks/>
        public bool liableToVat { get; set; }

        /// <remarks/>
        public string vatNumber { get; set; }

        /// <remarks/>
        public string language { get; set; }

        /// <remarks/>
        public CustomerAddress address { get; set; }

        /// <remarks/>
        public bool requiresAlternateBillingAddress { get; set; }

        /// <remarks/>
        public CustomerAddress billingAddress { get; set; }

        /// <remarks/>
        public string billingReference { get; set; }

        /// <remarks/>
        public string contactPersonTitle { get; set; }

        /// <remarks/>
        public string contactPersonEmail { get; set; }

        /// <remarks/>
        public string contactPersonName { get; set; }

        /// <remarks/>
        public bool isEmailConfirmed { get; set; }

        /// <remarks/>
        public string contactPersonTelephone { get; set; }

        /// <remarks/>
        public string contactPersonFax { get; set; }
    }
}
