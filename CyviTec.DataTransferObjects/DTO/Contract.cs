/*
 * Carries a contract's number and status as text, flags for a card near expiry and for rejected
 * payments, start and end dates as strings, and the card numbers tied to it; that list stays null
 * unless assigned, since no initializer creates it.
 */
using System;
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Contract
    {
        /// <remarks/>
        public string contractNumber { get; set; }

        /// <remarks/>
        public string contractStatus { get; set; }

        /// <remarks/>
        public Boolean creditCardAboutToExpire { get; set; }

        /// <remarks/>
        public Boolean hasRejectedPayments { get; set; }

        /// <remarks/>
        public String dateStart { get; set; }

        /// <remarks/>
        public String dateEnd { get; set; }

        /// <remarks/>
        public List<String> cardsNumber { get; set; }       
    }
}
