/*
 * One service record: ids, card number, start and end dates as strings, amounts and discounts as
 * doubles, type and country codes and a receipt flag, all mapped from JSON. Four JsonIgnore
 * properties hold display state, a Xamarin.Forms Color for status text, status and date text and a
 * rebate, each stored through the inherited SetField, so they hold default values after
 * deserialization until filled locally.
 */
using TalraNix.Infrastructure.Classes;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Service : NotifyPropertyChangedViewModel
    {
        public string serviceId { get; set; }
        public string serviceName { get; set; }
        public string pCardNumber { get; set; }
        public string dateStart { get; set; }
        public string dateEnd { get; set; }
        public double initialAmount { get; set; }
        public double discount { get; set; }
        public double seasonalDiscount { get; set; }
        public double gratuity { get; set; }
        public string lastUpdate { get; set; }
        public string serviceTypeCode { get; set; }
        public string serviceType { get; set; }
        public string serviceCountryCode { get; set; }
        public bool hasReceipt { get; set; }
        public double totalAmount { get; set; }

        [JsonIgnore]
        private Color _statusTextColor;
        [JsonIgnore]
        public Color StatusTextColor
        {
            get { return _statusTextColor; }
            set { SetField(ref _statusTextColor, value); }
        }

        [JsonIgnore]
        private string _statusText;
        [JsonIgnore]
        public string StatusText
        {
            get { return _statusText; }
            set { SetField(ref _statusText, value); }
        }

        [JsonIgnore]
        private string _dateTransactionText;
        [JsonIgnore]
        public string DateTransactionText
        {
            get { return _dateTransactionText; }
            set { SetField(ref _dateTransactionText, value); }
        }

        [JsonIgnore]
        private double _rebateTransaction;
        /// <summary>
        /// A double kept apart from the JSON amounts above; nothing here derives it from discount
        /// or gratuity.
        /// </summary>
        [JsonIgnore]
        public double RebateTransaction
        {
            get { return _rebateTransaction; }
            set { SetField(ref _rebateTransaction, value); }
        }
    }
}
