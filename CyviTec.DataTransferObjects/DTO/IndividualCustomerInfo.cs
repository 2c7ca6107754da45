//---- Inner classes for CustomerInfo ------
namespace CyviTec.DataTransferObjects.DTO
{
    /// <summary>
    /// Plain data holder for a person's customer record, with lower-case property names. Every
    /// value is a string or a bool except the two CustomerAddress values, and dateOfBirth is kept
    /// as text rather than as a DateTime. billingAddress sits beside
    /// requiresAlternateBillingAddress, but nothing here ties the two together or checks any value.
    /// </summary>
    public class IndividualCustomerInfo
    {
        /// <remarks/>
        public string gender { get; set; }

        /// <remarks/>
        public string firstName { get; set; }

        /// <remarks/>
        public string lastName { get; set; }

        /// <remarks/>
        public string dateOfBirth { get; set; }

        /// <remarks/>
        public string language { get; set; }

        /// <remarks/>
        public string occupation { get; set; }

        /// <remarks/>
        public CustomerAddress address { get; set; }

        /// <remarks/>
        public bool requiresAlternateBillingAddress { get; set; }

        /// <remarks/>
        public CustomerAddress billingAddress { get; set; }

        /// <remarks/>
        public string billingReference { get; set; }

        /// <remarks/>
        public string emailAddress { get; set; }

        /// <remarks/>
        public bool isEmailConfirmed { get; set; }

        /// <remarks/>
        public string telephone { get; set; }

        /// <remarks/>
        public string mobile { get; set; }

        /// <remarks/>
        public string fax { get; set; }
    }
}
