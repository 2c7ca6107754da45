/*
 * Latitude and longitude of a place, both as doubles.
 */
namespace CyviTec.DataTransferObjects.DTO
{
	public class GooglePlaceLocation
	{
        /// <remarks/>
        public double lat { get; set; }

        /// <remarks/>
        public double lng { get; set; }
    }
}
