/*
 * Holds a city's id, name and zip code, each kept as a string.
 */
namespace CyviTec.DataTransferObjects.DTO
{
    public class City
    {
        /// <remarks/>
        public string idField { get; set; }

        /// <remarks/>
        public string nameField { get; set; }

        /// <remarks/>
        public string zipField { get; set; }
    }
}
