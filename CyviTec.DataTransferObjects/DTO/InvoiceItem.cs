using System;

namespace CyviTec.DataTransferObjects.DTO
{
    public class InvoiceItem
    {
        /// <summary>
        /// Gets or sets InvoiceId
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets ActivityDateIn
        /// </summary>
        public DateTime DateIn { get; set; }

        /// <summary>
        /// Gets or sets ActivityDateOut
        /// </summary>
        public DateTime DateOut { get; set; }

        /// <summary>
        /// Gets or sets ServiceType
        /// </summary>
        public string ServiceType { get; set; }

        /// <summary>
        /// Gets or sets ServiceTypeCode
        /// </summary>
        public string ServiceTypeCode { get; set; }

        /// <summary>
        /// Gets or sets ParkingCode
        /// </summary>
        public string CarParkCode { get; set; }

        /// <summary>
        /// Gets or sets ParkingName
        /// </summary>
        public string CarParkName { get; set; }

        /// <summary>
        /// Gets or sets CarParkCountryCode
        /// </summary>
        public string CarParkCountryCode { get; set; }

        /// <summary>
        /// Gets or sets PCard
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// Gets or sets CustomerReference
        /// </summary>
        public string CustomerReference { get; set; }

        /// <summary>
        /// Gets or sets Amount
        /// </summary>
        public double Amount { get; set; }

        /// <summary>
        /// Gets or sets Currency
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets InvoiceNumber
        /// </summary>
        public string InvoiceNumber { get; set; }

        /// <summary>
        /// Gets or sets AccountingDate
        /// </summary>
        public DateTime AccountingDate { get; set; }
    }
}
