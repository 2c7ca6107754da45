/*
 * Models a car park read from JSON, sharing the SearchResult base with PointOfInterest. Three
 * setters copy their value into inherited members: nameField into Name, mainAdressField into
 * Address and DistanceParkingAsString into DistanceAsString, so those inherited values follow the
 * last assignment. Most data properties are plain auto-properties, many holding numbers or
 * coordinates as strings. JsonIgnore properties hold local state; those with backing fields assign
 * through the inherited SetField.
 */
using TalraNix.Infrastructure.Classes;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CyviTec.DataTransferObjects.DTO
{
    public class Parking : SearchResult
    {
        private string _nameField;

        /// <summary>
        /// Whenever this is set, including by a deserializer calling the setter, the inherited Name
        /// receives the same value; setting Name directly leaves _nameField untouched.
        /// </summary>
        public string nameField
        {
            get { return _nameField; }
            set { _nameField = value; this.Name = value; }
        }

        public ParkingCountry countryField { get; set; }

        public Region regionField { get; set; }

        public City cityField { get; set; }

        public List<Address> incomingAddressesField { get; set; }

        private string _mainAdressField;
        /// <summary>
        /// Same mirroring as nameField: each assignment also lands in the inherited Address.
        /// </summary>
        public string mainAdressField
        {
            get { return _mainAdressField; }
            set { _mainAdressField = value; this.Address = value; }
        }

        public Availability availabilityField { get; set; }

        public List<Section> sectionsField { get; set; }

        public string idField { get; set; }

        public string typeField { get; set; }

        /// <summary>
        /// Coordinates appear twice, as strings and as doubles; nothing here converts between them,
        /// so both forms must be filled.
        /// </summary>
        public string latField { get; set; }

        public string lonField { get; set; }

        public double latFieldAsDouble { get; set; }

        public double lonFieldAsDouble { get; set; }

        public string phoneField { get; set; }

        public string capacityField { get; set; }

        public string evCapacityField { get; set; }

        public string linkField { get; set; }

        public string Code { get; set; }

        public List<Facility> Facilities { get; set; }

        public string Schedules { get; set; }

        public string MiritorSchedules { get; set; }

        public string Tarifs { get; set; }

        public Dictionary<string, string> ParkingsBookable { get; set; }

        private string _distanceParkingAsString;
        [JsonIgnore]
        public string DistanceParkingAsString
        {
            get
            {
                return _distanceParkingAsString;
            }

            // Also copies the text into the inherited DistanceAsString; being JsonIgnore, it is
            // never filled from JSON.
            set
            {
                _distanceParkingAsString = value;
                this.DistanceAsString = value;
            }
        }

        public bool AcceptPCard { get; set; }

        public PaymentMethods PaymentMethods { get; set; }

        public string EntranceHeight { get; set; }

        /// <summary>
        /// Numeric distance kept beside the text form; it is not linked to DistanceParkingAsString
        /// and is not serialized.
        /// </summary>
        [JsonIgnore]
        public double DistanceParkingAsDouble { get; set; }

        private string _timeToGo;

        /// <summary>
        /// These JsonIgnore properties are display state assigned through SetField, unlike the
        /// auto-properties above.
        /// </summary>
        [JsonIgnore]
        public string TimeToGo
        {
            get { return _timeToGo; }
            set { SetField(ref _timeToGo, value); }
        }

        private bool _showTimeToGo;
        [JsonIgnore]
        public bool ShowTimeToGo
        {
            get { return _showTimeToGo; }
            set { SetField(ref _showTimeToGo, value); }
        }

        private bool _isOpen;
        [JsonIgnore]
        public bool IsOpen
        {
            get { return _isOpen; }
            set { SetField(ref _isOpen, value); }
        }

        private bool _showBooking;
        [JsonIgnore]
        public bool ShowBooking
        {
            get { return _showBooking; }
            set { SetField(ref _showBooking, value); }
        }

        private string _openCloseTxt;
        [JsonIgnore]
        public string OpenCloseTxt
        {
            get { return _openCloseTxt; }
            set { SetField(ref _openCloseTxt, value); }
        }

        private bool _isFavorite;

        [JsonIgnore]
        public bool IsFavorite
        {
            get { return _isFavorite; }
            set { SetField(ref _isFavorite, value); }
        }

        private string _favoriteIcon;

        [JsonIgnore]
        public string FavoriteIcon
        {
            get { return _favoriteIcon; }
            set { SetField(ref _favoriteIcon, value); }
        }
    }
}
