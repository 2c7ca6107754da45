/*
 * One payment: date as text, amount, rebate, status and the Service records it paid for.
 */
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class PaymentTransaction
    {
        public string datePayment { get; set; }
        public double amount { get; set; }
        public double rebate { get; set; }
        public string status { get; set; }        
        public List<Service> paidServices { get; set; }
    }
}
