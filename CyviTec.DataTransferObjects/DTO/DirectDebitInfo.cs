/*
 * Holds a bank account's holder name, IBAN and BIC as text, plus booleans recording whether the
 * customer grants the SEPA mandate and renounces a paper one.
 */
using System.Xml.Serialization;

namespace CyviTec.DataTransferObjects.DTO
{
    public class DirectDebitInfo
    {
        /// <remarks/>
        public string accountHolderName { get; set; }

        /// <remarks/>
        public string accountIBAN { get; set; }

        /// <remarks/>
        public string accountBIC { get; set; }

        /// <remarks/>
        public bool customerGrantsSEPAMandate { get; set; }

        /// <remarks/>
        public bool customerRenouncesPaperMandate { get; set; }
    }
}
