/*
 * A country as given for a parking: integer id, code and name.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    public class ParkingCountry
    {
        /// <remarks/>
        public int idField { get; set; }

        /// <remarks/>
        public string codeField { get; set; }

        /// <remarks/>
        public string nameField { get; set; }
    }

}
