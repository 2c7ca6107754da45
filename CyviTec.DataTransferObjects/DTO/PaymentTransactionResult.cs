/*
 * Wraps a list of PaymentTransaction records; the list is null until it is set.
 */
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class PaymentTransactionResult
    {
        public List<PaymentTransaction> paymentTransactions { get; set; }
    }
}
