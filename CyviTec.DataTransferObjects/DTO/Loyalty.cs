/*
 * A loyalty entry with issuer, country, start date text, initial and used amounts and currency,
 * plus one display-only text.
 */
using TalraNix.Infrastructure.Classes;
using Newtonsoft.Json;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Loyalty : NotifyPropertyChangedViewModel
    {
        public string Issuer { get; set; }
        public string CountryCode { get; set; }
        public string StartDate { get; set; }
        public double InitialValue { get; set; }
        public double UsedValue { get; set; }
        public string CurrencyCode { get; set; }

        [JsonIgnore]
        private string _dateTransactionText;
        /// <summary>
        /// Ignored by JSON and assigned through the inherited SetField, so it stays null after
        /// loading until filled locally.
        /// </summary>
        [JsonIgnore]
        public string DateTransactionText
        {
            get { return _dateTransactionText; }
            set { SetField(ref _dateTransactionText, value); }
        }
    }
}
