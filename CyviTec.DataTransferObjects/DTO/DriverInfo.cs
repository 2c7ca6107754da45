namespace CyviTec.DataTransferObjects.DTO
{
    /// <remarks/>
    //---- Inner classes for DriverInfo ------
    public class DriverInfo
    {
        /// <remarks/>
        public string address { get; set; }

        /// <remarks/>
        public string dateOfBirth { get; set; }

        /// <remarks/>
        public string emailAddress { get; set; }

        /// <remarks/>
        public string firstName { get; set; }

        /// <remarks/>
        public string gender { get; set; }

        /// <remarks/>
        public string language { get; set; }

        /// <remarks/>
        public string lastName { get; set; }

        /// <remarks/>
        public bool alreadyOwnsPCard { get; set; }

        /// <remarks/>
        public string cardNumber { get; set; }

        /// <remarks/>
        public string telephone { get; set; }

        /// <remarks/>
        public string fax { get; set; }

        /// <remarks/>
        public string carBrand { get; set; }

        /// <remarks/>
        public string licencePlate { get; set; }

        /// <remarks/>
        public string occupation { get; set; }
    }
}
