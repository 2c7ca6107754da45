/*
 * Carries a card's number, holder first and last name, status and validity start and end, all as
 * plain strings, so any date parsing or status check happens wherever they are read.
 */
using System;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Card
    {
        /// <remarks/>
        public String number { get; set; }

        /// <remarks/>
        public String cardHolderFirstName { get; set; }

        /// <remarks/>
        public String cardHolderLastName { get; set; }

        /// <remarks/>
        public String cardStatus { get; set; }

        /// <remarks/>
        public String validityStart { get; set; }

        /// <remarks/>
        public String validityEnd { get; set; }        
    }
}
