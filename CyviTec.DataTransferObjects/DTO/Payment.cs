/*
 * Two lists of PaymentTransaction: unprocessedServices and paymentTransactions.
 */
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Payment
    {
        public List<PaymentTransaction> unprocessedServices { get; set; }
        public List<PaymentTransaction> paymentTransactions { get; set; }       
    }
}
